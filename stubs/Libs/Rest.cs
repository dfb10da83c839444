// Stand-in for the maker's REST client library: requests with query parameters, sent with HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;

namespace Braroro.Elvovia.TC.Libs.Rest.Microsoft
{
    public class RestClientConfiguration : IRestClientConfiguration
    {
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
    }

    public class RestClient
    {
        private static readonly HttpClient http = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private readonly IRestClientConfiguration configuration;

        public RestClient(IRestClientConfiguration configuration) => this.configuration = configuration;

        public IRestRequest CreateRequest(string url, RestMethod method) => new RestRequest(url, method);

        public IRestResponse SendRequest(IRestRequest request)
        {
            var restRequest = (RestRequest)request;
            using var cancellation = new CancellationTokenSource(configuration.Timeout);
            using var message = new HttpRequestMessage(new HttpMethod(restRequest.Method.ToString()), restRequest.Uri);
            using HttpResponseMessage response = http.Send(message, cancellation.Token);
            string body = response.Content.ReadAsStringAsync(cancellation.Token).GetAwaiter().GetResult();
            return new RestResponse(response.StatusCode, new RestContent(body));
        }

        private class RestRequest : IRestRequest
        {
            private readonly string url;
            private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

            public RestRequest(string url, RestMethod method)
            {
                this.url = url;
                Method = method;
            }

            public RestMethod Method { get; }

            /// <summary>
            /// The url with every parameter, repeated names included, URL-encoded into the query.
            /// </summary>
            public Uri Uri => new Uri(url + (url.Contains('?') ? "&" : "?")
                + string.Join("&", parameters.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value ?? "")}")));

            public IRestRequest AddParameter(string name, string value)
            {
                parameters.Add(new KeyValuePair<string, string>(name, value));
                return this;
            }
        }

        private class RestResponse : IRestResponse
        {
            public RestResponse(HttpStatusCode statusCode, RestContent content)
            {
                StatusCode = statusCode;
                Content = content;
            }

            public HttpStatusCode StatusCode { get; }
            public RestContent Content { get; }
        }
    }
}

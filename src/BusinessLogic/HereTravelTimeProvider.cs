/*
 * Asks a routing endpoint for a car route along a path and turns the summed duration, base
 * duration and length of the returned route into a travel-time result. GetTravelTime orders the
 * arcs, rebuilds the node sequence, and sends the first node as origin, the last as destination
 * and every node between them as a pass-through via point. A non-OK status, a route without sums,
 * or any exception thrown along the way ends in Failure rather than propagating.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.Rest.Microsoft;
using Braroro.Elvovia.TC.Omnia.HereAdapter.Config;
using Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel;
using Newtonsoft.Json;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic
{
    public class HereTravelTimeProvider : IPathTravelTimeProvider
    {
        private readonly IRestClientConfiguration restConfig;
        private readonly IHereAdapterConfig config;

        public HereTravelTimeProvider(
            IRestClientConfiguration restConfig,
            IHereAdapterConfig config)
        {
            this.restConfig = restConfig ?? throw new ArgumentNullException(nameof(restConfig));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public PathTravelTimeProviderResult GetTravelTime(Path path)
        {
            try
            {
                Logger.Debug($"computing travel time for path {path.Id} {path.OriginalId}");
                IOrderedEnumerable<PathArc> orderedArcs = path.PathArcs.OrderBy(pa => pa.Number);

                // The sequence starts at the first arc's A and adds each arc's B, so arcs
                // (A0,B0),(A1,B1) give A0,B0,B1: n arcs yield n+1 nodes, and each arc's A is taken
                // to equal the previous arc's B. An empty PathArcs makes First() throw, which the
                // catch turns into Failure.
                var nodes = new List<Node> { orderedArcs.First().A };

                foreach (PathArc arc in orderedArcs)
                {
                    nodes.Add(arc.B);
                }

                RestClient client = new RestClient(restConfig);
                IRestRequest request = client.CreateRequest(config.RouteEndpoint, RestMethod.GET)
                                             .AddParameter("apiKey", config.ApiKey)
                                             .AddParameter("transportMode", "car")
                                             .AddParameter("return", "summary")
                                             .AddParameter("origin", nodes.First().NodeToString())
                                             .AddParameter("destination", nodes.Last().NodeToString());

                // Only interior nodes become via points, kept in path order: with 5 nodes, origin
                // and destination take nodes 1 and 5 and nodes 2 to 4 become three repeated "via"
                // parameters.
                foreach (Node node in nodes.Skip(1).SkipLast(1))
                {
                    request.AddParameter("via", $"{node.NodeToString()}!passThrough=true");
                }

                var arcOrder = 0;

                // This loop only logs a drive link per group of up to 14 nodes and a derived arc
                // order; nothing here changes the request. For a first batch of 14 nodes the order
                // is (14*1-1)/2 = 6 with integer division.
                foreach (IEnumerable<Node> batch in nodes.Batch(14))
                {
                    Logger.Debug("https://wego.here.com/directions/drive/" + string.Join("/", batch.Select(n => n.NodeToString())));
                    Logger.Debug($"last arc arc_order: {((batch.Count() * (++arcOrder)) - 1) / 2}");
                }

                IRestResponse response = client.SendRequest(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    HereModel model = JsonConvert.DeserializeObject<HereModel>(response.Content.ReadAsString());

                    // First() throws when Routes is empty, which the catch turns into Failure; the
                    // ?. only covers a null first route. Only the first route counts, summed over
                    // all of its sections.
                    long? time = model.Routes.First()?.Sections.Sum(s => s.Summary.Duration);
                    long? baseTime = model.Routes.First()?.Sections.Sum(s => s.Summary.BaseDuration);
                    long? length = model.Routes.First()?.Sections.Sum(s => s.Summary.Length);

                    if (time != null && baseTime != null && length != null)
                    {
                        Logger.Debug($"path {path.Id} {path.OriginalId} time: {time}, baseTime: {baseTime}, length: {length}");

                        // The long sums are narrowed to int with an unchecked cast.
                        return PathTravelTimeProviderResult.Success((int)time.Value, (int)baseTime.Value, (int)length.Value);
                    }
                }
                else
                {
                    Logger.Warn($"path {path.Id} {path.OriginalId} not success statuscode: {response.StatusCode} message {response.Content?.ReadAsString()} ");
                }

                // Reached on a non-OK status, or on an OK response whose first route was null.
                return PathTravelTimeProviderResult.Failure();
            }
            catch (Exception ex)
            {
                Logger.Warn($"error to request to here: {ex.Message} " , ex);
                return PathTravelTimeProviderResult.Failure();
            }
        }
    }
}

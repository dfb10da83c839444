// Stand-in for the HERE-style routing service (Routing v8 "routes"), which can't be had here.
// It answers on 127.0.0.1 with one route of one section, whose summary it computes from the
// request's points: length from great-circle distances, baseDuration at a free-flow speed and
// duration at that times a traffic factor.
// Usage: RoutingServer <port> [freeFlowSpeedKmh, default 50] [trafficFactor, default 1.2]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public static class RoutingServer
{
    private const double EarthRadiusMeters = 6371000;

    public static void Main(string[] args)
    {
        double speedKmh = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 50;
        double trafficFactor = args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : 1.2;
        Start(int.Parse(args[0]), speedKmh, trafficFactor);
        Console.WriteLine($"routing stand-in on http://127.0.0.1:{args[0]}/ at {speedKmh} km/h, traffic factor {trafficFactor}");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port, double speedKmh, double trafficFactor)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    Answer(listener.GetContext(), speedKmh, trafficFactor);
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    private static void Answer(HttpListenerContext context, double speedKmh, double trafficFactor)
    {
        var query = context.Request.QueryString;
        int status = 200;
        object body;
        // Only the presence of apiKey is checked here, while HERE also rejects a key it does not
        // know.
        if (string.IsNullOrEmpty(query["apiKey"]))
        {
            status = 401;
            body = new { error = "Unauthorized", error_description = "apiKey is missing" };
        }
        else if (string.IsNullOrEmpty(query["origin"]) || string.IsNullOrEmpty(query["destination"]))
        {
            status = 400;
            body = new { title = "Malformed request", cause = "origin and destination are required" };
        }
        else
        {
            // Waypoint options after '!' are dropped, and transportMode, return and all other
            // parameters are ignored. HERE requires transportMode and includes a section summary
            // only when return asks for it.
            List<double[]> points = new[] { query["origin"] }
                .Concat(query.GetValues("via") ?? new string[0])
                .Concat(new[] { query["destination"] })
                .Select(p => p.Split('!')[0].Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                .ToList();
            double length = points.Skip(1).Select((p, i) => Distance(points[i], p)).Sum();
            double baseDuration = length / (speedKmh / 3.6);
            var summary = new { duration = (long)Math.Round(baseDuration * trafficFactor), length = (long)Math.Round(length), baseDuration = (long)Math.Round(baseDuration) };
            body = new { routes = new[] { new { id = Guid.NewGuid(), sections = new[] { new { id = Guid.NewGuid(), type = "vehicle", summary } } } } };
        }

        byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body));
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    /// <summary>
    /// Haversine distance in meters between two "lat,lng" points.
    /// </summary>
    private static double Distance(double[] from, double[] to)
    {
        double Radians(double degrees) => degrees * Math.PI / 180;
        double a = Math.Pow(Math.Sin(Radians(to[0] - from[0]) / 2), 2)
            + Math.Cos(Radians(from[0])) * Math.Cos(Radians(to[0])) * Math.Pow(Math.Sin(Radians(to[1] - from[1]) / 2), 2);
        return 2 * EarthRadiusMeters * Math.Asin(Math.Sqrt(a));
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Braroro.Elvovia.Libs.MicroserviceBase;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic;
using Braroro.Elvovia.TC.Omnia.HereAdapter.Calibration;
using Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;
using Path = Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel.Path;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.Tests
{
    /// <summary>
    /// Runs src/'s classes as DependencyFactory joins them, against the routing stand-in (50 km/h,
    /// traffic factor 1.2) and the sample topology of stubs/topology.sql in a temporary folder.
    /// </summary>
    public sealed class HereAdapterTests : IDisposable
    {
        private static readonly int routingPort = FreePort();
        private static readonly HttpListener routing = RoutingServer.Start(routingPort, 50, 1.2);
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and no test
        /// sees another's databases.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// Seeds mistic.db from topology.sql, read from the working folder, before each test; Sql
        /// runs the whole script as one command.
        /// </summary>
        public HereAdapterTests() => Sql(File.ReadAllText("topology.sql"));

        public void Dispose()
        {
            // Pooled SQLite connections can keep the database files open and block the delete
            // below.
            SqliteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        // Three legs of 0.01 degree of latitude: 3336 m, 240 s at 50 km/h.
        private static Path Zigzag(double length)
            => new Path(length, new[] { new Node(9, 45), new Node(9, 45.01), new Node(9, 45), new Node(9, 45.01) }) { Id = 9 };

        [Fact]
        public async Task TimerRunStoresOneMeasurementAndOneBaselinePerTopologyPath()
        {
            using IHost host = Host(("HereAdapter:Timer:DueTime", "00:00:00"), ("HereAdapter:Timer:Period", "01:00:00"));
            // DueTime zero starts the first timer run at once, and the one-hour period keeps a
            // second run out of the test.
            await host.StartAsync();
            // Polls every 100 ms for about 10 s at most. The stub data layer creates the table and
            // inserts the rows in one transaction, so once the table shows, the rows are there
            // too.
            for (var i = 0; i < 100 && Sql("SELECT 1 FROM sqlite_master WHERE name = 'PathMeasurementHarmonizedActual'").Count == 0; i++)
                await Task.Delay(100);
            await host.StopAsync();

            List<object[]> rows = Sql("SELECT Id_Path, Id_System, Travel_Time >= Base_Travel_Time, Accuracy FROM PathMeasurementHarmonizedActual ORDER BY Id_Path");
            Assert.Equal(new object[] { new object[] { 1L, 0L, 1L, 100L }, new object[] { 2L, 0L, 1L, 100L }, new object[] { 3L, 0L, 1L, 100L } }, rows);
            // Each topology path also left a baseline, stored in base.db through the repository.
            Assert.All(new[] { 1L, 2L, 3L }, id => Assert.NotNull(host.Services.GetRequiredService<IPathBaseMeasuresRepository>().Get(id)));
        }

        [Fact]
        public void PathsAreRowsGroupedIntoOrderedArcsOfTheFilteredPathsWithoutIgnoredArcs()
        {
            using IHost host = Host(("HereAdapter:PathIdsFilter:0", "1"), ("HereAdapter:PathIdsFilter:1", "2"), ("HereAdapter:IgnoredArcsIds:0", "203"));
            // Array settings are indexed configuration keys: paths 1 and 2 are kept and arc 203 is
            // left out.
            List<Path> paths = host.Services.GetRequiredService<IPathProvider>().GetPaths().ToList();

            Assert.Equal(new long[] { 1, 2 }, paths.Select(p => p.Id));
            Assert.Equal((943.5, Guid.Parse("0b6f1c2e-4a51-4c1e-9d2a-1f3e5a7c9b01")), (paths[0].Length, paths[0].Guid));
            // Consecutive arcs share a node, so one arc's B longitude is the next arc's A. The
            // last cumulative length, 943.5, equals the path length.
            Assert.Equal(new[] { (0, 9.0, 9.004, 314.5), (1, 9.004, 9.008, 629.0), (2, 9.008, 9.012, 943.5) },
                paths[0].PathArcs.Select(a => (a.Number, a.A.Lng, a.B.Lng, a.CumulativeLength.Value)));
            // Only number 2 is missing, so the ignored arc leaves a gap and the later arc keeps
            // its number 3 rather than being renumbered.
            Assert.Equal(new[] { 0, 1, 3 }, paths[1].PathArcs.Select(a => a.Number));
        }

        [Theory]
        [InlineData(5, 3)]
        [InlineData(0, 0)]
        public void LoadedPathsAreCachedForTheConfiguredMinutesAndReadAgainAtZero(int minutes, int pathsAfterTopologyEmptied)
        {
            using IHost host = Host(("HereAdapter:PathsCacheDurationMinutes", minutes.ToString()));
            var provider = host.Services.GetRequiredService<IPathProvider>();
            provider.GetPaths();
            // Empties the topology after the first load. With 5 minutes the second call still
            // returns the 3 cached paths; with 0 it reads the empty table and returns none.
            Sql("DELETE FROM PathArcNode");

            Assert.Equal(pathsAfterTopologyEmptied, provider.GetPaths().Count());
        }

        [Fact]
        public void FilterKeepsTheConfiguredIntermediatePointsBetweenFirstAndLastNodes()
        {
            using IHost host = Host(("HereAdapter:MaximumIntermediatePoints", "2"));
            List<Path> paths = host.Services.GetRequiredService<IPathProvider>().GetPaths().ToList();
            var filter = host.Services.GetRequiredService<IPathNodeFilter>();

            // With at most 2 intermediate points, path 2 keeps its first node, two inner nodes and
            // its last node: the A latitudes of the three remaining arcs plus the last arc's B.
            Path thinned = filter.GetPathFilteringNodes(paths[1]);
            Assert.Equal(new[] { 45.0, 45.002, 45.006, 45.008 }, thinned.PathArcs.Select(a => a.A.Lat).Append(thinned.PathArcs.Last().B.Lat));
            Assert.Equal(2, thinned.OriginalId);
            // A path that the filter leaves as it is comes back as the same object, not a copy.
            Assert.Same(paths[2], filter.GetPathFilteringNodes(paths[2]));
        }

        [Fact]
        public void TravelTimeIsTheSummaryOfARouteFromOriginThroughTheViasInOrderToDestination()
        {
            using IHost host = Host();
            var result = host.Services.GetRequiredService<IPathTravelTimeProvider>().GetTravelTime(Zigzag(0));

            // 3335.85 m / 13.89 m/s = 240.18 s, rounded to 240; 240.18 × 1.2 = 288.2, rounded to
            // 288. Leaving out the vias, or swapping them, would give a 1112 m route instead.
            Assert.Equal((true, 288, 240, 3336), (result.IsSuccess, result.TravelTimeSeconds, result.BaseTravelTimeSeconds, result.Length));
        }

        [Fact]
        public void ARouteAnswerWithoutRoutesIsAFailure()
        {
            // A one-shot listener on its own port. It answers only the first request, with status
            // 200 and an empty routes array.
            int port = FreePort();
            using var listener = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
            listener.Start();
            listener.GetContextAsync().ContinueWith(context =>
            {
                context.Result.Response.OutputStream.Write("{\"routes\":[]}"u8);
                context.Result.Response.Close();
            });
            using IHost host = Host(("HereAdapter:RouteEndpoint", $"http://127.0.0.1:{port}/"));

            // This RouteEndpoint replaces the one Host sets, since later configuration sources
            // win.
            Assert.False(host.Services.GetRequiredService<IPathTravelTimeProvider>().GetTravelTime(Zigzag(0)).IsSuccess);
        }

        [Fact]
        public void AnErrorStatusIsAFailureThatTheCalculatorSkipsWithoutABaseline()
        {
            using IHost host = Host(("HereAdapter:ApiKey", ""));

            Assert.False(host.Services.GetRequiredService<IPathTravelTimeProvider>().GetTravelTime(Zigzag(0)).IsSuccess);
            // The calculator then yields no measurement for path 9 and stores no baseline for it.
            Assert.Empty(host.Services.GetRequiredService<IPathTravelTimeCalculator>().ComputeTravelTimes(new[] { Zigzag(3336) }).PathTravelTimes);
            Assert.Null(host.Services.GetRequiredService<IPathBaseMeasuresRepository>().Get(9L));
        }

        [Fact]
        public void ABaselineIsSavedOnFirstSightAndLaterRunsAreComparedWithIt()
        {
            using IHost host = Host();
            var calculator = host.Services.GetRequiredService<IPathTravelTimeCalculator>();
            var baselines = host.Services.GetRequiredService<IPathBaseMeasuresRepository>();

            // The first run for path 9 finds no baseline, so it stores the routed 288 s and 240 s
            // and reports both with accuracy 100.
            Measurement first = calculator.ComputeTravelTimes(new[] { Zigzag(3336) }).PathTravelTimes.Single();
            PathBaseMeasures saved = baselines.Get(9L);
            Assert.Equal((288, 240), (saved.TravelTimeSeconds, saved.BaseTravelTimeSeconds));
            // Travel time comes first and base time second, each with one parameter holding path
            // id 9 as a long.
            Assert.Equal(new[] { (288.0, 100, (object)9L), (240.0, 100, 9L) }, first.Samples.Select(s => (s.Value, s.Accuracy, s.Parameters.Single().Value)));

            Measurement second = calculator.ComputeTravelTimes(new[] { Zigzag(3336) }).PathTravelTimes.Single();
            // The second run matches the stored baseline exactly, so accuracy stays 100.
            Assert.Equal(100, second.Samples[0].Accuracy);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ABaselineDeltaAtTheMaximumPercentageDropsTheMeasureOrKeepsItWithAccuracyZero(bool discard)
        {
            using IHost host = Host(("HereAdapter:DiscardLowAccuracyMeasures", discard.ToString()), ("HereAdapter:MaximumBaseMeasuresDeltaPercentage", "20"));
            // 240 s against a stored 300 s is 20 percent off.
            host.Services.GetRequiredService<IPathBaseMeasuresRepository>().Save(new PathBaseMeasures(9, 300, 300));

            // A delta equal to the 20 percent maximum already counts as out of range. With
            // discarding on, the measure is dropped; otherwise both samples carry accuracy 0.
            List<Measurement> measures = host.Services.GetRequiredService<IPathTravelTimeCalculator>().ComputeTravelTimes(new[] { Zigzag(3336) }).PathTravelTimes.ToList();
            Assert.Equal(discard ? new int[0] : new[] { 0, 0 }, measures.SelectMany(m => m.Samples).Select(s => s.Accuracy));
        }

        [Fact]
        public void ALengthDeltaAtTheMaximumDropsTheMeasureAndTheNextRunCalibratesAgain()
        {
            using IHost host = Host(("HereAdapter:MaximumPathLengthDeltaMeters", "100"));
            var calculator = host.Services.GetRequiredService<IPathTravelTimeCalculator>();
            var baselines = host.Services.GetRequiredService<IPathBaseMeasuresRepository>();

            // Against the routed 3336 m, a path length of 3436 m differs by exactly the 100 m
            // maximum, so nothing is measured and no baseline kept; 3435 m differs by 99 m and
            // passes.
            Assert.Empty(calculator.ComputeTravelTimes(new[] { Zigzag(3436) }).PathTravelTimes);
            Assert.Null(baselines.Get(9L));
            Assert.Single(calculator.ComputeTravelTimes(new[] { Zigzag(3435) }).PathTravelTimes);
            Assert.NotNull(baselines.Get(9L));
        }

        [Theory]
        [InlineData(false, 240)]
        [InlineData(true, 80)]
        public void CalibrationRoutesTheFilteredPathOnlyWhenConfigured(bool useFilter, int baseTravelTimeSeconds)
        {
            using IHost host = Host(("HereAdapter:UseNodeFilterDuringCalibration", useFilter.ToString()),
                ("HereAdapter:MaximumIntermediatePoints", "0"), ("HereAdapter:MaximumPathLengthDeltaMeters", "10000"));
            // With the filter and no intermediate points, calibration routes only (9, 45) to (9,
            // 45.01): 1112 m, or 80 s at 50 km/h. Without the filter, the full zigzag gives 240 s.
            // The 10000 m delta leaves room for the 2224 m gap between the two.
            host.Services.GetRequiredService<IPathTravelTimeCalculator>().ComputeTravelTimes(new[] { Zigzag(3336) });

            Assert.Equal(baseTravelTimeSeconds, host.Services.GetRequiredService<IPathBaseMeasuresRepository>().Get(9L).BaseTravelTimeSeconds);
        }

        [Fact]
        public void MeasurementsAreStoredOneRowEachWithPathIdAndSystemZero()
        {
            using IHost host = Host();
            IEnumerable<Measurement> measures = host.Services.GetRequiredService<IPathTravelTimeCalculator>()
                .ComputeTravelTimes(host.Services.GetRequiredService<IPathProvider>().GetPaths()).PathTravelTimes;
            host.Services.GetRequiredService<IMeasurementRepository>().InsertMany(measures);

            // Each expected row holds the path id from the first sample's parameter, system 0, the
            // travel time and the base travel time.
            Assert.Equal(measures.Select(m => new object[] { m.Samples[0].Parameters[0].Value, 0L, m.Samples[0].Value, m.Samples[1].Value }),
                Sql("SELECT Id_Path, Id_System, Travel_Time, Base_Travel_Time FROM PathMeasurementHarmonizedActual ORDER BY Id_Path"));
        }

        [Fact]
        public void BatchHandsOutTheRemainderAsALastShortBatch()
        {
            // Seven items in batches of three give two full batches and a last batch of one.
            Assert.Equal(new[] { new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 7 } }, Enumerable.Range(1, 7).Batch(3).Select(b => b.ToArray()));
        }

        /// <summary>
        /// Builds a new host from the shared factory's registrations, so each host has its own
        /// singletons. It is only built; the timer runs only where a test starts the host.
        /// </summary>
        private IHost Host(params (string Key, string Value)[] settings)
        {
            HostApplicationBuilder builder = ServiceProgram.CreateBuilder(DependencyFactory.Instance);
            // Defaults first, test settings after, so a test setting overrides a default.
            // mistic.db holds topology and measurements, base.db the baselines.
            builder.Configuration.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ConnectionStrings:DataPersistence"] = $"Data Source={folder}/base.db",
                ["ConnectionStrings:Mistic"] = $"Data Source={folder}/mistic.db",
                ["HereAdapter:RouteEndpoint"] = $"http://127.0.0.1:{routingPort}/v8/routes"
            }).AddInMemoryCollection(settings.Select(s => KeyValuePair.Create(s.Key, s.Value)));
            return builder.Build();
        }

        private List<object[]> Sql(string sql)
        {
            // Opens mistic.db. Values come back boxed: INTEGER as long, REAL as double.
            using var connection = new SqliteConnection($"Data Source={folder}/mistic.db");
            connection.Open();
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            using SqliteDataReader reader = command.ExecuteReader();
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            return rows;
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read back and released for the
            // listener to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}

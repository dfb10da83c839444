/*
 * Periodic hosted service that, on each timer tick, loads the paths, computes their travel times
 * and inserts the resulting measurements. ExecuteAsync only starts the timer and returns at once,
 * so all the work happens in OnTimerElapsed. That method calls the path provider, the calculator
 * and the measurement repository in that order, and each step feeds the next.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Omnia.HereAdapter.Config;
using Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter
{
    public class CoreService : HostedServiceBase
    {
        private readonly IHereAdapterConfig config;
        private readonly IPathProvider pathProvider;
        private readonly IPathTravelTimeCalculator pathTravelTimeCalculator;
        private readonly IMeasurementRepository measurementRepository;

        public CoreService(
            IHereAdapterConfig config, 
            IPathProvider pathProvider, 
            IPathTravelTimeCalculator pathTravelTimeCalculator,
            IMeasurementRepository measurementRepository)
        {
            // All four dependencies are checked here, so a missing registration fails when the
            // service is built rather than on the first tick.
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.pathProvider = pathProvider ?? throw new ArgumentNullException(nameof(pathProvider));
            this.pathTravelTimeCalculator = pathTravelTimeCalculator ?? throw new ArgumentNullException(nameof(pathTravelTimeCalculator));
            this.measurementRepository = measurementRepository ?? throw new ArgumentNullException(nameof(measurementRepository));
        }

        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            StartTimer(config.Timer);

            return Task.CompletedTask;
        }

        protected override void OnTimerElapsed(object state)
        {
            var paths = pathProvider.GetPaths();
            var measurements = pathTravelTimeCalculator.ComputeTravelTimes(paths);

            // Only the measurement list is stored, and only after the whole calculation, so one
            // tick writes all its measurements in a single call.
            measurementRepository.InsertMany(measurements.PathTravelTimes);

            Logger.Info("Service runned");
        }
    }
}

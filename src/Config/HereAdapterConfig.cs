/*
 * Plain settable settings filled from the HereAdapter configuration section and resolved as
 * IHereAdapterConfig by the services that take it.
 */
using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.Abstractions.Config;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.Config
{
    [ConfigSection("HereAdapter")]
    public class HereAdapterConfig : IHereAdapterConfig
    {
        public string ApiKey { get; set; }
        public string RouteEndpoint { get; set; }

        /// <summary>
        /// CoreService passes this to StartTimer, so it decides when each read-compute-store cycle
        /// fires.
        /// </summary>
        public TimerOptions Timer { get; set; }
        public int PathsCacheDurationMinutes { get; set; }
        public IEnumerable<long> PathIdsFilter { get; set; }
        public int MaximumIntermediatePoints { get; set; }
        public Libs.DataLayer.Measuring.IMeasurementsStorageOptions MeasurementsStorageOptions { get; set; }
        public int MaximumBaseMeasuresDeltaPercentage { get; set; }
        public bool UseNodeFilterDuringCalibration { get; set; }
        public bool DiscardLowAccuracyMeasures { get; set; }
        public IEnumerable<long> IgnoredArcsIds { get; set; }
        public int MaximumPathLengthDeltaMeters { get; set; }
    }
}

/*
 * Wraps the measurements computed for a set of paths; CoreService hands PathTravelTimes straight
 * to the measurement repository.
 */
using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel
{
    public class PathTravelTimeCalculationResult
    {
        public PathTravelTimeCalculationResult(IEnumerable<Measurement> pathTravelTimes)
        {
            PathTravelTimes = pathTravelTimes;
        }

        public IEnumerable<Measurement> PathTravelTimes { get; }
    }
}

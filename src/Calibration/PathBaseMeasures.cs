/*
 * Holds a path's travel time and base travel time in seconds, set only by the constructor;
 * DependencyFactory stores it in SQLite keyed on PathId.
 */
namespace Braroro.Elvovia.TC.Omnia.HereAdapter.Calibration
{
    public class PathBaseMeasures
    {
        public PathBaseMeasures(long pathId, int travelTimeSeconds, int baseTravelTimeSeconds)
        {
            PathId = pathId;
            TravelTimeSeconds = travelTimeSeconds;
            BaseTravelTimeSeconds = baseTravelTimeSeconds;
        }

        public long PathId { get; private set; }
        public int TravelTimeSeconds { get; private set; }
        public int BaseTravelTimeSeconds { get; private set; }
    }
}

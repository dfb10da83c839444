/*
 * Carries a path id with its travel and free-flow travel times as read-only properties.
 */
namespace Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel
{
    public class PathMeasurementDto
    {
        public long PathId { get; private set; }
        public int TravelTime { get; private set; }
        public int FreeFlowTravelTime { get; private set; }
    }
}

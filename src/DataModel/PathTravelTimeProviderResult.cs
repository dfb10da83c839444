/*
 * Success-or-failure outcome of a travel time lookup. Success fills both times and Failure leaves
 * them null, so callers check IsSuccess before reading either value.
 */
namespace Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel
{
    public class PathTravelTimeProviderResult
    {
        public bool IsSuccess { get; private set; }
        public int? TravelTimeSeconds { get; private set; }
        public int? BaseTravelTimeSeconds { get; private set; }

        public static PathTravelTimeProviderResult Success(int travelTimeSeconds, int baseTravelTimeSeconds)
            => new PathTravelTimeProviderResult { IsSuccess = true, TravelTimeSeconds = travelTimeSeconds, BaseTravelTimeSeconds = baseTravelTimeSeconds };

        public static PathTravelTimeProviderResult Failure()
            => new PathTravelTimeProviderResult { IsSuccess = false };
    }
}

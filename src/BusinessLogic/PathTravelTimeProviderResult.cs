/*
 * Carries the outcome of one travel-time query: either a success with travel time, zero-traffic
 * base time and length, or a failure with all values null.
 */
using Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic
{
	public class PathTravelTimeProviderResult
	{
		/// <summary>
		/// Private, so instances come only from Success or Failure.
		/// </summary>
		PathTravelTimeProviderResult(bool success, int? travelTimeSeconds, int? baseTravelTimeSeconds,
			int? length)
		{
			IsSuccess = success;
			TravelTimeSeconds = travelTimeSeconds;
			BaseTravelTimeSeconds = baseTravelTimeSeconds;
			Length = length;
		}

		public bool IsSuccess { get; private set;  }
		public int? TravelTimeSeconds { get; private set; }
		/// <summary>
		/// Considering 0 traffic
		/// </summary>
		public int? BaseTravelTimeSeconds { get; private set; }
		public int? Length { get; private set; }

		public static PathTravelTimeProviderResult Success(int travelTimeSeconds, int baseTravelTimeSeconds, 
			int length)
		{
			return new PathTravelTimeProviderResult(true, travelTimeSeconds, baseTravelTimeSeconds, length);
		}

		/// <summary>
		/// Callers must check IsSuccess first, since reading .Value on these nulls throws.
		/// </summary>
		public static PathTravelTimeProviderResult Failure()
		{
			return new PathTravelTimeProviderResult(false, null, null, null);
		}
	}
}

/*
 * Immutable coordinate point with exact equality and a "lat,lng" text form. The constructor takes
 * longitude first, while NodeToString writes latitude first.
 */
using System.Globalization;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel
{
    public class Node
    {
        public Node(double lng, double lat)
        {
            Lng = lng;
            Lat = lat;
        }

        public double Lng { get; private set; }
        public double Lat { get; private set; }

        public bool AreCoordinateEquals(Node other)
        {
            // Exact double comparison: 45.0 and 45.0000001 differ, and a null other gives false.
            return other != null && Lng == other.Lng && Lat == other.Lat;
        }

        public string NodeToString()
        {
            // Invariant culture keeps '.' as the decimal separator, so Node(9.19, 45.46) gives
            // "45.46,9.19" under any locale.
            var lat = Lat.ToString(CultureInfo.InvariantCulture);
            var lng = Lng.ToString(CultureInfo.InvariantCulture);

            return $"{lat},{lng}";
        }

    }
}

/*
 * Directed segment between nodes A and B, with its position Number and optional own and cumulative
 * lengths.
 */
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel
{
    public class PathArc
    {
        public PathArc(Node a, Node b, int number, double? length, double? cumulativeLength)
        {
            A = a;
            B = b;
            Number = number;
            Length = length;
            CumulativeLength = cumulativeLength;
        }

        public double? Length { get; private set; }
        public double? CumulativeLength { get; private set; }
        public Node A { get; private set; }
        public Node B { get; private set; }
        public int Number { get; private set; }

        /// <summary>
        /// Builds a new two-item list on every access.
        /// </summary>
        public IEnumerable<Node> Nodes => new List<Node> { A, B };

        public bool AreCoordinatesEqual(PathArc other)
        {
            if (other == null)
                return false;

            // Matching is directional: an arc from X to Y does not equal one from Y to X.
            return A.AreCoordinateEquals(other.A) && B.AreCoordinateEquals(other.B);
        }
    }
}

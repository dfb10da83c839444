/*
 * Ordered arcs with an optional length and settable ids, built either from ready-made arcs or from
 * a node sequence paired into consecutive arcs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel
{
    public class Path
    {
        public Path(double? length, IEnumerable<PathArc> pathArcs)
        {
            Length = length;
            PathArcs = pathArcs;
        }

        public Path(double? length, IEnumerable<Node> nodes)
        {
            Length = length;

            var pathArcs = new List<PathArc>();

            // nodes is read by Count and again by each ElementAt, so it must yield the same items
            // every time it is enumerated.
            var nodesCount = nodes.Count();
            
            // Three nodes n0,n1,n2 give arc (n0,n1) numbered 0 and arc (n1,n2) numbered 1, both
            // with null lengths; zero or one node gives no arcs.
            for(var i = 1; i < nodesCount; i++)
            {
                var pathArc = new PathArc(nodes.ElementAt(i - 1), nodes.ElementAt(i), i - 1, null, null);
                pathArcs.Add(pathArc);
            }

            PathArcs = pathArcs;
        }

        public long Id { get; set; }
        public long OriginalId { get; set; }
        public double? Length { get; private set; }
        public IEnumerable<PathArc> PathArcs { get; private set;}
        public Guid Guid { get; set; }
    };
}

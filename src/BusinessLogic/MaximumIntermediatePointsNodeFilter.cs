/*
 * Thins a path to at most the configured number of intermediate nodes, keeping its first and last
 * node and picking the rest at evenly spaced distances along the path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braroro.Elvovia.TC.Omnia.HereAdapter.Config;
using Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic
{
    public class MaximumIntermediatePointsNodeFilter : IPathNodeFilter
    {
        private readonly IHereAdapterConfig config;

        public MaximumIntermediatePointsNodeFilter(IHereAdapterConfig config)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public Path GetPathFilteringNodes(Path originalPath)
        {
            int desirableNodes = config.MaximumIntermediatePoints;

            IEnumerable<Node> originalNodes = originalPath.PathArcs.OrderBy(a => a.Number).SelectMany(pa => pa.Nodes);

            // With a limit of 3, a path of up to 5 nodes is returned as it is.
            if (originalNodes.Count() <= desirableNodes + 2)
                return originalPath;

            var nodes = new List<Node>() { originalNodes.First() };

            for (int i = 0; i < desirableNodes; i++)
            {
                // With a length of 1000 and 3 points, the targets are 250, 500 and 750, and each
                // takes the B node of the arc whose CumulativeLength is closest. Two targets can
                // pick the same arc.
                double objective = ((i + 1) * originalPath.Length.Value / (desirableNodes + 1));

                Node node = originalPath.PathArcs
                                        .OrderBy(n => Math.Abs((decimal)(objective - n.CumulativeLength)))
                                        .First().B;
                nodes.Add(node);
            }

            nodes.Add(originalNodes.Last());

            // OriginalId carries the source Id, so later logging can tie the thinned path to its
            // source.
            return new Path(originalPath.Length, nodes) { OriginalId = originalPath.Id };
        }
    }
}

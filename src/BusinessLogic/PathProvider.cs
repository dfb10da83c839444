/*
 * Loads the paths with their arcs from topology rows and keeps the result in the memory cache
 * under a fixed key. Rows are filtered by the configured path ids, where an empty filter keeps
 * every path. They are then grouped by path and, within a path, by arc, after dropping ignored
 * arcs. When the configured cache duration is not positive, nothing is cached and every call
 * queries the topology again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Caching.Memory;
using System.Linq;

using Braroro.Elvovia.TC.Libs.DataLayer.Topology;
using Braroro.Elvovia.TC.Libs.DataModels.Topology;
using Braroro.Elvovia.TC.Omnia.HereAdapter.Config;
using Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel;


namespace Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic
{
    public class PathProvider : IPathProvider
    {
        /// <summary>
        /// Every PathProvider sharing the same IMemoryCache reads and writes this single entry.
        /// </summary>
        private const string PathsCacheKey = "paths";

        private readonly ITopologyAgent topologyAgent;
        private readonly IMemoryCache memoryCache;
        private readonly IHereAdapterConfig config;

        public PathProvider(ITopologyAgent topologyAgent, IMemoryCache memoryCache, IHereAdapterConfig config)
        {
            this.topologyAgent = topologyAgent ?? throw new ArgumentNullException(nameof(topologyAgent));
            this.memoryCache = memoryCache ?? throw new ArgumentNullException(nameof(memoryCache));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public IEnumerable<Path> GetPaths()
        {
            if (!memoryCache.TryGetValue(PathsCacheKey, out IEnumerable<Path> paths))
            {
                paths = topologyAgent.SelectPathWithArcs()
                                     .Where(e => !config.PathIdsFilter.Any() || config.PathIdsFilter.Contains(e.IdPath))
                                     .GroupBy(dto => dto.IdPath)
                                     .Select(pathGroup =>
                                     {

                                         // Rows are ordered by ArcOrder before grouping, so the
                                         // arcs come out in path order. Each arc group needs a row
                                         // with IsNA set, which supplies A, and a row without it,
                                         // which supplies B; if either is missing, First throws.
                                         // The order comes from the group's first row and the
                                         // cumulative length from its last.
                                         IEnumerable<PathArc> arcs = pathGroup.Where(a => !config.IgnoredArcsIds.Contains(a.IdArc))
                                                                              .OrderBy(a => a.ArcOrder)
                                                                              .GroupBy(a => a.IdArc)
                                                                              .Select(ag => new PathArc(
                                                                                    new Node(
                                                                                      ag.First(n => n.IsNA).CoordX,
                                                                                      ag.First(n => n.IsNA).CoordY),
                                                                                    new Node(
                                                                                      ag.First(n => !n.IsNA).CoordX,
                                                                                      ag.First(n => !n.IsNA).CoordY),
                                                                                      ag.First().ArcOrder,
                                                                                      null,
                                                                                      ag.Last().CumulativeLength));

                                         // The paths are loaded once, below, so the cached object
                                         // holds them as read and no enumeration queries the
                                         // topology again.
                                         return new Path(pathGroup.First().PathLength, arcs)
                                         {
                                             Id = pathGroup.First().IdPath,
                                             Guid = Guid.Parse(pathGroup.First().PathGuid)
                                         };
                                     }).ToList();

                // A value of 0 or less skips caching. A positive value sets an expiration that
                // many minutes from now, after which the next call rebuilds the list.
                if (config.PathsCacheDurationMinutes > 0)
                {
                    memoryCache.Set(PathsCacheKey, paths, TimeSpan.FromMinutes(config.PathsCacheDurationMinutes));
                }
            }

            return paths;
        }
    }
}

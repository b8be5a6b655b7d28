// Written from its caller (MapHost): puts the map objects a query found on the map, clustering them
// first when clustering is on and the map is not at its closest zoom, then hands the items that a
// cluster took to the host and shows the others.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Logic.Cluster;
using Lantedor.Platform.Maps.MapObjects;

namespace Lantedor.Platform.Maps.Controls
{
    internal sealed class MapItemsDisplayOptimizer : IDisposable
    {
        private readonly GeographicMapCanvas m_canvas;
        private readonly Dictionary<Guid, IMapObjectView> m_views;
        private readonly List<IMapObject> m_staticMapObjects;
        private CancellationTokenSource m_cancellation = new CancellationTokenSource();

        public MapItemsDisplayOptimizer(GeographicMapCanvas canvas, Dictionary<Guid, IMapObjectView> views, List<IMapObject> staticMapObjects)
        {
            m_canvas = canvas;
            m_views = views;
            m_staticMapObjects = staticMapObjects;
        }

        /// <summary>
        /// Clusters the items when asked, creates their views, hands each view a cluster took to
        /// clusterize with its cluster's view and shows the others. True when the items shown
        /// changed (a full query that removed or clustered views, or added items).
        /// </summary>
        public async Task<bool> AddAndClusterizeItems(IList<IMapObject> items, Action<IEnumerable<IMapObject>> createViews, Action<IMapObjectView, Cluster> clusterize,
            Action<IMapObjectView, IMapObject> showViews, bool enableClustering, bool isAtMaxZoomLevel, bool isFullQuery)
        {
            if (items == null)
            {
                return false;
            }

            CancellationToken token = m_cancellation.Token;
            IList<IMapObject> toShow = items.Concat(m_staticMapObjects.Where(o => !items.Contains(o))).ToList();
            if (enableClustering && !isAtMaxZoomLevel && m_canvas?.MapEngine != null)
            {
                toShow = (await ClusteringHandler.Clusterize(m_canvas.Dispatcher, toShow, m_canvas.MapEngine, token)).ToList();
            }
            token.ThrowIfCancellationRequested();

            createViews(toShow);

            bool changed = false;
            lock (m_views)
            {
                foreach (MOCluster cluster in toShow.OfType<MOCluster>())
                {
                    m_views.TryGetValue(cluster.Guid, out IMapObjectView clusterView);
                    foreach (IMapObject item in cluster.Items)
                    {
                        if (m_views.TryGetValue(item.Guid, out IMapObjectView view))
                        {
                            clusterize(view, clusterView as Cluster);
                            changed = true;
                        }
                    }
                }

                foreach (IMapObject item in toShow)
                {
                    if (m_views.TryGetValue(item.Guid, out IMapObjectView view))
                    {
                        showViews(view, item);
                    }
                }

                if (isFullQuery)
                {
                    var shown = new HashSet<Guid>(toShow.Select(o => o.Guid));
                    changed |= m_views.Keys.Any(id => !shown.Contains(id));
                }
                else
                {
                    changed |= toShow.Count > 0;
                }
            }

            return changed;
        }

        public void Dispose()
        {
            m_cancellation.Cancel();
            m_cancellation.Dispose();
            m_cancellation = new CancellationTokenSource();
        }
    }
}

/*
 * Caches a weighted route graph under a data version tag that comes from a pluggable policy, and
 * lets only one caller rebuild it at a time. GetRouteGraph compares the policy's current tag with
 * the cached version under a lock. If they match, or another caller is already rebuilding, it
 * returns the cached graph with no completion callback. Otherwise it marks a rebuild as pending
 * and returns a request with no graph, whose disposal calls SetRouteGraph to store the caller's
 * graph and version and clear the flag. The custom policy raises its tag on subnet, network route
 * and server change events, while the no-caching policy raises it on every read.
 */
#pragma warning disable 0618
using System;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph.Weight;
using Lantedor.VideoSurveillance.Common.WeightedGraph;

namespace Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph
{
    internal class RouteGraphCache
    {
        protected readonly IRouteGraphCachingPolicy m_routeCachingPolicy;
        /// <summary>
        /// Set from the moment one caller gets a rebuild request until that request is disposed;
        /// meanwhile other callers receive the older graph rather than starting a second rebuild.
        /// </summary>
        protected bool m_RebuildPending;
        protected WeightedGraph<Guid, RouteWeight> m_routeGraph = new WeightedGraph<Guid, RouteWeight>();   // The actual graph
        protected object m_graphAndTagLock = new object();                                                  // Lock for both the graph and tag
        /// <summary>
        /// Both policies shown start their tag at 1 and only count up, so -1 never matches and the
        /// first call always asks for a rebuild.
        /// </summary>
        protected long m_cachedVersion = -1;                                                                // Versioning of the graph 

        public RouteGraphCache(IRouteGraphCachingPolicy routeCachingPolicy)
        {
            m_routeCachingPolicy = routeCachingPolicy;
        }

        public GraphRequest GetRouteGraph()
        {
            var newTag = m_routeCachingPolicy.GetDataVersionTag();
            
            lock (m_graphAndTagLock)
            {
                //Return previously cached graph (or null if there's none) it it is current or being rebuilt.
                if (m_cachedVersion == newTag || m_RebuildPending)
                {
                    return new GraphRequest(null, m_routeGraph,m_cachedVersion);
                }
                //block the caller and make it rebuild.
                m_RebuildPending = true;
                // The request carries newTag, so the built graph is stored under the version read
                // before building; a change made during the build raises the tag and makes the
                // next call rebuild again.
                return new GraphRequest(SetRouteGraph, null, newTag);
            }
        }

        private void SetRouteGraph(WeightedGraph<Guid, RouteWeight> routeGraph, long version)
        {
            var currentVersion = m_routeCachingPolicy.GetDataVersionTag();
            lock (m_graphAndTagLock)
            {
                m_RebuildPending = false;
                // Disposing a rebuild request without setting Graph resets the version to -1 so
                // the next call rebuilds, while the previous graph stays in m_routeGraph.
                if (routeGraph == null)
                {
                    m_cachedVersion = -1;
                    return;
                }
                m_cachedVersion = version;
                m_routeGraph = routeGraph;
            }
        }

        public class GraphRequest : IDisposable
        {
            public WeightedGraph<Guid, RouteWeight> Graph { get; set; }
            public long GraphVersion { get; set; }
            private readonly Action<WeightedGraph<Guid, RouteWeight>, long> m_onCompletion;

            public GraphRequest(Action<WeightedGraph<Guid, RouteWeight>, long> completion, WeightedGraph<Guid, RouteWeight> graph, long version)
            {
                m_onCompletion = completion;
                Graph = graph;
                GraphVersion = version;
            }

            public void Dispose()
            {
                // Only rebuild requests carry a completion, so disposing a cached-graph request
                // does nothing; a rebuilding caller must set Graph before disposing.
                m_onCompletion?.Invoke(Graph,GraphVersion);
            }
        }
    }

    /// <summary>
    /// Custom caching strategy.
    /// </summary>
    internal class RouteGraphCustomCachingPolicy : IRouteGraphCachingPolicy, IDisposable
    {
        private readonly IDataAccess m_dataAccess;
        private long m_dataVersion = 1;

        public RouteGraphCustomCachingPolicy(IDataAccess dataAccess)
        {
            m_dataAccess = dataAccess;
            m_dataVersion = 1;

            // Any of these three change events raises the version tag; Dispose detaches the same
            // handlers.
            dataAccess.Subnet.SubnetsModified += OnSubnetsModified;
            dataAccess.NetworkRoute.NetworkRoutesModified += OnNetworkRoutesModified;
            dataAccess.LantedorServer.LantedorServerModified += OnLantedorServerModified;
        }

        public void Dispose()
        {
            m_dataAccess.Subnet.SubnetsModified -= OnSubnetsModified;
            m_dataAccess.NetworkRoute.NetworkRoutesModified -= OnNetworkRoutesModified;
            m_dataAccess.LantedorServer.LantedorServerModified -= OnLantedorServerModified;
        }

        private void OnLantedorServerModified(object sender, System.EventArgs e)
        {
            // Interlocked keeps the 64-bit increment atomic when events and tag reads run on
            // different threads.
            System.Threading.Interlocked.Increment(ref m_dataVersion);
        }
        private void OnNetworkRoutesModified(object sender, System.EventArgs e)
        {
            System.Threading.Interlocked.Increment(ref m_dataVersion);
        }

        private void OnSubnetsModified(object sender, System.EventArgs e)
        {
            System.Threading.Interlocked.Increment(ref m_dataVersion);
        }

        public long GetDataVersionTag()
        {
            return System.Threading.Interlocked.Read(ref m_dataVersion);
        }

        public IRouteGraphCachingPolicy Clone()
        {
            // The clone subscribes separately to the same events and starts again at version 1.
            return new RouteGraphCustomCachingPolicy(m_dataAccess);
        }
    }

    /// <summary>
    /// This class is used when the Graph Cache isn't needed.
    /// </summary>
    internal class NoCachingPolicy : IRouteGraphCachingPolicy, IDisposable
    {
        private long m_dataVersion = 1;
        public void Dispose()
        {

        }
        public long GetDataVersionTag()
        {
            // Every read returns a new, higher tag, so it never equals the cached version and each
            // call rebuilds unless a rebuild is already pending.
            return System.Threading.Interlocked.Increment(ref m_dataVersion);
        }

        public IRouteGraphCachingPolicy Clone()
        {
            return new NoCachingPolicy();
        }
    }
}
#pragma warning restore 0618

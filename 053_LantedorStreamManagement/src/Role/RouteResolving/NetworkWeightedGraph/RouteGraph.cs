using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph.Weight;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using Lantedor.VideoSurveillance.Common.WeightedGraph;
using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph
{
    /// <summary>
    /// Router used to compute the optimal path in a graph of networks
    /// </summary>
    internal class RouteGraph
    {
        #region Private fields

        /// <summary>
        /// The route graph cache
        /// </summary>
        protected readonly RouteGraphCache m_routeGraphCache;

        private bool m_disposed;

        /// <summary>
        /// The graph last handed to the cache, with the root subnet and forced transport used to build it
        /// </summary>
        private Tuple<WeightedGraph<Guid, RouteWeight>, Guid, NetworkTransports> m_cachedGraphBuild;

        /// <summary>
        /// Lock object
        /// </summary>
        protected object m_lock = new object();

        #endregion

        #region Public properties

        /// <summary>
        /// Logger for this instance
        /// </summary>
        protected IInstanceLogger Logger { get; set; }

        #endregion

        /// <summary>
        /// Context used by GetOptimalPath
        /// </summary>
        public class GraphBuildContext
        {
            #region Public properties

            /// <summary>
            /// All networks contained in the graph
            /// </summary>
            public Dictionary<Guid, RouteGraphNode> CreatedSubnets { get; set; }

            /// <summary>
            /// All route links contained in the graph
            /// </summary>
            public Dictionary<Guid, HashSet<Guid>> CreatedRoutes { get; set; }

            /// <summary>
            /// The root subnet
            /// </summary>
            public Guid RootSubnet { get; set; }

            /// <summary>
            /// The target subnet
            /// </summary>
            public Guid TargetSubnet => StreamRoute.TargetEndPoint.Subnet;

            /// <summary>
            /// The stream route
            /// </summary>
            public StreamRoute StreamRoute { get; set; }

            /// <summary>
            /// All enabled network transports
            /// </summary>
            public NetworkTransports ForcedTransport { get; set; }

            #endregion

            /// <summary>
            /// Context constructor
            /// </summary>
            /// <param name="streamRoute">The stream route</param>
            /// <param name="rootSubnet">The root subnet</param>
            /// <param name="supportedTransport">The supported transports forced for this call</param>
            public GraphBuildContext(StreamRoute streamRoute, Guid rootSubnet, NetworkTransports supportedTransport)
            {
                CreatedSubnets = new Dictionary<Guid, RouteGraphNode>(FairGuidComparer.Default);
                CreatedRoutes = new Dictionary<Guid, HashSet<Guid>>(FairGuidComparer.Default);

                StreamRoute = streamRoute;
                RootSubnet = rootSubnet;
                ForcedTransport = supportedTransport;
            }
        }

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="routeCachingPolicy"></param>
        public RouteGraph(IRouteGraphCachingPolicy routeCachingPolicy)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_routeGraphCache = new RouteGraphCache(routeCachingPolicy);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns the infrastructure optimal path
        /// </summary>
        /// <param name="dataAccess">Data access object</param>
        /// <param name="context">The context needed to build the graph.</param>
        /// <returns></returns>
        public IList<Node<Guid, RouteWeight>> FindOptimalPath(Lantedor.StreamManagement.Role.DataLayer.IDataAccess dataAccess, GraphBuildContext context)
        {
            WeightedGraph<Guid, RouteWeight> graph = null;

            using (var graphRequest = GetRouteGraphFromCache())
            {
                graph = graphRequest.Graph;
                var cachedGraphBuild = m_cachedGraphBuild;
                // A missing graph, or one built for another root subnet or forced transport, is
                // built from this context; otherwise the graph handed back by the cache is used.
                if (graph == null || cachedGraphBuild == null || cachedGraphBuild.Item1 != graph
                    || cachedGraphBuild.Item2 != context.RootSubnet || cachedGraphBuild.Item3 != context.ForcedTransport)
                {
                    // Only a missing graph is a rebuild that the cache keeps.
                    bool cached = graph == null;
                    graph = new WeightedGraph<Guid, RouteWeight>();
                    // Only subnets reachable from the root through stored routes end up in the
                    // graph.
                    BuildGraph(dataAccess, context, context.RootSubnet, graph);
                    if (cached)
                        m_cachedGraphBuild = Tuple.Create(graph, context.RootSubnet, context.ForcedTransport);
                    // Set on the request inside the using block, while the request is still open.
                    graphRequest.Graph = graph;
                }
            }

            var algorithm = new DijkstraAlgorithm<Guid, RouteWeight>(Logger)
            {
                Graph = graph
            };

            // The path runs from the root subnet to the subnet of the stream's target end point.
            return algorithm.FindOptimalPath(context.RootSubnet, context.TargetSubnet);
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Called to dispose the object 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implementation of the recommended code pattern for resource disposal that come with the IDisposable interface and use of the Dispose(Boolean)
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first; only the logger is released.
            if (!m_disposed)
            {
                if (disposing)
                {
                    // dispose all managed resources.
                    Logger.Dispose();
                }

                m_disposed = true;
            }
        }

        #region Private methods

        /// <summary>
        /// Gets the route attempted connection graph from the cache
        /// </summary>
        /// <returns></returns>
        private RouteGraphCache.GraphRequest GetRouteGraphFromCache()
        {
            return m_routeGraphCache.GetRouteGraph();
        }

        /// <summary>
        /// Builds the graph for all networks that are linked together recursively. This could be better rewritten iteratively.
        /// 
        /// </summary>
        /// <param name="dataAccess">Data access object</param>
        /// <param name="context">Context of graph build</param>
        /// <param name="currentSubnet">Current subnet</param>
        /// <param name="graph">Graph being built</param>
        /// <returns></returns>
        private static Node<Guid, RouteWeight> BuildGraph(Lantedor.StreamManagement.Role.DataLayer.IDataAccess dataAccess, GraphBuildContext context, Guid currentSubnet, WeightedGraph<Guid, RouteWeight> graph)
        {
            // Recursion depth grows with the longest chain of not yet visited subnets, one stack
            // frame per subnet.
            RouteGraphNode subnet;
            var createdSubnets = context.CreatedSubnets;
            var createdRoutes = context.CreatedRoutes;
            // A subnet already in the graph is returned as is; this is what stops the recursion on
            // cycles and shared neighbours.
            if (context.CreatedSubnets.TryGetValue(currentSubnet, out subnet))
            {
                return subnet;
            }

            subnet = new RouteGraphNode(currentSubnet);
            graph.AddNodeToGraph(subnet);
            // The node is registered before its routes are walked, so a cycle that leads back here
            // returns this node at the early exit instead of recursing forever.
            createdSubnets[currentSubnet] = subnet;

            foreach (var connectedRoute in dataAccess.NetworkRoute.GetConnectedNetworkRoute(currentSubnet))
            {
                // The neighbour is whichever end of the route is not the current subnet.
                var neighborSubnetGuid = (connectedRoute.SubnetFrom == currentSubnet) ? connectedRoute.SubnetTo : connectedRoute.SubnetFrom;

                // Routes are keyed by their stored SubnetFrom/SubnetTo pair rather than by the
                // side being visited, so a route reached again from its other end is skipped and
                // each route gives at most one edge.
                if (GetOrAddNetworkRoute(createdRoutes, connectedRoute.SubnetFrom, connectedRoute.SubnetTo)) //Make sure not to add twice the same route (Lower more than linear complexity)
                {
                    var neighborSubnet = BuildGraph(dataAccess, context, neighborSubnetGuid, graph);

                    Node<Guid, RouteWeight> subnet1, subnet2;
                    // The edge always runs from the route's SubnetFrom node to its SubnetTo node,
                    // whichever end the walk came from.
                    if (currentSubnet == connectedRoute.SubnetFrom)
                    {
                        subnet1 = subnet;
                        subnet2 = neighborSubnet;
                    }
                    else
                    {
                        subnet1 = neighborSubnet;
                        subnet2 = subnet;
                    }

                    var subnet1DBReference = dataAccess.Subnet.Get(subnet1.Context);
                    var subnet2DBReference = dataAccess.Subnet.Get(subnet2.Context);
                    NetworkTransports transport = GetTransport(connectedRoute, subnet1DBReference, subnet2DBReference, context.ForcedTransport);
                    // Stream filter support and the default network flag of each end feed into the
                    // edge weight, alongside the transport.
                    bool isSubnet1SupportStreamFilter = (dataAccess.LantedorServer.IsAgentSupportedOnSubnet(subnet1.Context, AgentTypes.StreamFilter));
                    bool isSubnet2SupportStreamFilter = (dataAccess.LantedorServer.IsAgentSupportedOnSubnet(subnet2.Context, AgentTypes.StreamFilter));
                    subnet1.AddConnectedNode(subnet2, new RouteGraphWeight(
                            transport,
                            isSubnet1SupportStreamFilter,
                            subnet1DBReference.IsDefaultNetwork,
                            isSubnet2SupportStreamFilter,
                            subnet2DBReference.IsDefaultNetwork));
                }
            }
            return subnet;
        }

        /// <summary>
        /// Gets the dictionnary of the routes, add the route to the dictionnary if needed.
        /// </summary>
        /// <param name="routes"></param>
        /// <param name="subnetFrom"></param>
        /// <param name="subnetTo"></param>
        /// <returns></returns>
        private static bool GetOrAddNetworkRoute(IDictionary<Guid, HashSet<Guid>> routes, Guid subnetFrom, Guid subnetTo)
        {
            HashSet<Guid> hashToTries;
            // The first route seen from a subnet creates its target set holding that one target.
            if (routes.TryGetValue(subnetFrom, out hashToTries))
            {
                if (!hashToTries.Contains(subnetTo))
                {
                    hashToTries.Add(subnetTo);
                    return true;
                }

                // The pair was recorded already, so the caller adds no second edge.
                return false;
            }

            routes.Add(subnetFrom, new HashSet<Guid>() { subnetTo });
            return true;
        }

        private static NetworkTransports GetTransport(NetworkRoute networkRoute, Subnet rootSubnet, Subnet targetSubnet, NetworkTransports forcedTransport)
        {
            // Bitwise AND of the transport flags, so only transports allowed by the route, by both
            // subnets and by the forced set survive. For example, route 0b0011, first subnet
            // 0b0111, second subnet 0b0110 and forced 0b1111 give 0b0010. A result of zero means
            // the link has no transport in common.
            return (NetworkTransports)(byte)(networkRoute.Transport
                                       & rootSubnet.Transport
                                       & targetSubnet.Transport
                                       & (byte)forcedTransport);
        }

        #endregion

        #endregion
    }
}

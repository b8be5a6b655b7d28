/*
 * Picks a server for a stream filter node from the servers on one subnet, trying the options in a
 * fixed order. First the candidate set is narrowed to the node's proxy servers when it lists any.
 * Then it tries the server of the stream owner that feeds the node, then the agent cache (for
 * shareable routes only), and finally the load balancing algorithm. After each step
 * ValidateLantedorServer drops a pick that has zero supported agent types or is reported
 * unavailable, so a later step can choose again. The returned LantedorServerInfo gathers the
 * selection flags, whether a new service is needed, the service id and the cached multicast
 * endpoint. A single lock serialises cache lookups and load balancing calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Web;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role.AgentManagement
{
    /// <summary>
    /// LantedorServerSelector.
    /// </summary>
    internal class LantedorServerSelector
    {
        //============================================================
        // PRIVATE MEMBERS
        //============================================================

        /// <summary>
        /// Data access object.
        /// </summary>
        private readonly IDataAccess m_dataAccess;

        /// <summary>
        /// The m_agent cache
        /// </summary>
        private readonly IAgentCache m_agentCache;

        /// <summary>
        /// The lantedor server availability getter
        /// </summary>
        private readonly ILantedorServerAvailabilityGetter m_lantedorServerAvailabilityGetter;

        /// <summary>
        /// load balancing algorithm to use to select a Lantedor server in case there is no better option
        /// </summary>
        private readonly ILoadBalancingAlgorithm m_loadBalancingAlgorithm;

        /// <summary>
        /// The proxy load balancing algorithm
        /// </summary>
        private readonly ILoadBalancingAlgorithm m_proxyLoadBalancingAlgorithm;

        //============================================================
        // PUBLIC PROPERTIES
        //============================================================
        public IAgentCache AgentCache
        {
            // May be null; GetLantedorServerFromCache checks this and skips the cache lookup.
            get { return m_agentCache; }
        }

        /// <summary>
        /// Gets the load balancing algorithm to use to select a Lantedor server in case there is no better option
        /// </summary>
        public ILoadBalancingAlgorithm LoadBalancingAlgorithm
        {
            get { return m_loadBalancingAlgorithm; }
        }

        /// <summary>
        /// Gets or sets the instance logger.
        /// </summary>
        /// <value>The instance logger.</value>
        public IInstanceLogger Logger { get; set; }

        /// <summary>
        /// Guards both the agent cache lookup and the shared load balancing algorithm, since
        /// SelectBestLantedorServer may run on several threads.
        /// </summary>
        readonly object m_lock = new object();

        //============================================================
        // LIFECYCLE METHODS (CONSTRUCTION & DESTRUCTION)
        //============================================================

        /// <summary>
        /// LantedorServerSelector
        /// </summary>
        public LantedorServerSelector(IDataAccess dataAccess, ILoadBalancingAlgorithm loadBalancingAlgorithm, IAgentCache agentCache, ILantedorServerAvailabilityGetter lantedorServerAvailabilityGetter)
        {           
            Logger = GlobalLogManager.CreateInstanceLogger(this);

            m_dataAccess = dataAccess;
            m_loadBalancingAlgorithm = loadBalancingAlgorithm;
            m_proxyLoadBalancingAlgorithm = loadBalancingAlgorithm.Clone();
            m_agentCache = agentCache;
            m_lantedorServerAvailabilityGetter = lantedorServerAvailabilityGetter;
        }

        //============================================================
        // PUBLIC METHODS
        //============================================================

        /// <summary>
        /// Selects the best Lantedor server.
        /// </summary>
        /// <param name="streamRoute">The stream route.</param>
        /// <param name="subnet">The subnet id.</param>
        /// <param name="streamFilterNode">The stream filter node.</param>
        /// <returns>
        /// LantedorServerInfo
        /// </returns>
        public LantedorServerInfo SelectBestLantedorServer(IStreamRoute streamRoute, Guid subnet, StreamFilterNode streamFilterNode)
        {
            // A new service is assumed; only a cache hit in SelectLantedorServerFromCache clears
            // this flag.
            var info = new LantedorServerInfo {IsNewLantedorService = true};

            // The candidates are keyed by server Id, and the later steps only look servers up in
            // this dictionary; ToDictionary throws if two servers share an Id.
            var availableLantedorServers = GetAvailableLantedorServers(subnet);

            // When the node lists proxy servers, the candidates shrink to those proxies that are
            // also on the subnet, which can leave none, and the reason becomes Proxy.
            availableLantedorServers = SelectLantedorServersForProxyServers(info, streamFilterNode, availableLantedorServers);
            SelectLantedorServerClosestToSource(info, streamFilterNode, availableLantedorServers);

            if(info.LantedorServer != null)
            {
                // A closest-to-source server that fails validation is dropped, and the cache and
                // load balancing choose as when there is none.
                ValidateLantedorServer(info);
            }

            // For a shareable route the cache is read even when a server is already chosen; in
            // that case it only records the cached id and service id and, on a match, marks the
            // result as a cache hit.
            if(streamRoute.IsShareableRoute)
            {
                SelectLantedorServerFromCache(info, streamFilterNode, availableLantedorServers);
                ValidateLantedorServer(info);
            }
            // Example: a route that is not shareable, with no proxies and no connected stream
            // owner, reaches this point with no server; the LoadBalancing flag is set even if the
            // algorithm returns Guid.Empty and LantedorServer stays null.
            if(info.LantedorServer == null)
            {
                SelectLantedorServerFromLoadBalancing(info, subnet, availableLantedorServers);
                ValidateLantedorServer(info);
            }

            // A service id coming from the cache takes precedence; otherwise one is derived from
            // the node's outputted stream.
            ExtractLantedorServiceId(info, streamFilterNode);

            return info;
        }

        private Dictionary<Guid, LantedorServer> GetAvailableLantedorServers(Guid subnet)
        {
            return m_dataAccess.LantedorServer.GetLantedorServersOnSubnet(subnet).ToDictionary(o => o.Id);
        }

        /// <summary>
        /// An empty service id left by the cache, and not only a missing one, is replaced by the
        /// URL-encoded string form of the outputted fusion stream.
        /// </summary>
        private static void ExtractLantedorServiceId(LantedorServerInfo info, StreamFilterNode streamFilterNode)
        {
            //Extract LantedorServiceId
            if(string.IsNullOrEmpty(info.LantedorServiceId))
            {
                info.LantedorServiceId = HttpUtility.UrlEncode(streamFilterNode.OutputtedFusionStream.ToString());
            }
        }

        /// <summary>
        /// Returns the stream owner only for a redirector node with exactly one input whose root is
        /// a stream source that is not federated and whose master owner is on the node's subnet;
        /// every other case returns null.
        /// </summary>
        private StreamOwner GetConnectedStreamOwner(StreamFilterNode streamFilterNode)
        {
            //Only handle Proxy servers connected to a source
            if(streamFilterNode is StreamRedirectorNode && streamFilterNode.Inputs.Count == 1)
            {
                StreamRouteNode streamRouteNode = streamFilterNode.Inputs[0].Root.Node;
                if(streamRouteNode.Type == StreamRouteNodeType.StreamSource)
                {
                    var streamSourceNode = (StreamSourceNode) streamRouteNode;
                    if(streamSourceNode.IsFederatedStream)
                        return null;

                    // The owner's subnet is looked up through the stream source data by the master
                    // owner id, then compared with the node's subnet.
                    Guid streamOwnerSubnet = m_dataAccess.StreamSource.GetSubnet(streamSourceNode.MasterStreamOwner.OwnerId);

                    //Evaluate the Lantedor server only if the MasterStreamOwner of the StreamSourceNode is connected to the StreamFilterNode.
                    if(streamFilterNode.Subnet == streamOwnerSubnet)
                    {
                        return m_dataAccess.StreamOwner.Get(streamSourceNode.MasterStreamOwner.OwnerId);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The outputs start as a null server, an empty service id and an Any:0 endpoint, and they
        /// keep these values when there is no cache or no cached agent. When the cached agent's
        /// server is not among the candidates, the server stays null while the service id and
        /// endpoint still come from the cache.
        /// </summary>
        private void GetLantedorServerFromCache(StreamFilterNode streamFilterNode, Dictionary<Guid, LantedorServer> availableServers, out LantedorServer lantedorServer, out string lantedorServiceId, out IPEndPoint multicastEndPoint)
        {
            lantedorServer = null;
            lantedorServiceId = string.Empty;
            multicastEndPoint = new IPEndPoint(IPAddress.Any, 0);
            
            lock(m_lock) // redirection cache is not thread safe
            {
                if(AgentCache == null)
                    return;

                StreamFilterAgent streamFilterAgent;
                if(!AgentCache.TryGetAgent(streamFilterNode.OutputtedFusionStream.ToString(), streamFilterNode.Subnet, out streamFilterAgent))
                    return;

                multicastEndPoint = streamFilterAgent.MulticastEndPoint;
                lantedorServiceId = streamFilterAgent.LantedorServiceId;
                // TryGetValue leaves the server null when the cached agent's server was filtered
                // out, for example by the proxy restriction or a subnet change.
                availableServers.TryGetValue(streamFilterAgent.LantedorServer, out lantedorServer);
            }
        }

        /// <summary>
        /// Returns null when there is no owner or when the owner's server is not one of the
        /// candidates.
        /// </summary>
        private static LantedorServer GetLantedorServerFromStreamOwner(StreamOwner connectedStreamOwner, Dictionary<Guid, LantedorServer> availableServers)
        {
            LantedorServer server = null;
            if(connectedStreamOwner != null)
            {
                availableServers.TryGetValue(connectedStreamOwner.LantedorServer, out server);
            }
            return server;
        }

        private void SelectLantedorServerClosestToSource(LantedorServerInfo info, StreamFilterNode streamFilterNode, Dictionary<Guid, LantedorServer> availableServers)
        {
            StreamOwner connectedStreamOwner = GetConnectedStreamOwner(streamFilterNode);
            if(connectedStreamOwner == null)
                return;

            // This overwrites LantedorServer even when the lookup fails, and the ClosestToSource
            // flag is added only on success.
            info.LantedorServer = GetLantedorServerFromStreamOwner(connectedStreamOwner, availableServers);
            if(info.LantedorServer != null)
            {
                info.SelectionReason |= LantedorServerInfo.Selection.ClosestToSource;
            }
        }

        private Dictionary<Guid, LantedorServer> SelectLantedorServersForProxyServers(LantedorServerInfo info, StreamFilterNode streamFilterNode, Dictionary<Guid, LantedorServer> availableServers)
        {
            // The cast lets LINQ Any run over the ProxyServers collection.
            if(!((IEnumerable<Guid>)streamFilterNode.ProxyServers).Any())
                return availableServers;

            var servers = new Dictionary<Guid, LantedorServer>();
            foreach (Guid streamFilterAgentId in streamFilterNode.ProxyServers)
            {
                LantedorServer o;
                if (availableServers.TryGetValue(streamFilterAgentId, out o))
                {
                    // The dictionary lookup is by server Id, so proxy ids that are not on the
                    // subnet are simply skipped.
                    servers[o.Id] = o;
                }
            }

            // This is a plain assignment, not a flag union; it runs first, while the reason is
            // still None.
            info.SelectionReason = LantedorServerInfo.Selection.Proxy;
            return servers;
        }

        private void SelectLantedorServerFromCache(LantedorServerInfo info, StreamFilterNode streamFilterNode, Dictionary<Guid, LantedorServer> availableServers)
        {
            // try to find the best Lantedor server

            string lantedorServiceId;

            LantedorServer server;
            IPEndPoint multicastEndPoint;

            GetLantedorServerFromCache(streamFilterNode, availableServers, out server, out lantedorServiceId, out multicastEndPoint);
            // The endpoint is always overwritten, either with the cached agent's endpoint or with
            // the Any:0 default.
            info.MulticastEndPoint = multicastEndPoint;
            
            if(info.LantedorServer == null)
            {
                // When nothing was chosen yet, the cached server is taken only if it exists among
                // the candidates, is reported available and sits on the node's own subnet.
                if(server == null || !m_lantedorServerAvailabilityGetter.IsAvailable(server.Id) || server.Subnet != streamFilterNode.Subnet)
                {
                    info.LantedorServer = null;
                    return;
                }
                info.SelectionReason |= LantedorServerInfo.Selection.Cache;
                info.LantedorServer = server;
                info.LantedorServiceId = lantedorServiceId;
                info.IsNewLantedorService = false;
            }
            else
            {
                // With a server already chosen, the cached server id and service id are recorded;
                // the result counts as a cache hit, reusing the service, only when the cached
                // server is the chosen one.
                info.CachedLantedorServerId = server == null ? Guid.Empty : server.Id;
                info.LantedorServiceId = lantedorServiceId;

                if (info.CachedLantedorServerId == info.LantedorServer.Id) //Client Wishes satisfied the best by cached result
                {
                    info.SelectionReason |= LantedorServerInfo.Selection.Cache;
                    info.IsNewLantedorService = false;
                }
            }
        }

        private void SelectLantedorServerFromLoadBalancing(LantedorServerInfo info, Guid subnet, Dictionary<Guid, LantedorServer> availableServers)
        {
            // The flag is set before the algorithm runs, so it is present even when no server
            // comes back.
            info.SelectionReason |= LantedorServerInfo.Selection.LoadBalancing;

            lock (m_lock)
            {
                // The algorithm gets only the candidate ids and returns Guid.Empty when it picks
                // none; the shared lock keeps concurrent selections from calling it at the same
                // time.
                var lantedorServerId = LoadBalancingAlgorithm.SelectBestLantedorServer(subnet, availableServers.Keys.ToList());

                if (lantedorServerId != Guid.Empty)
                {
                    // The indexer expects the returned id to be one of the keys that were passed
                    // in.
                    info.LantedorServer = availableServers[lantedorServerId];
                }
            }
        }

        /// <summary>
        /// A null server counts as valid, so calling this after a step that chose nothing leaves
        /// the result unchanged.
        /// </summary>
        private bool ValidateLantedorServer(LantedorServerInfo info)
        {
            if (info.LantedorServer == null)
                return true;

            if (info.LantedorServer.SupportedAgentTypes == 0 ||
                !m_lantedorServerAvailabilityGetter.IsAvailable(info.LantedorServer.Id))
            {
                info.LantedorServer = null;
                return false;
            }
            return true;
        }
    }
}

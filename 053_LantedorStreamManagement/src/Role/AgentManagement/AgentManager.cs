/*
 * Sets up, reuses and stops stream-filter agents on media servers for stream routes, and serves
 * debug commands that report on them. SetupRouteAsync orders a route's nodes so that inputs come
 * first and picks a server for each filter node through LantedorServerSelector. It then runs
 * SetupNodeAsync on each node in turn; each node resolves its inputs through GetRedirectInfo,
 * which returns source or upstream-filter endpoints together with certificates and tokens. The
 * selected-server dictionary, keyed by node id, is the state these calls share, and it must be
 * filled in input-first order. Agent-cache, controller and configuration events lead to agent
 * stops, availability notices and agent updates.
 */
namespace Lantedor.StreamManagement.Role.AgentManagement
{
    #region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Network;
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Diagnostics;
using Lantedor.StreamManagement.Role.EventArgs;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.StreamManagement.Role.MulticastManagement;
using Lantedor.StreamManagement.Role.RouteResolving;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using Lantedor.StreamManagement.StreamingStatus;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.VideoSurveillance.DataModel.Claims;
#endregion

    /// <summary>
    /// Implements both the agent-manager and agent-configuration-provider contracts. Each instance
    /// takes ownership of the server controller given to its constructor and disposes it in
    /// Dispose.
    /// </summary>
    internal class AgentManager : IAgentManager, IAgentConfigurationProvider
    {
        #region Fields

        /// <summary>
        /// Turns server ids, stream-locator ids and stream-source paths into entities. Server
        /// lookups for stopping agents, status and availability notices go through it.
        /// </summary>
        private readonly IDataAccess m_dataAccess;
        /// <summary>
        /// Supplies per-server and per-stream-owner certificates, the role certificate and role id
        /// used to sign tokens, and federation tokens. It also raises the server-update event that
        /// is forwarded to agents.
        /// </summary>
        private readonly IStaticConfigurationProvider m_staticConfigurationProvider;
        /// <summary>
        /// Hands out and takes back IPv4 multicast endpoints. Its start address's port is reused
        /// for randomly generated IPv6 groups.
        /// </summary>
        private readonly IMulticastAddressManager m_multicastAddressManager;
        /// <summary>
        /// Read once from the application configuration in the constructor. When false,
        /// InvalidateLantedorServerAvailability returns early, so neither availability notices nor
        /// failed setups raise LantedorServerUpdated.
        /// </summary>
        private readonly bool m_lantedorServerAvailabilityUpdateEnabled;
        /// <summary>
        /// Holds references to the constructor arguments rather than to the properties below.
        /// </summary>
        private readonly LantedorServerSelector m_lantedorServerSelector;
        /// <summary>
        /// Set at the end of Dispose(bool) so that a repeated Dispose call does nothing.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Not readonly because Dispose sets it to null. OnLantedorServerUpdated checks it for
        /// null, while the other members call it directly.
        /// </summary>
        private ILantedorServerController m_lantedorServerController;

        #endregion Fields
        #region Properties

        /// <inheritdoc/>
        public IAgentCache AgentCache { get; set; }

        /// <inheritdoc/>
        public ILoadBalancingAlgorithm LoadBalancingAlgorithm { get; set; }

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        public IInstanceLogger Logger { get; set; }

        #endregion Properties
        #region Events

        /// <inheritdoc/>
        public event System.EventHandler<EntityUpdatedEventArgs<LantedorServer>> LantedorServerUpdated;

        #endregion Events
        #region Constructor / Destructor

        /// <summary>
        /// Wires the instance to three event sources: the controller's availability notice, the
        /// cache's agent-location changes and the configuration provider's server updates.
        /// Dispose(bool) removes all three.
        /// </summary>
        public AgentManager(ILantedorServerController lantedorServerController, IDataAccess dataAccess, ILoadBalancingAlgorithm loadBalancingAlgorithm, IAgentCache agentCache, IMulticastAddressManager multicastAddressManager, IStaticConfigurationProvider staticConfigurationProvider, bool forceSecureComm)
    {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_lantedorServerController = lantedorServerController;
            m_lantedorServerController.LantedorServersAvailable += OnLantedorServersAvailable;

            m_dataAccess = dataAccess;
            m_multicastAddressManager = multicastAddressManager;
            m_staticConfigurationProvider = staticConfigurationProvider;
            m_forceSecureComm = forceSecureComm;
            AgentCache = agentCache;
            LoadBalancingAlgorithm = loadBalancingAlgorithm;
            // The selector gets the constructor arguments, so later assignments to the AgentCache
            // or LoadBalancingAlgorithm properties do not change how servers are selected.
            m_lantedorServerSelector = new LantedorServerSelector(dataAccess, loadBalancingAlgorithm, agentCache, m_lantedorServerController);

            var appConfig = ApplicationConfiguration.Instance;
            // Captured once here, so later changes to the application configuration are not seen
            // by this instance.
            m_lantedorServerAvailabilityUpdateEnabled = appConfig.IsLantedorServerAvailabilityUpdateEnabled;

            AgentCache.AgentLocationModified += OnAgentLocationModified;
            m_staticConfigurationProvider.LantedorServerUpdated += OnLantedorServerUpdated;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated disposal a no-op.
            if (!m_disposed)
            {
                // Event unsubscription and controller disposal run only on explicit disposal. The
                // controller given to the constructor is disposed here, so callers must not keep
                // using it afterwards.
                if (disposing)
                {
                    AgentCache.AgentLocationModified -= OnAgentLocationModified;
                    if (m_staticConfigurationProvider != null)
                    {
                        m_staticConfigurationProvider.LantedorServerUpdated -= OnLantedorServerUpdated;
                    }

                    if (m_lantedorServerController != null)
                    {
                        m_lantedorServerController.LantedorServersAvailable -= OnLantedorServersAvailable;

                        m_lantedorServerController.Dispose();
                        // Cleared so that OnLantedorServerUpdated ignores configuration updates
                        // that arrive after disposal.
                        m_lantedorServerController = null;
                    }
                }

                // The logger is released whether disposing is true or false.
                if (Logger != null)
                {
                    Logger.Dispose();
                    Logger = null;
                }

                m_disposed = true;
            }
        }
        #endregion Constructor / Destructor

        #region Methods

        #region Methods: Event Handlers

        /// <summary>
        /// Called when [agent location modified].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AgentLocationModifiedEventArgs" /> instance containing the event data.</param>
        private void OnAgentLocationModified(object sender, AgentLocationModifiedEventArgs e)
        {
            // When the cache moves an agent to another server, the agent on the old server is
            // stopped asynchronously, with EndStopAgent as the completion callback. If data access
            // has no server for the old id, BeginStopAgent returns null and only the status event
            // below is recorded.
            BeginStopAgent(e.OldLantedorServer, e.LantedorServiceId, EndStopAgent, null);

            // Records the move from the old server to the new one for this service in the
            // media-router status.
            MediaRouterStatus.AddStopRedirectionEvent(e.OldLantedorServer, e.NewLantedorServer, e.LantedorServiceId);
        }

        /// <summary>
        /// Called when [lantedor servers initialized].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="LantedorServerAvailableEventArgs" /> instance containing the event data.</param>
        private void OnLantedorServersAvailable(object sender, LantedorServerAvailableEventArgs e)
        {
            // Invalidate server pings
            foreach (var lantedorServerId in e.LantedorServers)
            {
                // Each server reported as available raises LantedorServerUpdated for itself, but
                // only when availability updates are enabled.
                InvalidateLantedorServerAvailability(lantedorServerId);
            }
        }

        private void OnLantedorServerUpdated(object sender, EntityUpdatedEventArgs<LantedorServer> e)
        {
            // After Dispose the controller is null, so configuration updates are dropped.
            if(m_lantedorServerController == null)
            {
                return;
            }

            foreach(var lantedorServer in e.Configs)
            {
                // Null entries in the update list are skipped. Every other server configuration is
                // pushed to the controller, and the result of UpdateAgentAsync is not observed
                // here.
                if (lantedorServer != null)
                {
                    m_lantedorServerController.UpdateAgentAsync(lantedorServer);
                }
            }
        }

        #endregion Methods: Event Handlers

        /// <summary>
        /// Begins to stop the agent.
        /// </summary>
        /// <param name="lantedorServerId">The lantedor server id.</param>
        /// <param name="lantedorServiceId">The lantedor service id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public IAsyncResult BeginStopAgent(Guid lantedorServerId, string lantedorServiceId, AsyncCallback callback, object context)
        {
            // Resolves the server id through data access first. When no server matches, null is
            // returned and the callback is never invoked, so callers must handle a null
            // IAsyncResult.
            var server = m_dataAccess.LantedorServer.Get(lantedorServerId);
            if (server != null)
            {
                return m_lantedorServerController.BeginStopAgent(server, lantedorServiceId, callback, context);
            }
            return null;
        }

        /// <summary>
        /// Ends the async stop operation of the agent.
        /// </summary>
        /// <param name="ar">The ar.</param>
        public void EndStopAgent(IAsyncResult ar)
        {
            // Hands the IAsyncResult from BeginStopAgent back to the controller.
            // OnAgentLocationModified uses this method as its completion callback.
            m_lantedorServerController.EndStopAgent(ar);
        }

        /// <summary>
        /// Assigned only in the constructor. When true, filter endpoints carry their server's
        /// certificate, local sources carry the stream owner's certificate, and the flag is passed
        /// to each agent initialization.
        /// </summary>
        private bool m_forceSecureComm;

        /// <summary>
        /// Gets the best transport.
        /// </summary>
        /// <param name="transport">The transport.</param>
        /// <returns></returns>
        public NetworkTransports GetBestTransport(NetworkTransports transport)
        {
            // Preference order is multicast, then TCP, then UDP. For example, Tcp|Udp gives Tcp,
            // Multicast|Tcp gives Multicast, and both None and plain Udp fall through to Udp.
            if ((transport & NetworkTransports.Multicast) != 0 )
            {
                return NetworkTransports.Multicast;
            }

            if ((transport & NetworkTransports.Tcp) != 0)
            {
                return NetworkTransports.Tcp;
            }

            return NetworkTransports.Udp;
        }

        /// <summary>
        /// Gets the redirect information asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="inSubRoute">The in route.</param>
        /// <param name="requestedTransport">The requested transport.</param>
        /// <param name="selectedLantedorServers">The selected lantedor servers.</param>
        /// <param name="rootServerId">Root server ID</param>
        /// <returns></returns>
        public IEnumerator<IContinuation> GetRedirectInfo(IStreamRouteRequest request, StreamSubRoute inSubRoute, NetworkTransports requestedTransport,
                                                          IDictionary<Guid, LantedorServer> selectedLantedorServers, Guid rootServerId)
        {
            // These defaults are returned for any root node that is neither a filter nor a source:
            // empty endpoints and locators, a null stream uri, empty credentials and MinValue
            // validity.
            IEnumerable<EndPoint> endPoints = new List<EndPoint>();
            IEnumerable<Guid> streamLocators = new List<Guid>();
            // Set only below for a source root, so a filter root returns a null uri.
            IFusionStreamUri fusionStreamUri = null;

            string userInfo = string.Empty;
            string certificate = string.Empty;
            string token = string.Empty;
            DateTime validity = DateTime.MinValue;

            // Starts from the global flag. Only a source root replaces it with the value resolved
            // for that source.
            bool secureComm = m_forceSecureComm;

            NetworkTransports supportedTransport = inSubRoute.ComputedTransport;
            // The requested transport is used only when it is set and all of its bits are in the
            // computed set. Example: a computed Tcp|Udp with a requested Udp gives Udp, while a
            // requested Multicast against the same set keeps Tcp|Udp.
            if (!requestedTransport.Equals(NetworkTransports.None) && inSubRoute.ComputedTransport.HasFlag(requestedTransport))
            {
                supportedTransport = requestedTransport;
            }

            // The root is the upstream end of this sub-route, and the target is the node that
            // consumes it.
            StreamRouteNode routeNode = inSubRoute.Root.Node;
            StreamRouteNode targetNode = inSubRoute.Target.Node;

            // This will be populated and used by the archiver to serve the correct content in the Key Frame Bypass case.
            Guid streamOwner = Guid.Empty;
            // A filter root must already have its server in selectedLantedorServers. The
            // input-first setup order in SetupRouteAsync guarantees this.
            if (routeNode is StreamFilterNode)
            {
                // Root node is a filter node (either a sinker or a Redirector)
                endPoints = GetRedirectAddressesForStreamFilter((StreamFilterNode)routeNode, selectedLantedorServers, rootServerId, out certificate, out token, out validity);
                // If we're at the root of redirection and we have a stream derived from a live stream that has been on the data
                // path between client and device for less than the backtop size (2.5s or 5s by default in Mediarouter.exe.config)
                // then it will have its properties inherited from the LiveStream (eg. SecureComm=true in a mixed mode system).
                if (rootServerId == Guid.Empty)
                {
                    // With an empty rootServerId the filter issues no token, so the request's own
                    // token and validity are used instead.
                    token = request.SecurityToken;
                    validity = request.SecurityTokenValidity;
                }
            }
            else if (routeNode is StreamSourceNode)
            {
                StreamRedirectorNode thisAsRedirector = targetNode as StreamRedirectorNode; // If this is a CheckStreamNode that is inside a redirector we should update the IO version of the the redirector.
                if (thisAsRedirector != null)
                {
                    // Records on the redirector the version of the source that feeds it.
                    thisAsRedirector.InputVersion = routeNode.Version;
                }

                var streamSource = (StreamSourceNode)routeNode;

                // Need the uris of the replicas/local archiver for a stream source
                var cc = Callflow.CreateContinuation(GetRedirectAddressesForStreamSource(streamSource, rootServerId, request));
                // Resolving a source may wait on a federation token request, so it runs as a
                // nested continuation. EndContinuation is called after it resumes and before
                // Result is read.
                yield return cc;
                cc.EndContinuation();

                // All credentials and the secure flag now come from the source lookup, replacing
                // the global defaults set above.
                StreamSourceRedirectInfo redirectInfo = (StreamSourceRedirectInfo)cc.Result;
                endPoints = redirectInfo.RedirectAddresses;
                streamLocators = redirectInfo.StreamLocators;
                userInfo = redirectInfo.UserInfo;
                certificate = redirectInfo.Certificate;
                token = redirectInfo.SecurityToken;
                validity = redirectInfo.SecurityTokenValidity;
                secureComm = redirectInfo.SecureComm;

                if (request.FusionStreamUri.IsFederatedStream)
                {
                    // For a federated request the request's owner is carried into the output uri,
                    // and the token resolved for the source is kept.
                    streamOwner = request.StreamOwner;
                }
                else if (rootServerId == Guid.Empty)
                {
                    // This node is the root node of the redirection chain
                    // It's a leaf in the redirection chain
                    // The PUSH has a token, but the PULL doesn't contain one!
                    // The stream locator haven't any token.
                    // We need to copy the original token of the request for the user to be ableto connect to the hardware device.
                    token = request.SecurityToken;
                    validity = request.SecurityTokenValidity;
                }
            }

            // Construct the correct output uri, for streams the choice is Source/Dynamic path so IFusionStreamUri type is constant for redirection.
            if (routeNode is StreamSourceNode)
            {
                // Rebuilds the source's outputted uri with StreamOwner set. streamOwner keeps its
                // initial value unless the request is federated.
                var streamSource = (StreamSourceNode)routeNode;
                fusionStreamUri = streamSource.OutputtedFusionStream;
                var modifed = FusionStreamUriBuilder.Create(fusionStreamUri);
                modifed.QueryBuilder.StreamOwner = streamOwner;
                fusionStreamUri = modifed.Build();
            }

            // Returned through CallFlowReturn, the result convention every continuation method
            // here uses. It carries both node versions and the subnet of the whole route's target
            // endpoint, not the subnet of this sub-route's target.
            yield return new CallFlowReturn(new RedirectionInfo(fusionStreamUri, endPoints, supportedTransport, streamLocators, userInfo, certificate, token, validity, secureComm)
            {
                TargetVersion = targetNode.Version,
                SourceVersion = routeNode.Version,
                ConsumerSubnet = routeNode.StreamRoute.TargetEndPoint.Subnet
            });
        }

        /// <summary>
        /// Gets the XML status.
        /// </summary>
        /// <returns>The XML for the status.</returns>
        public string GetXmlStatus()
        {
            // The status covers every server known to data access. The debug commands below
            // deserialize this XML into AgentStatus.
            return m_lantedorServerController.GetXmlStatus(m_dataAccess.LantedorServer.GetAll());
        }

        /// <summary>
        /// Initialize multiple servers.
        /// </summary>
        /// <param name="lantedorServers">The list of lantedor servers.</param>
        public void InitializeServers(IEnumerable<LantedorServer> lantedorServers)
        {
            // Passes the servers to the controller unchanged.
            m_lantedorServerController.InitializeServers(lantedorServers);
        }

        /// <summary>
        /// Runs in two passes. First each filter node gets a server choice, plus the server's
        /// version when one was found. Then the nodes are set up one at a time in input-first
        /// order. A node with no server is not rejected in the first pass; SetupNodeAsync throws
        /// for it. On success the result is the node-id-to-server dictionary.
        /// </summary>
        public IEnumerator<IContinuation> SetupRouteAsync(IStreamRouteRequest streamRouteRequest, IStreamRoute streamRoute)
        {
            var nodes = new List<StreamRouteNode>();
            // This is a post-order walk from the target endpoint, so every node comes after all of
            // its inputs. That order is required: resolving a filter input needs the upstream
            // filter's server to be in selectedLantedorServers already.
            GetOrderedNodesFromRoute(streamRoute.TargetEndPoint, nodes);
            // Shared by every SetupNodeAsync and GetRedirectInfo call for this route. A node's
            // entry is added only after its agent was created or an existing server was reused.
            var selectedLantedorServers = new Dictionary<Guid, LantedorServer>();

            foreach (var streamFilterNode in nodes.OfType<StreamFilterNode>())
            {
                // Selection uses the whole route and the node's own subnet. The result is stored
                // on the node, where SetupNodeAsync reads it.
                var lantedorServerInfo = m_lantedorServerSelector.SelectBestLantedorServer(streamRoute, streamFilterNode.Subnet, streamFilterNode);
                streamFilterNode.LantedorServerInfo = lantedorServerInfo;
                if (lantedorServerInfo.LantedorServer != null)
                {
                    streamFilterNode.Version = new Version(lantedorServerInfo.LantedorServer.Version);
                }
            }

            foreach (var streamFilterNode in nodes.OfType<StreamFilterNode>())
            {
                // Each node waits for the one before it. This is what makes upstream servers
                // present in the dictionary when a later node resolves its inputs.
                var result = Callflow.CreateContinuation(SetupNodeAsync(streamRouteRequest, streamRoute, streamFilterNode, selectedLantedorServers));
                yield return result;
                result.EndContinuation();

                // When a node reports false, the caller receives a null result instead of the
                // dictionary.
                if (!(bool)result.Result)
                {
                    yield return new CallFlowReturn(null);
                }
            }

            yield return new CallFlowReturn(selectedLantedorServers);
        }

        

        /// <summary>
        /// Stops the agent asynchronously.
        /// </summary>
        /// <param name="agentIds">The agent ids.</param>
        public void StopAgents(IEnumerable<Guid> agentIds)
        {
            // Each id is mapped through data access, and the resulting list, in the same order,
            // goes to the controller in a single call.
            var lantedorServers = agentIds.Select(id => m_dataAccess.LantedorServer.Get(id)).ToList();
            m_lantedorServerController.StopAgents(lantedorServers);
        }

        /// <summary>
        /// Extracts the end points.
        /// </summary>
        /// <param name="selectedLantedorServer">The selected lantedor server.</param>
        /// <param name="unresolvedAddresses">The unresolved addresses.</param>
        /// <returns></returns>
        private static IEnumerable<EndPoint> ExtractEndPoints(LantedorServer selectedLantedorServer, IEnumerable<string> unresolvedAddresses)
        {
            var endPoints = new List<EndPoint>();
            foreach (var unresolvedAddress in unresolvedAddresses)
            {
                string host;
                int port;
                EndPointHelper.SplitAddress(unresolvedAddress, out host, out port);

                IPAddress ipAddress;
                // A literal IP address gives an IPEndPoint. Any other host text is kept as a
                // DnsEndPoint, to be resolved later.
                if (IPAddress.TryParse(host, out ipAddress))
                {
                    endPoints.Add(new IPEndPoint(ipAddress, selectedLantedorServer.RtspPort));
                }
                else
                {
                    endPoints.Add(new DnsEndPoint(host, selectedLantedorServer.RtspPort));
                }
            }

            return endPoints;
        }

        /// <summary>
        ///     Extracts the nodes (transcoder/redirector) in the right order for initialization.
        /// </summary>
        /// <param name="currentNode">The node.</param>
        /// <param name="nodes">Ordered list of nodes by inputs.</param>
        private static void GetOrderedNodesFromRoute(StreamRouteNode currentNode, List<StreamRouteNode> nodes)
        {
            // Example: a target T fed by redirector R, which is fed by source S, yields [S, R, T].
            // No visited set is kept, so a node reached through two inputs is appended once for
            // each path.
            foreach (var input in currentNode.Inputs.Values)
            {
                GetOrderedNodesFromRoute(input.Root.Node, nodes);
            }
            nodes.Add(currentNode);
        }

        /// <summary>
        /// Gets the redirect addresses for stream filter.
        /// </summary>
        /// <param name="routeNode">The route node.</param>
        /// <param name="selectedLantedorServers">The selected lantedor servers.</param>
        /// <param name="rootServerId">Root server id</param>
        /// <param name="certificate">The certificate.</param>
        /// <param name="securityToken">The security token.</param>
        /// <param name="validity">The validity.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">selectedLantedorServers was not filled correctly</exception>
        /// <exception cref="System.IndexOutOfRangeException">StreamRouteNode has  + routeNode.Outputs.Count +  outputs instead of 1.</exception>
        /// <exception cref="InvalidCastException">FilteringInfo redirection strategies have a wrong type.</exception>
        private IEnumerable<EndPoint> GetRedirectAddressesForStreamFilter(StreamFilterNode routeNode,
                                                                          IDictionary<Guid, LantedorServer> selectedLantedorServers, 
                                                                          Guid rootServerId,
                                                                          out string certificate,
                                                                          out string securityToken,
                                                                          out DateTime validity)
        {
            // The out values default to empty strings and MinValue, so callers get defined values
            // when secure communication is off or no token is issued.
            certificate = string.Empty;
            securityToken = string.Empty;
            validity = DateTime.MinValue;

            LantedorServer selectedLantedorServer;
            // This filter's own server must already be recorded, which the input-first setup order
            // provides.
            if (!selectedLantedorServers.TryGetValue(routeNode.Id, out selectedLantedorServer))
            {
                throw new InvalidOperationException("selectedLantedorServers was not filled correctly");
            }

            // Only single-output filters are handled, because the address choice depends on that
            // one consumer's subnet and its private-address setting.
            if (routeNode.Outputs.Count != 1)
            {
                throw new IndexOutOfRangeException("StreamRouteNode has " + routeNode.Outputs.Count + " outputs instead of 1.");
            }

            // The certificate is the selected server's. A redirector token is issued only toward a
            // downstream root server: it is signed with the role certificate, bound to the root
            // server's Base64 certificate and names the selected server, and its validity comes
            // back through the out parameter.
            if (m_forceSecureComm)
            {
                certificate = m_staticConfigurationProvider.GetLantedorServerCertificate(selectedLantedorServer.Id);
                if(rootServerId != Guid.Empty)
                {
                    string rootServerCertificate = m_staticConfigurationProvider.GetLantedorServerCertificate(rootServerId);
                    securityToken = MediaRedirectorToken.IssueToken(m_staticConfigurationProvider.RoleCertificate, m_staticConfigurationProvider.RoleId, rootServerId,
                        new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(rootServerCertificate)), selectedLantedorServer.Id, out validity);
                }
            }

            // See if we have available redirection to serve this stream
            var endPoints = selectedLantedorServer.GetRedirectionStrategyEndPoints(routeNode.Outputs[0].Target.Node.Subnet,
                routeNode.Outputs[0].UsePrivateAddress,
                routeNode.OutputtedFusionStream);

            // Redirection-strategy endpoints for the consumer's subnet and stream, when there are
            // any, take precedence over the server's own addresses.
            if (endPoints.Count > 0)
            {
                return endPoints;
            }

            var unresolvedAddresses = selectedLantedorServer.GetUnresolvedAddresses(routeNode.Outputs[0].Target.Node.Subnet,
                                                                                   routeNode.Outputs[0].UsePrivateAddress);
            // A null or empty address list is reported as an InvalidCastException that names the
            // server and its public and private addresses.
            if (unresolvedAddresses == null || unresolvedAddresses.Count() == 0)
            {
                throw new InvalidCastException(string.Format("LantedorServer '{0}' has invalid public IP address : Public Endpoint {1} Private Addresses '{2}'", selectedLantedorServer.Id, selectedLantedorServer.PublicAddress, string.Join(",", selectedLantedorServer.PrivateAddresses)));
            }

            // Every fallback endpoint uses the server's RTSP port, whatever port the address text
            // held.
            return ExtractEndPoints(selectedLantedorServer, unresolvedAddresses);
        }

        /// <summary>
        /// Gets the root node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        private static StreamRouteNode GetRootNode(StreamRouteNode node)
        {
            // Only the input under key 0 is followed, and only one level up; a node with no inputs
            // is its own root. SetupNodeAsync uses the root's subnet to choose which of the
            // server's addresses apply.
            var rootNode = node;
            if (node.Inputs.Count > 0)
            {
                rootNode = node.Inputs[0].Root.Node;
            }

            return rootNode;
        }


        /// <summary>
        /// Gets the inputs.
        /// </summary>
        /// <param name="streamRouteRequest">The stream route request.</param>
        /// <param name="selectedLantedorServers">The selected lantedor servers.</param>
        /// <param name="streamFilterNode">The stream filter node.</param>
        /// <param name="lantedorServer">The lantedor server.</param>
        private IEnumerator<IContinuation> GetInputs(IStreamRouteRequest streamRouteRequest,
                                                     Dictionary<Guid, LantedorServer> selectedLantedorServers,
                                                     StreamFilterNode streamFilterNode,
                                                     LantedorServer lantedorServer)
        {
            // The keys match the filter's input keys, so each redirect info stays tied to its
            // input slot.
            var inputs = new Dictionary<int, IRedirectorInputInfo>();
            foreach (var input in streamFilterNode.FilterInputs)
            {
                var redirectionInput = new RedirectorInputInfo();

                // NetworkTransports.None keeps each input's computed transport. Passing this
                // filter's server id as rootServerId makes upstream filters and sources issue
                // tokens addressed to this server.
                var result = Callflow.CreateContinuation(GetRedirectInfo(
                    streamRouteRequest, 
                    streamFilterNode.Inputs[input.Key],
                    NetworkTransports.None, 
                    selectedLantedorServers,
                    lantedorServer.Id));
                yield return result;
                result.EndContinuation();

                var redirectionInfo = (RedirectionInfo)result.Result;

                // For a redirector the versions are copied from its neighbours. With several
                // inputs, the last input processed sets InputVersion, and OutputVersion always
                // comes from the first output's target.
                var redirectorFilterNode = streamFilterNode as StreamRedirectorNode;
                if (redirectorFilterNode != null)
                {
                    redirectorFilterNode.OutputVersion = redirectorFilterNode.Outputs[0].Target.Node.Version;
                    redirectorFilterNode.InputVersion = redirectorFilterNode.Inputs[input.Key].Root.Node.Version;
                }

                redirectionInput.FusionStreamUri = redirectionInfo.FusionStreamUri;
                // Example: an input computed as Tcp|Udp is fed over TCP, and one whose set
                // includes Multicast is fed over multicast.
                redirectionInput.Transport = GetBestTransport(redirectionInfo.NetworkTransports); ;
                redirectionInput.MulticastAddress = redirectionInfo.MulticastEndPoint;

                // Credentials produced by GetRedirectInfo are passed on to the agent unchanged.
                redirectionInput.SecurityToken = redirectionInfo.SecurityToken;
                redirectionInput.SecurityTokenValidity = redirectionInfo.SecurityTokenValidity;
                redirectionInput.Certificate = redirectionInfo.Certificate;
                inputs.Add(input.Key, redirectionInput);
            }

            yield return new CallFlowReturn(inputs);
        }

        /// <summary>
        /// Gets the multicast address.
        /// </summary>
        /// <param name="streamFilterNode">The stream filter node.</param>
        /// <param name="addressFamily">The address family.</param>
        /// <param name="cachedMulticastEndPoint">The cached multicast end point.</param>
        /// <param name="isFederatedStream">A boolean indicating if the output stream is federated (exportable)</param>
        /// <param name="wasAddressReserved">true if a new address was reserved</param>
        /// <returns></returns>
        private IPEndPoint GetMulticastAddress(StreamRouteNode streamFilterNode, AddressFamily addressFamily,
                                               IPEndPoint cachedMulticastEndPoint, bool isFederatedStream, out bool wasAddressReserved)
        {
            // wasAddressReserved is true only when a new IPv4 group was taken from the address
            // manager. The caller must then deallocate that group if setup fails.
            wasAddressReserved = false;
            // IPv6 groups are generated at random on the configured start port and are never
            // reserved, so there is nothing to release for them.
            if (addressFamily == AddressFamily.InterNetworkV6)
            {
                int multicastPort = m_multicastAddressManager.StartMulticastAddress.Port;
                return new IPEndPoint(MulticastAddressManager.GenerateRandomMulticastIPv6(), multicastPort);
            }

            if (isFederatedStream)
            {
                // A cached endpoint is reused when it has a real address and a positive port.
                // Otherwise exactly one free IPv4 group is reserved.
                if (!cachedMulticastEndPoint.Address.Equals(IPAddress.Any) && cachedMulticastEndPoint.Port > 0)
                {
                    return cachedMulticastEndPoint;
                }

                wasAddressReserved = true;
                return m_multicastAddressManager.GetFreeMulticastAddresses(1, AddressFamily.InterNetwork).First();
            }
            else if (streamFilterNode is StreamFilterNode)
            {
                // Filters other than redirectors get no multicast address.
                if (!(streamFilterNode is StreamRedirectorNode))
                {
                    return null;
                }

                // A redirector takes the multicast address of the node feeding its input under key
                // 0, recursing through chained redirectors. Example: redirector R fed by source S
                // returns S.MulticastAddress.
                var streamSubRoute = streamFilterNode.Inputs[0];
                return GetMulticastAddress(streamSubRoute.Root.Node, addressFamily, cachedMulticastEndPoint, isFederatedStream, out wasAddressReserved);
            }
            else if (streamFilterNode is StreamSourceNode)
            {
                return ((StreamSourceNode)streamFilterNode).MulticastAddress;
            }

            // Nodes of any other kind get no multicast address.
            return null;
        }

        /// <summary>
        /// Gets the redirect addresses for stream source.
        /// </summary>
        /// <param name="streamSourceNode">The stream source node.</param>
        /// <param name="rootServerId">Root server id</param>
        /// <param name="request">The stream route request.</param>
        private IEnumerator<IContinuation> GetRedirectAddressesForStreamSource(StreamSourceNode streamSourceNode, Guid rootServerId, IStreamRouteRequest request)
        {
            // Starts from empty defaults. The federated branch fills it from the first stream
            // locator and a federation token; the local branch fills it from the master stream
            // owner's RTSP addresses.
            var info = new StreamSourceRedirectInfo();

            if (streamSourceNode.IsFederatedStream)
            {
                // We will only need the redirect addresses of the first replica requested.
                // Other replicas are for fallback timeout purposes only, the redirect for those
                // will take place on correct timeout behavior (retry, fallback).
                Guid firstReplica = streamSourceNode.StreamLocatorIds.First();
                // With no locator ids, First() above throws before this lookup runs.
                var replicaLocator = m_dataAccess.StreamLocator.Get(firstReplica);
                info.RedirectAddresses = replicaLocator.AllEndPoints.ToList();
                info.UserInfo = replicaLocator.UserInfo;
                // The first locator is left out of this list because its endpoints are already the
                // redirect addresses.
                info.StreamLocators = streamSourceNode.StreamLocatorIds.Skip(1).ToList();
                info.SecureComm = replicaLocator.SecureCommunication;

                // Certificate and token are filled only for secure locators. Otherwise both stay
                // empty and SecureComm stays false.
                if (replicaLocator.SecureCommunication)
                {
                    info.Certificate = replicaLocator.Certificate;

                    // PTZ agent streams are flagged so that both the federation token request and
                    // the token kind chosen below match that media type.
                    bool isPtzAgent = (request.FusionStreamUri.Path.MediaType == StreamingType.AgentPtz);
                    var result = Callflow.CreateContinuation(m_staticConfigurationProvider.GetFederationSecurityToken(replicaLocator.Id, request.OriginalAuthorizedEntity, isPtzAgent));
                    yield return result;
                    result.EndContinuation();

                    // The response is queried for the original authorized entity. A missing result
                    // or any error description ends with an InvalidTokenException for the source.
                    var accessResult = ((Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims.EntityAccessTokenResponse)result.Result).GetResult(request.OriginalAuthorizedEntity);

                    if (accessResult != null && accessResult.ErrorDescription == null)
                    {
                        string federationToken = accessResult.Token;
                        // The token kind is chosen in order. With a downstream root server it is a
                        // full-privileged token bound to that server's certificate; otherwise a
                        // PTZ token or a client token for the requestor. All kinds are signed with
                        // the role certificate and role id.
                        if (rootServerId != Guid.Empty)
                        {
                            string rootServerCertificate = m_staticConfigurationProvider.GetLantedorServerCertificate(rootServerId);

                            info.SecurityToken = MediaAccessTokenDescriptor.CreateFullPrivilegedFederatedToken(federationToken, request.OriginalAuthorizedEntity,
                                accessResult.ValidityStart, accessResult.ValidityEnd, rootServerId,
                                new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(rootServerCertificate)),
                                m_staticConfigurationProvider.RoleCertificate,
                                m_staticConfigurationProvider.RoleId);
                        }
                        else if(isPtzAgent)
                        {
                            info.SecurityToken = PtzStreamAccessTokenDescriptor.CreateFederatedToken(request.RequestorIdentity, federationToken, accessResult.ValidityStart, accessResult.ValidityEnd,
                                m_staticConfigurationProvider.RoleCertificate,
                                m_staticConfigurationProvider.RoleId);
                        }
                        else
                        {
                            //No proof descriptor is needed here
                            info.SecurityToken = MediaAccessTokenDescriptor.CreateClientFederatedToken(federationToken, request.OriginalAuthorizedEntity,
                                                            accessResult.ValidityStart, accessResult.ValidityEnd, request.RequestorIdentity,
                                                            m_staticConfigurationProvider.RoleCertificate,
                                                            m_staticConfigurationProvider.RoleId);
                        }

                        // The validity is the end of the federation access window.
                        info.SecurityTokenValidity = accessResult.ValidityEnd;
                    }
                    else
                    {
                        throw new InvalidTokenException(streamSourceNode.Source, accessResult?.ErrorDescription);
                    }
                }
            }
            else
            {
                // Normal DVA

                if (!streamSourceNode.StreamOwnersRtspAddresses.ContainsKey(streamSourceNode.MasterStreamOwner.OwnerId))
                {
                    // The master owner must have RTSP addresses listed. Otherwise the source fails
                    // with StreamOwnerNotFoundException.
                    throw new StreamOwnerNotFoundException(streamSourceNode.Source, streamSourceNode.MasterStreamOwner.OwnerId);
                }

                // The IPEndPoints are upcast to EndPoint to fit the info's list type.
                info.RedirectAddresses = streamSourceNode.StreamOwnersRtspAddresses[streamSourceNode.MasterStreamOwner.OwnerId].Select<IPEndPoint, EndPoint>(o => o).ToList();

                // Local sources follow the global secure flag. The certificate is the stream
                // owner's, and a token is issued only toward a downstream root server, naming the
                // owner as its target.
                info.SecureComm = m_forceSecureComm;
                if (m_forceSecureComm)
                {
                    info.Certificate = m_staticConfigurationProvider.GetStreamOwnerCertificate(streamSourceNode.MasterStreamOwner.OwnerId);
                    
                    if (rootServerId != Guid.Empty)
                    {
                        string rootServerCertificate = m_staticConfigurationProvider.GetLantedorServerCertificate(rootServerId);
                        info.SecurityToken = MediaRedirectorToken.IssueToken(m_staticConfigurationProvider.RoleCertificate, m_staticConfigurationProvider.RoleId, rootServerId,
                        new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(rootServerCertificate)), streamSourceNode.MasterStreamOwner.OwnerId, out DateTime validity);
                        info.SecurityTokenValidity = validity;
                    }
                }
            }

            yield return new CallFlowReturn(info);
        }

        /// <summary>
        /// Raises the <see cref="E:LantedorServerUpdated" /> event.
        /// </summary>
        /// <param name="lantedorServer">The lantedor server.</param>
        private void RaiseLantedorServerUpdated(LantedorServer lantedorServer)
        {
            // The handler is copied to a local before the null check, so an unsubscription between
            // the check and the call cannot make it null. The single server is wrapped in a
            // one-item list.
            var eventHandler = LantedorServerUpdated;
            if (eventHandler != null)
            {
                eventHandler(this, new EntityUpdatedEventArgs<LantedorServer>(new List<LantedorServer>
                    {
                        lantedorServer,
                    }));
            }
        }

        /// <summary>
        /// Saves the lantedor service to cache.
        /// </summary>
        /// <param name="streamRoute">Route associated to this node.</param>
        /// <param name="streamFilterNode">The stream filter node.</param>
        /// <param name="lantedorServer">The lantedor server.</param>
        /// <param name="lantedorServiceId">The lantedor service id.</param>
        /// <param name="notifyCacheUpdated">Whether to notify about cache update.</param>
        /// <param name="multicastAddress">Multicast endpoint.</param>
        private void SaveLantedorServiceToCache(IStreamRoute streamRoute, StreamFilterNode streamFilterNode,
                                               LantedorServer lantedorServer, string lantedorServiceId, bool notifyCacheUpdated,
                                               IPEndPoint multicastAddress)
        {
            // Only shareable routes are written to the cache, keyed by the outputted stream uri
            // text and the filter's subnet, together with the server, the service id and the
            // multicast endpoint.
            if (AgentCache != null && streamRoute.IsShareableRoute) // Route is not a Player/Archiver
            {
                AgentCache.UpdateAgent(streamFilterNode.OutputtedFusionStream.ToString(),
                                       streamFilterNode.Subnet,
                                       lantedorServer.Id,
                                       lantedorServiceId,
                                       notifyCacheUpdated,
                                       multicastAddress);
            }
        }

        /// <summary>
        /// Invalidates the lantedor availability.
        /// </summary>
        /// <param name="lantedorServerId">Lantedor Server that returned error</param>
        private void InvalidateLantedorServerAvailability(Guid lantedorServerId)
        {
            // thread safe!
            if (!m_lantedorServerAvailabilityUpdateEnabled)
            {
                // When availability updates are disabled, neither failed setups nor availability
                // notices raise LantedorServerUpdated.
                return;
            }

            // The server is looked up again from data access and raised as updated. Both failed
            // agent setups and availability notices reach this point.
            LantedorServer failingLantedorServer = m_dataAccess.LantedorServer.Get(lantedorServerId);

            // Update the Event query.
            RaiseLantedorServerUpdated(failingLantedorServer);
        }

        /// <summary>
        /// Sets up one filter node's agent. If a server already chosen for another node matches, it
        /// is reused; otherwise the method resolves inputs, picks a multicast endpoint, creates the
        /// agent and records its status. On success it stores the server and may update the cache.
        /// It yields true or false through CallFlowReturn, and it throws when no server was
        /// selected.
        /// </summary>
        private IEnumerator<IContinuation> SetupNodeAsync(IStreamRouteRequest streamRouteRequest, IStreamRoute streamRoute, StreamFilterNode streamFilterNode,
                                                              Dictionary<Guid, LantedorServer> selectedLantedorServers)
        {
            var lantedorServerInfo = streamFilterNode.LantedorServerInfo;

            // Matches by server id among servers already recorded for earlier nodes of this route.
            // Example: if redirector R1 was placed on server A and this node's selection is also
            // A, this node is mapped to A without creating another agent.
            var alreadyCreatedLantedorServer = selectedLantedorServers.Values.FirstOrDefault(server => server != null && lantedorServerInfo != null && lantedorServerInfo.LantedorServer != null && server.Id == lantedorServerInfo.LantedorServer.Id);
            if (alreadyCreatedLantedorServer != null)
            {
                selectedLantedorServers[streamFilterNode.Id] = alreadyCreatedLantedorServer;

                Logger.TraceInformation("SetupNodeAsync => LantedorServer already initialized for route: {0}", lantedorServerInfo);

                yield return new CallFlowReturn(true); // Agent is already setup!!!
            }

            Logger.TraceInformation("SetupNodeAsync => LantedorServer selection: {0}", lantedorServerInfo);
            var lantedorServer = lantedorServerInfo.LantedorServer;

            // No server in the subnet fails the node with LantedorServerUnavailableException.
            if (lantedorServer == null)
            {
                throw new LantedorServerUnavailableException("Cannot find a valid lantedor server in subnet " + streamFilterNode.Subnet);
            }

            // Initialize agents for each redirector with its inputs...
            var inputsResult = Callflow.CreateContinuation(GetInputs(streamRouteRequest, selectedLantedorServers, streamFilterNode, lantedorServer));
            // Inputs are resolved before the agent is created, because the agent needs each
            // input's uri, transport and credentials.
            yield return inputsResult;
            inputsResult.EndContinuation();

            var inputs = (Dictionary<int, IRedirectorInputInfo>)inputsResult.Result;

            StreamRouteNode rootNode = GetRootNode(streamFilterNode);
            // The server's addresses are taken in the subnet of the node that feeds this filter.
            // The first address's family decides between IPv4 and IPv6 multicast below.
            List<IPAddress> addresses = lantedorServer.GetAddresses(rootNode.Subnet).ToList();

            if(Logger != null)
            {
                Logger.TraceDebug("Initializing stream filter agent -> LantedorServer id='{0}', LantedorServer addresses='{1}', LantedorServer rtsp port='{2}', Outputted stream='{3}', MulticastEndPoint'{4}'",
                lantedorServerInfo.LantedorServiceId, string.Join(",", addresses), lantedorServer.RtspPort,
                streamFilterNode.OutputtedFusionStream, lantedorServerInfo.MulticastEndPoint);
            }

            bool wasAddressReserved = false;

            // For multicast, We must reuse multicast address if the stream is shared.
            IPEndPoint multicastAddress;

            // A RedirectorFilterNode shouldn't have multicast address if it doesn't allow multicast (ShareableRoute did)
            if (streamRoute.IsShareableRoute)
            {
                // The multicast endpoint cached at selection time is offered for reuse. For a
                // federated request a fresh IPv4 group may be reserved instead.
                multicastAddress = GetMulticastAddress(streamFilterNode, addresses.First().AddressFamily,
                                                            lantedorServerInfo.MulticastEndPoint, streamRouteRequest.FusionStreamUri.IsFederatedStream,
                                                            out wasAddressReserved);
            }
            else
            {

                // Non-shareable routes get IPAddress.None with port 0 as their multicast endpoint.
                multicastAddress = new IPEndPoint(IPAddress.None, 0);
            }
           
            // The agent is created with the node's selected service id, the chosen multicast
            // endpoint, the resolved inputs, the global secure flag and the request's stream uri
            // text.
            var initAgentResult =
                Callflow.CreateContinuation(m_lantedorServerController.InitializeAgentAsync(
                    lantedorServer, lantedorServerInfo.LantedorServiceId, streamFilterNode,
                    multicastAddress, inputs, m_forceSecureComm, streamRouteRequest.FusionStreamUri.ToString()));
            yield return initAgentResult;
            initAgentResult.EndContinuation();

            var result = (IAgentCreationStatus)initAgentResult.Result;

            if (Logger != null)
            {
                Logger.TraceDebug("Completed Initializing stream filter agent -> IsSucceeded ='{0}', ErrorDescritption='{1}'",
                result.IsSucceeded, result.ErrorDescritption);
            }

            // Send agent creation with redirection inputs
            streamRouteRequest.Status.AddAgentSetupStatus(lantedorServerInfo, result, streamFilterNode, inputs);

            // On failure, LantedorServerUpdated is raised (when availability updates are enabled),
            // and the group is released only if this call reserved it. A reused cached group stays
            // allocated.
            if (!result.IsSucceeded)
            {
                // Track unavailability of servers
                InvalidateLantedorServerAvailability(lantedorServer.Id);

                if (wasAddressReserved)
                {
                    // New address failed to allocate due to some error.
                    m_multicastAddressManager.Deallocate(multicastAddress.ObjectToList());
                }

                // False lets SetupRouteAsync report the failure to its caller as a null result.
                yield return new CallFlowReturn(false);
            }

            // Recorded only after success, so later nodes' input resolution and the reuse check
            // above see only servers whose agents were set up.
            selectedLantedorServers[streamFilterNode.Id] = lantedorServer;

            // The cache is updated when the service is new or its multicast endpoint differs from
            // the one cached at selection. Servers chosen as closest to the source are never
            // cached, so the notify argument below always evaluates to true.
            if (lantedorServerInfo.IsNewLantedorService || !lantedorServerInfo.MulticastEndPoint.Equals(multicastAddress))
            {
                if (lantedorServerInfo.SelectionReason != LantedorServerInfo.Selection.ClosestToSource)
                {
                    SaveLantedorServiceToCache(streamRoute, streamFilterNode, lantedorServer, lantedorServerInfo.LantedorServiceId,
                                          lantedorServerInfo.SelectionReason != LantedorServerInfo.Selection.ClosestToSource, multicastAddress);
                }
            }

            yield return new CallFlowReturn(true);
        }
        #region Commands: Debug

        /// <summary>
        /// Pings all worker threads of all redirectors.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "PingAllRedirectorThreads", Description = "Pings the worker thread of all redirectors.")]
        internal void PingAllRedirectorThreads()
        {
            // For each redirector in the deserialized controller status, writes its service id,
            // addresses, port and worker-thread status.
            var output = DebugMethodContext.Output;
            var statusXml = GetXmlStatus();
            AgentStatus statuses = AgentStatus.Deserialize(statusXml);
            foreach (RedirectorStatus redirectorStatus in statuses.Redirectors)
            {
                output.AppendFormat("Redirector [Id={0}, IP={1}, Port={2}]\r\n", redirectorStatus.LantedorServiceId, redirectorStatus.LantedorServerStatus.Addresses, redirectorStatus.LantedorServerStatus.Port);
                output.AppendFormat("\tWorkerThread: {0}\r\n", redirectorStatus.ThreadStatus);
            }
        }

        /// <summary>
        /// Shows the redirection statistics.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod]
        internal void ShowRedirectionStatistics()
        {
            // Statistics only; ShowRedirectionGraph adds the route graph.
            RedirectionStatistics(false);
        }

        /// <summary>
        /// Shows the redirection graph.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod]
        internal void ShowRedirectionGraph()
        {
            RedirectionStatistics(true);
        }

        /// <summary>
        /// Builds its report from the controller's XML status. Archiver sessions are grouped by the
        /// host of the feeding redirector's input uri, and each session's redirector chain is
        /// rendered. Only streams with at least one client output are counted, and they are printed
        /// only when printRoutes is true.
        /// </summary>
        internal void RedirectionStatistics(bool printRoutes)
        {
            var output = DebugMethodContext.Output;
            StringBuilder routes = new StringBuilder();
            string statusXml = GetXmlStatus();
            AgentStatus agentStatus = AgentStatus.Deserialize(statusXml);

            int redirection = 0;
            int playback = 0;
            int federated = 0;
            int ptz = 0;

            int video = 0;
            int audio = 0;
            int encryption = 0;
            int other = 0;

            if (printRoutes)
            {
                output.AppendFormat("-- Active redirections ----------------------------\r\n\r\n");
                output.Append("[A] - Archiver   {IP}:{RtspPort}\r\n");
                output.Append("[S] - Stream     {Name} [Optional:Federated] [Streaming Mode] [Streaming Type]\r\n");
                output.Append("[R] - Redirector {MachineName}:{RtspPort}/{RtpPort} [{Transport}, {RtspSession}, {localRtspPort}, {localRtpPort}]\r\n");
                output.Append("[C] - Client     {IP} [{Transport}, {RtspSession}, {localRtspEndPoint}, {localRtpEndPoint}]\r\n\r\n");
            }

            // With no archiver sessions, nothing else is written, not even the statistics section.
            var archiverSessions = agentStatus.GetArchiverSessions();
            if (!archiverSessions.Any())
            {
                output.AppendFormat("No redirection found!");
                return;
            }

            // Keyed by host text, so archivers come out sorted by that text under the default
            // string comparer.
            var archiverIps = new SortedDictionary<string, List<string>>();
            foreach (string archiverSession in archiverSessions)
            {
                var redirectorNode = agentStatus.GetRedirectorFromInputSession(archiverSession);
                // The key is the Host part of the input uri, which may include a port; ParseHost
                // splits it later.
                var uri = FusionStreamUriBuilder.Create(redirectorNode.StreamInputStatus.Uri).Build().Host;
                List<string> inputSessions;
                if (archiverIps.TryGetValue(uri, out inputSessions))
                {
                    inputSessions.Add(archiverSession);
                }
                else
                {
                    archiverIps.Add(uri, new List<string> { archiverSession });
                }
            }

            foreach (var archiverIp in archiverIps)
            {
                StringBuilder archiver = new StringBuilder();
                // 554 is the standard RTSP port, used when the host text has no port.
                var rtspEndpoint = ParseHost(archiverIp.Key, 554);
                archiver.AppendFormat("[A] - " + rtspEndpoint.Host + ":" + rtspEndpoint.Port + Environment.NewLine);

                bool hasValidStreamExported = false;
                foreach (string archiverOutputSession in archiverIp.Value)
                {
                    StringBuilder sb = new StringBuilder();
                    var root = agentStatus.GetRedirectorChainFromOutputSession(archiverOutputSession);

                    var fusionUri = FusionStreamUriBuilder.Create(root.Status.StreamInputStatus.Uri).Build();
                    // A stream source found in local data gives its SDP title. Otherwise the
                    // stream is shown by its path and marked as federated.
                    var streamSource = m_dataAccess.StreamSource.Get(fusionUri.Path);

                    string streamName;
                    if (streamSource != null)
                    {
                        var sdp = Net.Streaming.Sdp.SessionDescriptor.Parse(streamSource.Sdp);
                        // The title of the first media section in the SDP is used as the display
                        // name.
                        streamName = "'" + sdp.Media[0].Title + "'";
                    }
                    else
                    {
                        streamName = "'" + fusionUri.Path.Uri() + "' [Federated]";
                    }

                    sb.AppendFormat("\t[S] - " + streamName + string.Format(" [{0}] [{1}]", fusionUri.Path.StreamingMode, Sentinel.Common.Config.Enumerations.StreamingType.FriendlyName(fusionUri.Path.MediaType)) + Environment.NewLine);
                    // Indentation 2 puts redirector lines two tabs in, under the archiver and
                    // stream lines.
                    bool streamActive = DisplayRedirectorGraph(sb, root, 2);
                    sb.AppendLine(); // display space between streams

                    // Streams whose chain has no client output anywhere are neither printed nor
                    // counted.
                    if (streamActive)
                    {
                        hasValidStreamExported = true;
                        archiver.Append(sb);
                        // Fusion mode counts as federated, and any mode other than fusion,
                        // playback or PTZ counts as live.
                        switch (fusionUri.Path.StreamingMode)
                        {
                            case StreamingMode.Fusion:
                                federated++;
                                break;

                            case StreamingMode.PlayBack:
                                playback++;
                                break;

                            case StreamingMode.Ptz:
                                ptz++;
                                break;

                            default:
                                redirection++;
                                break;
                        }

                        if (fusionUri.Path.MediaType == Sentinel.Common.Config.Enumerations.StreamingType.Video)
                        {
                            video++;
                        }
                        else if (fusionUri.Path.MediaType == Sentinel.Common.Config.Enumerations.StreamingType.AudioIn)
                        {
                            audio++;
                        }
                        else if (fusionUri.Path.MediaType == Sentinel.Common.Config.Enumerations.StreamingType.EncryptionKey)
                        {
                            encryption++;
                        }
                        else
                        {
                            other++;
                        }
                    }
                }

                archiver.AppendLine();
                // An archiver block is printed only when at least one of its streams is active.
                if (hasValidStreamExported && printRoutes)
                {
                    routes.Append(archiver);
                }
            }

            output.AppendFormat("-- Global statistics ------------------------------\r\n\r\n");
            output.AppendLine(string.Format("By stream mode: {0}", ptz));
            output.AppendLine(string.Format("  Live streams: {0}", redirection));
            output.AppendLine(string.Format("  Playback streams: {0}", playback));
            output.AppendLine(string.Format("  Fusion streams: {0}", federated));
            output.AppendLine(string.Format("  Ptz streams: {0}\r\n", ptz));

            output.AppendLine(string.Format("By stream Type: {0}", ptz));
            output.AppendLine(string.Format("  Video streams: {0}", video));
            output.AppendLine(string.Format("  Audio streams: {0}", audio));
            output.AppendLine(string.Format("  Encryption streams: {0}", encryption));
            output.AppendLine(string.Format("  Other streams: {0}\r\n", other));

            // The total is the sum of the mode counters; each active stream adds to exactly one of
            // them.
            output.AppendLine(string.Format("Total streams: {0}\r\n", redirection + playback + federated + ptz));

            output.AppendFormat("---------------------------------------------------\r\n\r\n");

            if (printRoutes)
            {
                output.Append(routes);
                output.AppendFormat("\r\n---------------------------------------------------");
            }
        }

        /// <summary>
        /// Writes the node into a private builder and copies it to output only if this node or a
        /// descendant has a client output, then returns that flag to the parent. Inactive branches
        /// therefore leave no lines. Example: indentation 2 gives a redirector line with two tabs
        /// and client lines with three.
        /// </summary>
        private static bool DisplayRedirectorGraph(StringBuilder output, RedirectorStatusNode node, int indentation)
        {
            StringBuilder routes = new StringBuilder();
            string indentationText = String.Empty.PadLeft(indentation, '\t');
            routes.AppendFormat("{0}[R] - {1}:{2}/{3} [{4}, {5}, {6}, {7}]\r\n",
                indentationText, 
                node.Status.MachineName, 
                node.Status.RtspPort, 
                node.Status.RtpPort, 
                node.Status.StreamInputStatus.NetworkInputStatus.NetworkTransport, 
                node.Status.StreamInputStatus.NetworkInputStatus.Session,
                node.Status.StreamInputStatus.NetworkInputStatus.LocalIpEndPoint?.Port.ToString() ?? "unknown", 
                node.Status.StreamInputStatus.NetworkInputStatus.LocalRtpIpEndPoint?.Port.ToString() ?? "no rtp");

            var validOutputs = false;
            // Client outputs are those whose session is not the input session of any child.
            // Outputs that feed a child appear through that child instead. The query is evaluated
            // lazily when it is enumerated below.
            var activeOutputs = node.Status.StreamOutputStatus.NetworkOutptuts.Where(
                o => node.Children.Find(x => x.Status.StreamInputStatus.NetworkInputStatus.Session == o.Session) == null);

            foreach (var child in node.Children)
            {
                // Children are rendered first, one level deeper, so their lines come before this
                // node's client lines.
                if (DisplayRedirectorGraph(routes, child, indentation + 1))
                {
                    validOutputs = true;
                }
            }

            indentationText += "\t";

            foreach (var output2 in activeOutputs)
            {
                validOutputs = true;
                routes.AppendFormat("{0}[C] - {1} [{2}, {3}, {4}, {5}]\r\n",
                    indentationText, output2.RemoteEndPoint.Address, output2.NetworkTransport, 
                    output2.Session, output2.RemoteEndPoint.Port, output2.RemoteRtpEndPoint?.Port ?? 0);
            }

            if (validOutputs)
            {
                output.Append(routes);
            }

            return validOutputs;
        }

        private static DnsEndPoint ParseHost(string host, int defaultPort)
        {
            var hostfields = host.Split(new[] { ':' });
            var port = defaultPort;
            if (hostfields.Length == 2)
            {
                port = int.Parse(hostfields[1]);
            }

            return new DnsEndPoint(hostfields[0], port);
        }

        /// <summary>
        /// Displays the redirection status.
        /// </summary>
        /// <param name="output">The output.</param>
        /// <param name="xml">if set to <c>true</c> [XML].</param>
        public void Status(StringBuilder output, bool xml)
        {
            output.AppendLine(" Redirection Status -----------------------------------");
            output.AppendLine();
            // Any failure while fetching or deserializing the status is written into the output
            // instead of being thrown. The closing lines are written in every case.
            try
            {
                AgentStatus status = AgentStatus.Deserialize(GetXmlStatus());
                // Readable XML is built even when plain-text output is requested.
                string xmlString = Lantedor.StreamManagement.Agent.AgentStatusManager.GetAgentStatusReadableXml(status);
                if (xml)
                {
                    output.AppendLine(xmlString);
                }
                else
                {
                    output.AppendLine(status.ToString(false));
                }
            }
            catch (Exception ex)
            {
                output.AppendFormat(" *** ERROR : {0}\r\n", ex);
            }
            finally
            {
                output.AppendLine();
            }
            output.AppendLine("-------------------------------------------------------");
        }

        /// <summary>
        /// Shows the status of the stream filter agents.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "RedirectionStatus", Description = "Displays the status of the redirection.")]
        public void Status()
        {
            var output = DebugMethodContext.Output;

            Status(output, false);
        }

        /// <summary>
        /// Stops the specified stream filter agent.
        /// </summary>
        /// <param name="lantedorServerId">Informations regarding the server where the agent is</param>
        /// <param name="lantedorServiceId">Informations regarding the agent identification</param>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "StopAgent", Description = "Stop specified redirector agent.")]
        public void StopAgent(string lantedorServerId, string lantedorServiceId)
        {
            var output = DebugMethodContext.Output; 
            
            Guid serverId;
            // Invalid GUID text is reported, and nothing is stopped.
            if (!Guid.TryParse(lantedorServerId, out serverId))
            {
                output.AppendLine("You must provide a valid Guid representing the LantedorServerId");
                return;
            }

            // The message is written from the completion callback, so it appears only once the
            // controller completes the stop. An unknown server id makes BeginStopAgent return
            // null, and no message is written.
            BeginStopAgent(serverId, lantedorServiceId, (ar) => 
            {
                EndStopAgent(ar);
                output.AppendLine("Agent found and stopped!"); 
                return; 
            }, null);
        }

        /// <summary>
        /// Stops and destroy all stream filter agents.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "StopAllAgents", Description = "Stop and destroy all redirection agents")]
        public void StopAllAgents()
        {
            var output = DebugMethodContext.Output;
            output.AppendLine(" Agent Status -----------------------------------");
            output.AppendLine();
            try
            {
                // Agents on every known server are stopped in a single controller call.
                var hostServers = m_dataAccess.LantedorServer.GetAll();

                //Stop the agents servers only (do not remove the configuration, on restart they will be redeployed)
                m_lantedorServerController.StopAgents(hostServers);

                // Lines are written only after StopAgents returns. If it throws, they are skipped
                // and the exception is printed instead.
                foreach (var hostServer in hostServers)
                {
                    output.AppendFormat("Agents on '{0}' were stopped\r\n", hostServer.PrivateAddresses);
                }
            }
            catch (Exception ex)
            {
                output.AppendFormat(" *** ERROR : {0}\r\n", ex);
            }
            finally
            {
                output.AppendLine();
            }
            output.AppendLine("-------------------------------------------------------");
        }

        /// <summary>
        /// Shows the status of the redirection agents.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod(DisplayName = "AgentStatus", Description = "Displays the status of the stream filter agents.")]
        public void XmlStatus()
        {
            var output = DebugMethodContext.Output;

            Status(output, true);
        }

        #endregion Commands: Debug

        #endregion Methods

        #region Nested Classes

        /// <summary>
        /// Per-input settings handed to the agent; GetInputs fills one for each filter input.
        /// </summary>
        internal class RedirectorInputInfo : IRedirectorInputInfo
        {
            public IPEndPoint MulticastAddress { get; set; }
            public IFusionStreamUri FusionStreamUri { get; set; }
            public NetworkTransports Transport { get; set; }

            public string SecurityToken { get; set; }
            public DateTime SecurityTokenValidity { get; set; }
            public string Certificate { get; set; }
        }

        /// <summary>
        /// Result of resolving a stream source's redirect addresses. GetRedirectInfo receives the
        /// constructor's defaults for any field the resolving branch leaves unset, such as the
        /// token fields when secure communication is off.
        /// </summary>
        internal class StreamSourceRedirectInfo
        {
            public StreamSourceRedirectInfo()
            {
                RedirectAddresses = new List<EndPoint>();
                StreamLocators = new List<Guid>();
                UserInfo = String.Empty;
                SecurityToken = String.Empty;
                SecurityTokenValidity = DateTime.MinValue;
                Certificate = string.Empty;
                SecureComm = false;
            }

            public List<EndPoint> RedirectAddresses { get; set; }
            public List<Guid> StreamLocators { get; set; }
            public string UserInfo { get; set; }

            public string SecurityToken { get; set; }
            public DateTime SecurityTokenValidity { get; set; }
            public string Certificate { get; set; }
            public bool SecureComm { get; set; }
        }
        #endregion Nested Classes
    }
}

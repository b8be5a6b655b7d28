/*
 * Hosts a media gateway role that runs one agent per server assigned to its role entity, hands out
 * stream licenses and multicast addresses to those agents, and reports health and running state
 * back to the role entity. A single worker thread holds all shared state (agents, license counter,
 * configurations): the public async methods await it, and event handlers queue onto it. On load
 * the worker builds the agent collection and license counter, subscribes to proxy events and
 * creates a web role detector service. After logon, RestartServer reads the configuration, fills
 * default users, then creates the agents. Entity changes, agent state changes and agent loss are
 * re-evaluated on the worker, and the resulting running state is written to the role entity on the
 * proxy thread.
 */
namespace Lantedor.Media.Gateway.Role
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Security;
    using System.Security.Principal;
    using System.Text;
    using System.Threading.Tasks;
    using Lantedor;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Media;
    using Lantedor.Platform.Common;
    using Lantedor.Platform.Common.Services;
    using Lantedor.Platform.Routables;
    using Lantedor.RoleManagement;
    using Lantedor.RoleManagement.Routables;
    using Lantedor.RoleManagement.Services;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.ServiceModel;
    using Lantedor.ServiceModel.GSpot;
    using Lantedor.ServiceModel.Publishing;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
    using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
    using Lantedor.Synergis.Routables;
    using Lantedor.Synergis.Routables.Actions.Diagnostic;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Synergis.Routables.Notifications;
    using Lantedor.Threading;
    using Lantedor.Threading.Tasks;
    using Lantedor.Media.Gateway.Agent;
    using Lantedor.Media.Gateway.Utility;

    /// <summary>
    /// The RTSP media router entry point.
    /// </summary>
    [RoleServiceProperty("MediaGatewayRole", LoadingStrategyType.Dynamic, IsSingleInstance = true, ProcessName = "Lantedor.MediaGatewayRole"),
    RoleProperty("{CEE443EB-47FD-453D-AAA8-08D0781C1E62}", false, (int)TIdRes.TId_NetworkRTSPRole, (int)TIdRes.TId_Role, Images.SmallImage.NetworkRtsp, Images.LargeImage.NetworkRtsp, MinimumServerVersion = "5.6"),
    RoleSupport(typeof(RoleSupport))
    ]
    public class MediaGatewayRole : RoleService, IMediaGatewayRole
    {
        /// <summary>
        /// Command category under which RoleStatus is listed as a user command.
        /// </summary>
        public const string MediaGatewayCommands = "Media Gateway Commands";


        /// <summary>
        /// Serializes every access to the fields below; OnDisposeAsync drains it before disposing
        /// it.
        /// </summary>
        readonly WorkerThread m_worker = new WorkerThread(nameof(MediaGatewayRole));
        /// <summary>
        /// Private shared configuration holding the allowed users; RestartServer may replace it
        /// after adding a default Administrator entry.
        /// </summary>
        MediaGatewaySharedConfigXml m_userConfig;
        /// <summary>
        /// Public role configuration deserialized from the role's SpecificXml; it supplies ports,
        /// web path, security flag and multicast settings.
        /// </summary>
        RtspMediaRouterXml m_roleConfig;
        /// <summary>
        /// Created once in OnRoleLoaded from the shared proxy; agents' license requests and lost
        /// agents go through it.
        /// </summary>
        LicenseCounter m_licenseCounter;
        AgentCollection m_agents;
        /// <summary>
        /// Rebuilt on each RestartServer from the multicast start address, and only when a role
        /// configuration is present.
        /// </summary>
        AddressManager m_addressManager;
        /// <summary>
        /// GSpot URI of this service, given to every agent as RoleFullUri.
        /// </summary>
        string m_serverFullUri;
        /// <summary>
        /// Stays null until the web role detector service has been created, so agents configured
        /// before that get a null WebRoleDetectorFullUri.
        /// </summary>
        string m_webDetectorFullUri;
        /// <summary>
        /// Role entity refreshed on each restart; while it is null, UpdateRoleStatus does nothing.
        /// </summary>
        IBORole m_boRole;
        /// <summary>
        /// Entity found through SystemConfiguration.LocatorId; its Running flag feeds
        /// EvaluateRunningStatus and its health diagnostic.
        /// </summary>
        IBORole m_boMediaRouter;

        #region IMediaGatewayRole implementation
        /// <summary>
        /// Function used by agents to request a rtsp stream licence.
        /// </summary>
        /// <param name="agentUri">The agent service uri.</param>
        /// <param name="sessionId">The client session id.</param>
        /// <param name="licenseKind">The license type; web client licenses are not counted.</param>
        /// <returns>True if the current client session has a counted license.</returns>
        public async Task<bool> RequestLicenseAsync(string agentUri, string sessionId, LicenseKind licenseKind)
        {
            // Web client sessions are granted without touching the worker or the counter, so they
            // never use up a counted license.
            if(licenseKind == LicenseKind.WebClient)
                return true;
    
            // Any failure, including the counter not being created yet, is logged and reported as
            // no license.
            try
            {
                await m_worker;

                return m_licenseCounter.RequestLicense(agentUri, sessionId);
            }
            catch(Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, $"{nameof(RequestLicenseAsync)} > From agent {agentUri}. Unexpected failure...")
                                .SetDetailedMessage($"Agent:{agentUri}\r\nSession:{sessionId}\r\nLicense:{licenseKind}"));
            }

            // Reached only after an exception, so false means the request failed, not only that
            // licenses ran out.
            return false;
        }

        /// <summary>
        /// Function used by agent to release a rtsp stream license.
        /// </summary>
        /// <param name="agentUri">The agent service uri.</param>
        /// <param name="sessionId">The client session id.</param>
        /// <param name="licenseKind">The license type; web client licenses are not counted.</param>
        public async Task ReleaseLicenseAsync(string agentUri, string sessionId, LicenseKind licenseKind)
        {
            // Mirrors RequestLicenseAsync: web client licenses were never counted, so there is
            // nothing to release.
            if (licenseKind == LicenseKind.WebClient)
                return;

            try
            {
                await m_worker;

                m_licenseCounter.ReleaseLicense(agentUri, sessionId);
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, $"ReleaseLicenseAsync > From agent {agentUri}. Unexpected failure...")
                                .SetDetailedMessage($"Agent:{agentUri}\r\nSession:{sessionId}\r\nLicense:{licenseKind}"));
            }
        }

        /// <summary>
        /// Logs a health event
        /// </summary>
        /// <param name="agentUri">The uri of the agent</param>
        /// <param name="context">The context of the event</param>
        /// <param name="message">The message of the event</param>
        /// <param name="exError">The exception of the event</param>
        public async Task LogHealthEventAsync(string agentUri, string context, string message, string exError)
        {
            // Awaited outside the try, so a failure here reaches the caller instead of being
            // logged.
            await m_worker;
            try
            {
                AgentInfo agentInfo = m_agents[agentUri];
                IBOEntity serverEntity = SharedProxy.EntityManager.GetEntity<IBOEntity>(agentInfo.ServerId);

                // The key is the agent URI plus the context, which keeps each agent's diagnostics
                // apart; agent "a" with context "c" gives "a:c", the same key that
                // ClearHealthEventAsync rebuilds.
                string diagnosticContext = $"{agentUri}:{context}";
                // The server entity name is put in front of the message so the health entry shows
                // which server raised it.
                string diagnosticMessage = $"{serverEntity.Name}:{message}";

                HealthComponent.AddDiagnostic(diagnosticContext, new ErrorDiagnosticMessage(diagnosticMessage, null));
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, $"Exception in LogHealthEvent...").SetDetailedMessage($"{agentUri}\r\n{context}\r\n{message}\r\n{exError}"));
            }
        }

        /// <summary>
        /// Clears a health event
        /// </summary>
        /// <param name="agentUri">The uri of the agent</param>
        /// <param name="context">The context of the event</param>
        public async Task ClearHealthEventAsync(string agentUri, string context)
        {
            await m_worker;
            try
            {
                // Must be built exactly as in LogHealthEventAsync; a different context string
                // leaves the logged entry in place.
                string diagnosticContext = $"{agentUri}:{context}";
                HealthComponent.SearchAndRemoveDiagnostic(diagnosticContext);
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, $"Exception in ClearHealthEventAsync...").SetDetailedMessage($"{agentUri}\r\n{context}"));
            }
        }

        /// <summary>
        /// Get next available address
        /// </summary>
        public Task<IPAddress> GetNextAvailableAddressAsync()
        {
            try
            {
                // Runs on the caller's thread without awaiting the worker; any exception,
                // including m_addressManager not being created yet, becomes IPAddress.None.
                return Task.FromResult(m_addressManager.GetNextAvailableAddress());
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(ex, "GetNextAvailableAddressAsync > Unexpected failure...");
                return Task.FromResult(IPAddress.None);
            }
        }

        /// <summary>
        /// Release address
        /// </summary>
        public Task ReleaseAddressAsync(IPAddress address)
        {
            try
            {
                // Failures are only logged; the caller always gets a completed task.
                m_addressManager.ReleaseAddress(address);
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(ex, $"ReleaseAddressAsync > Couldn't release {address}...");
            }

            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// Records the endpoints an agent is now listening on; failures are logged and never reach
        /// the agent.
        /// </summary>
        public async Task SetServerListeningAsync(string agentUri, AgentIpEndPoints endPoints)
        {
            try
            {
                await m_worker;
                m_agents.SetServerListening(agentUri, endPoints);
            }
            catch(Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, $"{nameof(SetServerListeningAsync)} > Couldn't set agent {agentUri}...").SetDetailedMessage($"Endpoints: {endPoints}"));
            }
        }

        /// <summary>
        /// Returns false only when the agent collection throws; the raw session id is wrapped in
        /// StringId&lt;SessionId&gt; first.
        /// </summary>
        public async Task<bool> AddServerConnectionAsync(string agentUri, StreamRequest streamRequest, string sessionId)
        {
            try
            {
                await m_worker;

                m_agents.AddServerConnection(agentUri, streamRequest, new StringId<SessionId>(sessionId));
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, $"Exception in AddServerConnection for agent {agentUri} and session {sessionId}").SetDetailedMessage(streamRequest.ToString()));
                return false;
            }

            return true;
        }

        public async Task RemoveServerConnectionAsync(string agentUri, StreamRequest streamRequest, string sessionId)
        {
            try
            {
                await m_worker;

                m_agents.RemoveServerConnection(agentUri, streamRequest, new StringId<SessionId>(sessionId));
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, $"Exception in RemoveServerConnection for agent {agentUri} and session {sessionId}...").SetDetailedMessage(streamRequest.ToString()));
            }
        }

        /// <summary>
        /// Asks the agent collection which agent endpoints should serve a stream for the given
        /// camera, address family, protocol and usage.
        /// </summary>
        public async Task<AgentIpEndPoints> VerifyRequestRedirectionAsync(string agentUri, AddressFamily addressFamily, CommunicationProtocol protocol, Guid? cameraId, RequestedStreamUsage streamUsage)
        {
            try
            {
                await m_worker;

                return m_agents.RedirectRequest(agentUri, cameraId, addressFamily, protocol, streamUsage);
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, $"Exception in {nameof(VerifyRequestRedirectionAsync)} {agentUri}...").SetDetailedMessage($"{cameraId}\r\n{protocol}/{streamUsage}"));
                // Unlike its siblings, rethrows after logging, so the requesting agent sees the
                // failure; a bare throw keeps the original stack.
                throw;
            }
        }

        #endregion

        #region RoleService override
        /// <summary>
        /// All setup is queued on the worker, so it runs before any later queued item, event
        /// handlers included.
        /// </summary>
        protected override void OnRoleLoaded()
        {
            m_worker.QueueWorkItem(
                () =>
                {
                    m_agents = new AgentCollection(new AgentFactory(ServicePortal));
                    m_agents.AgentLost += OnAgentLost;
                    m_agents.AgentStateChanged += OnAgentStateChanged;

                    m_licenseCounter = new LicenseCounter(SharedProxy);

                    SharedProxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
                    SharedProxy.LoggedOn += OnProxyLoggedOn;

                    // Detector creation is asynchronous; its continuation first returns to the
                    // worker before it touches fields.
                    ServiceDomain.CreateServiceAsync(typeof(WebRoleEndPointsDetector), "WebRoleDetector", SharedProxy).ContinueWith(async t =>
                    {
                        await m_worker;
                        // On failure the detector URI stays null and no restart is queued here, so
                        // agents start only if a logon event triggers RestartServer.
                        if (t.IsFaulted)
                        {
                            ServiceLogger.Error?.Trace(t.Exception,
                                "Exception while creating web role endpoint detector, could not start role...");
                            return;
                        }

                        m_webDetectorFullUri = GSpotProtocol.CreateUri(ServiceDomain.ServerGuid, ServiceDomain.ServiceDomainId, "WebRoleDetector");

                        // If logon already happened, no LoggedOn event will come, so the restart
                        // is queued here. If logon came first, RestartServer runs twice, and the
                        // second run clears and recreates the agents with the detector URI.
                        if (SharedProxy.IsLoggedOn)
                        {
                            m_worker.QueueWorkItem(RestartServer);
                        }
                    });
                });
        }

        /// <summary>
        /// Teardown order matters: agent events are unhooked on the worker before the agents are
        /// cleared, the proxy events are removed, the detector is destroyed and the base class is
        /// disposed, then the worker is drained and disposed last.
        /// </summary>
        protected override async Task OnDisposeAsync()
        {
            await m_worker;

            try
            {
                m_agents.AgentLost -= OnAgentLost;
                m_agents.AgentStateChanged -= OnAgentStateChanged;

                m_agents.Clear();
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(ex, "Exception in OnDispose Delege Agents...");
            }

            if (SharedProxy != null)
            {
                SharedProxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
                SharedProxy.LoggedOn -= OnProxyLoggedOn;
            }

            await ServiceDomain.DestroyServiceAsync("WebRoleDetector");

            await base.OnDisposeAsync();

            // The final work item runs after every item already queued, so awaiting it makes sure
            // no queued handler is still running when the worker is disposed.
            TaskCompletionSource<bool> shutdownWorker = new TaskCompletionSource<bool>();
            // TrySetResult is moved onto the thread pool so the continuation that disposes the
            // worker does not run inline on the worker thread itself.
            m_worker.QueueFinalWorkItem(() => Task.Run(() => shutdownWorker.TrySetResult(true)));
            await shutdownWorker.Task;
            m_worker.Dispose();
        }
        #endregion

        [UserCommand(MediaGatewayCommands), DebugMethod(DisplayName = "Role Status")]
        internal void RoleStatus()
        {
            StringBuilder debugOutput = DebugMethodContext.Output;

            var ar = m_worker.BeginWorkItem(() =>
            {
                debugOutput.AppendLine("Rtsp License usage: {0}", m_licenseCounter.Count);
                debugOutput.AppendLine("{0}", m_addressManager.Status());
                debugOutput.AppendLine("Use default server web ports: {0}", m_roleConfig.UseDefaultPorts);
                debugOutput.AppendLine("Web Application Path: {0}", m_roleConfig.WebApplicationPath);
                debugOutput.AppendLine("Authentication on Rtsp interface: {0}", m_roleConfig.SecureServer);
                m_agents.GetDebugStatus(debugOutput);
            }, null, null);
            m_worker.EndWorkItem(ar);
        }

        /// <summary>
        /// Existing health diagnostics are always returned; agents are asked to diagnose themselves
        /// only when there are none, and the response is completed on the worker.
        /// </summary>
        protected override void DiagnoseRole(IRequestCompletion<DiagnosticResponse> completion)
        {
            m_worker.QueueWorkItem(() =>
            {
                var response = new DiagnosticResponse();

                response.LogItems.AddRange(HealthComponent.DiagnosticItems.Values);

                if (HealthComponent.DiagnosticItems.Values.Count == 0)
                {
                    m_agents.DiagnoseAgents(response);
                }

                completion.SetResponse(response);
            });
        }

        /// <summary>
        /// Does nothing without a role entity or when the state is unchanged; otherwise it
        /// re-queues itself onto the proxy thread, because the entity may only be changed there,
        /// then stamps the state with UTC time and pushes it to the datastore.
        /// </summary>
        void UpdateRoleStatus(RunningState runningState)
        {
            if (m_boRole == null || m_boRole.RunningState == runningState) return;

            if (!SharedProxy.EntityManager.IsProxyThread())
            {
                SharedProxy.EntityManager.QueueUpdateWorkItem(() => UpdateRoleStatus(runningState));
                return;
            }

            m_boRole.SetRunningState(DateTime.UtcNow, runningState);

            SharedProxy.EntityManager.UpdateDS();
        }

        /// <summary>
        /// Returns null when the role entity can't be found, after logging which proxy parts exist
        /// and calling AutoDestroy; otherwise pairs the deserialized public XML with the private
        /// shared configuration.
        /// </summary>
        Tuple<RtspMediaRouterXml, MediaGatewaySharedConfigXml> GetRoleConfigurations()
        {
            var role = GetRole();

            if (role == null)
            {
                var hasProxy = SharedProxy != null;
                var hasEntityManager = SharedProxy?.EntityManager != null;

                ServiceLogger.TraceFatal("Role configuration {0} could not be fetched. SharedProxy found: {1} EntityManager found: {2}",
                    RoleEntityGuid, hasProxy, hasEntityManager);
                AutoDestroy();
                return null;
            }

            return new Tuple<RtspMediaRouterXml, MediaGatewaySharedConfigXml>(
                RtspMediaRouterXml.Deserialize(role.SpecificXml), role.GetSpecificPrivateXml<MediaGatewaySharedConfigXml>());
        }

        IBORole GetRole()
        {
            return SharedProxy?.EntityManager?.GetEntity<IBORole>(RoleEntityGuid);
        }

        /// <summary>
        /// Rebuilds everything from the role entity: it clears health and agents, reloads both
        /// configurations, makes sure a default allowed user exists, then creates the address
        /// manager and one agent per assigned server.
        /// </summary>
        void RestartServer()
        {
            ServiceLogger.TraceInformation("RestartServer");
            // Clears diagnostics so that failures from the previous configuration don't outlive
            // the restart.
            HealthComponent.Clear();

            m_boRole = GetRole();
            m_serverFullUri = GSpotProtocol.CreateUri(ServiceDomain.ServerGuid, ServiceDomain.ServiceDomainId, ServiceId);
            m_boMediaRouter = SharedProxy.EntityManager.GetEntity<IBORole>(SharedProxy.EntityManager.SystemConfiguration.LocatorId);


            // Agents are cleared before they are recreated, so a restart replaces agents instead
            // of adding duplicates.
            m_agents.Clear();

            var configurations = GetRoleConfigurations();
            // A null result means the role has already called AutoDestroy, so nothing else is set
            // up.
            if (configurations == null) return;

            m_roleConfig = configurations.Item1;
            m_userConfig = configurations.Item2;

            if (m_userConfig != null)
            {
                // The default-user edit runs as a proxy work item; Wait blocks the worker until it
                // finishes, so CreateAgentConfig below reads the updated m_userConfig.
                SharedProxy.EntityManager.DoWorkItemAsync(() =>
                    {
                        var configurationUpdated = false;

                        m_boRole.UpdateSpecificPrivateXml<MediaGatewaySharedConfigXml>(xml =>
                        {
                            // A lone Administrator entry with no stored private value gets an
                            // empty, read-only password stored under the Administrator GUID.
                            if (xml.AllowedUsers.Count == 1 && xml.AllowedUsers.First() == Guids.Administrator)
                            {
                                if (m_boRole.GetPrivateValue(Guids.Administrator.ToString()) == null)
                                {
                                    var password = new SecureString();
                                    password.MakeReadOnly();
                                    m_boRole.UpdatePrivateValue(Guids.Administrator.ToString(), password);

                                    configurationUpdated = true;
                                }
                            }

                            else if (xml.AllowedUsers.Count == 0)
                            {
                                //This is the case where we add a rtsp media router to the config hence
                                //we need to add a default settings
                                xml.AllowedUsers.Add(Guids.Administrator);
                                // The same empty read-only password is stored for the
                                // Administrator that was just added.
                                var password = new SecureString();
                                password.MakeReadOnly();
                                m_boRole.UpdatePrivateValue(Guids.Administrator.ToString(), password);
                                configurationUpdated = true;
                            }

                            if (configurationUpdated)
                            {
                                // The edited XML replaces the cached copy only when something
                                // changed, which keeps it equal to what is being saved.
                                m_userConfig = xml;
                            }
                        });

                        if (configurationUpdated)
                        {
                            // Only the in-memory entity was changed; this writes it to the
                            // datastore asynchronously, and its result is only logged and does not
                            // delay the Wait above.
                            SharedProxy.EntityManager.BeginUpdateDS(ar =>
                            {
                                try
                                {
                                    EntityUpdateResult result = SharedProxy.EntityManager.EndUpdateDS(ar);
                                    if (!result.Success)
                                        ServiceLogger.Warning?.Trace("Error while updating proxy on restart server: {0}", result.Error);
                                }
                                catch (Exception ex)
                                {
                                    ServiceLogger.Warning?.Trace(ex, "Exception while updating proxy on restart server...");
                                }
                            }, null);
                        }
                    })
                    .Wait();
            }

            if (m_roleConfig != null)
            {
                // Multicast addresses handed out by GetNextAvailableAddressAsync are drawn by an
                // AddressManager built from this start address.
                m_addressManager = new AddressManager(m_roleConfig.MulticastConfiguration.StartMulticastEndPoint.Address);

                //Creates the agents
                m_boRole.RoleServers.Keys
                    .Where(serverId => serverId != Guid.Empty)
                    .ToList()
                    .ForEach(CreateAgent);
            }
        }

        /// <summary>
        /// Builds endpoints and configuration for one server and starts its agent without waiting;
        /// any failure before that becomes a health error keyed by server.
        /// </summary>
        void CreateAgent(Guid serverId)
        {
            Guard.NotEmptyGuid(serverId, nameof(serverId));

            // The same key format is used by OnAgentStateChanged for version errors, so clearing
            // it here also removes those errors when creation is retried.
            string diagnosticKey = $"AgentCreate{serverId}";

            IBOServer server = null;
            try
            {
                HealthComponent.SearchAndRemoveDiagnostic(diagnosticKey);

                server = SharedProxy.EntityManager.GetEntity<IBOServer>(serverId);

                // A per-server entry overrides the role's ListenPort: an entry with RtspPort 8554
                // for this server gives 8554, and no entry gives ListenPort. Two entries for one
                // server make SingleOrDefault throw, which lands in the catch.
                var rtspPortTemp = m_roleConfig.AgentsConfiguration.SingleOrDefault(agentConfiguration => agentConfiguration.ServerId == serverId)?.RtspPort;
                var rtspPort = rtspPortTemp ?? m_roleConfig.ListenPort;
                // With UseDefaultPorts the HTTP and HTTPS ports are passed as null instead of the
                // configured values.
                int? httpPort = m_roleConfig.UseDefaultPorts ? (int?)null : m_roleConfig.HttpPort;
                int? httpsPort = m_roleConfig.UseDefaultPorts ? (int?)null : m_roleConfig.HttpsPort;
                AgentIpEndPoints endPoints = AgentIpEndPoints.FromServerEntity(server, rtspPort, httpPort, httpsPort);
                AgentConfiguration configuration = CreateAgentConfig(endPoints);
                // The creation task is not awaited, so its failures never reach the catch below.
                var firstAndForgetTask = m_agents.CreateAgentAsync(new AgentServer(server), configuration);
                TaskEx.FireAndForget(firstAndForgetTask);
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(ex, "Failed to create an agent on {0}", serverId.ToString());
                // The server name is used when the entity was fetched, otherwise the GUID.
                string message = string.Format(TLanguage.GetString(TIdRes.TId_FailedToStartRTSPStreaming), server != null ? server.Name : serverId.ToString());
                HealthComponent.AddDiagnostic(diagnosticKey, new ErrorDiagnosticMessage(message, ex));
            }
        }

        /// <summary>
        /// Combines role identity, endpoints, web path, security flag, allowed users, multicast
        /// start endpoint and both service URIs, then lets the static role configuration fill in
        /// the rest.
        /// </summary>
        AgentConfiguration CreateAgentConfig(AgentIpEndPoints endPoints)
        {
            var configuration = new AgentConfiguration(RoleEntityGuid, endPoints, m_roleConfig.WebApplicationPath, m_roleConfig.SecureServer, m_userConfig.AllowedUsers, m_roleConfig.MulticastConfiguration.StartMulticastEndPoint)
            {
                RoleFullUri = m_serverFullUri,
                WebRoleDetectorFullUri = m_webDetectorFullUri,
            };

            RoleStaticConfiguration.Instance.InitializeAgentConfig(configuration);
            return configuration;
        }

        /// <summary>
        /// Running requires all three: no role server without an agent, all agents listening, and
        /// the media router running. For example, one server still lacking an agent gives
        /// NotRunning even if everything else is up.
        /// </summary>
        void EvaluateRunningStatus()
        {
            if (IsDisposed) return;

            var sitch = GetServersWithoutAgent().Count > 0 || !m_agents.AllAgentsAreListening || !m_boMediaRouter.Running;
            var status = sitch ? RunningState.NotRunning : RunningState.Running;
            UpdateRoleStatus(status);
        }

        /// <summary>
        /// Each logon rebuilds the role from fresh entities, queued on the worker.
        /// </summary>
        void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            m_worker.QueueWorkItem(RestartServer);
        }

        /// <summary>
        /// Handled on the worker; any state change triggers a new running-state evaluation.
        /// </summary>
        void OnAgentStateChanged(object sender, StateChangeEventArgs e)
        {
            m_worker.QueueWorkItem(() =>
            {
                if (e.State == ServerState.WrongServerVersion)
                {
                    AgentInfo agentInfo = m_agents[e.AgentUri];
                    // Uses the CreateAgent key, so the next successful CreateAgent for this server
                    // clears the version error.
                    string diagnosticKey = $"AgentCreate{agentInfo.ServerId}";
                    string version = string.Format(TLanguage.GetString(TIdRes.TId_ServerHostedOnXDidNotFulfillT), agentInfo.ServerName, AgentInfo.MinimumServerVersion);
                    HealthComponent.AddDiagnostic(diagnosticKey, new DiagnosticLogItem(version, Result.Error));
                }
                else if (e.State == ServerState.Listening)
                {
                    string diagnosticKey = "StartListen";

                    HealthComponent.SearchAndRemoveDiagnostic(diagnosticKey);
                }
                EvaluateRunningStatus();
            });
        }

        /// <summary>
        /// Decides on the worker whether a batch of entity updates needs a full restart, a new
        /// agent for a server, or a media router health change.
        /// </summary>
        void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs invalidateEventArgs)
        {
            if (IsDisposed) return;

            m_worker.QueueWorkItem(() =>
            {
                //We may be disposed already.
                if (IsDisposed) return;

                //Entities not yet loaded
                if ( GetRole() == null) return;

                var needRestart = false;
                foreach (var updateData in invalidateEventArgs.Updates)
                {
                    if (updateData.EntityGuid == RoleEntityGuid)
                    {
                        if (updateData.ValidFlag.HasFlag(ValidFlags.Minimal))
                        {
                            ServiceLogger.TraceInformation("Role entity updated.");

                            // No configuration has been loaded yet, so any role change forces a
                            // restart.
                            if (m_roleConfig == null)
                            {
                                needRestart = true;
                                break;
                            }

                            var configurations = GetRoleConfigurations();
                            // The restart happens only if either configuration differs from the
                            // cached copy, compared with Equals.
                            needRestart = !m_roleConfig.Equals(configurations.Item1) ||
                                          !m_userConfig.Equals(configurations.Item2);

                            if (needRestart)
                            {
                                // Leaves the loop at once, so later updates in the same batch,
                                // including server or media router updates, are not handled; the
                                // restart rebuilds everything anyway.
                                break;
                            }
                        }
                        else if (updateData.ValidFlag.HasFlag(ValidFlags.Private))
                        {
                            // Private data changes, such as stored passwords, always restart,
                            // because they are not compared.
                            needRestart = true;
                        }
                    }

                    // A changed server gets an agent only if it belongs to the role and has none
                    // yet.
                    if (updateData.EntityType == EntityType.Server && updateData.ValidFlag.HasFlag(ValidFlags.Shared))
                    {
                        List<Guid> serverWithoutAgent = GetServersWithoutAgent();

                        if (serverWithoutAgent.Contains(updateData.EntityGuid))
                        {
                            CreateAgent(updateData.EntityGuid);
                        }
                    }

                    if (updateData.EntityType == EntityType.MediaRouter && updateData.ValidFlag.HasFlag(ValidFlags.Shared))
                    {
                        // Only the media router tracked in m_boMediaRouter updates the warning and
                        // the running state.
                        if (updateData.EntityGuid == m_boMediaRouter.EntityGuid)
                        {
                            if (m_boMediaRouter.Running)
                            {
                                HealthComponent.SearchAndRemoveDiagnostic("RTSPMediaRole MediaRouter");
                            }
                            else
                            {
                                HealthComponent.AddDiagnostic("RTSPMediaRole MediaRouter", new DiagnosticLogItem(TLanguage.GetString(TIdRes.TId_MediaRouterNotRunning), Result.Warning));
                            }

                            EvaluateRunningStatus();
                        }
                    }
                }

                // Restarts once after the whole batch, however many updates asked for it.
                if (needRestart)
                {
                    ServiceLogger.TraceInformation("RtspMediaRouter configuration has changed. Restarting.");
                    RestartServer();
                }
            });
        }

        void OnAgentLost(object sender, ServiceLostEventArgs serviceLostEventArgs)
        {
            m_worker.QueueWorkItem(() =>
            {
                ServiceLogger.TraceInformation("Agent {0} lost", serviceLostEventArgs.ServiceUri);
                // Calls ReleaseLicense with the lost agent's URI and a null session id, then
                // re-evaluates the running state.
                m_licenseCounter.ReleaseLicense(serviceLostEventArgs.ServiceUri, null);

                EvaluateRunningStatus();
            });
        }

        /// <summary>
        /// Set difference: the role's non-empty server GUIDs minus those the agents report. Role
        /// servers {A, B} with agents on {A} give [B]; Except also drops duplicates.
        /// </summary>
        List<Guid> GetServersWithoutAgent()
        {
            List<Guid> agentsClientGuids = m_agents.GetServers();

            return m_boRole.RoleServers.Keys
                            .Where(serverId => serverId != Guid.Empty)
                            .Except(agentsClientGuids)
                            .ToList();
        }
    }
}

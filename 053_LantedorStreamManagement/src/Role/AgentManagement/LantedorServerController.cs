/*
 * Creates, stops, reconfigures and reports on redirector agents hosted in the "RedirectorDomain"
 * service domain of each server, reaching them through host, domain and service proxies obtained
 * from the ServicePortal. Agent creation runs as a call-flow iterator: InitializeAgentAsync builds
 * the agent configuration, delegates creation to InitializeAsync, and on an exception tears the
 * half-made service down through HandleAgentCreationErrorAsync. Any server whose agent creation
 * does not succeed goes into a shared dictionary, each entry owning an availability checker whose
 * events later remove it, raising LantedorServersAvailable when the server comes back. Every
 * change to that dictionary is made under a lock on the dictionary itself and is announced through
 * LantedorServerAvailabilityUpdated.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.StreamManagement.Agent;
using Lantedor.StreamManagement.Agent.Configuration;
using Lantedor.StreamManagement.Agent.Interface;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.EventArgs;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using Lantedor.StreamManagement.Role.Common;
using Constants = Lantedor.StreamManagement.Agent.Constants;
using Lantedor.StreamManagement.StreamingStatus;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.VideoSurveillance.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using static Lantedor.StreamManagement.Role.AgentManagement.LantedorServerController;
using Lantedor.Net.Streaming;
using Lantedor.Concurrency;
using Lantedor.Threading.Tasks;

namespace Lantedor.StreamManagement.Role.AgentManagement
{
    /// <summary>
    /// Serves both as the controller and as the availability lookup; IsAvailable and the
    /// unavailable-server properties read the same dictionary that failed agent creation fills.
    /// </summary>
    internal class LantedorServerController : ILantedorServerController, ILantedorServerAvailabilityGetter
    {
        #region Fields

        /// <summary>
        /// Guards only m_disposed; the unavailable-server dictionary uses itself as its lock.
        /// </summary>
        private readonly object m_disposedLock = new object();
        private readonly IDataAccess m_dataAccess;
        private readonly LantedorServerVersionChecker m_serverVersionChecker;
        private readonly ServicePortal m_servicePortal;
        /// <summary>
        /// Keyed by server id; a key is present exactly while its checker is subscribed and not
        /// disposed, so presence means unavailable. This dictionary is also the lock object for
        /// every read and write of it.
        /// </summary>
        private readonly Dictionary<Guid, LantedorServerAvailabilityChecker> m_unavailableLantedorServers;
        private readonly Guid m_roleId;
        /// <summary>
        /// Passed unchanged into each agent configuration as MediaRouterCertificate, alongside
        /// m_roleId as MediaRouterId.
        /// </summary>
        private readonly string m_roleCertificate;
        private bool m_disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LantedorServerController"/> class.
        /// </summary>
        /// <param name="servicePortal">The servicePortal.</param>
        /// <param name="serverVersionProvider">The serverVersionProvider.</param>
        /// <param name="dataAccess">The data access</param>
        public LantedorServerController(ServicePortal servicePortal, IServerVersionProvider serverVersionProvider, IDataAccess dataAccess, Guid roleId, string roleCertificate)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_servicePortal = servicePortal;
            // The version checker is consulted in IsInitializationNeeded to decide whether an
            // already existing agent must still be initialized.
            m_serverVersionChecker = new LantedorServerVersionChecker(servicePortal, serverVersionProvider);
            m_dataAccess = dataAccess;
            m_unavailableLantedorServers = new Dictionary<Guid, LantedorServerAvailabilityChecker>();
            m_roleId = roleId;
            m_roleCertificate = roleCertificate;
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when lantedor server availability has changed. (E.g. count unavailable lantedor server changed)
        /// </summary>
        public event EventHandler LantedorServerAvailabilityUpdated;

        /// <summary>
        /// Occurs when lantedor server become available.
        /// </summary>
        public event EventHandler<LantedorServerAvailableEventArgs> LantedorServersAvailable;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        public IInstanceLogger Logger { get; set; }

        /// <summary>
        /// Gets the unavailable lantedor server count suspended by this Media Router.
        /// </summary>
        public int UnavailableLantedorServerCount
        {
            get
            {
                // Locked so the count is read consistently with concurrent adds and removes coming
                // from checker callbacks.
                lock (m_unavailableLantedorServers)
                {
                    return m_unavailableLantedorServers.Count;
                }
            }
        }

        /// <summary>
        /// Gets the unavailable lantedor servers.
        /// </summary>
        public IEnumerable<Guid> UnavailableLantedorServers
        {
            get
            {
                lock (m_unavailableLantedorServers)
                {
                    // Returns a copied list so callers can enumerate it after the lock is released
                    // without seeing later changes.
                    return m_unavailableLantedorServers.Keys.ToList();
                }
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls do nothing after the first; the disposing flag does not change what is
            // released.
            lock (m_disposedLock)
            {
                if (!m_disposed)
                {
                    if (Logger != null)
                    {
                        Logger.Dispose();
                    }
                    m_disposed = true;
                }
            }
        }

        /// <summary>
        /// Checker callback for a server that came back: drops its entry, which raises
        /// LantedorServerAvailabilityUpdated, then raises LantedorServersAvailable with a
        /// one-element list holding that id.
        /// </summary>
        private void OnLantedorServerAvailable(object sender, LantedorServerAvailabilityEventArgs e)
        {
            RemoveUnavailableLantedorServer(e.LantedorServerId);

            LantedorServersAvailable.Raise(this, new LantedorServerAvailableEventArgs(e.LantedorServerId.ObjectToList()));
        }

        /// <summary>
        /// A deleted server is only dropped from the unavailable set. LantedorServersAvailable is
        /// not raised for it.
        /// </summary>
        private void OnLantedorServerDeleted(object sender, LantedorServerAvailabilityEventArgs e)
        {
            RemoveUnavailableLantedorServer(e.LantedorServerId);
        }

        /// <summary>
        /// Result of one agent creation attempt, carried back through CallFlowReturn and cast by
        /// InitializeAgentAsync.
        /// </summary>
        public class AgentCreationStatus : IAgentCreationStatus
        {
            public string ErrorDescritption { get; set; }
            /// <summary>
            /// AlreadyExist counts as success, so an agent found already running does not mark its
            /// server unavailable.
            /// </summary>
            public bool IsSucceeded => (Result == AgentCreationResult.Success || Result == AgentCreationResult.AlreadyExist);
            public AgentCreationResult Result { get; set; }

            public AgentCreationStatus(AgentCreationResult result)
            {
                Result = result;
            }

            public AgentCreationStatus(Exception ex)
            {
                Result = AgentCreationResult.Error;
                //Do not put the exception itself because later we try to JSON serialize it to make a GDML packet.
                //JSON serializer has circular references issue with the exceptions.
                ErrorDescritption = ex.ToString();
            }
        }

        /// <summary>
        /// Second step of BeginStopAgent, called when the host availability query finishes. An
        /// unreachable host or any other failure leaves isAvailable false, and the pending
        /// operation then completes with a null result instead of failing.
        /// </summary>
        private void OnStopAgentIfHostAvailable(IAsyncResult result)
        {
            bool isAvailable = false;
            StopAgentAsyncState stopState = (StopAgentAsyncState)result.AsyncState;

            try
            {
                isAvailable = stopState.HostProxy.EndIsHostAvailable(result);
            }
            catch (ServiceHostUnreachableException)
            {
                Logger.TraceInformation("OnStopAgentIfHostAvailable => Server '{0}' not available.", stopState.LantedorServer.Id);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "OnStopAgentIfHostAvailable => Exception occured for server '{0}'...", stopState.LantedorServer.Id);
            }

            if (!isAvailable)
            {
                stopState.PendingOperation.Complete(null);
            }
            else
            {
                // Third step, run only for a reachable host: checks that the redirector domain
                // exists before trying to destroy the service.
                stopState.HostProxy.BeginServiceDomainExists("RedirectorDomain", OnStopAgentServiceDomainExist, stopState);
            }
        }

        /// <summary>
        /// A failed or negative domain check completes the operation at once; otherwise the named
        /// service is destroyed through the server's domain proxy.
        /// </summary>
        private void OnStopAgentServiceDomainExist(IAsyncResult result)
        {
            bool servicePresent = false;
            StopAgentAsyncState stopState = (StopAgentAsyncState)result.AsyncState;

            try
            {
                servicePresent = stopState.HostProxy.EndServiceDomainExists(result);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Could not commplete the OnStopAgentServiceDomainExist oepration. The server's agent must be not available");
            }


            if (!servicePresent)
            {
                stopState.PendingOperation.Complete(null);
                return;
            }

            var lantedorServerId = stopState.LantedorServer.Id.ToString();
            var serviceDomainProxy = m_servicePortal.GetDomainProxy(lantedorServerId);

            // Errors from destroying the service are swallowed, and the finally block completes
            // the pending operation on every path, so this stage never surfaces an exception to
            // EndStopAgent.
            serviceDomainProxy.BeginDestroyService(
                stopState.ServiceName,
                ar =>
                {
                    try
                    {
                        serviceDomainProxy.EndDestroyService(ar);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        stopState.PendingOperation.Complete(null);
                    }
                },
                null);
        }

        /// <summary>
        /// Carries the server, its host proxy, the service id to destroy and the AsyncResult to
        /// complete through the chained callbacks of BeginStopAgent.
        /// </summary>
        private class StopAgentAsyncState
        {
            internal LantedorServer LantedorServer { get; private set; }
            internal ServiceHostProxy HostProxy { get; private set; }
            internal AsyncResult PendingOperation { get; private set; }
            internal String ServiceName { get; private set; }

            internal StopAgentAsyncState(LantedorServer lantedorServer, ServiceHostProxy hostProxy, string serviceName, AsyncResult pendingOperation)
            {
                LantedorServer = lantedorServer;
                HostProxy = hostProxy;
                ServiceName = serviceName;
                PendingOperation = pendingOperation;
            }
        }

        /// <summary>
        /// Starts the chain host available, then domain exists, then destroy service. Each path
        /// ends in Complete(null), including a synchronous failure to obtain the host proxy, so the
        /// caller's callback runs even when the server is down.
        /// </summary>
        public IAsyncResult BeginStopAgent(LantedorServer lantedorServer, string lantedorServiceId, AsyncCallback callback, object context)
        {
            var asyncResult = new AsyncResult(callback, context);

            try
            {
                var serviceHostProxy = m_servicePortal.GetHostProxy(lantedorServer);

                var stopState = new StopAgentAsyncState(lantedorServer, serviceHostProxy, lantedorServiceId, asyncResult);
                serviceHostProxy.BeginIsHostAvailable(OnStopAgentIfHostAvailable, stopState);
            }
            catch (Exception)
            {
                asyncResult.Complete(null);
            }

            return asyncResult;
        }

        /// <summary>
        /// Finishes the operation through AsyncResult.EndInvoke; the stop chain shown here
        /// completes it with a null result on all of its paths.
        /// </summary>
        public void EndStopAgent(IAsyncResult asyncResult)
        {
            ((AsyncResult)asyncResult).EndInvoke();
        }

        /// <summary>
        /// Builds one combined status XML for all given servers. For each server it lists the
        /// services of the redirector domain through its ServiceController, fetches each agent's
        /// XML status and merges it. A failing agent is skipped with continue; a failing server is
        /// skipped whole, so the result may cover only part of the list, and an empty list yields
        /// an empty AgentStatus.
        /// </summary>
        public string GetXmlStatus(IList<LantedorServer> lantedorServers)
        {
            AgentStatus status = new AgentStatus();

            foreach (LantedorServer lantedorServer in lantedorServers)
            {
                try
                {
                    var uriBase = string.Format("gspot://{0}/{1}/ServiceController/", lantedorServer.Id, "RedirectorDomain");
                    IServiceController redirectorInterface = m_servicePortal.CreateServiceProxy<IServiceController>(uriBase);
                    foreach (ServiceInfo info in redirectorInterface.GetServices())
                    {
                        AgentStatus agentStatus;
                        try
                        {
                            var hostUri = string.Format("gspot://{0}/{1}/{2}/", lantedorServer.Id, "RedirectorDomain", info.ServiceId);
                            IRedirectorService redirectorService = m_servicePortal.CreateServiceProxy<IRedirectorService>(hostUri);
                            var result = redirectorService.GetXmlStatusAsync();
                            agentStatus = AgentStatus.Deserialize(TaskEx.GetResultOrRethrow(result));
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        var lantedorServiceId = info.ServiceId;
                        // Each redirector entry is tagged with the service id and overwritten with
                        // the server's private port, addresses, subnet and id, so combined entries
                        // can be told apart by server.
                        agentStatus.Redirectors.ForEach(o =>
                        {
                            o.LantedorServiceId = lantedorServiceId;
                            o.LantedorServerStatus.Port = lantedorServer.PrivatePort;
                            o.LantedorServerStatus.Addresses = lantedorServer.PrivateAddresses;
                            o.LantedorServerStatus.Subnet = lantedorServer.Subnet;
                            o.LantedorServerStatus.Id = lantedorServer.Id;
                        });

                        status.Combine(agentStatus);
                    }
                }
                catch (Exception)
                {
                }
            }

            return status.ToString();
        }

        /// <summary>
        /// Call-flow iterator that creates one redirector agent; each yield hands a continuation to
        /// the call flow and resumes when it finishes, and the final CallFlowReturn carries an
        /// AgentCreationStatus. filterInputs must contain key 0, since only that input is used, and
        /// lantedorServer.Version must parse as a Version when the node is a StreamRedirectorNode.
        /// </summary>
        public IEnumerator<IContinuation> InitializeAgentAsync(LantedorServer lantedorServer, string lantedorServiceId, StreamFilterNode streamFilterNode, IPEndPoint multicastEndPoint, Dictionary<int, IRedirectorInputInfo> filterInputs, bool secureComm, string originalUri)
        {
            AgentCreationStatus status = null;
            // Limits, ports and bandwidth come from the server record, transmission and reception
            // parameters from the default streaming configuration; the redirector configuration is
            // deserialized from the server's XML and is null if it is not a StreamRedirectionXml.
            var config = new StreamFilterAgentConfig()
            {
                RtspPort = lantedorServer.RtspPort,
                RtpPort = lantedorServer.RtpPort,
                MinimumPort = lantedorServer.UdpPortMin,
                MaximumPort = lantedorServer.UdpPortMax,
                MulticastEndPoint = multicastEndPoint,
                MulticastInterface = lantedorServer.PhysicalAddressForMulticast,
                MaximumLiveOutput = lantedorServer.MaximumLiveStreams,
                MaximumPlaybackOutput = lantedorServer.MaximumPlaybackStreams,
                IsCommonBandwidthLimit = lantedorServer.IsCommonBandwidthLimit,
                LiveBandwidthSoftLimit = lantedorServer.LiveBandwidthSoftLimit,
                LiveBandwidthHardLimit = lantedorServer.LiveBandwidthHardLimit,
                PlaybackBandwidthSoftLimit = lantedorServer.PlaybackBandwidthSoftLimit,
                PlaybackBandwidthHardLimit = lantedorServer.PlaybackBandwidthHardLimit,
                StreamTransmissionParameters = StreamingConfiguration.Default.StreamTransmissionParameters,
                StreamReceptionParameters = StreamingConfiguration.Default.StreamReceptionParameters.ToStreamReceptionParameters(),
                RedirectorConfiguration = XmlBusinessObjectBase.Deserialize(lantedorServer.RedirectorConfiguration, typeof(StreamRedirectionXml)) as StreamRedirectionXml,
                SecureCommunication = secureComm,
                MediaRouterId = m_roleId,
                MediaRouterCertificate = m_roleCertificate,
                ServerId = lantedorServer.Id,
                ServerSubnet = lantedorServer.Subnet,
                OriginalUri = originalUri,
            };

            var inputUri = filterInputs[0].FusionStreamUri.ToString();
            var outputUri = streamFilterNode.OutputtedFusionStream.ToString();

            // The two URIs are downgraded separately: the input when the server or the node's
            // input version is below FusionStreamVersion, the output when the server or the node's
            // output version is. A server below that version therefore gets both URIs downgraded
            // whatever the node versions are; other filter node types keep both URIs as given.
            if (streamFilterNode is StreamRedirectorNode streamRedirector)
            {
                if (new Version(lantedorServer.Version) < FeatureVersions.FusionStreamVersion || streamRedirector.InputVersion < FeatureVersions.FusionStreamVersion)
                {
                    inputUri = FusionStreamUriHelper.Downgrade(filterInputs[0].FusionStreamUri);
                }

                if (new Version(lantedorServer.Version) < FeatureVersions.FusionStreamVersion || streamRedirector.OutputVersion < FeatureVersions.FusionStreamVersion)
                {
                    outputUri = FusionStreamUriHelper.Downgrade(streamFilterNode.OutputtedFusionStream);
                }
            }

            StreamInputList inputsLst = new StreamInputList
            {
                new StreamInput(inputUri, filterInputs[0].Transport, filterInputs[0].Certificate, filterInputs[0].SecurityToken, filterInputs[0].SecurityTokenValidity)
            };

            config.Outputs.Add(new Uri(outputUri).PathAndQuery, inputsLst);

            Logger.TraceInformation("InitializeAgentAsync => Begin initializing agent on LantedorServer {0}", lantedorServer.Id);
            // Runs InitializeAsync as a nested call flow; its result is read only after this
            // iterator resumes.
            var cc = Callflow.CreateContinuation(InitializeAsync(config, lantedorServer, lantedorServiceId));
            yield return cc;
            Exception exception = null;

            try
            {
                // Any exception thrown while ending the continuation or casting its result is kept
                // for the error branch below.
                cc.EndContinuation();
                status = (AgentCreationStatus)cc.Result;
                Logger.TraceInformation("InitializeAgentAsync => Initializing agent done on LantedorServer {0} with status {1}", lantedorServer.Id, status);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            //Handle when we catch an exception only. Other cases are handled in the plugin.
            if (exception != null)
            {
                // Cleanup after an exception: destroys the service that may have been partly
                // created and turns the exception into an Error status.
                var c = Callflow.CreateContinuation(HandleAgentCreationErrorAsync(exception, lantedorServer, lantedorServiceId));
                yield return c;
                status = (AgentCreationStatus)c.Result;
            }

            // Any non-successful status, such as HostUnavailable or Error, starts availability
            // tracking for the server; Success and AlreadyExist leave it alone here because
            // InitializeAsync removes the entry itself once the agent is ready.
            if (!status.IsSucceeded)
            {
                AddUnavailableLantedorServer(lantedorServer.Id);
            }
            yield return new CallFlowReturn(status);
        }

        /// <summary>
        /// Initializes the servers.
        /// </summary>
        /// <param name="lantedorServers">The lantedorServers.</param>
        public void InitializeServers(IEnumerable<LantedorServer> lantedorServers)
        {
            // Creates the redirector service domain on each reachable server that lacks it;
            // unreachable servers and those that already have it are skipped, and a failure on one
            // server is logged without stopping the others.
            ServiceDomainCreationInfo domainInfo = Constants.RedirectorServiceDomainInfo;

            foreach (LantedorServer lantedorServer in lantedorServers)
            {
                try
                {
                    ServiceHostProxy host = m_servicePortal.GetHostProxy(lantedorServer);

                    if (!host.IsHostAvailable)
                    {
                        continue;
                    }

                    if (host.ServiceDomainExists(domainInfo.ServiceDomainId))
                    {
                        continue;
                    }

                    Logger.TraceInformation("Creating redirector domoin on server {0}", lantedorServer.Id);

                    host.CreateServiceDomain(domainInfo.AssemblySetId, domainInfo.ServiceDomainId, domainInfo.LoadingStrategy, domainInfo.ProcessName);
                }
                catch (Exception ex)
                {
                    Logger.TraceInformation(ex, "Failed to create Redirector domain on server {0}.", lantedorServer.Id);
                }
            }
        }

        /// <summary>
        /// Pushes the server's current stream and bandwidth limits to every redirector service in
        /// its domain. A missing domain is logged as information and any other failure as a
        /// warning; nothing is rethrown, so these errors do not fault the returned task.
        /// </summary>
        public async Task UpdateAgentAsync(LantedorServer lantedorServer)
        {
            try
            {
                var hostUri = string.Format("gspot://{0}/", lantedorServer.Id);
                var domainProxy = m_servicePortal.GetDomainProxy(lantedorServer.Id.ToString());
                if (domainProxy != null)
                {
                    var services = await domainProxy.GetServicesAsync();

                    foreach (var service in services)
                    {
                        // Only services whose type name matches RedirectorService are updated;
                        // other services in the domain are ignored.
                        if (service.ServiceType == typeof(RedirectorService).ToString())
                        {
                            var redirector = m_servicePortal.CreateServiceProxy<IRedirectorService>(hostUri + Constants.RedirectorServiceDomainInfo.ServiceDomainId + "/" + service.ServiceId);
                            if (redirector != null)
                            {
                                await redirector.UpdateLimitsAsync(lantedorServer.MaximumLiveStreams, lantedorServer.MaximumPlaybackStreams, lantedorServer.IsCommonBandwidthLimit, lantedorServer.LiveBandwidthSoftLimit, lantedorServer.LiveBandwidthHardLimit, lantedorServer.PlaybackBandwidthSoftLimit, lantedorServer.PlaybackBandwidthHardLimit);
                            }
                        }
                    }
                }
            }
            catch (ServiceDomainNotFoundException)
            {
                Logger.TraceInformation("Failed to update Redirector domain on server {0} because it no longer exists.", lantedorServer.Id);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Failed to update Redirector domain on server {0}.", lantedorServer.Id);
            }
        }

        /// <summary>
        /// Logs the creation exception, asks the domain proxy to destroy the service, waits for the
        /// callback and only logs a destroy failure. The result is an Error status built from the
        /// original exception, not from the destroy failure.
        /// </summary>
        private IEnumerator<IContinuation> HandleAgentCreationErrorAsync(Exception exception, LantedorServer lantedorServer, string lantedorServiceId)
        {
            Logger.TraceWarning(exception, "Initialize => Exception while initializing agent {0}", lantedorServer.Id);
            var streamProxy = m_servicePortal.GetDomainProxy(lantedorServer.Id.ToString());
            AsyncContinuation ac = new AsyncContinuation();
            streamProxy.BeginDestroyService(lantedorServiceId, ac.Callback, null);
            yield return ac;

            try
            {
                streamProxy.EndDestroyService(ac.CallbackValue);
            }
            catch (Exception)
            {
                Logger.TraceInformation(exception, "Initialize => Exception while destroying agent {0}", lantedorServer.Id);
            }

            yield return new CallFlowReturn(new AgentCreationStatus(exception));//return async operation statue
        }

        /// <summary>
        /// Creates the agent on one server: checks host availability, creates the redirector
        /// service if missing, initializes it when needed, then clears the server from the
        /// unavailable set. The status is reported through CallFlowReturn as HostUnavailable,
        /// AlreadyExist or Success; exceptions from the proxies are left to InitializeAgentAsync.
        /// </summary>
        private IEnumerator<IContinuation> InitializeAsync(StreamFilterAgentConfig config, LantedorServer lantedorServer, string lantedorServiceId)
        {
            ServiceHostProxy hostProxy = m_servicePortal.GetHostProxy(lantedorServer);
            Logger.TraceDebug("InitializeAsync -> For URI: {0}", config.OriginalUri);

            AsyncContinuation serverAvailabilityAc = new AsyncContinuation();
            hostProxy.BeginIsHostAvailable(serverAvailabilityAc.Callback, null);
            yield return serverAvailabilityAc;

            // An unreachable host yields HostUnavailable as the result, and the server is not
            // removed from the unavailable set on this path.
            if (!hostProxy.EndIsHostAvailable(serverAvailabilityAc.CallbackValue))
            {
                Logger.TraceInformation("Initialize -> Host for LantedorServer {0} is not available", lantedorServer.Id);
                yield return new CallFlowReturn(new AgentCreationStatus(AgentCreationResult.HostUnavailable));
            }

            AsyncContinuation createServiceAc = new AsyncContinuation();
            // Creates the service only if it is missing; the returned flag tells whether it was
            // new, which drives both initialization and the AlreadyExist result.
            hostProxy.BeginCreateServiceIfNotExist<RedirectorService>(Constants.RedirectorServiceDomainInfo, lantedorServiceId, createServiceAc.Callback, null);
            yield return createServiceAc;
            Logger.TraceDebug("Initialize -> Create Service Done for URI: {0}", config.OriginalUri);

            var serviceCreated = hostProxy.EndCreateServiceIfNotExist(createServiceAc.CallbackValue);

            var redirectorService = m_servicePortal.CreateServiceProxy<IRedirectorService>(hostProxy.HostUri + Constants.RedirectorServiceDomainInfo.ServiceDomainId + "/" + lantedorServiceId);

            //If version changed, a different method has to be called to trigger an initialization of the agent (v1.1 and after)
            if (IsInitializationNeeded(lantedorServer, serviceCreated))
            {
                // Waits for the service's InitializeAsync task and rethrows its failure, so a
                // failed initialization skips the removal below and ends in the error path of
                // InitializeAgentAsync.
                TaskContinuation task = Callflow.CreateContinuation(redirectorService.InitializeAsync(config));
                yield return task;

                TaskEx.WaitOrRethrow(task.Task);
            }

            // Reached only after the service exists and any needed initialization succeeded; this
            // raises LantedorServerAvailabilityUpdated even if the server was not tracked.
            RemoveUnavailableLantedorServer(lantedorServer.Id);

            // An existing service still counts as success through IsSucceeded, but is reported
            // apart from a newly created one.
            if (!serviceCreated)
            {
                Logger.TraceInformation("Initialize -> Service StreamFilterAgent on LantedorServer {0} already exist", lantedorServer.Id);
                yield return new CallFlowReturn(new AgentCreationStatus(AgentCreationResult.AlreadyExist));
            }

            Logger.TraceInformation("Initialize -> Successfully started StreamFilterAgent on LantedorServer {0} URI:{1}", lantedorServer.Id, config.OriginalUri);
            yield return new CallFlowReturn(new AgentCreationStatus(AgentCreationResult.Success));
        }

        /// <summary>
        /// A new service always needs initialization. An existing one is initialized again only
        /// when the version checker reports Version_After_5_0_GA; for any other reported version it
        /// is used as it is.
        /// </summary>
        private bool IsInitializationNeeded(LantedorServer lantedorServer, bool newService)
        {
            //If the creation of the service succeeded, or if the server is not version 1.0
            return newService || (m_serverVersionChecker.GetVersion(lantedorServer) == LantedorServerVersion.Version_After_5_0_GA);
        }

        /// <summary>
        /// Available here means only not in the unavailable set, so servers never tracked count as
        /// available.
        /// </summary>
        public bool IsAvailable(Guid lantedorServerId)
        {
            lock (m_unavailableLantedorServers)
            {
                return !m_unavailableLantedorServers.ContainsKey(lantedorServerId);
            }
        }

        /// <summary>
        /// Synchronous stop of every redirector service on each server. Per-service destroy errors
        /// are ignored and an unreachable host skips that server; other exceptions from the host or
        /// domain proxy are not caught here and reach the caller, leaving later servers
        /// unprocessed.
        /// </summary>
        public void StopAgents(IEnumerable<LantedorServer> lantedorServers)
        {
            foreach (var lantedorServer in lantedorServers)
            {
                try
                {
                    var isRunning = m_servicePortal.GetHostProxy(lantedorServer).ServiceDomainExists("RedirectorDomain");
                    if (isRunning)
                    {
                        var lantedorServerId = lantedorServer.Id.ToString();
                        var serviceDomainProxy = m_servicePortal.GetDomainProxy(lantedorServerId);
                        foreach (var service in serviceDomainProxy.GetServices())
                        {
                            try
                            {
                                // Matches on the full type name, so other services in the domain
                                // keep running.
                                if (service.ServiceType == typeof(RedirectorService).FullName)
                                {
                                    serviceDomainProxy.DestroyService(service.ServiceId);
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch (ServiceHostUnreachableException) { }
            }
        }

        #endregion

        #region Internal members
        /// <summary>
        /// Adds a server to the unavailable set once; a second call for the same id does nothing.
        /// The checker is subscribed before it is stored, and the update event is raised only on a
        /// real change and after the lock is released, so handlers run outside the lock.
        /// </summary>
        private void AddUnavailableLantedorServer(Guid lantedorServerId)
        {
            bool unavailableLantedorServersChanged = false;
            lock (m_unavailableLantedorServers)
            {
                if (!m_unavailableLantedorServers.ContainsKey(lantedorServerId))
                {
                    var checker = new LantedorServerAvailabilityChecker(lantedorServerId, m_dataAccess, m_servicePortal);
                    checker.LantedorServerDeleted += OnLantedorServerDeleted;
                    checker.LantedorServerAvailable += OnLantedorServerAvailable;
                    m_unavailableLantedorServers.Add(lantedorServerId, checker);
                    unavailableLantedorServersChanged = true;
                }
            }

            if (unavailableLantedorServersChanged)
            {
                LantedorServerAvailabilityUpdated.Raise(this);
            }
        }

        /// <summary>
        /// The checker is unsubscribed and disposed once it leaves the dictionary.
        /// LantedorServerAvailabilityUpdated is raised even when the id was not tracked.
        /// </summary>
        private void RemoveUnavailableLantedorServer(Guid lantedorServerId)
        {
            // The entry is removed, and its checker unsubscribed and disposed, all under the lock;
            // unsubscribing first means the disposed checker no longer calls back into this
            // controller.
            lock (m_unavailableLantedorServers)
            {
                LantedorServerAvailabilityChecker checker;
                if (m_unavailableLantedorServers.TryGetValue(lantedorServerId, out checker))
                {
                    m_unavailableLantedorServers.Remove(lantedorServerId);
                }

                if (checker != null)
                {
                    checker.LantedorServerDeleted -= OnLantedorServerDeleted;
                    checker.LantedorServerAvailable -= OnLantedorServerAvailable;
                    checker.Dispose();
                }
            }

            // Raised outside the lock on every call, so removing an untracked id, as
            // InitializeAsync does for a healthy server, still notifies listeners.
            LantedorServerAvailabilityUpdated.Raise(this);
        }

        /// <summary>
        /// Shows the LantedorServerAvailable. This is for logging unavailable lantedor server.
        /// </summary>
        [UserCommand("Media Router commands")]
        [DebugMethod]
        internal void ShowLantedorServerAvailability()
        {
            // Debug command that prints every server from data access sorted by id, marking
            // tracked ones Unavailable with their checker state and last check time. The
            // dictionary lock is held for the whole listing, including the data access query, so
            // adds and removes wait until it is printed.
            lock (m_unavailableLantedorServers)
            {
                List<LantedorServer> lantedorServers = m_dataAccess.LantedorServer.GetAll().ToList();
                lantedorServers.Sort((LantedorServer o1, LantedorServer o2) =>
                {
                    return o1.Id.CompareTo(o2.Id);
                });

                // Construct the output.
                var debugMethodContext = DebugMethodContext.Output;

                debugMethodContext.AppendLine(" ---------------------------------------------------------------------------------------------------");
                debugMethodContext.AppendLine("|          LantedorServer ID            | Availability |       State        |       Last check       |");
                debugMethodContext.AppendLine(" ---------------------------------------------------------------------------------------------------");

                foreach (var lantedorServer in lantedorServers)
                {
                    LantedorServerAvailabilityChecker availabilityChecker;
                    // A checker whose LastCheckTimestamp is still default(DateTime) shows "Not
                    // checked yet"; the state is padded to 15 characters and the time to 24.
                    if (m_unavailableLantedorServers.TryGetValue(lantedorServer.Id, out availabilityChecker))
                    {
                        debugMethodContext.AppendLine(
                            "| {0} |  Unavailable |{1, 15}     |{2, 24}|",
                            lantedorServer.Id,
                            availabilityChecker.State,
                            availabilityChecker.LastCheckTimestamp == default(DateTime) ? "Not checked yet" : availabilityChecker.LastCheckTimestamp.ToString()
                            );
                    }
                    else
                    {
                        debugMethodContext.AppendLine("| {0} |   Available  |                    |                        |", lantedorServer.Id);
                    }
                }

                debugMethodContext.AppendLine(" ---------------------------------------------------------------------------------------------------");
                // The total counts servers returned by data access, while the unavailable count is
                // the dictionary size, which can include ids that GetAll no longer returns.
                debugMethodContext.AppendLine("Total LantedorServer count: {0}, Unavailable count: {1}", lantedorServers.Count, m_unavailableLantedorServers.Count);
            }
        }
        #endregion
    }
}

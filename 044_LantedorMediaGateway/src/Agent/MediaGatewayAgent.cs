/*
 * Runs the media gateway agent as a hosted service and routes each streaming, session and export
 * request it receives to a MediaSourceManager. It also reports licensing, server connections and
 * health back to a linked role. InitializeAsync must run first: it applies the configuration to
 * global media settings, connects and initializes the directory proxy, and builds the export
 * listener and source manager. It then links the role, and StartListenAsync opens the RTSP adapter
 * and the REST and HTTP API servers and announces their endpoints to the role. Most request
 * methods dereference the manager, role or proxy directly, so they assume that setup has
 * completed. Losing the proxy logon, the role or the server certificate calls AutoDestroy, and
 * disposal goes through one memoized shutdown that releases listeners, proxy, manager and
 * factories in that order.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;

using Lantedor.Codec.Video;
using Lantedor.Diagnostics.Logging;

using Lantedor.Media.Gateway.Agent.Messages;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Objects;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Source;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Media.Objects;
using Lantedor.Media.Playback;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Platform.Security.Credentials;
using Lantedor.Platform.Security.Utilities;
using Lantedor.RoleManagement.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.GSpot;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.Publishing.Core;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.SpotlightServer.PlaybackObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Media.Gateway.Agent
{
    using Directory = System.IO.Directory;

    /// <summary>
    /// This is the main controller for the Media Gateway Agent service and the entry point for all requests made to the agent.
    /// </summary>
    internal class MediaGatewayAgent : LantedorService, IMediaGatewayAgent, IMediaStreamingAgent, IMediaSessionAgent
    {
        //Trace markers
        public const string HealthEventRtsp = "RtspServer";
        public const string HealthEventRest = "RestServer";

        //These fields are used to build the service.
        //They are initialized by the constructor of the service.
        private readonly Func<IRtspAgentAdapter> m_rtspAgentAdapterFactory;
        /// <summary>
        /// These factories are optional. When the RTSP, REST or API server factory is null, the
        /// matching Create method builds the concrete type itself. The role, detector, proxy
        /// builder, validator and export listener factories instead get defaults in the
        /// constructor.
        /// </summary>
        private readonly Func<IMediaStreamingAgent, IRestAgentAdapter> m_restAgentAdapterFactory;
        private readonly Func<string, EventHandler<ServiceLostEventArgs>, IMediaGatewayRole> m_roleLinking;
        private readonly ISecurityTokenValidatorFactory m_securityTokenValidatorFactory;
        private readonly IMediaGatewayAgentProxyBuilder m_mediaGatewayAgentProxyFactory;
        private readonly Func<string, IWebRoleEndPointsDetector> m_detectorLinking;
        private readonly Func<IRestStreamingListener, IExportListener, IApiHttpServer> m_apiHttpServerFactory;
        private readonly Func<IMediaGatewayAgentProxy, IExportListener> m_exportListenerFactory;

        /// <summary>
        /// Not readonly because InitializeAsync fills it with a MediaSourceFactory when none was
        /// injected; InternalShutdownAsync disposes whichever instance ends up here.
        /// </summary>
        private IMediaSourceFactory m_mediaSourceFactory;
        /// <summary>
        /// Holds the one shutdown run, so repeated ShutdownAsync or DisposeAsync calls await the
        /// same work instead of starting it again.
        /// </summary>
        private Task m_shutdownTask;

        //These fields are initialized on Initialize method call.
        private IRtspAgentAdapter m_rtspAgentAdapter;
        private IRestAgentAdapter m_restAgentAdapter;
        private IApiHttpServer m_apiHttpServer;

        /// <summary>
        /// Owns all sessions, sources and writers. It is null before InitializeAsync builds it and
        /// after shutdown disposes it, which is why the count properties fall back to zero.
        /// </summary>
        private MediaSourceManager m_mediaSourceManager;

        private ServerState m_serverState;
        private AgentConfiguration m_config;
        /// <summary>
        /// Set by RegisterRole or by linking in InitializeAsync, and cleared by OnRoleLost;
        /// license, connection, redirection and health calls all go through it.
        /// </summary>
        private IMediaGatewayRole m_role;
        /// <summary>
        /// GSpot URI of this agent with its trailing slash trimmed, built in InitializeAsync and
        /// sent as the caller identity on every role call and state change event.
        /// </summary>
        private string m_agentUri;
        private ISecurityTokenValidator m_securityTokenValidator;
        private IMediaGatewayAgentProxy m_mediaGatewayAgentProxy;
        private IExportListener m_exportListener;

        public IMediaGatewayAgentProxy MediaGatewayAgentProxy => m_mediaGatewayAgentProxy;

        public ServerState State
        {
            get
            {
                return m_serverState;
            }

            // Every transition is traced and broadcast; before InitializeAsync sets m_agentUri the
            // event carries a null URI.
            private set
            {
                m_serverState = value;
                ServiceLogger.Info?.Trace("Current state = {0}", m_serverState);
                StateChanged.Raise(this, new StateChangeEventArgs(m_agentUri, value));
            }
        }

        /// <summary>
        /// These counts read zero while no manager exists, that is before initialization completes
        /// or after shutdown.
        /// </summary>
        public int SessionCount => m_mediaSourceManager?.SessionCount ?? 0;

        public int SourceCount => m_mediaSourceManager?.SourceCount ?? 0;

        public int WriterCount => m_mediaSourceManager?.WriterCount ?? 0;

        public MediaSourceManager MediaSourceManager => m_mediaSourceManager;

        public AgentConfiguration Configuration => m_config;

        public event EventHandler<StateChangeEventArgs> StateChanged;

        /// <summary>
        /// Passing nulls makes each dependency fall back to its default, either in the constructor
        /// below or later in the Create methods and InitializeAsync.
        /// </summary>
        public MediaGatewayAgent()
            : this(null, null, null, null, null, null, null, null, null)
        {
        }

        public MediaGatewayAgent(Func<IRtspAgentAdapter> rtspAgentAdapterFactory, Func<IMediaStreamingAgent, IRestAgentAdapter> restAgentAdapterFactory, Func<string, EventHandler<ServiceLostEventArgs>, IMediaGatewayRole> roleLinking, IMediaSourceFactory mediaSourceFactory, ISecurityTokenValidatorFactory securityTokenValidatorFactory, IMediaGatewayAgentProxyBuilder proxyFactory, Func<string, IWebRoleEndPointsDetector> detectorLinking, Func<IRestStreamingListener, IExportListener, IApiHttpServer> apiHttpServerFactory, Func<IMediaGatewayAgentProxy, IExportListener> exportListenerFactory)
        {
            m_rtspAgentAdapterFactory = rtspAgentAdapterFactory;
            m_restAgentAdapterFactory = restAgentAdapterFactory;
            m_apiHttpServerFactory = apiHttpServerFactory;
            // The default export listener reads m_config only when invoked, which InitializeAsync
            // does after storing the configuration. Its limiter admits ConcurrentExportCountLimit
            // exports at once and up to that plus QueuedExportCountLimit in total. For example,
            // with 2 concurrent and 3 queued, five requests are admitted and three of them wait.
            m_exportListenerFactory = exportListenerFactory ?? (proxy => new ExportAgent(proxy, new ConcurrentCountRequestLimiter(m_config.ConcurrentExportCountLimit, m_config.ConcurrentExportCountLimit + m_config.QueuedExportCountLimit, m_config.ThrottledConcurrentExportTimeout), new MediaExporterFactory(), m_config));

            // Default role linking creates a service proxy for the role URI and subscribes the
            // supplied handler to its loss, so OnRoleLost runs when the role disappears.
            m_roleLinking = roleLinking ?? ((roleUri, roleLostHandler) =>
            {
                var role = ServicePortal.CreateServiceProxy<IMediaGatewayRole>(roleUri);
                ServiceProxy.SubscribeServiceLost(role, roleLostHandler);

                return role;
            });

            m_detectorLinking = detectorLinking ??
                                (serviceUri =>
                                {
                                    // The detector URI is checked before a proxy is created for
                                    // it; CreateApiHttpServer passes
                                    // Configuration.WebRoleDetectorFullUri here.
                                    Guard.ArgumentNotNullOrEmptyString(serviceUri, "serviceUri");
                                    return ServicePortal.CreateServiceProxy<IWebRoleEndPointsDetector>(serviceUri);
                                });

            // An injected builder is kept; otherwise the default MediaGatewayAgentProxyBuilder
            // builds the directory proxy in InitializeAsync.
            m_mediaGatewayAgentProxyFactory = proxyFactory ?? new MediaGatewayAgentProxyBuilder();

            m_mediaSourceFactory = mediaSourceFactory;

            m_securityTokenValidatorFactory = securityTokenValidatorFactory ?? new SecurityTokenValidatorFactory();
        }

        /// <summary>
        /// Initialize this object. Called once. Invoked by the framework.
        /// </summary>
        protected override void OnInitialize()
        {
            // Base initialization runs before the domain check below.
            base.OnInitialize();

            //Set the service domain for this host.
            if (!GlobalServiceHost.IsServiceDomainSet)
            {
                // The host-wide service domain is set only if nothing has set it yet, so an
                // existing domain is kept.
                GlobalServiceHost.SetServiceDomain(ServiceDomain);
            }
        }

        protected override Task OnDisposeAsync()
        {
            // Disposal goes through the same memoized shutdown as a direct ShutdownAsync call.
            return ShutdownAsync();
        }

        internal async Task ShutdownAsync()
        {
            // The first caller starts the shutdown; later callers await the stored task and
            // observe its outcome.
            if (m_shutdownTask == null)
            {
                m_shutdownTask = InternalShutdownAsync();
            }

            await m_shutdownTask;
        }

        private async Task InternalShutdownAsync()
        {
            // Yields at once, so InternalShutdownAsync returns its task to ShutdownAsync, which
            // stores it before any teardown runs.
            await Task.Yield();

            ServiceLogger.Debug?.Trace("InternalShutdownAsync > Starting shutdown procedure");

            // Listeners stop first, so no new RTSP or REST requests arrive while the proxy and
            // manager are being torn down.
            StopListen();

            if (m_mediaGatewayAgentProxy != null)
            {
                ServiceLogger.Debug?.Trace("InternalShutdownAsync > Disposing proxy");
                try
                {
                    // Unhooks the logoff handler before disposing, so Proxy_LoggedOff, which calls
                    // StopListen and AutoDestroy, is not run by the shutdown itself.
                    m_mediaGatewayAgentProxy.LoggedOff -= Proxy_LoggedOff;
                    m_mediaGatewayAgentProxy.Dispose();
                }
                catch (Exception ex)
                {
                    // Failures are only traced, so the remaining resources are still released.
                    ServiceLogger.TraceError(ex, "StopServer...");
                }
                m_mediaGatewayAgentProxy = null;
            }

            m_exportListener?.Dispose();
            m_exportListener = null;

            if (m_mediaSourceManager != null)
            {
                ServiceLogger.Debug?.Trace("InternalShutdownAsync > Disposing media source manager");
                try
                {
                    // Awaited, so all sessions are torn down before the factory that built their
                    // sources is disposed below.
                    await m_mediaSourceManager.DisposeAsync();
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceError(ex, "StopServer...");
                }
                m_mediaSourceManager = null;
            }

            ServiceLogger.Info?.Trace("Agent stopped.");

            //Release resources
            ((IDisposable)m_securityTokenValidator)?.Dispose();

            // Disposes the source factory, whether it was injected or built in InitializeAsync.
            m_mediaSourceFactory?.Dispose();

            CacheCleanerStarter.Stop();

            // Disposed is the final state; StateChanged subscribers learn of it only after the
            // resources above are released.
            State = ServerState.Disposed;

            ServiceLogger.Debug?.Trace("Disposed.");
        }

        /// <summary>
        /// Gets the id of the supplied user name.
        /// </summary>
        /// <param name="userName">The user name to find.</param>
        /// <param name="userId">The id of the user.</param>
        /// <returns>True if the user is found.</returns>
        public bool GetUserId(string userName, out Guid userId)
        {
            // Relies on the proxy built in InitializeAsync; before that, or after shutdown, the
            // field is null.
            return m_mediaGatewayAgentProxy.GetUserId(userName, out userId);
        }

        /// <summary>
        /// Gets the password of the supplied user name.
        /// Remark : Will only work with user name that were granted by <see cref="AgentConfiguration.AllowedUsers"/>.
        /// </summary>
        /// <param name="userName">The user name to find.</param>
        /// <param name="password">The password of the user. Only works with user name that were allowed.</param>
        /// <returns>True if the user is found.</returns>
        public bool GetUserPassword(string userName, out string password)
        {
            // Delegates to the proxy, which received the configured AllowedUsers when it was built
            // in InitializeAsync.
            return m_mediaGatewayAgentProxy.GetUserPassword(userName, out password);
        }

        /// <summary>
        /// Gets the state of this agent.
        /// </summary>
        public Task<ServerState> GetStateAsync()
        {
            // Wraps the current state in a completed task; the state changes only through the
            // private setter.
            return Task.FromResult(State);
        }

        /// <summary>
        /// Initializes the web server
        /// </summary>
        public async Task InitializeAsync(AgentConfiguration config)
        {
            ServiceLogger.Debug?.Trace(new TraceEntry("InitializeAsync...").SetDetailedMessage("{0}", config));

            // A null configuration throws here before any global setting is changed.
            Guard.ArgumentNotNull(config, "config");

            try
            {
                // Stored first because the export listener factory, the status report and most
                // later steps read m_config.
                m_config = config;

                //Overwrite the static config with the configuration.
                RoleStaticConfiguration.Instance.OverwriteWithAgentSpecificConfig(m_config);

                // The trailing slash is removed; the resulting string is sent with every role call
                // and state event.
                m_agentUri = GSpotProtocol.CreateUri(ServiceDomain.ServerGuid, ServiceDomain.ServiceDomainId, ServiceId).TrimEnd('/');

                //Tell that all service are local.
                SingletonHideout.Initialize(ServiceStrategy.AllLocal);
                SingletonHideout.Instance.LifetimeServiceUri = m_agentUri;

                ServiceLogger.Info?.Trace(new TraceEntry("Initialize Listening rtsp port {0} http port {1}...", m_config.EndPoints.RtspPort, m_config.EndPoints.HttpPort).SetDetailedMessage("{0}", m_config));

                //Make sure the tunnel buffer size is zero.
                GlobalMediaConfiguration.AntijitterBufferLength = TimeSpan.Zero;
                // The port bounds are read after the static configuration was overwritten with the
                // agent configuration, so agent-specific UDP bounds take effect.
                GlobalMediaConfiguration.UnicastPortAllocations = new DataRange<int>((int)RoleStaticConfiguration.Instance.LowerUdpPortBound, true, (int)RoleStaticConfiguration.Instance.UpperUdpPortBound, false);

                //Allow the config file to override the cache location.
                if (!GlobalMediaConfiguration.CacheRootLocation.EndsWith(config.PlayerCacheFolder))
                {
                    // Runs only when the current cache root does not already end with
                    // PlayerCacheFolder. A rooted folder replaces the root outright, while a
                    // relative one replaces the root's last segment. For example, a root
                    // C:\Cache\Player with folder Gateway becomes C:\Cache\Gateway.
                    if (Path.IsPathRooted(config.PlayerCacheFolder))
                        GlobalMediaConfiguration.CacheRootLocation = config.PlayerCacheFolder;
                    else
                        GlobalMediaConfiguration.CacheRootLocation = GetCacheDirectory(GlobalMediaConfiguration.CacheRootLocation, config.PlayerCacheFolder);
                }

                // A relative export directory becomes a sibling of the final cache root, computed
                // after the block above may have changed that root. With root C:\Cache\Gateway and
                // Export, the result is C:\Cache\Export.
                if (!Path.IsPathRooted(m_config.ExportWorkingDirectory))
                {
                    m_config.ExportWorkingDirectory = GetCacheDirectory(GlobalMediaConfiguration.CacheRootLocation, m_config.ExportWorkingDirectory);
                }

                ServiceLogger.Debug?.Trace("Creating cache root at {0}", GlobalMediaConfiguration.CacheRootLocation);
                // Creates the cache root if it does not exist; an existing directory is left as
                // is.
                Directory.CreateDirectory(GlobalMediaConfiguration.CacheRootLocation);

                //Make sure we clear the cache at startup.
                GlobalMediaConfiguration.ClearCacheAtStartup = true;
                //No licences need to be used.
                GlobalMediaConfiguration.DisplayOverlaysAtDiscovery = false;
                // The configuration gives gigabytes while this setting is in megabytes, as the
                // status report prints it, so 2 GB becomes 2048.
                GlobalMediaConfiguration.MaximumCacheSize = config.MaximumCacheSizeInGB * 1024;

                RtpFrameBuilderConfiguration.Default.DropIncompleteFrames = true;
                // The cleanup interval is truncated to whole seconds, so 90.7 seconds becomes 90.
                PlaybackCacheConfiguration.Default.CleanupIntervalInSeconds = (int)m_config.CacheCleanupInterval.TotalSeconds;

                // WaitingForDirectoryConnection covers validator creation and proxy
                // initialization, until StartListenAsync moves to Starting.
                State = ServerState.WaitingForDirectoryConnection;

                using (ServiceLogger.TraceStopWatch("Creating security token validator"))
                {
                    // Created before the proxy because CreateApiHttpServer later wraps it in a
                    // TokenUserIdResolver.
                    m_securityTokenValidator = await m_securityTokenValidatorFactory.CreateAsync(ServiceDomain.TrustManager);
                }

                // The directory endpoint is read from the domain's global storage and handed to
                // the proxy builder with the server certificate, role entity and allowed users.
                var directoryEndpoint = await TaskEx.NoCapture(ServiceDomain.GlobalStorage.GetValueAsync<string>(KnownStorageKeys.ConnectedDirectoryEndpoint));
                ServiceLogger.Info?.Trace(new TraceEntry("Proxy connecting to {0}", directoryEndpoint));

                m_mediaGatewayAgentProxy = m_mediaGatewayAgentProxyFactory.Build(directoryEndpoint, new CertificateCredentials("Service", ServiceDomain.ServerCertificate), m_config.RoleEntityGuid, ServiceDomain.ServerGuid, m_config.AllowedUsers);
                // Subscribed before initialization completes, so a logoff at any later point stops
                // the listeners and destroys the agent.
                m_mediaGatewayAgentProxy.LoggedOff += Proxy_LoggedOff;

                try
                {
                    using (ServiceLogger.TraceStopWatch("Initializing Media Gateway agent proxy"))
                    {
                        // A failure here is not rethrown: the agent destroys itself and
                        // InitializeAsync returns normally.
                        await m_mediaGatewayAgentProxy.Initialization;
                    }
                }
                catch (Exception e)
                {
                    ServiceLogger.TraceError(e, "Failed to initialize proxy to the directory...");
                    AutoDestroy();
                    return;
                }

                // Needs both the initialized proxy and m_config, so it cannot run earlier.
                m_exportListener = m_exportListenerFactory(m_mediaGatewayAgentProxy);

                // An injected factory is kept; otherwise the default needs the initialized proxy's
                // inner Proxy and LocalNetwork.
                m_mediaSourceFactory = m_mediaSourceFactory ?? new MediaSourceFactory(m_mediaGatewayAgentProxy.Proxy, Configuration, m_mediaGatewayAgentProxy.LocalNetwork);
                m_mediaSourceManager = new MediaSourceManager(this, m_mediaSourceFactory);

                // If RegisterRole already supplied a role, no link is made here and OnRoleLost is
                // not subscribed by this path.
                if (m_role == null)
                {
                    try
                    {
                        using (ServiceLogger.TraceStopWatch("Linking to the Media Gateway role"))
                        {
                            m_role = m_roleLinking(m_config.RoleFullUri, OnRoleLost);
                        }
                    }
                    catch (ServiceNotFoundException)
                    {
                        // An unreachable role ends startup like a proxy failure: AutoDestroy, then
                        // a normal return without throwing.
                        ServiceLogger.Info?.Trace("Role is not reachable. Agent will not start");
                        AutoDestroy();
                        return;
                    }
                }


                // Subscribed before listening starts, so a certificate change during startup also
                // triggers AutoDestroy.
                ServiceDomain.TrustManager.CurrentServerCertificateChanged += OnCurrentServerCertificateChanged;

                await StartListenAsync();
            }
            catch (Exception e)
            {
                // Any other failure, including a rethrown RTSP or REST startup error, destroys the
                // agent and is rethrown to the caller.
                ServiceLogger.TraceError(e, "Exception in Initialize: {0}", e.Message);
                AutoDestroy();
                throw;
            }
        }

        private static string GetCacheDirectory(string cacheRootLocation, string directoryName)
        {
            // Splits on the platform separator and swaps the last segment for directoryName.
            var path = cacheRootLocation.Split(Path.DirectorySeparatorChar);
            path[path.Length - 1] = directoryName;
            // Re-adds the separator to the first element so Path.Combine keeps the result rooted.
            // "C:" alone would combine drive-relative, and the empty first element of a Unix path
            // such as /var/cache becomes "/".
            path[0] += Path.DirectorySeparatorChar;

            return Path.Combine(path);
        }

        /// <summary>
        /// Registers the role with the agent. The role will learn the effective configuration of the agent.
        /// </summary>
        /// <param name="gatewayRole">The role to update.</param>
        public void RegisterRole(IMediaGatewayRole gatewayRole)
        {
            // A role set here before InitializeAsync makes it skip linking to RoleFullUri.
            m_role = gatewayRole;
        }

        #region Local role callbacks ---------------------------------------------------------------

        private Task<bool> RequestLicenseAsync(StringId<SessionId> sessionId, LicenseKind licenseKind)
        {
            // Assumes a role is linked; the agent URI tells the role which agent requests the
            // license.
            return m_role.RequestLicenseAsync(m_agentUri, sessionId, licenseKind);
        }

        public Task ReleaseLicenseAsync(StringId<SessionId> sessionId, LicenseKind kind)
        {
            // Skipped after disposal, or once OnRoleLost has cleared the role; a completed task is
            // returned so callers can still await it.
            if (!IsDisposed && m_role != null)
            {
                return m_role.ReleaseLicenseAsync(m_agentUri, sessionId, kind);
            }

            return TaskEx.CompletedTask;
        }

        public async Task AddServerConnectionAsync(StreamRequest streamRequest, StringId<SessionId> sessionId)
        {
            // A false reply from the role becomes an exception, so callers cannot go on with a
            // connection the role did not add.
            bool success = await m_role.AddServerConnectionAsync(m_agentUri, streamRequest, sessionId);

            if (!success)
            {
                throw new Exception("Failed to add connection.");
            }
        }

        public Task RemoveServerConnectionAsync(StreamRequest streamRequest, StringId<SessionId> sessionId)
        {
            // After disposal the role is not contacted and a completed task is returned.
            if (!IsDisposed)
            {
                return m_role.RemoveServerConnectionAsync(m_agentUri, streamRequest, sessionId);
            }

            return TaskEx.CompletedTask;
        }

        public Task<string> GetAgentStatusAsync()
        {
            // With no server GUID the name is null. Otherwise it is the proxy's server name, or
            // the placeholder text when the proxy is missing or returns no name.
            var serverName = ServiceDomain?.ServerGuid is null ? null : m_mediaGatewayAgentProxy?.GetServerName(ServiceDomain.ServerGuid) ?? "<Agent Proxy not connected>";

            var sb = new StringBuilder();
            sb.AppendLine("Agent running on server {0} ({1})", serverName, m_config.EndPoints.DefaultPrivateAddress);

            if (ServiceDomain?.ServerGuid is not null)
            {
                // Skipped when the proxy is null.
                m_mediaGatewayAgentProxy?.GetServerPrivateIpAddresses(ServiceDomain.ServerGuid)
                .ForEach(ipAddress => sb.AppendLine("\t - {0}", ipAddress));
            }
            else
            {
                sb.AppendLine("\t - No service domain, so no ips...");
            }

            // A missing proxy is reported as not connected.
            sb.AppendLine(m_mediaGatewayAgentProxy?.IsLoggedOn ?? false ? "\tAgent Proxy is connected" : "\tAgent Proxy is not connected");

            sb.AppendLine("\tCurrent State = {0}", State);

            sb.AppendLine("\tHttp port: {0}", m_restAgentAdapter?.ListenPort);
            sb.AppendLine("\tRtsp port: {0}", m_rtspAgentAdapter?.ListenPort);
            sb.AppendLine("\tUpd reception port range: {0} - {1}", GlobalMediaConfiguration.UnicastPortAllocations.LowerBound, GlobalMediaConfiguration.UnicastPortAllocations.UpperBound);

            sb.AppendLine("\tCache Location: {0}", GlobalMediaConfiguration.CacheRootLocation);
            sb.AppendLine("\t\tMax size: {0}MB Cleaned every {1}sec", GlobalMediaConfiguration.MaximumCacheSize, PlaybackCacheConfiguration.Default.CleanupIntervalInSeconds);

            // Converts the update period to frames per second: a 200 ms period prints 5, and a
            // zero period prints 0 instead of dividing by zero.
            sb.AppendLine("\tTranscoding default parameters: {0} at {1}fps", m_config.JpegMaxResolution, m_config.JpegUpdateRate.TotalMilliseconds != 0 ? 1000 / m_config.JpegUpdateRate.TotalMilliseconds : 0);

            sb.AppendLine("\t# sessions = {0}", m_mediaSourceManager?.SessionCount);
            sb.AppendLine("\t# stream in = {0}", m_mediaSourceManager?.SourceCount);
            sb.AppendLine("\t# stream out = {0}", m_mediaSourceManager?.WriterCount);

            // Appends the manager's own detailed status; nothing is appended when no manager
            // exists.
            sb.Append(m_mediaSourceManager?.GetStatus(m_mediaGatewayAgentProxy));
            return Task.FromResult(sb.ToString());
        }

        public Task<AgentIpEndPoints> IsRedirectionRequiredAsync(Guid? cameraId, AddressFamily addressFamily, CommunicationProtocol protocol, RequestedStreamUsage streamUsage)
        {
            // Forwards the request to the role with this agent's URI and returns the role's
            // endpoints unchanged.
            return m_role.VerifyRequestRedirectionAsync(m_agentUri, addressFamily, protocol, cameraId, streamUsage);
        }

        public UsageInfo GetUsage()
        {
            // Pairs the current session count with the configured soft limit; this requires the
            // manager to exist.
            return new UsageInfo(m_mediaSourceManager.SessionCount, Configuration.SessionCountSoftLimit);
        }

        #endregion Local role callbacks ----------------------------------------------------------

        #region Agent configuration callbacks -------------------------------------------------------
        private async Task LogHealthEventAsync(string context, string message, Exception exError)
        {
            try
            {
                // Clears any event under the same context before logging the new one. Errors are
                // only traced because callers fire and forget this task.
                await m_role.ClearHealthEventAsync(m_agentUri, context);
                await m_role.LogHealthEventAsync(m_agentUri, context, message, exError?.ToString() ?? string.Empty);
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, "LogHealthEvent {0}...", context).SetDetailedMessage("Message: {0}\r\nException: {1}", message, exError));
            }
        }

        private async Task ClearHealthEventAsync(string context)
        {
            try
            {
                // Errors are only traced, for the same fire-and-forget callers as
                // LogHealthEventAsync.
                await m_role.ClearHealthEventAsync(m_agentUri, context);
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(new TraceEntry(ex, "ClearLogHealthEvent {0}...", context));
            }
        }

        private async Task StartListenAsync()
        {
            // Starting holds until the endpoints are announced to the role, then becomes
            // Listening.
            State = ServerState.Starting;

            try
            {
                // The RTSP adapter is created only when none exists; StopListen nulls it, so a
                // later start would create a new one.
                if (m_rtspAgentAdapter == null)
                {
                    m_rtspAgentAdapter = CreateRtspAgentAdapter();
                    m_rtspAgentAdapter.StreamEnd += OnStreamEnd;

                    // The adapter's actual port is written back, so the status report and the
                    // endpoints sent to the role use it.
                    m_config.EndPoints.RtspPort = m_rtspAgentAdapter.ListenPort;
                    // Success clears an earlier RTSP health event in the background, without
                    // delaying startup.
                    TaskEx.FireAndForget(ClearHealthEventAsync(HealthEventRtsp));
                }
            }
            catch (Exception e)
            {
                //failed to start rtsp interface
                var message = string.Format(TLanguage.GetString(6829), m_config.EndPoints.RtspPort);
                // The failure is traced, logged as a health event in the background, and rethrown
                // so InitializeAsync destroys the agent.
                ServiceLogger.TraceError(new TraceEntry(e, "Failed to start rtsp interface...").SetDetailedMessage(m_config.ToString()));
                TaskEx.FireAndForget(LogHealthEventAsync(HealthEventRtsp, message, e));
                throw;
            }

            try
            {
                // The REST adapter must exist before the HTTP server, which takes it as its
                // streaming listener and uses its Root.
                m_restAgentAdapter = m_restAgentAdapter ?? CreateRestAgentAdapter();

                m_apiHttpServer = m_apiHttpServer ?? CreateApiHttpServer();

                TaskEx.FireAndForget(ClearHealthEventAsync(HealthEventRest));
            }
            catch (Exception e)
            {
                //failed to start rest interface
                var message = string.Format(TLanguage.GetString(268435848), m_config.EndPoints.HttpPort);
                ServiceLogger.TraceError(new TraceEntry(e, "Failed to start rest interface...").SetDetailedMessage(m_config.ToString()));
                 // Same handling as the RTSP failure, under the REST context.
                 TaskEx.FireAndForget(LogHealthEventAsync(HealthEventRest, message, e));
                throw;
            }

            // Announces the configured endpoints together with the server's private addresses;
            // Listening is set only after this call completes without throwing.
            await m_role.SetServerListeningAsync(m_agentUri, new AgentIpEndPoints(m_config.EndPoints, m_mediaGatewayAgentProxy.GetServerPrivateIpAddresses(ServiceDomain.ServerGuid)));

            State = ServerState.Listening;
        }

        private IRtspAgentAdapter CreateRtspAgentAdapter()
        {
            // The default adapter receives m_role, so it must be created after the role is linked
            // in InitializeAsync.
            return m_rtspAgentAdapterFactory != null
                ? m_rtspAgentAdapterFactory()
                : new RtspAgentAdapter(this, m_role, m_config.EndPoints.RtspPort, m_config.SecureServer);
        }
        private IApiHttpServer CreateApiHttpServer()
        {
            // An injected factory gets only the listener and the export listener. The default path
            // also builds thumbnail generation and token-based user resolution, and initializes
            // ports and the certificate itself.
            if (m_apiHttpServerFactory != null)
                return m_apiHttpServerFactory(m_restAgentAdapter as IRestStreamingListener, m_exportListener);

            // The as cast yields null when the REST adapter does not implement
            // IRestStreamingListener.
            var apiHttpServer = new ApiHttpServer(m_restAgentAdapter as IRestStreamingListener, new ThumbnailsGenerationAgent(m_mediaGatewayAgentProxy), m_exportListener, new TokenUserIdResolver(m_securityTokenValidator));
            // Binds the HTTP and HTTPS ports with the server certificate current at this moment
            // and the REST adapter's Root; a later certificate change is handled by destroying the
            // agent.
            apiHttpServer.Initialize(m_detectorLinking(Configuration.WebRoleDetectorFullUri), Configuration.EndPoints.HttpPort, Configuration.EndPoints.HttpsPort, m_restAgentAdapter.Root, ServiceDomain.TrustManager.ServerCertificate, Configuration.SignalrMessageQueueCount);
            return apiHttpServer;
        }

        private IRestAgentAdapter CreateRestAgentAdapter()
        {
            // An injected factory receives this agent as the IMediaStreamingAgent that REST
            // requests are forwarded to.
            if (m_restAgentAdapterFactory != null)
                return m_restAgentAdapterFactory(this);

            return new RestAgentAdapter(this);
        }

        private void OnCurrentServerCertificateChanged(object sender, CertificateChangedEventArgs e)
        {
            ServiceLogger.Info?.Trace("Current server certificate changed. Restarting the agent.");
            // The agent is destroyed rather than rebinding the new certificate in place.
            AutoDestroy();
        }

        private void StopListen()
        {
            ServiceLogger.Info?.Trace("Stopping agent.");
            // Each listener is stopped in its own try block, so a failure in one does not leave
            // the others open.
            try
            {
                if (m_rtspAgentAdapter != null)
                {
                    // Unhooked before disposal, so a stream end raised while disposing does not
                    // schedule another teardown.
                    m_rtspAgentAdapter.StreamEnd -= OnStreamEnd;
                    m_rtspAgentAdapter.Dispose();
                }
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(ex, "Exception in StopListen of rtsp server...");
            }
            finally
            {
                // Nulled even when disposal fails, so StartListenAsync would create a new adapter.
                m_rtspAgentAdapter = null;
            }

            try
            {
                m_restAgentAdapter?.Dispose();
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(ex, "Exception in StopListen of the rest server...");
            }
            finally
            {
                // Same reset for the REST adapter, which StartListenAsync recreates only when it
                // is null.
                m_restAgentAdapter = null;
            }

            try
            {
                m_apiHttpServer?.Dispose();
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceError(ex, "Exception in StopListen of http server...");
            }
        }
        #endregion Agent configuration callbacks ---------------------------------------------------

        #region Distant role callbacks -------------------------------------------------------------

        #region Session management

        public Task<SessionDescriptor> DescribeAsync(StreamRequest streamRequest)
        {
            // Builds the session description for the request through the manager.
            return m_mediaSourceManager.GenerateSdpAsync(streamRequest);
        }

        public async Task<RtspHeaderTransport> SetupAsync(IStreamWriterFactory streamWriterFactory, StringId<SessionId> sessionId, StreamRequest streamRequest)
        {
            ServiceLogger.Debug?.Trace("Requesting license for session {0}", sessionId);

            // RTP requests consume an RTSP license; every other format consumes a web client
            // license.
            var kind = streamRequest.Format == SupportedVideoFormat.Rtp
                       ? LicenseKind.Rtsp
                       : LicenseKind.WebClient;

            if (!(await RequestLicenseAsync(sessionId, kind)))
            {
                ServiceLogger.TraceWarning("No more license available.");
                // Thrown before any session setup, so nothing needs releasing.
                throw new LicenseDeniedException();
            }

            ServiceLogger.Debug?.Trace("License for session {0} requested", sessionId);

            try
            {
                // The manager receives the same license kind that was granted above.
                return await m_mediaSourceManager.SetupAsync(streamWriterFactory, sessionId, streamRequest, kind);
            }
            catch (Exception e)
            {
                ServiceLogger.Debug?.Trace(e, "License for session {0} released", sessionId);
                // Returns the license taken above when setup fails, then rethrows the original
                // error.
                await ReleaseLicenseAsync(sessionId, kind);
                throw;
            }
        }

        public Task StopAsync(StringId<SessionId> sessionId, bool isCleanStop)
        {
            // Uses the manager's TryTeardownAsync, whereas TeardownAsync below calls its
            // TeardownAsync; OnStreamEnd tears sessions down through here.
            return m_mediaSourceManager.TryTeardownAsync(sessionId);
        }

        public Task SetTranscodingParametersAsync(StringId<SessionId> sessionId, List<SupportedVideoFormat> supportedVideoFormats, TranscodingParameters transcodingParameters)
        {
            return m_mediaSourceManager.SetTranscodingParametersAsync(sessionId, supportedVideoFormats, transcodingParameters);
        }

        public void ControlPtz(StringId<SessionId> sessionId, PtzCommandType command, int arg1, int arg2)
        {
            // Forwards the PTZ command and its two arguments for the session straight to the
            // manager.
            m_mediaSourceManager.ControlPtz(sessionId, command, arg1, arg2);
        }

        public SessionInfo GetSessionInformation(StringId<SessionId> sessionId)
        {
            return m_mediaSourceManager.GetSessionInformation(sessionId);
        }

        public List<SessionInfo> GetSessionsInformations(Predicate<SessionInfo> searchCriteria)
        {
            return m_mediaSourceManager.GetSessionsInformations(searchCriteria);
        }

        #endregion Session management

        #region Session commands
        public Task<StreamRequestResponse> PlayAsync(StringId<SessionId> sessionId, StreamRequest streamRequest)
        {
            // This and the session commands below pass the session id to the manager unchanged;
            // they assume InitializeAsync has built it.
            return m_mediaSourceManager.PlayAsync(sessionId, streamRequest);
        }

        public Task PauseAsync(StringId<SessionId> sessionId)
        {
            return m_mediaSourceManager.PauseAsync(sessionId);
        }

        public Task<StreamRequestResponse> ResumeAsync(StringId<SessionId> sessionId)
        {
            return m_mediaSourceManager.ResumeAsync(sessionId);
        }

        public Task TeardownAsync(StringId<SessionId> sessionId)
        {
            return m_mediaSourceManager.TeardownAsync(sessionId);
        }

        public Task SetTimelineRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range)
        {
            return m_mediaSourceManager.SetTimelineRangeAsync(sessionId, range);
        }

        public Task SetLoopRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range)
        {
            return m_mediaSourceManager.SetLoopRangeAsync(sessionId, range);
        }

        public Task SeekAsync(StringId<SessionId> id, DateTime seekTime, PlaySpeed speed, Generation generation = null)
        {
            // The optional generation is passed through as is, null when omitted.
            return m_mediaSourceManager.SeekAsync(id, seekTime, speed, generation);
        }

        public Task SetSpeedAsync(StringId<SessionId> id, PlaySpeed speed, Generation generation = null)
        {
            return m_mediaSourceManager.SetSpeedAsync(id, speed, generation);
        }

        public Task NextFrameAsync(StringId<SessionId> id)
        {
            return m_mediaSourceManager.NextFrameAsync(id);
        }

        public Task PreviousFrameAsync(StringId<SessionId> id)
        {
            return m_mediaSourceManager.PreviousFrameAsync(id);
        }

        #endregion Session commands
        #endregion

        [UserCommand("Media Gateway Commands")]
        [DebugMethod(DisplayName = "Agent configuration")]
        public void DisplayMediaGatewayAgentConfiguration()
        {
            // Writes the configuration's text form to the debug command output.
            DebugMethodContext.Output.AppendLine(m_config.ToString());
        }

        #region Event handlers ---------------------------------------------------------------------

        private void OnStreamEnd(object sender, EventArgs<StringId<SessionId>> e)
        {
            ServiceLogger.Info?.Trace("OnStreamEnd Session: Teardown of session {0}", e.Data);
            // Teardown runs in the background, so the adapter's event handler returns at once; the
            // stop is flagged as not clean.
            TaskEx.FireAndForget(StopAsync(e.Data, false));
        }

        private void Proxy_LoggedOff(object sender, EventArgs e)
        {
            ServiceLogger.Info?.Trace("Proxy logged off.");

            // Listeners stop immediately, before AutoDestroy runs.
            StopListen();
            AutoDestroy();
        }

        private void OnRoleLost(object sender, EventArgs e)
        {
            ServiceLogger.TraceError("Role lost. Shutting down.");

            try
            {
                // Any unsubscribe error is swallowed, so the role reference is still cleared and
                // AutoDestroy still runs.
                ServiceProxy.UnsubscribeServiceLost(m_role, OnRoleLost);
            }
            catch (Exception)
            {
            }

            // With the role cleared, ReleaseLicenseAsync no longer contacts it.
            m_role = null;

            AutoDestroy();
        }

        #endregion Event handlers ------------------------------------------------------------------
    }
}

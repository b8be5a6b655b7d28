/*
 * Hosts the access control role inside the role framework. The constructor records the singleton
 * and tries to start a syslog listener. OnRoleLoaded builds a Unity container that holds the
 * role's own instances, creates AccessManagerRoleService, runs RoleInitializationWorkflow and then
 * registers the role as a diagnostic tool in the diagnostics domain. Later requests such as
 * lockdown, report queries and diagnose run on NetDelegatedThreadPool workers, and they reach
 * container services by posting LocateService commands to the role service through ResolveAsync.
 * OnDispose sets m_isDisposing, completes Stopping and then disposes the parts in a fixed order.
 */
namespace Lantedor.AccessControl.AccessManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Reactive.Disposables;
    using System.Threading;
    using System.Threading.Tasks;
    using Config;
    using DirectoryProxyBridge;
    using DirectoryProxyBridge.Interfaces;
    using DirectoryProxyBridge.Services;
    using Lantedor.AccessControl.AccessManager.RoleEntity;
    using Lantedor.AccessControl.AccessManager.Services;
    using Lantedor.AccessControl.AccessManager.Strategies;
    using Lantedor.AccessControl.AccessManager.Tools;
    using Lantedor.AccessControl.Infrastructure.Interfaces;
    using Lantedor.AccessControl.Interfaces.AccessManager;
    using Lantedor.AccessControl.Reporting;
    using Lantedor.AccessControl.UnitManagement;
    using Lantedor.AccessControl.Utils;
    using Lantedor.Configuration;
    using Lantedor.Diagnostics;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.HealthMonitoring;
    using Lantedor.Network;
    using Lantedor.Platform.Diagnostics;
    using Lantedor.RoleManagement;
    using Lantedor.RoleManagement.Helpers;
    using Lantedor.RoleManagement.Services;
    using Lantedor.RoleManagement.Utilities.Services;
    using Lantedor.ServiceModel;
    using Lantedor.ServiceModel.GSpot;
    using Lantedor.ServiceModel.Publishing;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using static Lantedor.Sentinel.Common.Enumerations.Images;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Common.Config.Diagnostic;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Unit;
    using Lantedor.Synergis.Routables.Actions.Diagnostic;
    using Lantedor.Synergis.Routables.Notifications;
    using Lantedor.Synergis.IntegrationCommon.Interfaces;
    using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;

    /// <summary>
    /// Role of Access Control
    /// </summary>
    [RoleProperty("{C04C211F-384B-4529-91F3-7129FFA100E0}", false, 5076, 5077,
        SmallImage.AccessControl, LargeImage.AccessControlLarge)]
    [RoleServiceProperty(InstanceName, LoadingStrategyType.ExternalProcess, ProcessName = "LantedorAccessManager")]
    [RoleSupport(typeof(AccessManagerRoleSupport))]
    public partial class AccessManagerRole : RoleService, IDiagnosticToolService, IDisposable, IUnitLockdown, IServiceLifetimeProvider, IConfigurationSource, IDiscoveryConfigurationSource, INetworkEnvironment
    {
        /// <summary>
        /// Built in the constructor from RoleEntityGuid. OnExceptionEscaped forwards exceptions
        /// that escape the initialization pool or the initialization workflow to this logger.
        /// </summary>
        readonly SendExceptionsViaEmail m_exceptionLogger;
        /// <summary>
        /// Simple syslog server to receive controller events
        /// </summary>
        public readonly SimpleSyslogServer m_syslogServer;
        /// <summary>
        /// Exception escaping from startup of Syslog server on the local host.
        /// </summary>
        public readonly Exception m_syslogServerStartException;

        /// <summary>
        /// Completed with the current UTC time in OnDispose and exposed through Stopping so other
        /// code can await shutdown. The m_isDisposing guard in OnDispose keeps SetResult from
        /// running a second time, which would throw InvalidOperationException.
        /// </summary>
        private System.Threading.Tasks.TaskCompletionSource<DateTime> m_stopping = new TaskCompletionSource<DateTime>();

        /// <summary>
        /// Serves as the service instance name in RoleServiceProperty and as the section key for
        /// every GlobalConfigurationManager read. It is also registered in the container under the
        /// name "InstanceName".
        /// </summary>
        internal const string InstanceName = "AccessManager";

        /// <summary>
        /// Worked example for the loop in ConnectToDiagnosticDomain with these values: registration
        /// calls 1 to 6 fail and each raises attempt by one, reaching 6, with a 10 s sleep after
        /// each. Call 7 fails, the check 6 &lt;= 5 is false, and the loop stops. That is at most
        /// seven calls and about 60 s of waiting.
        /// </summary>
        private const int DiagnosticDomainConnectionAttempts = 5;
        private const int DiagnosticDomainReconnectionTimeout = 10000;

        /// <summary>
        /// Filled lazily by ConfiguredNetworkBindingAddress. EntityManager_EntityInvalidated resets
        /// it to null when the role entity changes, so the next read parses the server's binding
        /// again.
        /// </summary>
        private PhysicalAddress m_cachedNetworkBinding;

        /// <summary>
        /// Assigned in the instance constructor, so the most recently constructed role is the one
        /// returned by Instance. OnRoleLoaded reads GeneralConfig through it.
        /// </summary>
        private static AccessManagerRole s_instance;

        /// <summary>
        /// Provides access to the default thread pool.
        /// </summary>
        AccessControl.Tools.IThreadPool DefaultThreadPool { get { return m_unityContainer.Resolve<AccessControl.Tools.IThreadPool>(); } }

        /// <summary>
        /// Created at the start of OnRoleLoaded, registered in the container with an externally
        /// controlled lifetime and handed to the workflow. EnsureWeShouldBeInformationProvider
        /// queues entity edits and commits through it.
        /// </summary>
        IProxyEntityUpdaterService EntityUpdater;

        /// <summary>
        /// Copied from the workflow after Initialize. Guid.Empty means no health session exists,
        /// and OnDispose then skips unregistering the status provider.
        /// </summary>
        private Guid m_accessControlUnitSessionId;

        /// <summary>
        /// Set by the first OnDispose call. ResolveAsync and the diagnose handlers check it so they
        /// refuse new work during shutdown.
        /// </summary>
        private bool m_isDisposing = false;

        /// <summary>
        /// Taken from the workflow after Initialize. OnDispose unregisters it from the health
        /// session and then disposes it.
        /// </summary>
        HealthMonitoring.Providers.UnitStatusProvider m_unitStatusProvider;

        /// <summary>
        /// Assigned only after workflow.Initialize returns. If initialization throws earlier, it
        /// stays null, OnDispose skips disposing it, and DefaultThreadPool cannot resolve a pool
        /// from it.
        /// </summary>
        private UnityContainer m_unityContainer;

        /// <summary>
        /// Collects subscriptions that OnDispose disposes by hand after the container, outside
        /// Unity's disposal order.
        /// </summary>
        private CompositeDisposable m_otherUnmanagedResources = new CompositeDisposable();

        #region AccessManager commands


        # region UserCommands region
        /// <summary>
        /// Lockdown/UnlockAll all units
        /// </summary>
        [UserCommand("AccessManager commands")]
        [DebugMethod(DisplayName = "Lockdown units")]
        public void LockdownAllUnits(bool activate, string units)
        {
            // Passes onlyIfDifferent as false, so the request is sent for every listed unit. The
            // status string that Lockdown returns is discarded.
            Lockdown(activate, false, units);
        }
        #endregion

        #region DebugCommands

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are compiled only in DEBUG builds.
        /// Each pass waits delay ms before each of its two posts, so count 2 with delay 1000 posts
        /// Down, Up, Down, Up over about four seconds. A count of zero or less posts nothing.
        /// </summary>
        [Conditional("DEBUG")]
        [UserCommand("AccessManager commands")]
        [DebugMethod(DisplayName = "Enter reporting down/up loop")]
        public void ReportingOnOffLoop(int count, int delay)
        {
            // DefaultThreadPool resolves through m_unityContainer, so this works only after
            // OnRoleLoaded has assigned the container.
            DefaultThreadPool.QueueWorkItem(async () =>
            {
                // The writer is resolved once, before the loop, so every Up command carries the
                // same reporting subsystem instance.
                var activityLogger = await ResolveAsync<Logging.IReportingEventWriter>();

                for (int i = 1; i <= count; i++)
                {
                    await Task.Delay(delay);
                    Service.Post(new RoleCommand.ReportingSubsystemIsDown());
                    await Task.Delay(delay);
                    Service.Post(new RoleCommand.ReportingSubsystemIsUp() { ReportingSubsystem = activityLogger, ConnectionString = "fake" });
                }
            });
        }

        /// <summary>
        /// Reads each section fresh from GlobalConfigurationManager rather than from CachedConfig,
        /// so the output shows the values stored at call time. Each section is written to the debug
        /// output under a banner line, followed by a blank line.
        /// </summary>
        [UserCommand("AccessManager commands")]
        [DebugMethod(DisplayName = "Show current values of AccessManager.gconfig")]
        public void ShowCurrentAMconfig()
        {
            var generalConfig = GlobalConfigurationManager.GetConfigurationSection<AccessControlGeneralConfig>(InstanceName);
            DebugMethodContext.Output.AppendLine("**************** general section *******************");
            DebugMethodContext.Output.Append(ConfigPresenter.GetConfiguration(generalConfig));
            DebugMethodContext.Output.AppendLine();

            var eventHistoryConfig = GlobalConfigurationManager.GetConfigurationSection<AccessControlEventHistoryConfig>(InstanceName);
            DebugMethodContext.Output.AppendLine("**************** event history section *******************");
            DebugMethodContext.Output.Append(ConfigPresenter.GetConfiguration(eventHistoryConfig));
            DebugMethodContext.Output.AppendLine();

            var unitdiscoveryConfig = GlobalConfigurationManager.GetConfigurationSection<AccessControlUnitDiscoveryConfig>(InstanceName);
            DebugMethodContext.Output.AppendLine("**************** unit discovery section *******************");
            DebugMethodContext.Output.Append(ConfigPresenter.GetConfiguration(unitdiscoveryConfig));
            DebugMethodContext.Output.AppendLine();

            var historyConfig = GlobalConfigurationManager.GetConfigurationSection<AccessControlEventHistoryConfig>(InstanceName);
            DebugMethodContext.Output.AppendLine("**************** Event history section *******************");
            DebugMethodContext.Output.Append(ConfigPresenter.GetConfiguration(historyConfig));
            DebugMethodContext.Output.AppendLine();

            var offlineqsyncConfig = GlobalConfigurationManager.GetConfigurationSection<AccessControlOfflineSyncConfig>(InstanceName);
            DebugMethodContext.Output.AppendLine("**************** Offline sync section *******************");
            DebugMethodContext.Output.Append(ConfigPresenter.GetConfiguration(offlineqsyncConfig));
            DebugMethodContext.Output.AppendLine();
        }


        #endregion DebugCommands

        #endregion

        /// <summary>
        /// Example: a role whose entity guid is g yields "AccessManagerRole_" followed by g's
        /// default string form. This id is stamped on every forwarded event and sent when the tool
        /// is registered with the diagnostics domain.
        /// </summary>
        public string DiagnosticToolId
        {
            get
            {
                var roleGuid = RoleEntityGuid.ToString();
                var id = string.Format("AccessManagerRole_{0}", roleGuid);

                return id;
            }
        }

        public string DiagnosticToolName
        {
            get
            {
                return "Access Manager";
            }
        }

        public string DiagnosticToolDescription
        {
            get
            {
                return "Access Manager Diagnostic Service";
            }
        }

        /// <summary>
        /// Maps a session id to its running tool. Initialize adds entries. OnToolCompleted removes
        /// them, and so does Stop when the stop was not a user cancellation.
        /// </summary>
        private Dictionary<string, IDiagnosticTool> m_tools = new Dictionary<string, IDiagnosticTool>();

        /// <summary>
        /// Both events are re-raised by the handlers below with this role as the sender and
        /// DiagnosticToolId as the Id.
        /// </summary>
        public event EventHandler<DiagnosticToolCompletedEventArgs> Completed;
        public event EventHandler<DiagnosticToolProgressEventArgs> ProgressUpdated;

        /// <summary>
        /// When the sender is a tool, its session id is copied and the tool is detached and removed
        /// from m_tools. When Start or Stop call this from their catch blocks, the sender is the
        /// role, so the SessionId they set is kept and the map entry stays.
        /// </summary>
        void OnToolCompleted(object sender, DiagnosticToolCompletedEventArgs e)
        {

            e.Id = DiagnosticToolId;
            var tool = sender as IDiagnosticTool;
            if (tool != null)
            {
                e.SessionId = tool.SessionId;
                tool.Completed -= OnToolCompleted;
                tool.ProgressUpdated -= OnToolProgressUpdated;
                m_tools.Remove(tool.SessionId);
            }

            // Raised only when there is at least one subscriber, so a completion with no listener
            // is dropped.
            if (Completed != null)
            {
                Completed(this, e);
            }
        }

        /// <summary>
        /// Mirrors OnToolCompleted, but it leaves the tool subscribed and registered because more
        /// progress can follow.
        /// </summary>
        void OnToolProgressUpdated(object sender, DiagnosticToolProgressEventArgs e)
        {
            e.Id = DiagnosticToolId;
            var tool = sender as IDiagnosticTool;
            if (tool != null)
            {
                e.SessionId = tool.SessionId;
            }
            if (ProgressUpdated != null)
            {
                ProgressUpdated(this, e);
            }
        }

        /// <summary>
        /// Creates a tool over SharedProxy and stores it before initializing it. Dictionary.Add
        /// throws ArgumentException for a sessionId that is already present, and in that case the
        /// existing entry is left untouched.
        /// </summary>
        public void Initialize(DiagnosticToolDescriptor toolDescriptor, string sessionId, string outputFolder)
        {
            var tool = new AccessManagerRoleDiagnosticTool(SharedProxy);

            if (tool != null)
            {
                m_tools.Add(sessionId, tool);
                tool.Initialize(sessionId, toolDescriptor.ExecutionParameters, outputFolder);
                tool.ProgressUpdated += OnToolProgressUpdated;
                tool.Completed += OnToolCompleted;
            }
            else
            {
                throw new ArgumentException("Type specified is not a valid tool.", "toolDescriptor");
            }
        }

        /// <summary>
        /// An unknown session id is ignored without a reply. An exception thrown by tool.Start is
        /// turned into a Completed event that carries the exception and the requested session id.
        /// </summary>
        public void Start(string sessionId)
        {
            try
            {
                IDiagnosticTool tool = null;
                if (m_tools.TryGetValue(sessionId, out tool) && tool != null)
                {
                    tool.Start();
                }
            }
            catch (Exception ex)
            {
                var eventArgs = new DiagnosticToolCompletedEventArgs(ex);
                eventArgs.SessionId = sessionId;
                OnToolCompleted(this, eventArgs);
            }
        }

        /// <summary>
        /// After a user cancellation the tool stays registered, and its own Completed event removes
        /// it later. Otherwise it is detached and removed right away. If tool.Stop already raised
        /// Completed, the second Remove finds no key and returns false.
        /// </summary>
        public void Stop(string sessionId, bool userCancellation)
        {
            try
            {
                IDiagnosticTool tool = null;
                if (m_tools.TryGetValue(sessionId, out tool) && tool != null)
                {
                    tool.Stop(userCancellation);
                    if (!userCancellation)
                    {
                        tool.Completed -= OnToolCompleted;
                        tool.ProgressUpdated -= OnToolProgressUpdated;
                        m_tools.Remove(tool.SessionId);
                    }
                }
            }
            catch (Exception ex)
            {
                var eventArgs = new DiagnosticToolCompletedEventArgs(ex);
                eventArgs.SessionId = sessionId;
                OnToolCompleted(this, eventArgs);
            }
        }

        /// <summary>
        /// Guards RegisterDiagnosticToolService. A service-lost event can start a new retry loop
        /// while an earlier loop is still running.
        /// </summary>
        private readonly object m_diagServiceLock = new object();

        /// <summary>
        /// Runs the retry loop on a .NET thread-pool thread, so neither OnRoleLoaded nor the
        /// service-lost callback blocks while it sleeps between attempts. The outcome is only
        /// logged.
        /// </summary>
        void ConnectToDiagnosticDomain()
        {
            ThreadPool.QueueUserWorkItem((state) =>
            {
                bool registered = false;
                int attempt = 0;

                while (!(registered = RegisterDiagnosticToolService()) && attempt <= DiagnosticDomainConnectionAttempts)
                {
                    ++attempt;
                    ServiceLogger.TraceInformation("Could not register to the DiagnosticDomain. Retry attempt #{0} in {1} ms.",
                                                    attempt, DiagnosticDomainReconnectionTimeout);
                    // Waits DiagnosticDomainReconnectionTimeout ms, 10 s, before the next
                    // registration call.
                    Thread.Sleep(DiagnosticDomainReconnectionTimeout); //Needs wait for resolving diagnostic domain
                }

                if (registered)
                {
                    ServiceLogger.TraceInformation("Access Manager Role successfully register to the DiagnosticDomain");
                }
                else
                {
                    ServiceLogger.TraceError("Could not register to the DiagnosticDomain. Aborting connection attempts.");
                }
            });
        }

        /// <summary>
        /// Builds a proxy for the lost service's URI so this handler can be unsubscribed from it,
        /// and then starts a fresh connection loop. The next successful registration subscribes
        /// again.
        /// </summary>
        void OnDiagnosticServiceLost(object serviceLostsender, ServiceLostEventArgs args)
        {
            var diagService = ServicePortal.CreateServiceProxy<IServerDiagnosticService>(args.ServiceUri);
            ServiceProxy.UnsubscribeServiceLost<IServerDiagnosticService>(diagService, OnDiagnosticServiceLost);
            ConnectToDiagnosticDomain();
        }

        /// <summary>
        /// Builds a GSpot URI to the server diagnostic service on the host endpoint and finds this
        /// role's service in ServiceDomain by its type name. It then registers the tool under a
        /// localhost URI and subscribes to service loss. Any exception is logged at information
        /// level and yields false, which makes the caller retry.
        /// </summary>
        bool RegisterDiagnosticToolService()
        {
            bool registered = false;

            lock (m_diagServiceLock) // Serialize enrollment request
            {
                try
                {
                    var diagServiceUri = GSpotProtocol.CreateUri(ServiceDomain.HostEndPoint.ToString(),
                        ServiceLocation.DiagnosticsDomainId, ServiceLocation.ServerDiagnosticServiceId);

                    ServicePortal.CreateServiceProxy<IServerDiagnosticService>(diagServiceUri);

                    ServiceLogger.TraceDebug("Getting the DiagnosticTool ServiceProxy. URI: {0}.", diagServiceUri);
                    var diagServiceProxy = ServicePortal.CreateServiceProxy<IServerDiagnosticService>(diagServiceUri);

                    // There is always a AccessManagerRole service in the Domain
                    var amRoleService = ServiceDomain.Services.FirstOrDefault(x => x.ServiceType == "Lantedor.AccessControl.AccessManager.AccessManagerRole");

                    // connect to AccessManager in the same process on localhost
                    var amServiceUri = GSpotProtocol.CreateUri("localhost",
                        ServiceDomain.ServiceDomainId, amRoleService.ServiceId);

                    // If this call throws, the service-lost subscription below is skipped and
                    // registered stays false.
                    diagServiceProxy.AddDiagnosticTool(amServiceUri, DiagnosticToolId, DiagnosticToolName, DiagnosticToolDescription);

                    ServiceLogger.TraceDebug("Access Manager Role diagnostic tool service registered. URI: {0}, ToolId: {1}, ToolName: {2}",
                        amServiceUri, DiagnosticToolId, DiagnosticToolName);

                    // Subscribed only after a successful registration, so losing the diagnostic
                    // service starts a new ConnectToDiagnosticDomain loop.
                    ServiceProxy.SubscribeServiceLost(diagServiceProxy, OnDiagnosticServiceLost);
                    registered = true;
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceInformation("Could not enroll Access Manager Role diagnostic service: {0}",
                                                    ex.ToString());
                }
            }

            return registered;
        }

        /// <summary>
        /// Gets the singleton instance of this role.
        /// </summary>
        public static AccessManagerRole Instance { get { return s_instance; } }

        /// <summary>
        /// Retrieves the general configuration settings.
        /// </summary>
        public AccessControlGeneralConfig GeneralConfig
        {
            get
            {
                // Served from CachedConfig rather than read from GlobalConfigurationManager on
                // each access.
                return CachedConfig<AccessControlGeneralConfig>.Instance.Value;
            }
        }

        /// <summary>
        /// Returns the PhysicalAddress configured for the AM role instance, or an empty MAC address if none is configured.
        /// </summary>
        private PhysicalAddress ConfiguredNetworkBindingAddress
        {
            get
            {
                // A cached value is returned without touching the entity manager. Only
                // EntityManager_EntityInvalidated clears it.
                PhysicalAddress mac = m_cachedNetworkBinding;
                if (mac != null)
                    return mac;

                // Looks up the role entity, then the server it currently runs on, and then that
                // server's ServerInfo in RoleServers to read the configured NetworkBinding.
                var role = SharedProxy.EntityManager.GetEntity<IBORole>(RoleEntityGuid);

                var server = SharedProxy.EntityManager.GetEntity<IBOServer>(role.CurrentServer);
                Guard.NotNull(server, "server");
                ServerInfo info;
                role.RoleServers.TryGetValue(server.EntityGuid, out info);

                if (!string.IsNullOrEmpty(info.NetworkBinding))
                {
                    try
                    {
                        // PhysicalAddress.Parse accepts hex digits such as "00-11-22-33-44-55".
                        // Text it cannot parse throws FormatException and falls back to a six-byte
                        // address.
                        mac = PhysicalAddress.Parse(info.NetworkBinding);
                    }
                    catch (FormatException ex)
                    {
                        ServiceLogger.TraceWarning(ex, "Unable to parse server's MAC address. Address given: [{0}] An empty MAC address will be used.\r\nDetails: {1}", info.NetworkBinding, ex);
                        mac = new PhysicalAddress(new byte[6]);
                    }
                }
                else
                {
                    mac = new PhysicalAddress(new byte[6]);
                }

                // The fallback is cached as well, so a bad binding is logged once until an
                // invalidation of the role entity clears the cache.
                m_cachedNetworkBinding = mac;
                return mac;
            }
        }

        /// <summary>
        /// Indicates the local IP address to use for discovery.
        /// </summary>
        public IPAddress LocalBindAddress
        {
            get
            {
                // Takes the first IPv4 address that NetworkHelper returns for the configured
                // binding. When there is none, it returns IPAddress.Any, which binds discovery to
                // every local interface.
                return NetworkHelper.GetLocalIPAddresses(ConfiguredNetworkBindingAddress)
                    .FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    ?? IPAddress.Any;
            }
        }

        /// <summary>
        /// Indicates the maximum time we should accept door-open or fence-disarm action.
        /// </summary>
        public TimeSpan MaximumDelayToAcceptDoorOpenAction
        {
            // Set once from the workflow in OnRoleLoaded. Until then it holds the default
            // TimeSpan.Zero.
            get;
            private set;
        }

        /// <summary>
        /// Retrieves the current unit discovery configuration.
        /// </summary>
        public DiscoveryConfiguration Current
        {
            // Builds a new object on every read. It re-reads the role entity and the discovery
            // section each time, while LocalBindAddress may come from the cached binding.
            get
            {
                return new DiscoveryConfiguration
                {
                    LocalBindAddress = LocalBindAddress,
                    SupportedExtensions = RoleEntity.RoleConfiguration.FromBoRole(
                        SharedProxy,
                        SharedProxy.EntityManager.GetEntity<IBORole>(RoleEntityGuid)).SupportedExtensions,
                    EnableDiscoveryTimer = GlobalConfigurationManager.GetConfigurationSection<AccessControlUnitDiscoveryConfig>(InstanceName).EnableDiscoveryTimer
                };
            }
        }

        /// <summary>
        /// Entity ownership strategy
        /// </summary>
        public IEntityOwnershipStrategy Ownership
        {
            get
            {
                // Returns a new strategy on each read. The container holds its own separate
                // singleton registered for IEntityOwnershipStrategy.
                return new AccessManagerRoleEntityManagementStrategy(SharedProxy, RoleEntityGuid);
            }
        }

        /// <summary>
        /// State of the Access Manager role.
        /// </summary>
        public AccessManagerRoleService Service { get; private set; }

        /// <summary>
        /// Completes when the role is being disposed.
        /// </summary>
        public TaskCompletionSource<DateTime> Stopping
        {
            get
            {
                // Exposes the source itself, not only its Task, so callers can also see the
                // completion time that OnDispose supplies.
                return m_stopping;
            }
        }

        /// <summary>
        /// Retrieves the current synchronization configuration for offline operation.
        /// </summary>
        public AccessControlOfflineSyncConfig SyncConfig
        {
            get
            {
                // The container receives this value once, at registration in OnRoleLoaded, so
                // later cache changes do not reach that registration.
                return CachedConfig<AccessControlOfflineSyncConfig>.Instance.Value;
            }
        }

        public AccessControlAcaasConfig AcaasConfig 
        {
            get
            {
                return CachedConfig<AccessControlAcaasConfig>.Instance.Value;
            }
        }

        /// <summary>
        /// Hooks the AppDomain exception event and creates performance counters. Counter failures
        /// are swallowed because an exception escaping a static constructor would surface as
        /// TypeInitializationException on every later use of the type.
        /// </summary>
        static AccessManagerRole()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            try
            {
                PerformanceCounters.CreateCounters(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Publishes the singleton before anything else. Syslog startup on port 514, the standard
        /// syslog port, may fail. The exception is then kept so OnRoleLoaded can log it, and
        /// m_syslogServer stays null.
        /// </summary>
        public AccessManagerRole()
        {
            s_instance = this;
            m_exceptionLogger = new SendExceptionsViaEmail(RoleEntityGuid);

            try
            {
                m_syslogServer = new SimpleSyslogServer(514);
                LoggerSyslogObsever obs = new LoggerSyslogObsever();
                // Each received syslog message is passed to a LoggerSyslogObsever through its
                // OnNext method.
                m_syslogServer.Messages += obs.OnNext;
                m_syslogServerStartException = null;
            }
            catch (Exception ex)
            {
                m_syslogServer = null;
                m_syslogServerStartException = ex;
            }
        }

        /// <summary>
        /// Called when the role is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            // Teardown order: unregister and dispose the status provider, complete Stopping,
            // dispose the syslog server, the role service and the container, then the extra
            // disposables and finally the base class.
            ServiceLogger.TraceDebug("OnDispose invoked");

            // Makes repeated calls no-ops after the first one, which also keeps SetResult from
            // running twice.
            if (m_isDisposing)
            {
                return;
            }
            m_isDisposing = true;

            if (m_unitStatusProvider != null)
            {
                if (m_accessControlUnitSessionId != Guid.Empty)
                {
                    // Reopens the health session by the id saved from the workflow so the provider
                    // can be removed before it is disposed.
                    var session = HealthMonitoringSession.Open(m_accessControlUnitSessionId);
                    session.Unregister(m_unitStatusProvider);
                }

                m_unitStatusProvider.Dispose();
                m_unitStatusProvider = null;
            }            

            // Completed before the services are torn down, so awaiters of Stopping learn about
            // shutdown while those services still exist.
            m_stopping.SetResult(DateTime.UtcNow);
            if (m_syslogServer != null)
            {
                m_syslogServer.Dispose();
                ServiceLogger.TraceDebug("Disposed of syslog server");
            }

            if (Service != null)
            {
                // Service is cleared after disposal, so ResolveAsync and the diagnose handlers see
                // null and refuse new requests.
                Service.Dispose();
                ServiceLogger.TraceDebug("Disposed of state");
                Service = null;
            }

            try
            {
                // Container disposal failures are logged as warnings and do not stop the rest of
                // the teardown.
                if (m_unityContainer != null)
                {
                    m_unityContainer.Dispose();
                    ServiceLogger.TraceDebug("Done disposing of unity container");
                }
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceWarning(ex, "Exception caught while cleaning up container: {0}", ex.Message);
            }

            // Avoid circular dependencies within instances (ex. ISynchronization -> IOutboundEventSubscriptionService -> ISynchronization), by disposing manually
            // Unity2.0, with Dependency Injection, will not dispose of everything in the correct order.
            m_otherUnmanagedResources.Dispose();
            ServiceLogger.TraceDebug("Done disposing.");

            // Called last, after every resource this class owns has been released.
            base.OnDispose();
        }

        /// <summary>
        /// Called when we catch an exception outside the normal OnRoleLoaded flow.
        /// </summary>
        private void OnUnhandledExceptionDuringInitialization(Exception exn)
        {
            EmailLogger.Instance.TraceFatal(exn.Message); //Do our best to notify about any Access Manager role initialization issues.
            try
            {
                ServiceLogger.TraceFatal(exn, "Service failure");
                try
                {
                    var msg = new ErrorDiagnosticMessage(Sentinel.Resources.TLanguage.GetString(1307), null) {Details = exn.Message};
                    HealthComponent.AddDiagnostic("Exception", msg);
                }
                catch (Exception ex)
                {
                    EmailLogger.Instance.TraceWarning(ex.Message);
                }
            }
            catch (Exception)
            {
                //That's fine.
            }
            AutoDestroy();
        }

        /// <summary>
        /// Called when the role is loaded.
        /// </summary>
        protected override void OnRoleLoaded()
        {
            // Created first because both the container registrations and the workflow receive this
            // same updater.
            EntityUpdater = new AccessManagerRoleProxyEntityUpdaterDebouncingUpdatesAndFreezable(SharedProxy, ServiceLogger, this);

            // Routes Trace output, including failed assertions, into ServiceLogger.
            Trace.Listeners.Add(new SaveAssertionsInSecurityCenterLog(ServiceLogger));

            // ServicePointManager is process-wide, so this protocol set applies to every outgoing
            // TLS connection made through it in this process.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11| SecurityProtocolType.Tls12;
            ServiceLogger.TraceInformation("Added TLS1.1 and TLS1.2 to the list of available TLS protocol");

            if (m_syslogServer == null)
            {
                ServiceLogger.TraceWarning(m_syslogServerStartException, "Unable to start sys log server");
            }

            // An exception escaping work queued on this pool is logged through the exception
            // logger and then handled as an initialization failure, which destroys the role.
            var delegated = new NetDelegatedThreadPool("OnRoleLoaded");
            delegated.UnhandledException += exn =>
            {
                OnExceptionEscaped(exn);
                OnUnhandledExceptionDuringInitialization(exn);
            };

            try
            {
                UnityContainer container = new UnityContainer();
                // Service receives the container before it is filled. Registrations below that use
                // ExternallyControlledLifetimeManager are not disposed by the container.
                // Registrations that use ContainerControlledLifetimeManager are singletons owned
                // by the container.
                Service = new AccessManagerRoleService(
                    RoleEntityGuid, 
                    SharedProxy, 
                    container, 
                    HealthComponent, 
                    GetSpecificData, 
                    new CustomEventLoggingStrategy(RoleEntityGuid, this, SharedProxy),
                    this,
                    delegated);

                // PingDiagnosticsEnabled falls back to false when GeneralConfig is null. The chain
                // below registers these settings as IPingDiagnosticsConfig and adds a factory that
                // resolves IReportingEventWriter from the Reporting.Subsystem singleton's
                // Writer().
                AccessControlGeneralSettings retentionSettings = new AccessControlGeneralSettings
                {
                    PingDiagnosticsEnabled = Instance.GeneralConfig?.EnablePingDiagnostics ?? false,
                };

                // Create Dependency Injection with all needed dependencies within the Access Manager role context.
                container.RegisterInstance(typeof(IResponsivenessWatcher), ResponsivenessWatcher, new ExternallyControlledLifetimeManager())
                    .RegisterInstance(typeof(Lantedor.AccessControl.DirectoryProxyBridge.IServiceLifetimeProvider), this, new ExternallyControlledLifetimeManager())
                    .RegisterInstance(typeof(IConfigurationSource), this, new ExternallyControlledLifetimeManager())
                    .RegisterInstance(typeof(INetworkEnvironment), this, new ExternallyControlledLifetimeManager())
                    .RegisterInstance(typeof(IDiscoveryConfigurationSource), this, new ExternallyControlledLifetimeManager())
                    .RegisterInstance(typeof(AccessManagerRoleService), Service, new ExternallyControlledLifetimeManager())
                    .RegisterInstance(typeof(global::Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy), SharedProxy)
                    .RegisterInstance(typeof(ILogger), "ServiceLogger", ServiceLogger).RegisterInstance<AccessControlOfflineSyncConfig>(SyncConfig)
                    .RegisterInstance(typeof(IProxyEntityUpdaterService), EntityUpdater, new ExternallyControlledLifetimeManager())
                    .RegisterInstance(typeof(IMainProxyWatch), MainProxyWatch, new ExternallyControlledLifetimeManager())
                    .RegisterInstance(typeof(ServiceDomain), ServiceDomain, new ExternallyControlledLifetimeManager())
                    .RegisterInstance<Guid>("Role", RoleEntityGuid)
                    .RegisterInstance<IPingDiagnosticsConfig>(retentionSettings)
                    .RegisterType<IRepositoryStartupDiagnostics, Services.RepositoryStartupDiagnostics>(new ExternallyControlledLifetimeManager())
                    .RegisterType<ISubSystemDiagnostics, Services.SubSystemDiagnostics>(new ExternallyControlledLifetimeManager())
                    .RegisterType<IMeasurementConsumerService, SystemMeasurementsConsumerService>(new ContainerControlledLifetimeManager())
                    .RegisterInstance<string>("InstanceName", InstanceName)
                    .RegisterType<IEntityOwnershipStrategy, AccessManagerRoleEntityManagementStrategy>(new ContainerControlledLifetimeManager())
                    .RegisterType<Reporting.Subsystem>(new ContainerControlledLifetimeManager())
                    .RegisterFactory<Logging.IReportingEventWriter>(c => c.Resolve<Reporting.Subsystem>().Writer());

                // The workflow receives the filled container along with the role's proxies, so
                // services it resolves see the instances registered above.
                var workflow = new RoleInitializationWorkflow(container, Service, ServiceLogger, RoleEntityGuid, SharedProxy, this,
                                                            MainProxyWatch, ServiceDomain, GetSpecificData(),
                                                            HealthComponent, EntityUpdater, ServicePortal);

                // Exceptions from the workflow are logged and destroy the role, but unlike the
                // initialization path they add no health diagnostic.
                workflow.UnhandledException += exn =>
                {
                    OnExceptionEscaped(exn);
                    AutoDestroy();
                };
                // Must run before the reads below, which copy the session id, the status provider
                // and the door-open delay that Initialize produces.
                workflow.Initialize();

                m_accessControlUnitSessionId = workflow.AccessControlUnitSessionId;
                m_unityContainer = container;
                m_unitStatusProvider = workflow.UnitStatusProvider;

                MaximumDelayToAcceptDoorOpenAction = workflow.MaximumDelayToAcceptDoorOpenAction;

                // Registration runs in the background, so a slow or missing diagnostics domain
                // does not delay workflow.Start.
                ConnectToDiagnosticDomain();

                // Push all the "illegal state" observables to a single "faked" message.
                var sub = container.Resolve<Reporting.Subsystem>().Events
                                            .Subscribe(
                                                this.OnReportingSubsystemEvent,
                                                _ => { }/*ignore crashes*/);
                // The reporting subsystem's events are routed to OnReportingSubsystemEvent with
                // errors ignored. The subscription is kept here so OnDispose can end it.
                m_otherUnmanagedResources.Add(sub);

                workflow.Start();

                // Subscribed only after Start, so invalidations before that point are not posted
                // to the role service.
                SharedProxy.EntityManager.EntityInvalidated += EntityManager_EntityInvalidated;
                
                // Requests a first health evaluation. The completion source passed here is not
                // awaited by anyone.
                Service.Post(new RoleCommand.ReevaluateRunningState(new TaskCompletionSource<HealthState>()));
            }
            catch (Exception exn)
            {
                // Any exception in the steps above goes through the same path as a delegated pool
                // failure and ends in AutoDestroy.
                OnUnhandledExceptionDuringInitialization(exn);
            }
        }

        private void OnExceptionEscaped(Exception e)
        {
            // Forwards the exception to m_exceptionLogger.
            m_exceptionLogger.TraceException(e);
        }

        #region User commands

        public string Lockdown(bool activate, bool onlyIfDifferent, string units)
        {
            // Empty entries are dropped, so "a;;b" yields two tokens. Select is deferred, so
            // Guid.Parse runs only when LockdownAsync enumerates guids, not here.
            string[] tokens = units.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var guids = tokens.Select(_ => Guid.Parse(_));

            var asyncResult = new TaskCompletionSource<string>();

            var workerThreadPool = new NetDelegatedThreadPool("Lockdown command responder");
            // A crash on the worker completes the request with an empty string so the blocked
            // caller below is released.
            workerThreadPool.UnhandledException += (ex) =>
            {
                ServiceLogger.TraceDebug(ex, "Lockdown: Crash while processing lockdown request: {0}", ex.Message);
                asyncResult.SetResult("");
            };

            workerThreadPool.QueueWorkItem(async () =>
            {
                var hostService = await ResolveAsync<AccessControlHostService>();
                var result = await hostService.LockdownAsync(guids, activate, onlyIfDifferent);
                asyncResult.SetResult(result);
            });

            // Blocks the calling thread until the worker or the crash handler sets the result.
            asyncResult.Task.Wait();
            return asyncResult.Task.Result;
        }
        #endregion

        /// <summary>
        /// Runs the report-query workflow on its own worker. Any exception inside the work item
        /// makes it send SendQueryCompleted with failure, ReportError.UnknownError, a localized
        /// message and -1, so the requester still gets an answer.
        /// </summary>
        public override void ProcessQuery(int uniqueId, Guid querySource, IReportQuery query)
        {
            ServiceLogger.TraceDebug("OnDirectoryProxyReportQuery: received query {0} from {1}", query, querySource);

            var worker = new NetDelegatedThreadPool("Report query command responder");
            worker.UnhandledException += (ex) =>
            {
                ServiceLogger.TraceDebug(ex, "OnDirectoryProxyReportQuery: Crash while processing {0} from {1}: {2}", query, querySource, ex.Message);
            };

            worker.QueueWorkItem(async () =>
            {
                try
                {
                    var am = await ResolveAsync<AccessControlHostService>();
                    var wf = new WFDirectoryProxyReportQueryReceived(query, SharedProxy, ServiceLogger, am, uniqueId, querySource, RoleEntityGuid);
                    await wf.Execute();
                }
                catch (Exception)
                {
                    var msg = Sentinel.Resources.TLanguage.GetString(2325);
                    SharedProxy.ReportManager.SendQueryCompleted(uniqueId, querySource, RoleEntityGuid, false, ReportError.UnknownError, msg, -1);
                }
            });
        }

        /// <summary>
        /// Resolves an item from the IUnityContainer, has to be used to resolve anything that is not instantiated already in OnRoleLoaded().
        /// Exceptions are thrown in case of failure or timeout.
        /// </summary>
        private async Task<T> ResolveAsync<T>(params Tuple<Type, object>[] instancesToRegister) where T : class
        {
            // Refuses work once Service is null or disposal has started. Otherwise it posts a
            // LocateService command with the requested type and any extra instances, awaits the
            // Result completion set by whoever handles that command, and casts with as, so an
            // object of another type comes back as null.
            if (Service == null || m_isDisposing)
            {
                throw new Exception("Access Manager role is disposing or disposed");
            }

            TaskCompletionSource<object> locateServiceCompletion = new TaskCompletionSource<object>();
            Service.Post(
                new RoleCommand.LocateService
                {
                    ServiceType = typeof(T),
                    InstancesToRegister = instancesToRegister,
                    Result = locateServiceCompletion
                }
            );

            var result = await locateServiceCompletion.Task;

            return result as T;
        }

        #region Diagnose
        /// <summary>
        /// Failures inside the work item reach the crash handler, which answers with a single
        /// "Diagnose crashed" error item instead of an error, so the caller always gets a response
        /// object in that path.
        /// </summary>
        protected override void DiagnoseEntity(Guid entity, IRequestCompletion<DiagnosticResponse> completion)
        {
            var worker = new NetDelegatedThreadPool("Diagnose entity responder");
            worker.UnhandledException += (exn) =>
            {
                ServiceLogger.TraceWarning(exn, "Exception while processing diagnose({0}) query: {1}", entity, exn.Message);

                var failModel = new List<DiagnosticLogItem>
                {
                    new DiagnosticLogItem("Diagnose crashed", Result.Error, exn.ToString())
                };
                var response = new DiagnosticResponse();
                response.LogItems.AddRange(failModel);
                completion.SetResponse(response);
            };

            worker.QueueWorkItem(async () =>
            {
                // Runs before the health check, so an unmanaged entity is queued for provider
                // removal even when the role is not ready.
                EnsureWeShouldBeInformationProvider(entity);

                var response = new DiagnosticResponse();

                TaskCompletionSource<Lantedor.AccessControl.AccessManager.RoleEntity.HealthState> serviceMessageCompletion = new TaskCompletionSource<Lantedor.AccessControl.AccessManager.RoleEntity.HealthState>();
                RoleCommand.ReevaluateRunningState msg = new RoleCommand.ReevaluateRunningState(serviceMessageCompletion);

                if (Service == null || m_isDisposing)
                {
                    throw new Exception("Access Manager role is disposing or disposed");
                }

                Service.Post(msg);
                // Waits at most 30 seconds for the running-state evaluation. A timeout throws into
                // the worker's crash handler.
                await msg.Completion.Task.WithTimeout(TimeSpan.FromSeconds(30), "Timed out waiting for AM role service running state health");

                // We want to know why we are not working in case of failure.
                HealthState healthState = await serviceMessageCompletion.Task;
                // Entity diagnostics run only while reporting is up and no prefetch is running.
                // Otherwise the response goes back empty.
                if (healthState.ReportingSubsystemIsUp &&
                    !healthState.IsPrefetchInProgress)
                {
                    var diagnoser = await ResolveAsync<EntityHealthService>();
                    var additionalDiagnostics = await diagnoser.DiagnoseAsync(entity);
                    // Keeps only non-success results. For example, Success, Warning and Error
                    // become Warning and Error.
                    additionalDiagnostics = additionalDiagnostics.Where(r => r.Result != Result.Success).ToArray();

                    response.LogItems.AddRange(additionalDiagnostics);
                }
                else
                {
                    ServiceLogger.Info?.Trace($"Role received a DiagnoseEntity query for entity {entity}, but the role is not ready yet.");
                }

                completion.SetResponse(response);
            });
        }

        /// <summary>
        /// Unlike DiagnoseEntity, disposal and timeouts are reported through SetError. On success,
        /// every item in HealthComponent.DiagnosticItems is returned.
        /// </summary>
        protected override void DiagnoseRole(IRequestCompletion<DiagnosticResponse> completion)
        {
            var worker = new NetDelegatedThreadPool("Diagnose role responder");
            worker.UnhandledException += (exn) =>
            {
                ServiceLogger.TraceWarning(exn, "Exception while processing diagnose role query: {0}", exn.Message);

                var failModel = new List<DiagnosticLogItem>
                {
                    new DiagnosticLogItem("Diagnose crashed", Result.Error, exn.ToString())
                };
                var response = new DiagnosticResponse();
                response.LogItems.AddRange(failModel);
                completion.SetResponse(response);
            };

            worker.QueueWorkItem(async () =>
            {
                if (Service == null || m_isDisposing)
                {
                    completion.SetError(new Exception("Access Manager role is disposing or disposed"));
                    return;
                }

                var response = new DiagnosticResponse();

                RoleCommand.ReevaluateRunningState msg = new RoleCommand.ReevaluateRunningState(new TaskCompletionSource<HealthState>());
                Service.Post(msg);
                try
                {
                    // The 30 second limit turns a stuck evaluation into an exception, which is
                    // passed to completion.SetError.
                    await msg.Completion.Task.WithTimeout(TimeSpan.FromSeconds(30), "Timed out waiting for AM role service running state health");

                    response.LogItems.AddRange(HealthComponent.DiagnosticItems.Values);
                    completion.SetResponse(response);
                }
                catch (Exception exn)
                {
                    completion.SetError(exn);
                }
            });
        }
        #endregion

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }
        /// <summary>
        /// Calls are compiled only when the RELEASE symbol is defined. Clearing Trace.Listeners
        /// removes every listener, including the default one that shows assertion dialogs and any
        /// SaveAssertionsInSecurityCenterLog already added.
        /// </summary>
        [Conditional("RELEASE")]
        private static void DisableAssertPopupInRelease()
        {
            Trace.Listeners.Clear();
        }

        /// <summary>
        /// Checks that if we received a Diagnose query for an entity, we should be an information provider. This could happens
        /// if we haven't saved the entity yet, but have built the UI: some controls show that Access Control capability
        /// is supported whereas it is not
        /// </summary>
        void EnsureWeShouldBeInformationProvider(Guid entity)
        {
            // An entity this role does not own has this role removed as an information provider.
            // If no providers remain and the entity is in Warning, it is set to Success with a UTC
            // timestamp. For example, providers [this role] become empty and the warning clears,
            // while [this role, another] leaves one provider and keeps the state.
            if (!((INetworkEnvironment)this).Ownership.IsManagedEntity(entity))
            {
                var boEntity = SharedProxy.EntityManager.GetEntity<IBOEntity>(entity);
                ServiceLogger.TraceWarning("Got diagnose request for entity we don't manage, removing ourselves from the provider list.");
                EntityUpdater.QueueWorkItem("Diagnose:EnsureWeShouldBeInformationProvider", () =>
                {
                    boEntity.RemoveInformationProvider(RoleEntityGuid);
                    if (boEntity.InformationProviders.Count < 1)
                    {
                        if (boEntity.RunningState == RunningState.Warning)
                        {
                            ServiceLogger.TraceWarning("Got diagnose request for entity we don't manage, that we said we'd manage, and that is in warning. Removing warning flag.");
                            boEntity.SetRunningState(DateTime.UtcNow, RunningState.Success);
                        }
                    }
                    // The commit is queued after the edit, and any commit error is ignored.
                    EntityUpdater.QueueCommit(error => { });
                });
            }
        }

        /// <summary>
        /// Skips work when Service is null and for local updates. For remote updates to the role
        /// entity, it clears the cached binding and posts one ProcessRoleInvalidation with all
        /// their flags combined.
        /// </summary>
        void EntityManager_EntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (Service == null)
                return;

            if (e.IsLocalUpdate)
                return;

            // ignore updates that are not relevant
            var relevantValidFlags = e.Updates
                .Where(update => update.EntityGuid == RoleEntityGuid)
                .Select(update => update.ValidFlag);

            // This check also protects Aggregate below, which throws on an empty sequence.
            if (!relevantValidFlags.Any())
                return;

            m_cachedNetworkBinding = null;

            // Example: two remote updates to the role carrying flags A and B post a single command
            // with A | B.
            Service.Post(new RoleCommand.ProcessRoleInvalidation()
            {
                Flags = relevantValidFlags.Aggregate((ValidFlags v1, ValidFlags v2) => v1 | v2)
            });
        }

        /// <summary>
        /// Calls are compiled only in DEBUG builds. The method adds a DetectCyclesUnityExtension to
        /// the given container, with a callback that takes no action on a reported cycle.
        /// </summary>
        [Conditional("DEBUG")]
        void InDebugModeDetectCycles(UnityContainer unityContainer)
        {
            unityContainer.AddExtension(new DetectCyclesUnityExtension((List<Type> cycle) =>
             {
             }));
        }
    }
}

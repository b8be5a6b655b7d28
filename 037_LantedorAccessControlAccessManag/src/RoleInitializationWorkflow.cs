/*
 * Sets up and starts an access manager role, driven in two phases. Initialize runs fixed steps in
 * order: bind the service domain, check the offline thresholds and fall back to defaults, fill the
 * shared Unity container with strategies and instrumented thread pools, register the
 * activity-logger settings, open a health session for the unit status provider, prefetch directory
 * entities, and register the remote refresh handler. Start resolves services from that same
 * container, runs device integrity checks in a child container, starts reporting, wires directory
 * commit measurements and starts queuing-delay monitoring. Incoming custom events and refresh
 * requests become RoleCommand posts on the role service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.AccessControl.AccessManager.Database.ExportLogs;
using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.AccessControl.AccessManager.Strategies;
using Lantedor.AccessControl.AccessManager.Tools;
using Lantedor.AccessControl.AccessManager.Workflows;
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.AccessControl.DirectoryProxyBridge.Tools;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.Domain.Services;
using Lantedor.AccessControl.Domain.Strategies;
using Lantedor.AccessControl.Infrastructure.Interfaces;
using Lantedor.AccessControl.Reporting;
using Lantedor.AccessControl.Reporting.Services;
using Lantedor.AccessControl.Tools;
using Lantedor.AccessControl.UnitManagement;
using static Lantedor.AccessControl.UnitManagement.Services.UnitOfflineSynchronizationSchedulerService;
using Lantedor.AccessControl.UnitManagement.UnitConnection;
using Lantedor.AccessControl.UnitManagement.UnitConnection.Scheduler;
using Lantedor.AccessControl.Utils;
using Lantedor.Configuration;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.EventLog;
using Lantedor.HealthMonitoring;
using Lantedor.HealthMonitoring.Providers;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows.Events;
using Lantedor.Synergis.Common.Interfaces.Role;
using Lantedor.Synergis.IntegrationCommon.Interfaces;
using Lantedor.Synergis.Routables.Actions.AccessControl;
using Lantedor.Synergis.Routables.Events;
using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;
using System.Diagnostics;
using System.Reactive.Linq;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.Publishing.Core;
namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// A workflow to do at role initialization (for warmup and other process)
    /// </summary>
    class RoleInitializationWorkflow
    {

        /// <summary>
        /// Queues commits of entity changes. Start checks whether it is the debouncing
        /// implementation, because only that type exposes the commit timing and pending-count
        /// events turned into measurements.
        /// </summary>
        private readonly IProxyEntityUpdaterService EntityUpdater;
        private readonly IConfigurationSource m_configurationSource;
        private readonly IDatastoreProxy m_datastoreProxy;
        private readonly IHealthComponent m_healthComponent;
        private readonly ILogger m_logger;
        /// <summary>
        /// Used to look up the role entity, to address the refresh request handler, and as the base
        /// from which the unit session id is derived.
        /// </summary>
        private readonly Guid m_roleEntityGuid;
        /// <summary>
        /// XML text that GetAccessManagerSpecificData deserializes. LoadActivityLoggerConfig fails
        /// if that yields null.
        /// </summary>
        private readonly string m_specificData;
        /// <summary>
        /// Shared by every step. RegisterStrategies and LoadActivityLoggerConfig add registrations
        /// to it, and Initialize and Start resolve from it afterwards, so what Start can resolve
        /// depends on what Initialize registered.
        /// </summary>
        private readonly UnityContainer m_unityContainer;
        private readonly IMainProxyWatch MainProxyWatch;
        private readonly ServiceDomain ServiceDomain;
        private readonly ServicePortal ServicePortal;
        private readonly AccessManagerRoleService m_roleService;
        internal AccessManagerDatabaseExporter m_accessManagerDatabaseExporter;
        /// <summary>
        /// Set only by AttachUnitStatusProvider, so it reads as Guid.Empty until Initialize has
        /// reached that step.
        /// </summary>
        private Guid m_accessControlUnitSessionId;
        private UnitStatusProvider m_unitStatusProvider;
        
        public Guid AccessControlUnitSessionId => m_accessControlUnitSessionId;
        /// <summary>
        /// Copied from the general configuration by LoadConfiguration. It stays TimeSpan.Zero until
        /// Initialize runs.
        /// </summary>
        public TimeSpan MaximumDelayToAcceptDoorOpenAction { get; private set; }
        public UnitStatusProvider UnitStatusProvider => m_unitStatusProvider;
        /// <summary>
        /// DirectoryProxy and SharedProxy are two names for the same m_datastoreProxy instance.
        /// </summary>
        private IDatastoreProxy DirectoryProxy => SharedProxy;
        private IHealthComponent HealthComponent => m_healthComponent;
        private Guid RoleEntityGuid => m_roleEntityGuid;
        private ILogger ServiceLogger => m_logger;
        private IDatastoreProxy SharedProxy => m_datastoreProxy;

        /// <summary>
        /// Raised only from the default thread pool's exception handler built in
        /// RegisterStrategies. That handler calls Invoke directly rather than with a
        /// null-conditional call.
        /// </summary>
        public event Action<Exception> UnhandledException;

        /// <summary>
        /// Only stores the dependencies. No proxy, container or configuration work happens until
        /// Initialize is called.
        /// </summary>
        public RoleInitializationWorkflow(
             UnityContainer unityContainer,
             AccessManagerRoleService roleService,
             ILogger logger,
             Guid roleEntityGuid
           , IDatastoreProxy datastoreProxy
           , IConfigurationSource configurationSource
           , IMainProxyWatch mainProxyWatch
           , ServiceDomain serviceDomain
           , string specificData
           , IHealthComponent healthComponent
           , IProxyEntityUpdaterService entityUpdater
           , ServicePortal servicePortal
            )
        {
            this.m_roleService = roleService;
            this.m_unityContainer = unityContainer;
            this.m_logger = logger;
            this.m_roleEntityGuid = roleEntityGuid;
            this.m_datastoreProxy = datastoreProxy;
            this.m_configurationSource = configurationSource;
            this.MainProxyWatch = mainProxyWatch;
            ServiceDomain = serviceDomain;
            m_specificData = specificData;
            this.m_healthComponent = healthComponent;
            EntityUpdater = entityUpdater;
            this.ServicePortal = servicePortal;
        }

        /// <summary>
        /// Marks the role entity as Running with the current UTC time, then leaves persisting that
        /// change to the entity updater's commit queue.
        /// </summary>
        void UpdateSharedProxyState()
        {
            var owningEntity = SharedProxy.EntityManager.GetEntity<IBORole>(RoleEntityGuid);
            owningEntity.SetRunningState(DateTime.UtcNow, Synergis.Common.Enumerations.RunningState.Running);

            // The callback receives a commit error and only traces it, so a failed commit is
            // logged but does not reach the caller.
            EntityUpdater.QueueCommit(error =>
            {
                ServiceLogger.TraceError("ERROR updating: " + error.ToString());
            });
        }

        /// <summary>
        /// Filters directory routables so that only events of type CustomEvent are handed on, as a
        /// ProcessCustomEvent command. Every other routable type and event type is dropped
        /// silently.
        /// </summary>
        public void OnDirectoryProxyRoutableReceived(object sender, RoutableReceivedEventArgs e)
        {
            // A routable-received notification with no routable is ignored rather than failing.
            if (e.Routable == null)
            {
                return;
            }

            if (e.Routable.RoutableType == Synergis.Routables.RoutableType.Event)
            {
                var eventReceived = e.Routable as Event;
                // A routable whose type says Event but whose object is not an Event makes the cast
                // produce null, and the guard fails here rather than later.
                Guard.NotNull(eventReceived, "eventReceived");

                if (eventReceived.Type == Synergis.Common.Enumerations.EventType.CustomEvent)
                {
                    var customEvent = eventReceived as CustomEvent;
                    Guard.NotNull(customEvent, "customEvent");

                    // The event is not handled here. Processing is left to whatever the role
                    // service does with a ProcessCustomEvent command.
                    m_roleService.Post(new RoleCommand.ProcessCustomEvent
                    {
                        CustomEvent = customEvent
                    });
                }
            }
        }

        /// <summary>
        /// Registers a handler for RefreshUnitDevicesAction requests addressed to this role's
        /// entity guid.
        /// </summary>
        void SubscribeRemoteJob()
        {
            SharedProxy.RequestManager.AddRequestHandler<RefreshUnitDevicesAction, RefreshUnitDevicesActionResult>(
                RoleEntityGuid, OnRefreshUnitDevicesActionReceived);
        }

        /// <summary>
        /// Turns the request into a RoleRefreshUnitDevices command carrying the target unit guid
        /// and the original request object.
        /// </summary>
        void OnRefreshUnitDevicesActionReceived(RefreshUnitDevicesAction job,
            IRequestCompletion<RefreshUnitDevicesActionResult> completion)
        {
            m_roleService.Post(new RoleCommand.RoleRefreshUnitDevices
            {
                Unit = job.UnitGuid,
                Request = job,
            });
        }

        /// <summary>
        /// Sets the role up before Start: the service domain, the configuration and the strategies
        /// read from it, the activity-log settings, the unit status provider, the directory prefetch
        /// and the remote jobs.
        /// </summary>
        public void Initialize()
        {
            // LoadConfiguration runs before RegisterStrategies, so the strategies built from
            // SyncConfig are given the checked, or reset, GracePeriod and OfflineAlarmPeriod
            // values.
            EnsureUnderServiceDomain();
            LoadConfiguration();
            RegisterStrategies(m_unityContainer);
            LoadActivityLoggerConfig(m_unityContainer);
            AttachUnitStatusProvider();
            // IEntityRequiredDataStrategy is resolved from the registration that
            // RegisterStrategies has just made, so this line depends on that earlier step.
            DoPrefetchQuery(m_unityContainer.Resolve<IEntityRequiredDataStrategy>(), m_unityContainer.Resolve<IEntityOwnershipStrategy>());
            // The refresh request handler is registered last, after the prefetch commands have
            // been posted.
            SubscribeRemoteJob();
        }

        /// <summary>
        /// Brings up runtime services after Initialize, using the registrations it made in the
        /// shared container.
        /// </summary>
        public void Start()
        {
            // Resolved once and used twice: for the reporting subsystem's measurements and for the
            // directory commit measurements.
            var measurementConsumerService = m_unityContainer.Resolve<IMeasurementConsumerService>();

            // Wrapping access to container in using is good practice, but in-fact, in the current version of the
            //  container, does not release anything. This prepares for a change of the container provider that might
            //  have a Dispose impact.
            using (var childUnityContainer = ((IUnityContainer)m_unityContainer).CreateChildContainer())
            {
                // Register the logger explicitly to the container since we cannot
                // always consider the logger registration to be started before.
                // In some cases, we cannot be sure that the logger registration will be done before the unity
                // container resolution happening down the code at the same level as the following code because
                // the unity container resolution can happen from another thread.
                childUnityContainer.RegisterInstance(m_logger, new ExternallyControlledLifetimeManager());

                // Resolved from the child container, so the integrity check can receive the logger
                // registered just above.
                var integrityCheckWorkflow = childUnityContainer.Resolve<BusinessObjectIntegrityCheck>();
                try
                {
                    // Wait blocks Start until the asynchronous unique-id update finishes. A
                    // failure inside the task surfaces as an AggregateException and, like a
                    // failure in DetectDuplicateDevices, is caught below.
                    integrityCheckWorkflow.UpdateMissingBoDevicesUniqueIdFieldAsync().Wait();
                    integrityCheckWorkflow.DetectDuplicateDevices();
                }
                catch (Exception exception)
                {
                    // An integrity-check failure is only logged, and startup continues with the
                    // remaining services.
                    ServiceLogger.Error?.Trace(exception, "Integrity test check has crashed, system might have non functional devices. Contact GTAC. ({0})", exception.Message);
                }
            }

            var reportingServicesSubsystem = m_unityContainer.Resolve<Reporting.Subsystem>();
            // The subsystem is started before its Measurements stream is subscribed.
            reportingServicesSubsystem.Start();
            measurementConsumerService.Subscribe(reportingServicesSubsystem.Measurements);
            var logMeasurements = m_unityContainer.Resolve<LogMeasurements>();

            // Commit measurements are wired only when the updater is the debouncing, freezable
            // implementation. Any other updater gets no commit measurements.
            if (EntityUpdater is AccessManagerRoleProxyEntityUpdaterDebouncingUpdatesAndFreezable debouncingUpdater)
            {
                // Merges two event streams into one IMeasurement stream. Each reported commit
                // Stopwatch becomes a DirectoryCommitTimeMeasurement, and each pending-count
                // change becomes a DirectoryCommitPendingTasksCount. FromEvent attaches its
                // handler when subscribed and detaches it when the subscription is disposed.
                var recordings = Observable.Merge<IMeasurement>(
                    Observable.FromEvent<Stopwatch>(x => debouncingUpdater.CommitDuration += x, x => debouncingUpdater.CommitDuration -= x).Select(x => new DirectoryCommitTimeMeasurement {Value = x}),
                    Observable.FromEvent<int>(x => debouncingUpdater.PendingTasksCountChanged += x, x => debouncingUpdater.PendingTasksCountChanged -= x).Select(count => new DirectoryCommitPendingTasksCount {Value = count}));
                measurementConsumerService.Subscribe(recordings);
            }

            // The monitoring service receives the whole container rather than specific services.
            var monitoringService = new ThreadPoolQueuingDelayMonitoringService(m_unityContainer);
            monitoringService.Start();
        }


        /// <summary>
        /// Builds the unit session id, opens a health monitoring session under it and registers a
        /// unit status provider for the role entity in that session.
        /// </summary>
        void AttachUnitStatusProvider()
        {
            // ToByteArray puts the first 32-bit group of the guid in the first four bytes. Zeroing
            // them keeps the other groups, so a role guid 12345678-9abc-def0-1234-56789abcdef0
            // yields 00000000-9abc-def0-1234-56789abcdef0. The result equals the role guid only if
            // that first group is already zero.
            var guidBytes = RoleEntityGuid.ToByteArray();
            guidBytes[0] = 0;
            guidBytes[1] = 0;
            guidBytes[2] = 0;
            guidBytes[3] = 0;

            m_accessControlUnitSessionId = new Guid(guidBytes);

            var unitSessionInformation = new EventSourceInformation(
                Synergis.Common.Enumerations.EventSourceType.Unit, string.Empty, RoleEntityGuid);

            //
            // Create the unit status provider manually and register it to our own health session.
            //

            m_unitStatusProvider = new UnitStatusProvider(
                DirectoryProxy,
                Synergis.Common.Enumerations.EntityType.Role,
                RoleEntityGuid);

            // The session is keyed by the derived id. That id names no directory entity, and
            // SessionIdIsEntity is set to false to match.
            var session = HealthMonitoringSession.Open(m_accessControlUnitSessionId);

            session.SessionIdIsEntity = false;
            // The policy is applied with Role as its source type, while unitSessionInformation
            // describes a Unit source with an empty name and the role's guid.
            session.ApplyPolicy(m_accessControlUnitSessionId, ServiceDomain.ServerGuid, Synergis.Common.Enumerations.EventSourceType.Role,
                DirectoryProxy, ServicePortal, unitSessionInformation);
            // The provider is registered only after the policy has been applied to the session.
            session.Register(m_unitStatusProvider);
        }



        /// <summary>
        /// Perform the prefetch query with the specific query description.
        /// </summary>
        void DoPrefetchQuery(IEntityRequiredDataStrategy dataStrategy, IEntityOwnershipStrategy ownershipStrategy)
        {
            // The started and completed commands bracket the prefetch. PrefetchAll itself runs
            // synchronously on the calling thread.
            m_roleService.Post(new RoleCommand.ProcessDirectoryPrefetchStarted());
            var result =
                PrefetchHelper.PrefetchAll(DirectoryProxy, dataStrategy, ownershipStrategy, ServiceLogger, RoleEntityGuid);

            // Filling the ownership strategy is queued on the entity manager's update work items
            // rather than done inline.
            m_datastoreProxy.EntityManager.QueueUpdateWorkItem(() =>
            {
                foreach (var boId in result)
                {
                    var bo = m_datastoreProxy.EntityManager.GetEntity<IBOEntity>(boId);
                    // Entities whose unique id is not known are skipped, and so are those whose
                    // unique id is Guid.Empty.
                    if (bo.KnowsUniqueId == false)
                        continue;

                    if (Guid.Empty != bo.UniqueId)
                    {
                        var boSnap = bo.Snapshot;
                        // Each resident is keyed by its snapshot's runtime id and mapped to its
                        // unique id. The same unique id is also added to KnownUniqueIds.
                        ownershipStrategy.Residents.Add(boSnap.RuntimeId, bo.UniqueId);
                        ownershipStrategy.KnownUniqueIds.Add(bo.UniqueId);
                    }
                }
            });

            m_roleService.Post(new RoleCommand.ProcessDirectoryPrefetchCompleted());
        }

        /// <summary>
        /// An existing global service domain is kept. This role's domain is set only when none has
        /// been set.
        /// </summary>
        void EnsureUnderServiceDomain()
        {
            if (!GlobalServiceHost.IsServiceDomainSet)
            {
                GlobalServiceHost.SetServiceDomain(ServiceDomain);
            }
        }

        /// <summary>
        /// Returns whatever the deserializer yields. LoadActivityLoggerConfig treats a null result
        /// as a failure.
        /// </summary>
        XmlAccessManager GetAccessManagerSpecificData()
        {
            return Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem.XmlAccessManager.Deserialize(m_specificData);
        }

        /// <summary>
        /// Validate that Offline grace period is between zero and 2 hours, that offline alarm period is between zero and 3 days,
        /// and that a non-zero offline alarm period is not less than the grace period
        /// </summary>
        bool IsValidOfflineThresholdConfiguration()
        {
            // All bounds are inclusive: a 2-hour grace period and a 3-day alarm period both pass.
            // An alarm period of zero passes the last check whatever the grace period, while grace
            // 30 min with alarm 15 min fails it.
            var config = m_configurationSource.SyncConfig;

            if (config.GracePeriod < TimeSpan.Zero || config.GracePeriod > TimeSpan.FromHours(2))
            {
                return false;
            }

            if (config.OfflineAlarmPeriod < TimeSpan.Zero || config.OfflineAlarmPeriod > TimeSpan.FromDays(3))
            {
                return false;
            }

            if (config.OfflineAlarmPeriod != TimeSpan.Zero && config.OfflineAlarmPeriod < config.GracePeriod)
            {
                return false;
            }

            return true;
        }

        void LoadActivityLoggerConfig(UnityContainer unityContainer)
        {
            // Settings from the local "AccessManager" section are combined with the role's XML
            // data to build the logger configuration.
            var localConfig = GlobalConfigurationManager.GetConfigurationSection<AccessControlEventHistoryConfig>("AccessManager");

            var accessManagerSpecificData = GetAccessManagerSpecificData();
            if (accessManagerSpecificData == null)
            {
                // Throwing here stops Initialize before the unit status provider, the prefetch and
                // the request handler are set up.
                throw new Exception("Unable to load AM data");
            }

            ServiceLogger.TraceInformation("Configuration read, initializing logging database");

            var result = ActivityLoggerConfiguration.FromAccessManagerConfig(accessManagerSpecificData, localConfig);
            // Registered as an instance, so later resolutions of ActivityLoggerConfiguration
            // receive this object.
            unityContainer.RegisterInstance(result);
        }

        /// <summary>
        /// Returns the default value of the given property from the ConfigurationTypeName, taken from its
        /// first attribute, which is expected to be a ConfigurationPropertyAttribute.
        /// </summary>
        /// <typeparam name="TConfigType">The type of the configuration object</typeparam>
        /// <param name="propertyName">The name of the property to which we want to get the default value from</param>
        /// <returns>The default value from the configuration attribute of the given property</returns>
        private static object GetDefaultValueFromConfiguration<TConfigType>(string propertyName)
        {
            // The property must exist and its first custom attribute must be a
            // ConfigurationPropertyAttribute. Otherwise the lookup yields null or the cast throws.
            var configurationProperty = typeof(TConfigType).GetProperty(propertyName);

            var configurationAttribute = (ConfigurationPropertyAttribute)configurationProperty.GetCustomAttributes(true)[0];

            return configurationAttribute.DefaultValue;
        }

        void LoadConfiguration()
        {
            var config = m_configurationSource.GeneralConfig;
            var syncConfig = m_configurationSource.SyncConfig;

            MaximumDelayToAcceptDoorOpenAction = config.MaximumDelayToAcceptAManualOpenDoor;

            // If either value is invalid, both are replaced with their declared defaults, even
            // when only one was out of range. The defaults are strings, so they must be in a
            // format TimeSpan.Parse accepts.
            if (!IsValidOfflineThresholdConfiguration())
            {
                syncConfig.GracePeriod = TimeSpan.Parse((string)GetDefaultValueFromConfiguration<AccessControlOfflineSyncConfig>(nameof(AccessControlOfflineSyncConfig.GracePeriod)));
                syncConfig.OfflineAlarmPeriod = TimeSpan.Parse((string)GetDefaultValueFromConfiguration<AccessControlOfflineSyncConfig>(nameof(AccessControlOfflineSyncConfig.OfflineAlarmPeriod)));
                // The warning reports the replacement default values, not the rejected ones.
                ServiceLogger.TraceWarning(
                    "OfflineGracePeriod and/or OfflineAlarmPeriod settings found in configuration file are invalid. Default will be used. OfflineGracePeriod: {0}, OfflineAlarmPeriod: {1}",
                    syncConfig.GracePeriod,
                    syncConfig.OfflineAlarmPeriod);
            }
        }



        private void RegisterStrategies(UnityContainer unityContainer)
        {
            // A ContainerControlledLifetimeManager keeps one instance per container for each of
            // these mappings.
            unityContainer.RegisterType<INewConnectionAcceptStrategy, DefaultConnectionAcceptStrategy>(new ContainerControlledLifetimeManager());
            unityContainer.RegisterType<IUnitInitialSettingsStrategy, UnitInitialSettingsFromConfiguration>(new ContainerControlledLifetimeManager());

            // Connections use a fixed five-minute duration.
            var connectionCancellationStrategy =
                new FixedUnitConnectionCancellationStrategy(TimeSpan.FromMinutes(5));
            unityContainer.RegisterInstance<IUnitConnectionDurationStrategy>(connectionCancellationStrategy);

            // The offline synchronization schedule pushback strategy
            var finalOfflinePushbackStrategy = new OfflineSynchronizationPushbackFromConfigurationStrategy(m_configurationSource.SyncConfig);
            unityContainer.RegisterInstance<IOfflineSynchronizationPushbackStrategy>(finalOfflinePushbackStrategy);

            // Entity health report scheduling strategy
            var entityHealthReportSchedulingStrategy = new EntitySelfTestSchedulerStrategy(m_configurationSource.GeneralConfig.DefaultHealthReportSafetyInterval, m_configurationSource.GeneralConfig.HealthReportRecheckFraction, 0.2);
            unityContainer.RegisterInstance<IEntitySelfTestSchedulerStrategy>(entityHealthReportSchedulingStrategy);

            // The device not reported cleanup strategy
            var entityDeviceNotReportedCleanup = new NotReportedDeviceCleanupFromConfigStrategy();
            unityContainer.RegisterInstance<IDeviceCleanupStrategy>(entityDeviceNotReportedCleanup);

            var extensionEventProcessingThreadPool = new LantedorBoundedThreadPool(1, "EEPS");
            // Exceptions from this pool, and from the other pools below except the default pool,
            // are only traced as warnings.
            extensionEventProcessingThreadPool.UnhandledException += exn =>
            {
                ServiceLogger.TraceWarning(exn, "Execution in extension event processing service context");
            };

            var actionHandlerThreadPool = new NetDelegatedThreadPool("action execution thread pool").
                WithMaxParallelism(2);
            actionHandlerThreadPool.UnhandledException += exn =>
            {
                ServiceLogger.TraceWarning(exn, "Execution in actions execution context");
            };

            var defaultThreadPool = new NetDelegatedThreadPool("default thread pool");
            // Only the default pool's handler also raises UnhandledException, passing the failure
            // up to the role's owner. The unit scheduling pool gets no handler at all.
            defaultThreadPool.UnhandledException += exn =>
            {
                ServiceLogger.TraceWarning(exn, "Unhandled exception in thread pool work item: {0}", exn.Message);
                UnhandledException.Invoke(exn);
            };

            var unitSchedulingThreadPool =
                new NetDelegatedThreadPool("unit scheduling thread pool");

            var proxyInteractionThreadPool = new NetDelegatedThreadPool("proxy interaction thread pool").
                WithMaxParallelism(10);
            proxyInteractionThreadPool.UnhandledException += exn =>
            {
                ServiceLogger.TraceWarning(exn, "Execution in proxy interaction context");
            };

            var commandProcessorsThreadPool = new NetDelegatedThreadPool("command processors thread pool");
            commandProcessorsThreadPool.UnhandledException += exn =>
            {
                ServiceLogger.TraceWarning(exn, "Execution in command processor context");
            };

            // Keys are container registration names. One unit scheduling pool serves three names,
            // ScheduleReevaluationServiceThreadPool takes the default pool itself, and
            // QueryExecutionThreadPool takes the result of WithMaxParallelism(10) on it.
            var poolDatum = new Dictionary<string, IThreadPool>
            {
                {"ExtensionEventProcessingService", extensionEventProcessingThreadPool},
                {"CommandProcessorsThreadPool", commandProcessorsThreadPool},
                {"UnitConnectionSchedulerThreadPool", unitSchedulingThreadPool},
                {"UnitConnectionThreadPool", unitSchedulingThreadPool},
                {"UnitOfflineSyncSchedulerThreadPool", unitSchedulingThreadPool},
                {"ActionHandlerThreadPool", actionHandlerThreadPool},
                {"QueryExecutionThreadPool", defaultThreadPool.WithMaxParallelism(10)},
                {"ScheduleReevaluationServiceThreadPool", defaultThreadPool},
                {"ProxyInteractionThreadPool", proxyInteractionThreadPool},
            };

            var measurementConsumerService = m_unityContainer.Resolve<IMeasurementConsumerService>();
            // Each entry is wrapped in a work-item time measurer and then a set-of-work-items
            // wrapper, and its measurements are subscribed. A pool listed under several names is
            // therefore wrapped once per name, and each wrapper publishes under the same
            // identifier.
            foreach (var data in poolDatum)
            {
                var workingThreadPool = data.Value;

                var measuredBasicThreadPool = new WorkItemTimeMeasuringThreadPool(workingThreadPool);
                // Pools that are not NetDelegatedThreadPool are published under the measuring
                // wrapper's ToString text.
                var measurements = InstrumentedThreadPoolPublishingMeasurements.GetMeasurements(measuredBasicThreadPool, (workingThreadPool as NetDelegatedThreadPool)?.Identifier ?? measuredBasicThreadPool.ToString());
                var atosOfWorkItemsInstrumentedThreadPool = new SetOfWorkItemsInstrumentedThreadPool(measuredBasicThreadPool);

                measurementConsumerService.Subscribe(measurements);
                unityContainer.RegisterInstance<IThreadPool>(data.Key, atosOfWorkItemsInstrumentedThreadPool);
            }

            // The unnamed IThreadPool registration is the bare default pool, so unnamed
            // resolutions get none of the measurement wrappers.
            unityContainer.RegisterInstance<IThreadPool>(defaultThreadPool);

            var reconnectionScheduleStrategy = new ConstantReconnectionAttemptStrategy(TimeSpan.FromSeconds(5));
            unityContainer.RegisterInstance<IUnitReconnectionScheduleStrategy>(reconnectionScheduleStrategy);
            // One type backs two interfaces. Each mapping has its own lifetime manager.
            unityContainer.RegisterType<IEntityRequiredDataStrategy, DefaultEntityRequiredDataStrategy>(new ContainerControlledLifetimeManager());
            unityContainer.RegisterType<IEntityRequiredDataControl, DefaultEntityRequiredDataStrategy>(new ContainerControlledLifetimeManager());

            var autoEnrollmentStrategy = new ConfigBasedAutoEnrollmentStrategy(m_configurationSource.GeneralConfig);
            unityContainer.RegisterInstance<IAutoEnrollmentStrategy>(autoEnrollmentStrategy);

            var offlineSyncSchedulingStrategy = new ConfigBasedAutomaticSyncScheduleStrategy(m_configurationSource.SyncConfig);
            unityContainer.RegisterInstance<IAutomaticSyncScheduleStrategy>(offlineSyncSchedulingStrategy);

            var outOfSyncStrategy = new UniformEventOfflinePeriodTypeStrategy(m_configurationSource.SyncConfig);
            unityContainer.RegisterInstance<IOfflinePeriodStrategy>(outOfSyncStrategy);

            // A plain value registered under a name, so consumers must resolve it by that name.
            unityContainer.RegisterInstance("ShowOfflineAlarmPeriodEvents", m_configurationSource.SyncConfig.ShowOfflineAlarmPeriodEvents);
        }


        /// <summary>
        /// Picks when to recheck an entity's health report. The recheck comes at a randomized
        /// fraction of the safety interval after the last report completed, moved earlier by how
        /// long that report took.
        /// </summary>
        internal class EntitySelfTestSchedulerStrategy : IEntitySelfTestSchedulerStrategy
        {
            private TimeSpan DefaultSafetyInterval { get; } = TimeSpan.FromMinutes(5);
            private double SafetyIntervalFractionToRecheck { get; }
            private double RandomnessOverFraction { get; }

            readonly Random random = new Random();

            public EntitySelfTestSchedulerStrategy(
                TimeSpan defaultSafetyInterval,
                double safetyIntervalFraction,
                double randomnessFraction
                )
            {
                DefaultSafetyInterval = defaultSafetyInterval;
                SafetyIntervalFractionToRecheck = safetyIntervalFraction;
                RandomnessOverFraction = randomnessFraction;

                // Lower bounds only: an interval under 60 s becomes 60 s, and a fraction under 0.2
                // becomes 0.2. The randomness fraction is not clamped.
                if (defaultSafetyInterval.TotalSeconds < 60d)
                {
                    DefaultSafetyInterval = TimeSpan.FromSeconds(60);
                }

                if (safetyIntervalFraction < 0.2)
                {
                    SafetyIntervalFractionToRecheck = 0.2;
                }
            }

            public DateTime GetRecheckTimeUtc(
                Guid entityGuid,
                DateTime lastReportStartUtc, 
                DateTime lastReportCompletionUtc, 
                TimeSpan? reportSafetyInterval,
                out DateTime expirationUtc
                )
            {
                // A per-report interval replaces the default and is not subject to the 60-second
                // floor.
                var safetyIntervalMillisec = (reportSafetyInterval ?? DefaultSafetyInterval).TotalMilliseconds;
                expirationUtc = lastReportCompletionUtc + TimeSpan.FromMilliseconds(safetyIntervalMillisec);

                // NextDouble returns a value in [0, 1), so the fraction falls in [recheck
                // fraction, recheck fraction + randomness).
                var fractionToRescheduleEarly = SafetyIntervalFractionToRecheck + random.NextDouble() * RandomnessOverFraction;

                // Example: interval 10 min, fraction 0.5, randomness 0.2, random 0.5 give 0.6, so
                // 6 min after completion. A report that took 1 min moves that to 5 min, while
                // expiration stays at 10 min after completion.
                return lastReportCompletionUtc + TimeSpan.FromMilliseconds(safetyIntervalMillisec * fractionToRescheduleEarly) - (lastReportCompletionUtc - lastReportStartUtc);
            }
        }
    }
}

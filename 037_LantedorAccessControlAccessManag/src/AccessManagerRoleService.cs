/*
 * Runs the access manager role as a message-driven service that keeps an immutable state record
 * and handles each command type in its own handler, where every handler returns the next state.
 * When the reporting subsystem comes up, a set of dependencies is built and started on the thread
 * pool. A completion command then stores the resolved host service. The disk, database, health and
 * subsystem-down handlers record changes through role events and post a ReevaluateRunningState
 * command back to the service. That command rebuilds the health diagnostics, mirrors them into the
 * health component and queues a directory update when the running state changes. Other handlers
 * resolve services for callers, log custom events and reapply configuration after role
 * invalidation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.AccessControl.AccessManager.Logging;
using Lantedor.AccessControl.AccessManager.RoleEntity;
using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.AccessControl.AccessManager.Strategies;
using Lantedor.AccessControl.AccessManager.Tools;
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.AccessControl.HostServer;
using Lantedor.AccessControl.Infrastructure.Interfaces;
using Lantedor.AccessControl.Reporting;
using Lantedor.AccessControl.Reporting.Services;
using Lantedor.AccessControl.Tools;
using Lantedor.AccessControl.Utils;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Diagnostics.Logging;
using Lantedor.RoleManagement.Interop;
using Lantedor.RoleManagement.Interop.Protocol.Notify;
using Lantedor.RoleManagement.Notify;
using Lantedor.Sentinel.Common.Config.Diagnostic;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Sentinel.CoordinationService;
using Lantedor.Sentinel.Resources;
using Lantedor.ServiceModel.Reporting.Manager;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Role;
using Lantedor.Synergis.Common.InteropInterfaces.HardwareTopology;
using Lantedor.Synergis.Common.Tools.Extensions;
using Lantedor.Synergis.Common.XmlBusinessObjects.Role;
using Lantedor.Synergis.Routables.Actions.Diagnostic;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Routables.Notifications;
using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;

namespace Lantedor.AccessControl.AccessManager
{
    public class AccessManagerRoleService : StatefulMessageBasedServiceAutoDispatch<RoleCommand, AccessManagerRoleServiceState,
        RoleCommand.ReportingSubsystemIsUp, RoleCommand.ReportingSubsystemIsDown, RoleCommand.LocateService, RoleCommand.ProcessCustomEvent,
        RoleCommand.ProcessRoleInvalidation, RoleCommand.ReevaluateRunningState, RoleCommand.ReportingSubsystemReportedAvailableDiskSpace,
        RoleCommand.ReportingSubsystemReportedDatabaseUsage, RoleCommand.ReportingSubsystemReportedHealth,
        RoleCommand.ProcessDirectoryPrefetchStarted, RoleCommand.ProcessDirectoryPrefetchCompleted,
        RoleCommand.ReportingSubsystemDependenciesInitializationCompleted, RoleCommand.ProcessDuplicateDeviceUniqueIdDetected, RoleCommand.ProcessRepositoryEntitiesCannotBeLoaded,
        RoleCommand.ProcessSubSystemHealthReport>
    {
        /// <summary>
        /// The proxy supplied at construction. Running-state writes, port-conflict checks and
        /// custom-event data lookups read it directly, not the proxy resolved from the dependency
        /// container.
        /// </summary>
        private readonly IDatastoreProxy DirectoryProxy;

        private readonly Guid m_roleguid;
        private readonly IConfigurationSource m_configurationSource;
        private readonly CustomEventLoggingStrategy m_customEventLoggingStrategy;
        /// <summary>
        /// Used by LocateService whenever no dependencies exist yet, and handed to every new
        /// dependency set built when the reporting subsystem comes up.
        /// </summary>
        private readonly UnityContainer m_baselineUnitycontainer;
        private readonly IThreadPool m_threadPool;
        private readonly IHealthComponent m_roleHealthComponent;
        /// <summary>
        /// Returns this role's specific XML, which the conflict check deserializes as the current
        /// access manager configuration instead of reading it from the directory.
        /// </summary>
        private readonly Func<string> m_getSpecificData;

        /// <summary>
        /// Only stores the injected collaborators; the base class gets the service name, an empty
        /// initial state and the thread pool. The role guid comes from the Unity registration named
        /// "Role".
        /// </summary>
        public AccessManagerRoleService([Unity.Dependency("Role")] Guid roleGuid, IDatastoreProxy proxy, UnityContainer baselineUnitycontainer,
            IHealthComponent roleHealthComponent, Func<string> getSpecificData, CustomEventLoggingStrategy customEventLoggingStrategy,
            IConfigurationSource configurationSource, IThreadPool threadPool)
            : base("AccessManagerService", AccessManagerRoleServiceState.Empty, threadPool, true, null)
        {
            m_getSpecificData = getSpecificData;
            m_roleguid = roleGuid;
            m_threadPool = threadPool;
            DirectoryProxy = proxy;
            m_roleHealthComponent = roleHealthComponent;
            m_baselineUnitycontainer = baselineUnitycontainer;
            m_customEventLoggingStrategy = customEventLoggingStrategy;
            m_configurationSource = configurationSource;
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.LocateService message)
        {
            // Resolution goes through the dependency container while the reporting subsystem is
            // up, and falls back to the baseline container before it starts or after it goes down.
            var container = enteringState.Dependencies?.InstanceContainer ?? m_baselineUnitycontainer;
            try
            {
                // Each pair in InstancesToRegister becomes a DependencyOverride, so the caller can
                // supply constructor values for this one resolution without registering them.
                var result = container.Resolve(message.ServiceType, message.InstancesToRegister.Select(kvp => new DependencyOverride(kvp.Item1, kvp.Item2)).ToArray());
                message.Result.SetResult(result);
            }
            catch (Exception ex)
            {
                // A failed resolution reaches the caller through the completion source instead of
                // escaping the handler, and the state is returned unchanged either way.
                message.Result.SetException(ex);
            }
            return Task.FromResult(enteringState);
        }

        /// <summary>
        /// Tears down in the reverse order of startup: the application service was resolved from
        /// the dependency container, so it is disposed before the dependencies that own it.
        /// </summary>
        protected override async Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ReportingSubsystemIsDown message)
        {
            // The subsystem may not have come up (or finished starting): what is not there is not disposed.
            enteringState.ApplicationService?.Dispose();
            enteringState = enteringState.WithApplicationService(null);
            enteringState.Dependencies?.Dispose();
            enteringState = enteringState.WithDependencies(null);
            var logic = new RoleLogicReadModel();
            // Applying the BecameDown event through the read model keeps the subsystem-up flag in
            // step with the teardown before health is recomputed.
            enteringState = logic.Apply(enteringState, new RoleEntity.RoleEvent.ReportingSubsystemBecameDown(m_roleguid, DateTime.UtcNow));
            // The posted completion source is never read; the reevaluation runs only for its side
            // effects on the health component and the directory.
            Post(new RoleCommand.ReevaluateRunningState(new TaskCompletionSource<HealthState>()));

            // Yields so that the rest of the handler, including the collections, continues
            // asynchronously rather than inline with the teardown.
            await Task.Yield();

            // Forces a collection of generations 0 and 1, then requests an optimized generation-2
            // collection that the runtime may choose to skip.
            GC.Collect(1, GCCollectionMode.Forced);
            GC.Collect(2, GCCollectionMode.Optimized);

            return enteringState;
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ProcessDuplicateDeviceUniqueIdDetected message)
        {
            // Replaces the whole set, so the latest report wins and guids absent from it stop
            // being reported.
            return Task.FromResult(enteringState.With(DeviceGuidsWithDuplicateUniqueId: message.DeviceGuidsWithDuplicateUniqueId));
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ProcessRepositoryEntitiesCannotBeLoaded message)
        {
            // Unions the new entities with those already recorded; the hash set drops duplicates,
            // and this handler only ever adds to the set.
            return Task.FromResult(enteringState.With(RepositoryEntitiesCannotBeLoaded: enteringState.RepositoryEntitiesCannotBeLoaded.Concat(message.Entities).ToImmutableHashSet()));
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ProcessDirectoryPrefetchStarted message)
        {
            // Read by ReevaluateRunningState, which suppresses the logging-limit diagnostics while
            // the flag is set; this handler does not post a reevaluation itself.
            return Task.FromResult(enteringState.With(DirectoryPrefetchInProgress: true));
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ProcessDirectoryPrefetchCompleted message)
        {
            return Task.FromResult(enteringState.With(DirectoryPrefetchInProgress: false));
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ReportingSubsystemIsUp message)
        {
            var container = m_baselineUnitycontainer;
            // Each up notification creates a fresh dependency set from the message's connection
            // string, reporting subsystem and coordination service.
            var dependencies = new AccessManagerRoleReportingSubsystemDependencies(DirectoryProxy, Logger, message.ConnectionString, m_configurationSource, message.ReportingSubsystem, message.CoordinationService, container);
            enteringState = enteringState.With(Dependencies: dependencies);

            var logic = new RoleLogicReadModel();
            enteringState = logic.Apply(enteringState, new RoleEntity.RoleEvent.ReportingSubsystemBecameUp(m_roleguid, DateTime.UtcNow));

            // The lambda captures the local state that already holds the new dependencies.
            // Starting them runs off the handler, and the resolved host service comes back as a
            // posted command so that the state change still happens inside a handler.
            m_threadPool.QueueWorkItem(async () =>
            {
                await enteringState.Dependencies.Start();
                var appServices = enteringState.Dependencies.InstanceContainer.Resolve<AccessControlHostService>();
                Post(new RoleCommand.ReportingSubsystemDependenciesInitializationCompleted() { AppService = appServices });
            });

            // While this flag is set, ReevaluateRunningState reports the work as prefetch in
            // progress.
            return Task.FromResult(enteringState.With(ReportingSubsystemDependenciesInitializationInProgress: true));
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ReportingSubsystemDependenciesInitializationCompleted message)
        {
            // Stores the host service so that ReportingSubsystemIsDown can dispose it later, then
            // asks for health to be recomputed now that initialization is over.
            enteringState = enteringState.With(ApplicationService: message.AppService);
            Post(new RoleCommand.ReevaluateRunningState(new TaskCompletionSource<HealthState>()));
            return Task.FromResult(enteringState.With(ReportingSubsystemDependenciesInitializationInProgress: false));
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ProcessCustomEvent message)
        {
            // Custom events are dropped while the reporting subsystem is down, since the writer
            // and the ownership strategy come from the dependency container.
            if (enteringState.Dependencies == null)
            {
                return Task.FromResult(enteringState);
            }

            var customEvent = message.CustomEvent;

            var applicationguid = enteringState.Dependencies.InstanceContainer.Resolve<Guid>("ApplicationGuid");
            // Events whose source application is this role's own "ApplicationGuid" registration
            // are not logged.
            if (customEvent.SourceApplication != applicationguid)
            {
                // The lookup and the write run on the thread pool using the dependencies captured
                // here, and the returned state does not wait for them.
                m_threadPool.QueueWorkItem(() =>
                {
                    var container = enteringState.Dependencies.InstanceContainer;
                    var customEventLoggingDataAdapter = container.Resolve<IReportingEventWriter>();
                    var directoryProxy = container.Resolve<IDatastoreProxy>();
                    var entityOwnershipStrategy = container.Resolve<IEntityOwnershipStrategy>();

                    var sourceEntity = directoryProxy.EntityManager.GetEntity<IBOEntity>(customEvent.SourceEntity);
                    // Nothing is logged when the source entity is unknown or this role does not
                    // manage it.
                    if (sourceEntity == null || !entityOwnershipStrategy.CanManageEntity(sourceEntity))
                    {
                        return;
                    }

                    if (m_customEventLoggingStrategy.ShouldLogCustomEventForEntity(sourceEntity))
                    {
                        // Fills the related unit, group, device, access point, cardholder,
                        // credential and rule slots according to the source entity's type.
                        GetCustomEventDataForLogging(DirectoryProxy, customEvent.SourceEntity, out var guidUnit, out var guidAPG, out var guidDevice, out var guidAP, out var guidCardholder, out var guidCredential, out var credentialUniqueId, out var guidAccessRule);
                        customEventLoggingDataAdapter.LogCustomEvent(customEvent, guidUnit, guidAPG, guidDevice, guidAP, guidCardholder, guidCredential, credentialUniqueId, guidAccessRule);
                    }
                });
            }

            return Task.FromResult(enteringState);
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ProcessRoleInvalidation message)
        {
            // Invalidation is ignored while no dependencies exist; the new configuration is picked
            // up when the next dependency set is built.
            if (enteringState.Dependencies == null)
            {
                return Task.FromResult(enteringState);
            }

            var container = enteringState.Dependencies.InstanceContainer;
            var directoryProxy = container.Resolve<IDatastoreProxy>();
            // The role entity is looked up by the container's "Role" guid registration, and its
            // specific XML feeds the activity logger configuration below.
            var accessManager = directoryProxy.EntityManager.GetEntity<IBORole>(container.Resolve<Guid>("Role"));

            var discoveryManager = enteringState.Dependencies.InstanceContainer.Resolve<IUnitDiscoveryManager>();
            // Reapplies the current discovery configuration to the unit discovery manager.
            discoveryManager.ProcessDiscoveryConfiguration((enteringState.Dependencies.InstanceContainer.Resolve<IDiscoveryConfigurationSource>()).Current);

            // The event history setting comes from a cached process-wide configuration, not from
            // the role XML.
            var eventHistorySetting = CachedConfig<AccessControlEventHistoryConfig>.Instance.Value;
            var logConfiguration = ActivityLoggerConfiguration.FromAccessManagerConfig(
                XmlAccessManager.Deserialize(accessManager.SpecificXml),
                eventHistorySetting);

            //Update configuration on activity logger singleton & activity logger subsystem
            enteringState.Dependencies.InstanceContainer.RegisterInstance(logConfiguration);
            // The same configuration object is both registered in the container for later
            // resolutions and pushed to the running subsystem.
            var activityLoggerSubsystem = enteringState.Dependencies.InstanceContainer.Resolve<Reporting.Subsystem>();
            activityLoggerSubsystem.UpdateConfiguration(logConfiguration);

            return Task.FromResult(enteringState);
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ReevaluateRunningState message)
        {
            try
            {
                // Scans other access manager roles on the same server for port clashes on every
                // reevaluation.
                var extensionConflictingWithOtherRolesOnThisServer = GetExtensionConflictingWithOtherRolesOnThisServer();

                // Health is rebuilt from the empty value each time, so a diagnostic whose cause is
                // gone simply disappears.
                var newHealthState = HealthState.EMPTY;
                newHealthState = newHealthState.With(reportingSubsystemIsStarting: enteringState.ReportingSubsystemIsUp);
                // Dependency initialization is reported through the same prefetch flag as a real
                // directory prefetch.
                newHealthState = newHealthState.With(directoryPrefetchInProgress: enteringState.DirectoryPrefetchInProgress || enteringState.ReportingSubsystemDependenciesInitializationInProgress);

                // During a prefetch the logging disk, database limit and database state
                // diagnostics keep their empty defaults.
                if (enteringState.DirectoryPrefetchInProgress == false)
                {
                    newHealthState = newHealthState.With(loggingDatabaseLimitReached: enteringState.LoggingDatabaseLimitReached, loggingDiskLimitReached: enteringState.LoggingDiskLimitReached, loggingDatabaseState: enteringState.LoggingDatabaseState);
                }

                newHealthState = newHealthState.With(
                    extensionConflictingWithOtherRolesOnThisServer,
                    deviceGuidsWithDuplicateUniqueId: enteringState.DeviceGuidsWithDuplicateUniqueId,
                    repositoryEntitiesCannotBeLoaded: enteringState.RepositoryEntitiesCannotBeLoaded,
                    customDiagnostics: enteringState.ExternalHealthReports);

                // Clearing before re-adding keeps the health component an exact mirror of the
                // current diagnostics.
                m_roleHealthComponent.Clear();
                foreach (var diagnosticItem in newHealthState.DiagnosticLogItems)
                {
                    m_roleHealthComponent.AddDiagnostic(diagnosticItem.Item1, diagnosticItem.Item2);
                }

                // Derived only from the diagnostics' result levels; the directory is written only
                // when the result differs from the last state stored here.
                var expectedRunningState = ExpectedRunningState(newHealthState.DiagnosticLogItems.Select(p => p.Item2));
                if (expectedRunningState != enteringState.RunningState)
                {

                    // This persistent update:
                    //  - Notify the Server/Directory about the role current running state.
                    var accessManager = DirectoryProxy.EntityManager.GetEntity<IBORole>(m_roleguid);
                    // The write is queued on the entity manager and stamped with the UTC time at
                    // which it runs, not when it was queued.
                    DirectoryProxy.EntityManager.QueueUpdateWorkItem(
                        () =>
                        {
                            switch (expectedRunningState)
                            {
                                case RunningState.RunningWithIssues:
                                    accessManager.SetRunningState(DateTime.UtcNow, RunningState.RunningWithIssues);
                                    break;
                                case RunningState.Stopped:
                                    accessManager.SetRunningState(DateTime.UtcNow, RunningState.Stopped);
                                    break;
                                case RunningState.Running:
                                    accessManager.SetRunningState(DateTime.UtcNow, RunningState.Running);
                                    break;
                            }

                            DirectoryProxy.EntityManager.SafeUpdateDS();
                        });

                    // The state is updated at once, without waiting for the queued write, so a
                    // later reevaluation with the same outcome queues nothing.
                    enteringState = enteringState.With(RunningState: expectedRunningState);
                }

                // Completion may be null; the completion sources posted by the other handlers are
                // never read.
                message.Completion?.SetResult(newHealthState);
            }
            catch (Exception exception)
            {
                // Failures are logged and handed to the completion source, so the handler returns
                // normally and the dispatch loop is not broken.
                Logger.Error?.Trace(exception);
                message.Completion?.SetException(exception);
            }

            return Task.FromResult(enteringState);
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ReportingSubsystemReportedAvailableDiskSpace message)
        {
            var logic = new RoleLogicReadModel();
            // Nothing happens unless the limit flag flips, so one warning email goes out per
            // transition into the limit, not one per report.
            if (message.LimitReached == enteringState.LoggingDiskLimitReached)
            {
                return Task.FromResult(enteringState);
            }

            if (message.LimitReached)
            {
                // Formats a localized warning with the disk name, data server and available space.
                var warningMessage = string.Format(TLanguage.GetString(7553), message.DiskName, message.DataServer, message.AvailableDiskSpace);
                SendWarning(warningMessage);
                enteringState =
                    logic.Apply(enteringState,
                        new RoleEntity.RoleEvent.LoggingDiskLimitReached(m_roleguid, DateTime.UtcNow, message.DiskName, message.DataServer, message.AvailableDiskSpace));
            }
            else
            {
                enteringState =
                    logic.Apply(enteringState,
                        new RoleEntity.RoleEvent.LoggingDiskLimitReachFinished(m_roleguid, DateTime.UtcNow, message.DiskName, message.DataServer, message.AvailableDiskSpace));
            }

            // Posted on both transitions, so the disk diagnostic appears when the limit is reached
            // and clears when it is no longer reached.
            Post(new RoleCommand.ReevaluateRunningState(new TaskCompletionSource<HealthState>()));

            return Task.FromResult(enteringState);
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ReportingSubsystemReportedDatabaseUsage message)
        {
            var logic = new RoleLogicReadModel();
            // Same transition-only pattern as the disk handler, keyed on the database limit flag.
            if (message.LimitReached == enteringState.LoggingDatabaseLimitReached)
            {
                return Task.FromResult(enteringState);
            }

            if (message.LimitReached)
            {
                // Formats a localized warning with the database name, data server and usage.
                var warningMessage = string.Format(TLanguage.GetString(3497), message.DatabaseName, message.DataServer, message.DatabaseUsage);
                SendWarning(warningMessage);
                enteringState =
                    logic.Apply(enteringState,
                        new RoleEntity.RoleEvent.LoggingDatabaseSpaceReachedLimit(m_roleguid, DateTime.UtcNow, message.DatabaseName, message.DataServer, message.DatabaseUsage));
            }
            else
            {
                enteringState =
                    logic.Apply(enteringState,
                        new RoleEntity.RoleEvent.LoggingDatabaseSpaceReachLimitFinished(m_roleguid, DateTime.UtcNow, message.DatabaseName, message.DataServer, message.DatabaseUsage));
            }

            Post(new RoleCommand.ReevaluateRunningState(new TaskCompletionSource<HealthState>()));

            return Task.FromResult(enteringState);
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ReportingSubsystemReportedHealth message)
        {
            var logic = new RoleLogicReadModel();
            var state = message.State;
            var serverName = state.ServerName;
            var databaseName = state.DatabaseName;
            var newHealth = state.State;

            // Only the health value is compared, so a report that changes the server or database
            // name but keeps the same health is not stored.
            if (newHealth != enteringState.LoggingDatabaseState.State)
            {
                enteringState = logic.Apply(enteringState, new RoleEntity.RoleEvent.LoggingDatabaseStateUpdated(m_roleguid, DateTime.UtcNow, state));
                Post(new RoleCommand.ReevaluateRunningState(new TaskCompletionSource<HealthState>()));
            }

            return Task.FromResult(enteringState);
        }

        protected override Task<AccessManagerRoleServiceState> Handle(AccessManagerRoleServiceState enteringState, RoleCommand.ProcessSubSystemHealthReport message)
        {
            // Each report is appended and none is removed here; no reevaluation is posted, so a
            // new report appears on the next one.
            return Task.FromResult(enteringState.With(ExternalHealthReports: enteringState.ExternalHealthReports.Add(message.Report)));
        }

        private void SendWarning(string message)
        {
            // Warnings go through the shared EmailLogger instance's warning trace.
            EmailLogger.Instance.TraceWarning(message);
        }

        /// <summary>
        /// Returns only RunningWithIssues or Running. Any Error or Warning item gives
        /// RunningWithIssues, and an empty list or one with neither gives Running; for example, one
        /// warning among several other items is enough for RunningWithIssues.
        /// </summary>
        private static RunningState ExpectedRunningState(IEnumerable<DiagnosticLogItem> diagnosticItems)
        {
            if (diagnosticItems.Any(value => value.Result == Result.Error))
                return RunningState.RunningWithIssues;
            if (diagnosticItems.Any(value => value.Result == Result.Warning))
                return RunningState.RunningWithIssues;
            return RunningState.Running;
        }

        private static void GetCustomEventDataForLogging(IDatastoreProxy proxy, Guid sourceEntity, out Guid? guidUnit, out Guid? guidAPG, out Guid? guidDevice, out Guid? guidAP, out Guid? guidCardholder, out Guid? guidCredential, out string credentialUniqueId, out Guid? guidAccessRule)
        {
            // Every output starts as null, and the unique ID as an empty string, so an unknown
            // entity or an unlisted type leaves them all unset.
            guidUnit = null;
            guidAPG = null;
            guidDevice = null;
            guidAP = null;
            // Cardholder and credential are cleared in one chained assignment.
            guidCardholder = guidCredential = null;
            credentialUniqueId = string.Empty;
            guidAccessRule = null;

            var entity = proxy.EntityManager.GetEntity<IBOEntity>(sourceEntity);
            if (entity == null) return;

            switch (entity.Type)
            {
                case EntityType.Unit:
                    guidUnit = sourceEntity;
                    break;
                case EntityType.AccessPoint:
                    {
                        guidAP = sourceEntity;
                        var boAccessPoint = proxy.EntityManager.GetEntity<IBOAccessPoint>(sourceEntity);
                        // The access point's device is recorded only when it is set to a non-empty
                        // guid.
                        if (boAccessPoint != null && boAccessPoint.Device != Guid.Empty)
                        {
                            guidDevice = boAccessPoint.Device;
                        }
                        break;
                    }
                case EntityType.AccessPointGroup:
                    {
                        guidAPG = sourceEntity;
                        break;
                    }
                case EntityType.Cardholder:
                case EntityType.TemporaryCardholder:
                    {
                        guidCardholder = sourceEntity;
                        break;
                    }
                case EntityType.Credential:
                    {
                        guidCredential = sourceEntity;
                        var boCredential = proxy.EntityManager.GetEntity<IBOCredential>(sourceEntity);
                        if (boCredential != null)
                        {
                            // A credential also yields its unique ID and, when linked, its
                            // cardholder; for example, a credential with a cardholder sets both
                            // guidCredential and guidCardholder.
                            credentialUniqueId = boCredential.UniqueID;
                            if (boCredential.Cardholder != Guid.Empty)
                            {
                                guidCardholder = boCredential.Cardholder;
                            }
                        }
                        break;
                    }
                case EntityType.Device:
                    {
                        guidDevice = sourceEntity;
                        var boDevice = proxy.EntityManager.GetEntity<IBODevice>(sourceEntity);
                        // A device's physical parent is reported as the unit.
                        if (boDevice != null && boDevice.PhysicalParent != Guid.Empty)
                        {
                            guidUnit = boDevice.PhysicalParent;
                        }
                        break;
                    }
                // Lock devices and lock device groups fill the access point group slot, and their
                // physical parent fills the unit slot.
                case EntityType.LockDevice:
                case EntityType.LockDeviceGroup:
                    {
                        guidAPG = sourceEntity;
                        var boDevice = proxy.EntityManager.GetEntity<IBODevice>(sourceEntity);
                        if (boDevice != null && boDevice.PhysicalParent != Guid.Empty)
                        {
                            guidUnit = boDevice.PhysicalParent;
                        }
                        break;
                    }
            }
        }

        private IEnumerable<HealthState.ExtensionConflict> GetExtensionConflictingWithOtherRolesOnThisServer()
        {
            // Prefetch all Access Managers and its current server
            var accessManagerToPrefetchInBatch = RolesHelper.GetSystemRoles(DirectoryProxy, ExternalSystemType.XmlAccessManager);
            var prefetchLevel = EntityType.Role;
            // The prefetch is skipped when the system has no access manager roles.
            if (accessManagerToPrefetchInBatch.Any())
                PrefetchHelper.PrefetchEntitiesStandard(DirectoryProxy, accessManagerToPrefetchInBatch, prefetchLevel, ValidFlags.Relationships, SortingOption.SortByName);

            // Get this access manager
            var currentRole = DirectoryProxy.EntityManager.GetEntity<IBORole>(m_roleguid);
            var specificXml = m_getSpecificData.Invoke();
            var accessManagerConfig = XmlAccessManager.Deserialize(specificXml);

            // Keeps only roles hosted on the same current server as this one, excluding this role
            // itself.
            var otherAccessManagers = DirectoryProxyBridge.Helpers.BOEntityOfType<IBORole>(accessManagerToPrefetchInBatch, DirectoryProxy, true, false).
                Where(role => role.CurrentServer == currentRole.CurrentServer).
                Where(role => role.EntityGuid != currentRole.EntityGuid);

            var conflicts = new List<HealthState.ExtensionConflict>();
            foreach (var otherAccessManager in otherAccessManagers)
            {
                // The other role's configuration is nested: its XmlInfo holds a role document
                // whose own XmlInfo holds the access manager configuration.
                var otherRole = XmlRole.Deserialize(otherAccessManager.XmlInfo);
                var otherAccessManagerConfig = XmlAccessManager.Deserialize(otherRole.XmlInfo);

                foreach (var currentExtension in accessManagerConfig.SupportedExtensions)
                {
                    // Will detect ports conflict only.
                    conflicts.AddRange(otherAccessManagerConfig.SupportedExtensions
                        .Select(@extension => new { extension, conflictPort = currentExtension.Ports.FirstOrDefault(port => extension.Ports.Contains(port)) })
                        .Where(t => t.conflictPort != 0)
                        .Select(f => new HealthState.ExtensionConflict(f.extension.ExtensionType, otherAccessManager.EntityGuid, f.conflictPort)));
                }
            }

            return conflicts;
        }
    }
}

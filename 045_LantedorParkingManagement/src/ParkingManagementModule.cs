/*
 * Hosts the parking management services in a Unity container and connects them to the host. Create
 * checks its arguments and builds the container with InitializeUnityContainer. The constructor
 * then resolves the long-lived services, and Initialize subscribes two status handlers and starts
 * the background components. After that, actions, plate reads, report queries and configuration
 * updates are forwarded to the resolved services, and the status events are turned into entries in
 * the shared diagnostics. Dispose unhooks the handlers and disposes the container and logger.
 * Debug commands subscribe or unsubscribe logger names, taken from type full names, at ALL
 * severity, grouped by functional area.
 */
namespace Lantedor.ParkingManagement
{
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.LicensePlateManagement.ExternalSystem.Ccr;
using Lantedor.LicensePlateManagement.Interfaces;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables.Actions;
using Unity;
using Unity.Lifetime;
using Unity.Injection;
using IReadRepository = Lantedor.LicensePlateManagement.DataSet.IReadRepository;
using Action = Lantedor.Synergis.Routables.Actions.Action;
using LoggerFactory = Lantedor.LicensePlateManagement.Core.Diagnostics.LoggerFactory;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Database.Connection;
using Lantedor.ParkingManagement.Exports;
using Lantedor.ParkingManagement.Matching;
using Lantedor.ParkingManagement.ParkingZone;
using Lantedor.ParkingManagement.ParkingSessions.Factory;
using Lantedor.ParkingManagement.ParkingSessions.Rule;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.ParkingManagement.PbpSync;
using Lantedor.ParkingManagement.PbpSync.Proxy;
using Lantedor.ParkingManagement.Proxy;
using Lantedor.ParkingManagement.Query;
using Lantedor.ParkingManagement.Services;
using Lantedor.ParkingManagement.Database.Domain.Repository;
using IActionDispatcher = Lantedor.ParkingManagement.Services.IActionDispatcher;
using Result = Lantedor.Synergis.Common.Enumerations.Result;
using ActionDispatcher = Lantedor.ParkingManagement.Services.ActionDispatcher;
using ConfigurationManager = Lantedor.ParkingManagement.Configuration.ConfigurationManager;
using IConfigurationManager = Lantedor.ParkingManagement.Configuration.IConfigurationManager;

    using Lantedor.ParkingManagement.ParkingSessions;
    using ParkingSessionFactory = ParkingSessions.Factory.ParkingSessionFactory;
    using IParkingSessionFactory = ParkingSessions.Factory.IParkingSessionFactory;

    using ParkingOperatorFactory = ParkingZone.ParkingOperatorFactory;
    using IParkingOperatorFactory = ParkingZone.IParkingOperatorFactory;
    using ParkingSessionEventFactory = ParkingSessions.Factory.ParkingSessionEventFactory;
    using IParkingSessionEventFactory = ParkingSessions.Factory.IParkingSessionEventFactory;

    /// <summary>
    /// Entry point for the host, which should obtain instances through Create rather than the
    /// internal constructor, because only Create also calls Initialize.
    /// </summary>
    public class ParkingManagementModule : IParkingManagementModule, IDisposable
    {
        /// <summary>
        /// Used as one logger name in its own right, and as a prefix (with a trailing dot) to
        /// decide which AllLoggers types are subscribed individually.
        /// </summary>
        private const string RootParkingManagementNamespace = "Lantedor.ParkingManagement";
        private const string CompleteString = "Complete";
        private const string ParkingManagementTraceCommandCategory = "Parking Management traces";
        /// <summary>
        /// The same severity is used for every subscribe and unsubscribe call, so
        /// DeactivateAllTraces removes exactly what ActivateAllTraces added.
        /// </summary>
        private const LogSeverity Severity = LogSeverity.ALL;

        /// <summary>
        /// Owns every service this module resolves, and is disposed in Dispose after the event
        /// handlers are removed.
        /// </summary>
        private readonly IUnityContainer m_container;
        private readonly IInstanceLogger m_logger;
        private readonly IActionDispatcher m_actionDispatcher;
        private readonly IConfigurationManager m_configurationManager;
        private readonly ISupportDiagnostic m_diagnostics;
        /// <summary>
        /// Set on the first Dispose call so that a second call returns early instead of disposing
        /// the container twice.
        /// </summary>
        private bool m_disposed;
        private readonly IParkingsManager m_parkingManager;
        private readonly IParkingQueryBuilder m_parkingQueryBuilder;

        #region Private Loggers

        /// <summary>
        /// Every type listed in the group arrays below also appears here, so these names cover the
        /// same types as all the group commands together.
        /// </summary>
        private static readonly Type[] AllLoggers =
        {
            typeof(ParkingManagementModule),
            typeof(SessionStateMachine),
            typeof(ParkingRuleMatcher),
            typeof(LevenshteinDistanceMatcher),
            typeof(ParkingSessionRestorer),
            typeof(ParkingOperatorFactory),
            typeof(ParkingsManager),
            typeof(ParkingOperator),
            typeof(ParkingManagementProxy),
            typeof(ParkingZoneEventsService),
            typeof(PbpSyncProxy),
            typeof(PbpSyncConnection),
            typeof(ConfigurationManager),
            typeof(ActionDispatcher),
            typeof(ParkingExportManager),
            typeof(ViolationHotlistUpdater),
            typeof(OccupancyRecorder),
            typeof(DatabaseService),
            typeof(OccupancyRepository),
            typeof(EventRepository),
            typeof(SessionRepository),
            typeof(ParkingQueryBuilder)
        };

        /// <summary>
        /// Types from the database layer. The four repository and service types also appear in
        /// ReportQueryLoggers, so activating both groups subscribes those names twice.
        /// </summary>
        private static readonly Type[] DatabaseLoggers =
        {
            typeof(DatabaseService),
            typeof(OccupancyRepository),
            typeof(EventRepository),
            typeof(SessionRepository),
            typeof(OccupancyRecorder)

        };

        /// <summary>
        /// Lantedor.Configuration.Core.ConfigurationManager is in this group and in
        /// PayByPlateLoggers. It lies outside the RootParkingManagementNamespace name.
        /// </summary>
        private static readonly Type[] ExportLoggers =
        {
            typeof(ConfigurationManager),
            typeof(ParkingExportManager),
            typeof(ViolationHotlistUpdater),
        };

        /// <summary>
        /// SessionStateMachine is shared with VehicleSessionLoggers, and ConfigurationManager is
        /// shared with ExportLoggers.
        /// </summary>
        private static readonly Type[] PayByPlateLoggers =
        {
            typeof(PbpSyncConnection),
            typeof(PbpSyncProxy),
            typeof(SessionStateMachine),
            typeof(ConfigurationManager)
        };

        /// <summary>
        /// Types that handle parking zone events coming from the proxy.
        /// </summary>
        private static readonly Type[] ProxyEventsLoggers =
        {
            typeof(ParkingManagementProxy),
            typeof(ParkingZoneEventsService)
        };

        /// <summary>
        /// The query builder plus the database types it reads through.
        /// </summary>
        private static readonly Type[] ReportQueryLoggers =
        {
            typeof(ParkingQueryBuilder),
            typeof(DatabaseService),
            typeof(EventRepository),
            typeof(SessionRepository),
            typeof(OccupancyRepository)
        };

        /// <summary>
        /// Types involved in matching reads to sessions and moving sessions between states.
        /// </summary>
        private static readonly Type[] VehicleSessionLoggers =
        {
            typeof(SessionStateMachine),
            typeof(ParkingRuleMatcher),
            typeof(LevenshteinDistanceMatcher),
            typeof(ParkingSessionRestorer),
            typeof(ParkingOperatorFactory),
            typeof(ParkingsManager),
            typeof(ParkingOperator),
            typeof(ActionDispatcher)
        };

        #endregion

        #region ActivateTrace

        /// <summary>
        /// This method enables all parking management traces.
        /// </summary>
        [UserCommand(ParkingManagementTraceCommandCategory)]
        [DebugMethod(
            DisplayName = "ActivateAllTraces",
            Description = "Activates all parking management traces.")]
        internal void ActivateAllTraces()
        {
            // This subscribes the root namespace, plus each type in AllLoggers that lies outside it.
            SubscribeLogger(Severity, RootParkingManagementNamespace);
            // The ordinal prefix test includes the trailing dot, so a type such as
            // "Lantedor.ParkingManagementX.Foo" is not treated as inside the root namespace and is
            // still subscribed by name. The filtered sequence is passed as the single element of
            // the params array.
            SubscribeLoggers(Severity, AllLoggers.Where(t => !t.FullName.StartsWith(RootParkingManagementNamespace + ".", StringComparison.Ordinal)));
            // Each group command ends with this marker after one "Subscribe" line per name, so the
            // operator can tell when the command has finished.
            DebugMethodContext.Output.AppendLine(CompleteString);
        }

        [UserCommand(ParkingManagementTraceCommandCategory)]
        [DebugMethod(
            DisplayName = "ActivateDatabaseTraces",
            Description = "Activates traces related to insertion and retrieval of data from the parking management database layer.")]
        internal void ActivateDatabaseTraces()
        {
            // Each of the five database types produces one "Subscribe …" output line.
            SubscribeLoggers(Severity, DatabaseLoggers);
            DebugMethodContext.Output.AppendLine(CompleteString);

        }

        [UserCommand(ParkingManagementTraceCommandCategory)]
        [DebugMethod(
            DisplayName = "ActivateExportTraces",
            Description = "Activates traces related to parking management data exports (occupancies, violations, etc).")]
        internal void ActivateExportTraces()
        {
             // Subscribes the export group by full type name, which includes the configuration
             // manager.
             SubscribeLoggers(Severity, ExportLoggers);
             DebugMethodContext.Output.AppendLine(CompleteString);
        }

        [UserCommand(ParkingManagementTraceCommandCategory)]
        [DebugMethod(
            DisplayName = "ActivatePayByPlateTraces",
            Description = "Activates traces related to Pay-By-Plate Sync.")]
        internal void ActivatePayByPlateLoggers()
        {
            // Subscribes the pay-by-plate group by full type name.
            SubscribeLoggers(Severity, PayByPlateLoggers);
            DebugMethodContext.Output.AppendLine(CompleteString);
        }

        [UserCommand(ParkingManagementTraceCommandCategory)]
        [DebugMethod(
            DisplayName = "ActivateProxyEventsTraces",
            Description = "Activates traces related events from the proxy related to parking zones (changing of runnning states, deletion and addition of parking zones, etc).")]
        internal void ActivateProxyEventsTraces()
        {
            // Subscribes the two proxy event types by full type name.
            SubscribeLoggers(Severity, ProxyEventsLoggers);
            DebugMethodContext.Output.AppendLine(CompleteString);
        }

        [UserCommand(ParkingManagementTraceCommandCategory)]
        [DebugMethod(
            DisplayName = "ActivateReportQueryTraces",
            Description = "Activates traces related to parking management report queries.")]
        internal void ActivateReportQueryTraces()
        {
            // Subscribes the report query group. Names already subscribed by the database command
            // are passed to DebugMethodContext again.
            SubscribeLoggers(Severity, ReportQueryLoggers);
            DebugMethodContext.Output.AppendLine(CompleteString);
        }

        [UserCommand(ParkingManagementTraceCommandCategory)]
        [DebugMethod(
            DisplayName = "ActivateParkingSessionTraces",
            Description = "Activates traces related to vehicle sessions (entering and existing of vehicles from the parking zone, change in vehicle session state, etc).")]
        internal void ActivateParkingSessionTraces()
        {
            // Subscribes the eight session-related types by full type name.
            SubscribeLoggers(Severity, VehicleSessionLoggers);
            DebugMethodContext.Output.AppendLine(CompleteString);
        }

        /// <summary>
        /// This method disables every parking management traces.
        /// </summary>
        [UserCommand(ParkingManagementTraceCommandCategory)]
        [DebugMethod(
            DisplayName = "DeactivateAllTraces",
            Description = "Deactivates all parking management traces.")]
        internal void DesactiveAllTrace()
        {
            // This mirrors ActivateAllTraces by unsubscribing the same names at the same severity.
            UnsubscribeLogger(Severity, RootParkingManagementNamespace);
            // Only the root name and the types outside it are unsubscribed by name. A name that a
            // group command subscribed for a type inside the root namespace is not passed here by
            // its own full name.
            UnsubscribeLoggers(Severity, AllLoggers.Where(t => !t.FullName.StartsWith(RootParkingManagementNamespace + ".", StringComparison.Ordinal)));
            DebugMethodContext.Output.AppendLine(CompleteString);
        }

        /// <summary>
        /// Method used for activating traces
        /// </summary>
        /// <param name="severity">Severity of the logger to enable</param>
        /// <param name="loggerName">Logger name to enable</param> 
        private static void SubscribeLogger(LogSeverity severity, string loggerName)
        {
            // The subscription is registered first, then echoed to the debug output with the name
            // and severity used.
            DebugMethodContext.SubscribeLogger(severity, loggerName);
            DebugMethodContext.Output.AppendLine($"Subscribe {loggerName} - LogSeverity: {severity}");
        }

        /// <summary>
        /// Method used to enable a list of traces.
        /// </summary>
        /// <param name="severity">Logger's severity to enable</param>
        /// <param name="loggers">Loggers to enable</param>
        private static void SubscribeLoggers(LogSeverity severity, params IEnumerable<Type>[] loggers)
        {
            // Remove duplicate if assigned to multiple loggers.
            var distinctLoggers = loggers
                .Aggregate(
                    (current, logger) => current.Concat(logger))
                .Distinct();

            // The LINQ query is deferred, so Concat and Distinct run when this loop enumerates.
            // Aggregate has no seed, so an empty params array would throw. Every caller passes
            // exactly one sequence, which Aggregate returns unchanged. Passing DatabaseLoggers and
            // ReportQueryLoggers together would yield 6 distinct types: the 5 database types plus
            // ParkingQueryBuilder.
            foreach (var logger in distinctLoggers)
            {
                // The logger name is the type's namespace-qualified full name, matching the
                // root-namespace string format used elsewhere.
                SubscribeLogger(severity, logger.FullName);
            }
        }

        /// <summary>
        /// Method to remove a logger
        /// </summary>
        /// <param name="severity">Logger's severity to remove</param>
        /// <param name="loggerName">Name of the logger to remove</param>
        private static void UnsubscribeLogger(LogSeverity severity, string loggerName)
        {
            DebugMethodContext.UnsubscribeLogger(severity, loggerName);
            DebugMethodContext.Output.AppendLine($"Unsubscribe {loggerName} - LogSeverity: {severity}");
        }

        /// <summary>
        /// Method to remove a list of loggers
        /// </summary>
        /// <param name="severity">Loggers' severity to remove</param>
        /// <param name="loggers">Loggers to remove</param>
        private static void UnsubscribeLoggers(LogSeverity severity, params IEnumerable<Type>[] loggers)
        {
            // Same flattening and de-duplication as SubscribeLoggers, with the same requirement of
            // at least one sequence.
            var distinctLoggerTypes = loggers
                .Aggregate(
                    (current, logger) => current.Concat(logger))
                .Distinct();

            foreach (var loggerType in distinctLoggerTypes)
            {
                // Each distinct type is unsubscribed and echoed once.
                UnsubscribeLogger(severity, loggerType.FullName);
            }
        }

        #endregion

        /// <summary>
        /// Resolves only the services used on every call. It starts nothing, so Initialize must run
        /// before the module handles work. Services registered with container-controlled lifetime
        /// are created here on first resolve and shared with everything that depends on them.
        /// </summary>
        internal ParkingManagementModule(IUnityContainer unityContainer)
        {
            // The logger is built before the null check on the container.
            m_logger = LoggerFactory.Build(this);

            Guard.ArgumentNotNull(unityContainer, nameof(unityContainer));
            m_container = unityContainer;

            //Resolving dependencies we need all along
            m_diagnostics = m_container.Resolve<ISupportDiagnostic>();
            // This is the exact instance registered in InitializeUnityContainer, so
            // UpdateConfiguration changes the object that injected services share.
            m_configurationManager = m_container.Resolve<IConfigurationManager>();
            m_actionDispatcher = m_container.Resolve<IActionDispatcher>();
            m_parkingQueryBuilder = m_container.Resolve<IParkingQueryBuilder>();
            m_parkingManager = m_container.Resolve<IParkingsManager>();
        }

        public void Dispose()
        {
            // Makes repeated Dispose calls harmless.
            if (m_disposed) { return; }

            m_disposed = true;
            // The connection is a container singleton, so this resolve returns the instance
            // Initialize subscribed to, and the handler removal matches. The handlers must be
            // removed before the container is disposed, because resolving afterwards is no longer
            // possible.
            m_container.Resolve<IPbpSyncConnection>().ConnectionStatusChanged -= OnConnectionStatusChanged;
            m_container.Resolve<IParkingExportManager>().StatusChanged -= OnExportManagerStatusChanged;

            // Disposes the singletons the container created. The read repository and diagnostics
            // were registered as externally controlled, so the container leaves them to their
            // owner.
            m_container.Dispose();
            m_logger.Dispose();
        }

        /// <summary>
        /// Maps the pay-by-plate connection state onto a single diagnostic entry named
        /// "ConnectionStatus". Status values not listed in the switch leave the entry unchanged.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            try
            {
                switch (e.PbpSyncStatus)
                {
                    case ConnectionStatus.Connected:
                        // Uses the same key as the failure case, so a reconnect replaces an
                        // earlier failure entry. The message is localized text looked up by
                        // numeric id.
                        m_diagnostics.AddOrUpdateDiagnostic("ConnectionStatus", Result.Success, TLanguage.GetString(13370), string.Empty);
                        break;
                    case ConnectionStatus.Unknown:
                        // An unknown state removes the entry rather than reporting success or
                        // failure.
                        m_diagnostics.RemoveDiagnostic("ConnectionStatus");
                        break;
                    case ConnectionStatus.Disconnected:
                        // The event's error message is passed as the diagnostic detail, so the
                        // operator sees why the connection dropped.
                        m_diagnostics.AddOrUpdateDiagnostic("ConnectionStatus", Result.Failure, TLanguage.GetString(13371), e.ErrorMessage);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are caught and traced so that they do not propagate back into the
                // code raising the event.
                m_logger.Info?.Trace(ex, "Unexpected error in OnConnectionStatusChanged");
            }
        }

        /// <summary>
        /// Maps the export manager status onto a single "ExportStatus" diagnostic entry. Offline
        /// and Operational both clear it, so only the two error states are shown.
        /// </summary>
        private void OnExportManagerStatusChanged(object sender, StatusChangedEventArgs e)
        {
            try
            {
                switch (e.ExportStatus)
                {
                    case ExportStatus.Offline:
                    case ExportStatus.Operational:
                        m_diagnostics.RemoveDiagnostic("ExportStatus");
                        break;
                    case ExportStatus.InitializationError:
                        // Both error states share the same title text but use different detail
                        // text, which tells an initialization failure apart from a failed export.
                        m_diagnostics.AddOrUpdateDiagnostic("ExportStatus", Result.Failure, TLanguage.GetString(13415), TLanguage.GetString(13469));
                        break;
                    case ExportStatus.ExportError:
                        m_diagnostics.AddOrUpdateDiagnostic("ExportStatus", Result.Failure, TLanguage.GetString(13415), TLanguage.GetString(13416));
                        break;
                }

            }
            catch (Exception ex)
            {
                // Errors here are traced at Error level, whereas the connection handler uses Info.
                m_logger.Error?.Trace(ex, "Unexpected error in OnExportManagerStatusChanged");
            }
        }

        public static IParkingManagementModule Create(IDatastoreProxy datastoreProxy, Guid roleId, string connectionString, XmlAutoVu configuration, ISupportDiagnostic diagnostics, IReadRepository readRepository)
        {
            // All argument checks run before any container or service is created, so invalid input
            // fails without side effects.
            Guard.ArgumentNotNull(datastoreProxy, nameof(datastoreProxy));
            Guard.NotEmptyGuid(roleId, nameof(roleId));
            Guard.ArgumentNotNullOrEmptyString(connectionString, nameof(connectionString));
            Guard.ArgumentNotNull(diagnostics, nameof(diagnostics));
            Guard.ArgumentNotNull(readRepository, nameof(readRepository));
            Guard.ArgumentNotNull(configuration, nameof(configuration));

            // Builds the container first, because the constructor resolves its dependencies from
            // it.
            var lprModule = new ParkingManagementModule(InitializeUnityContainer(datastoreProxy,
                                                                                roleId,
                                                                                connectionString,
                                                                                configuration,
                                                                                readRepository,
                                                                                diagnostics));
            // Starts the connection, the exports, the session manager and the recorders before the
            // module is returned to the caller.
            lprModule.Initialize();

            return lprModule;
        }

        public Task ProcessActionAsync(Action action)
        {
            // With the null-conditional call, the interpolated message is built only when Debug
            // tracing is enabled.
            m_logger.Debug?.Trace($"{action.ActionType} action received by parking management module.");
            // Returns the dispatcher's task without awaiting it, so any failure reaches the caller
            // through that task.
            return m_actionDispatcher.DispatchAsync(action);
        }

        public Task ProcessReadAsync(Synergis.Routables.Events.LprReadEvent read)
        {
            m_logger.Debug?.Trace($"Read {read.Plate} ({read.Id})received by parking management module");
            // Plate reads go straight to the parkings manager, bypassing the action dispatcher.
            return m_parkingManager.DispatchReadAsync(read);
        }

        public Task<QueryResultWrapper> ProcessReportQueryAsync(IParkingZoneReportQuery query)
        {
            m_logger.Debug?.Trace($"{query.ReportQueryType} ({query.UniqueId}) query received by the parking management module.");
            // Returns the query builder's task directly, and the caller receives its result
            // wrapper.
            return m_parkingQueryBuilder.QueryAsync(query);
        }

        public void UpdateConfiguration(XmlAutoVu configuration)
        {
            m_logger.Debug?.Trace("New configuration received by the parking management module");
            // Forwarded to the shared configuration manager instance.
            m_configurationManager.UpdateConfiguration(configuration);
        }

        /// <summary>
        /// Registrations fall into four groups: host-owned instances the container must not
        /// dispose, instances built here from the arguments, singletons shared by every dependent,
        /// and transient types created anew on each resolve.
        /// </summary>
        private static IUnityContainer InitializeUnityContainer(IDatastoreProxy datastoreProxy, Guid roleId, string connectionString, XmlAutoVu configuration, IReadRepository readRepository, ISupportDiagnostic diagnostics)
        {
            var container = new UnityContainer();
            // Registered under the declared parameter types, so Resolve<ISupportDiagnostic> in the
            // constructor returns the diagnostics passed to Create.
            container.RegisterInstance(readRepository, new ExternallyControlledLifetimeManager());
            container.RegisterInstance(diagnostics, new ExternallyControlledLifetimeManager());

            // The proxy receives the role id and datastore proxy, and the connection factory
            // receives the connection string given to Create.
            container.RegisterInstance<IParkingManagementProxy>(new ParkingManagementProxy(datastoreProxy, roleId));
            container.RegisterInstance<IDatabaseConnectionFactory>(new SqlDatabaseConnectionFactory(connectionString));
            container.RegisterInstance<IConfigurationManager>(new ConfigurationManager(configuration));

            // With container-controlled lifetime, Initialize, Dispose and every dependent see the
            // same export manager, connection, recorder and hotlist updater instances. Without it,
            // Dispose would unsubscribe from a different object than the one Initialize started.
            container.RegisterType<IParkingExportManager, ParkingExportManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<IParkingReportQueryFactory, ParkingReportQueryFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDatabaseService, DatabaseService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IParkingQueryBuilder, ParkingQueryBuilder>(new ContainerControlledLifetimeManager());
            container.RegisterType<IParkingsManager, ParkingsManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<IOccupancyRecorder, OccupancyRecorder>(new ContainerControlledLifetimeManager());
            container.RegisterType<IPbpSyncConnection, PbpSyncConnection>(new ContainerControlledLifetimeManager());
            container.RegisterType<IViolationHotlistUpdater, ViolationHotlistUpdater>(new ContainerControlledLifetimeManager());
            container.RegisterType<IParkingRuleMatcher, ParkingRuleMatcher>(new ContainerControlledLifetimeManager());
            container.RegisterType<IParkingZoneEventsService, ParkingZoneEventsService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IActionDispatcher, ActionDispatcher>(new ContainerControlledLifetimeManager());
            container.RegisterType<ITransitionWorkflow, TransitionWorkflow>(new ContainerControlledLifetimeManager());

            // Factories and helpers without shared state get a new instance on every resolve.
            container.RegisterType<IParkingSessionFactory, ParkingSessionFactory>();
            container.RegisterType<IParkingOperatorFactory, ParkingOperatorFactory>();
            container.RegisterType<IParkingSessionEventFactory, ParkingSessionEventFactory>();
            container.RegisterType<ILevenshteinDistanceMatcher, LevenshteinDistanceMatcher>();
            container.RegisterType<IPbpSyncProxyFactory, PbpSyncProxyFactory>();

            // The session restorer is also transient, so each dependent receives its own instance.
            container.RegisterType<IParkingSessionRestorer, ParkingSessionRestorer>();
            return container;
        }

        internal void Initialize()
        {
            // Resolves the singleton connection that Dispose later unsubscribes from.
            var pbpSyncConnection = m_container.Resolve<IPbpSyncConnection>();
            // The handler is attached before OpenAsync so that the first status change is
            // reported.
            pbpSyncConnection.ConnectionStatusChanged += OnConnectionStatusChanged;
            // The returned task is not awaited, so Initialize continues while the connection
            // opens.
            pbpSyncConnection.OpenAsync();

            var exportManager = m_container.Resolve<IParkingExportManager>();
            // The handler is attached before Start for the same reason as the connection handler.
            exportManager.StatusChanged += OnExportManagerStatusChanged;
            exportManager.Start();

            // Works on the same parkings manager resolved in the constructor. The task is not
            // awaited, so Initialize can return before it completes.
            m_parkingManager.InitializeAsync();

            var occupancyRecorder = m_container.Resolve<IOccupancyRecorder>();
            // The occupancy recorder and the hotlist updater are started last, after the parkings
            // manager initialization has been launched.
            occupancyRecorder.Start();

            var violationHotlistUpdater = m_container.Resolve<IViolationHotlistUpdater>();
            violationHotlistUpdater.Start();
        }
    }
}

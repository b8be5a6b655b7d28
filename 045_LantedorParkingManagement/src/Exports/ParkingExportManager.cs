using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.Core;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Exports.XmlExporters;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.ParkingManagement.Proxy;
using Unity;
using Unity.Lifetime;
using Unity.Injection;

namespace Lantedor.ParkingManagement.Exports
{
    /// <summary>
    /// Provides the logic to approach the exportation requests and queues them to the corresponding exporters.
    /// </summary>
    public class ParkingExportManager : IParkingExportManager, IDisposable
    {
        /// <summary>
        /// List the current parking management export status.
        /// </summary>
        /// <returns>The settings of the exporters.</returns>
        [UserCommand("Parking management commands")]
        [DebugMethod(DisplayName = "Print Export Settings", Description = "List the current parking management export status")]
        public string PrintParkingExportSettings()
        {
            return GetExportSettings();
        }

        #region Fields

        /// <summary>
        /// The configuration for the parking management.
        /// </summary>
        private readonly IConfigurationManager m_configurationManager;

        /// <summary>
        /// The logger for the export manager.
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        /// The list of available occupancy exporters.
        /// </summary>
        private readonly ICollection<IOccupancyExporter> m_occupancyExporters;

        /// <summary>
        /// The list of available session exporters.
        /// </summary>
        private readonly ICollection<ISessionEventExporter> m_sessionExporters;

        /// <summary>
        /// Used to facilitate testing and abstract the directory file system calls from the exporters.
        /// </summary>
        private readonly IExportDirectory m_exportDirectory;

        /// <summary>
        /// Whether the instance has already been disposed.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// The stored state of the module.
        /// </summary>
        private ExportStatus m_moduleStatus;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the module status of the export manager. If the status has changed the <see cref="StatusChanged"/> event will be fired.
        /// </summary>
        public ExportStatus ModuleStatus
        {
            // Reads are not locked, so a caller can see the status between two steps of an update
            // made under the settings lock.
            get { return m_moduleStatus; }
            private set
            {
                // Setting the same value again raises no event, so StatusChanged fires only on a
                // real transition.
                if (m_moduleStatus == value) return;
                m_moduleStatus = value;
                // The event runs on whichever thread set the status, which may be an export
                // continuation or a configuration change inside the settings lock.
                OnModuleStatusChanged();
            }
        }

        /// <summary>
        /// Returns whether or not the export manager is in a state to export.
        /// </summary>
        public bool IsInOperableState => ModuleStatus == ExportStatus.Operational || ModuleStatus == ExportStatus.ExportError;

        /// <summary>
        /// Returns whether or not certain exports are on or off.
        /// </summary>
        public bool AreExportsOn
        {
            get
            {
                // This checks only the exporters' own IsActive flags, not the module status, so it
                // can be true while the module is in InitializationError.
                return m_sessionExporters.Any(exporter => exporter.IsActive) || m_occupancyExporters.Any(exporter => exporter.IsActive);
            }
        }

        /// <summary>
        /// Returns whether or not the occupancy export is on.
        /// </summary>
        public bool IsOccupancyExportActive
        {
            get
            {
                // ExportError still counts as operable, so one failed export does not stop later
                // exports; only Offline and InitializationError do.
                return IsInOperableState && m_occupancyExporters.Any(exporter => exporter.IsActive);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the state of the module changes to a degraded or operational state.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        #endregion

        /// <summary>
        /// Used to facilitate multiple tasks managing the settings state locking.
        /// </summary>
        private readonly object m_settingsChangeLock = new object();

        /// <summary>
        /// Initializes a new instance of the class
        /// </summary>
        /// <param name="configurationManager">Parking management core configuration.</param>
        /// <param name="occupancyExporters">Base class for the occupancy exporters.</param>
        /// <param name="sessionExporters">Base class for the session exporters.</param>
        /// <param name="exportDirectory">Used to facilitate testing and abstract the directory file system calls from the exporters.</param>
        /// <exception cref="ArgumentNullException">Throws when a parameter is null.</exception>
        public ParkingExportManager(IConfigurationManager configurationManager, ICollection<IOccupancyExporter> occupancyExporters, ICollection<ISessionEventExporter> sessionExporters, IExportDirectory exportDirectory)
        {
            // Only the arguments are checked here; null elements inside either exporter collection
            // are not checked and would fail later inside the LINQ queries.
            Guard.ArgumentNotNull(configurationManager, "configurationManager");
            Guard.ArgumentNotNull(sessionExporters, "sessionExporters");
            Guard.ArgumentNotNull(occupancyExporters, "occupancyExporters");
            Guard.ArgumentNotNull(exportDirectory, "exportDirectory");

            m_exportDirectory = exportDirectory;
            m_configurationManager = configurationManager;
            // This subscription keeps the instance reachable from the configuration manager until
            // Dispose removes it.
            m_configurationManager.PropertyChanged += OnConfigurationChanged;
            m_logger = LoggerFactory.Build(this);
            m_sessionExporters = sessionExporters;
            m_occupancyExporters = occupancyExporters;
        }

        /// <summary>
        /// Initializes a new instance of the class using the Unity container.
        /// </summary>
        /// <param name="configurationManager">Parking management core configuration.</param>
        /// <param name="proxy">For retrieving Synergis entity data.</param>
        /// <param name="readRepository">For retrieving reads associated with a parking session.</param>
        [InjectionConstructor]
        public ParkingExportManager(IConfigurationManager configurationManager, IParkingManagementProxy proxy, IReadRepository readRepository)
        {
            // The proxy and read repository are not checked here and go straight into the
            // exporters.
            Guard.ArgumentNotNull(configurationManager, "configurationManager");

            // All three exporters share this one directory instance and logger, so the folder
            // check in UpdateSettings uses the same file system calls the exporters write with.
            m_exportDirectory = new ParkingExportDirectory();
            m_configurationManager = configurationManager;
            m_configurationManager.PropertyChanged += OnConfigurationChanged;
            m_logger = LoggerFactory.Build(this);
            m_sessionExporters = new List<ISessionEventExporter>
            {
                new SessionCompletedXmlExporter(configurationManager, proxy, readRepository, m_exportDirectory, m_logger),
                new ViolationXmlExporter(configurationManager, proxy, readRepository, m_exportDirectory, m_logger)
            };
            m_occupancyExporters = new List<IOccupancyExporter>
            {
                new OccupancyXmlExporter(configurationManager, proxy, m_exportDirectory, m_logger)
            };
        }

        /// <summary>
        /// Apply all settings and update the state of the module.
        /// </summary>
        public void Start()
        {
            m_logger.Info?.Trace("Initializing export manager");

            // Start and configuration changes can run at the same time; the lock stops two
            // UpdateSettings runs from interleaving the directory creation and status changes.
            lock (m_settingsChangeLock)
            {
                UpdateSettings();
            }
            // The summary is logged outside the lock, so it may already show a later update's
            // status.
            m_logger.Info?.Trace(GetExportSettings());
        }

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose call is ignored, so the logger is never disposed twice.
            if (m_disposed) return;
            m_disposed = true;

            m_configurationManager.PropertyChanged -= OnConfigurationChanged;
            m_logger.Dispose();
        }

        /// <summary>
        /// Receives and handles when the configuration manager's properties are changed.
        /// </summary>
        private void OnConfigurationChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a replaced export configuration causes an update; changes to any other
            // configuration property are ignored here.
            if (e.PropertyName != nameof(IConfigurationManager.ParkingExportConfig)) return;

            lock (m_settingsChangeLock)
            {
                UpdateSettings();
            }

            m_logger.Info?.Trace(GetExportSettings());
        }

        /// <summary>
        /// Notify listeners of module events.
        /// </summary>
        private void OnModuleStatusChanged()
        {
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(ModuleStatus));
        }

        /// <summary>
        /// Export a collection of ParkingStatistics to an XML.
        /// </summary>
        public Task ExportOccupancyAsync(ICollection<ParkingStatistic> occupancies)
        {
            // Exporters are filtered on IsActive only, not on IsInOperableState, so callers are
            // expected to check IsOccupancyExportActive first.
            return ExecuteExportTasks(m_occupancyExporters.Where(e => e.IsActive).Select(e => e.ExportAsync(occupancies)));
        }

        /// <summary>
        /// Export a parking session to an XML is applicable.
        /// </summary>
        public Task ExportSessionEventAsync(IParkingSession parkingSession, SessionState sessionState)
        {
            // Which exporters run depends on each exporter's SupportsSessionExport for this state;
            // if none match, WhenAll of no tasks completes at once and the status becomes
            // Operational.
            return ExecuteExportTasks(m_sessionExporters.Where(e => e.SupportsSessionExport(sessionState)).Select(e => e.ExportAsync(parkingSession)));
        }

        /// <summary>
        /// Returns whether or not session export is active.
        /// </summary>
        public bool IsSessionExportActive(SessionState sessionState)
        {
            return IsInOperableState && m_sessionExporters.Any(e => e.SupportsSessionExport(sessionState));
        }

        /// <summary>
        /// Any failing exporter sets ExportError and the exception is swallowed, so callers' awaits
        /// never throw; the next successful batch sets Operational again.
        /// </summary>
        private async Task ExecuteExportTasks(IEnumerable<Task> exportTasks)
        {
            try
            {
                // The sequence is enumerated here, so ExportAsync is started for each exporter
                // only at this point; an exporter that throws before returning its task is also
                // caught below.
                await Task.WhenAll(exportTasks);
                // A successful export can move the module from InitializationError to Operational
                // without the folder having been checked again.
                ModuleStatus = ExportStatus.Operational;
            }
            catch (Exception)
            {
                ModuleStatus = ExportStatus.ExportError;
            }
        }

        /// <summary>
        /// Update the export settings, ensure the export directory exists, and change the state of the module.
        /// </summary>
        private void UpdateSettings()
        {
            // With no exporter active, the module goes Offline and the folder is neither checked
            // nor created.
            if (!AreExportsOn)
            {
                ModuleStatus = ExportStatus.Offline;
                return;
            }

            string exportDirectory = m_configurationManager.ParkingExportConfig.ExportFolder;

            // A null, empty or all-whitespace folder counts as unset and blocks exporting with
            // InitializationError rather than writing to the working directory.
            if (string.IsNullOrWhiteSpace(exportDirectory))
            {
                m_logger.Error?.Trace("Update settings - Exports are enabled however no export folder has been set.");
                ModuleStatus = ExportStatus.InitializationError;
                return;
            }

            try
            {
                if (!m_exportDirectory.DirectoryExists(exportDirectory))
                {
                    m_logger.Info?.Trace($"Export folder path {exportDirectory} does not exist. Attempting to make it.");
                    // Creation is tried only when the folder is missing; an existing folder is
                    // used as is.
                    m_exportDirectory.CreateDirectory(exportDirectory);
                }
                ModuleStatus = ExportStatus.Operational;
            }
            catch (Exception ex)
            {
                // Errors from the existence check and from creation both end up here, for example
                // a bad path or denied access.
                m_logger.Error?.Trace("Failed to confirm identity or create export folder {0}. Exception {1}", exportDirectory, ex);
                ModuleStatus = ExportStatus.InitializationError;
            }
        }

        /// <summary>
        /// Describes the current export configuration and module status.
        /// </summary>
        private string GetExportSettings()
        {
            // The null-conditional and null check let this run before any configuration is loaded,
            // for example from the debug command.
            if (m_configurationManager?.ParkingExportConfig is null)
            {
                return "Parking management export settings - No configuration loaded";
            }

            // Union removes duplicates, so two active exporters of the same type appear only once
            // in the list.
            IList<string> activeExporters = m_occupancyExporters.Where(e => e.IsActive).Select(e => e.GetType().Name).Union(m_sessionExporters.Where(e => e.IsActive).Select(e => e.GetType().Name)).ToList();

            return
                $"Parking management export settings - Active exporters: {(activeExporters.Any() ? string.Join(",", activeExporters) : "None")}" +
                $"{Environment.NewLine}Export folder: {m_configurationManager.ParkingExportConfig.ExportFolder ?? "None"}" +
                $"{Environment.NewLine}Export images: {m_configurationManager.ParkingExportConfig.ExportVehicleImages}" +
                $"{Environment.NewLine}Module status: {ModuleStatus}";
        }
    }

    /// <summary>
    /// Generic eventarg for sharing the state of the parking management module.
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The stored state of the parking management module.
        /// </summary>
        public ExportStatus ExportStatus { get; set; }

        /// <summary>
        /// Store the status to export.
        /// </summary>
        public StatusChangedEventArgs(ExportStatus exportStatus)
        {
            // The status is copied when the event is raised, so handlers see the value at that
            // moment even if ModuleStatus changes again later.
            ExportStatus = exportStatus;
        }
    }
}

/*
 * Holds the parking management module's current settings, read from an XmlAutoVu object, and
 * announces each change through PropertyChanged. UpdateConfiguration checks the nested settings,
 * wraps them in configuration objects that compare by value, and assigns them through private
 * setters. Each setter ignores an equal value; otherwise it traces the old and new values, stores
 * the new one and raises PropertyChanged with its own name. Because the wrapper types compare by
 * value, rebuilding them on every update raises events only for settings that actually differ. The
 * logger must exist before the first update, and Dispose releases it.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.BusinessObjects.Role;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace Lantedor.ParkingManagement.Configuration
{
    /// <summary>
    /// Handles changes in the PbP modules settings.
    /// </summary>
    class ConfigurationManager : IConfigurationManager, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Local logger.
        /// </summary>
        private readonly IInstanceLogger m_logger;
        /// <summary>
        /// Inclusive bounds that UpdateConfiguration uses to clamp CapacityThresholdPercentage.
        /// </summary>
        public const int MinimumCapacityThreshold = 1;
        public const int MaximumCapacityThreshold = 100;
        public const int DefaultCapacityThreshold = 100;

        private PbpSyncServerConfiguration m_pbpSyncServerConfiguration;
        private ParkingExportConfiguration m_exportConfiguration;
        private DataRetentionConfiguration m_dataRetentionConfiguration;
        private int m_matchToleranceThreshold;
        private int m_capacityThreshold;
        /// <summary>
        /// Set by the first Dispose call so that later calls return without disposing the logger
        /// again.
        /// </summary>
        private bool m_disposed;

        public int MatchToleranceThreshold
        {
            get => m_matchToleranceThreshold;
            private set
            {
                // The static Equals boxes both ints and compares their values. An equal value
                // returns early, so no trace or event is produced.
                if (Equals(value, m_matchToleranceThreshold))
                {
                    return;
                }
                m_logger.Debug?.Trace($"Levenshtein Tolerance Threshold configuration changed. Old value: {m_matchToleranceThreshold} New value: {value}");
                m_matchToleranceThreshold = value;
                // CallerMemberName supplies "MatchToleranceThreshold" as the property name, so the
                // event always names the property being set.
                OnPropertyChanged();
            }
        }

        public int CapacityThresholdPercentage
        {
            get => m_capacityThreshold;
            private set
            {
                if (Equals(value, m_capacityThreshold))
                {
                    return;
                }
                m_logger.Debug?.Trace($"Capacity threshold changed. Old value: {m_capacityThreshold}% New value: {value}%");
                m_capacityThreshold = value;
                OnPropertyChanged();
            }
        }

        public PbpSyncServerConfiguration PbPSyncConfig
        {
            get => m_pbpSyncServerConfiguration;
            private set
            {
                // Relies on PbpSyncServerConfiguration's value equality, so a new instance with
                // the same host and port counts as unchanged.
                if (Equals(value, m_pbpSyncServerConfiguration))
                {
                    return;
                }
                m_logger.Debug?.Trace($"PbP Sync server configuration changed. Old value: {m_pbpSyncServerConfiguration} New value: {value}");
                m_pbpSyncServerConfiguration = value;
                OnPropertyChanged();
            }
        }

        public DataRetentionConfiguration DataRetentionConfig
        {
            get => m_dataRetentionConfiguration;
            private set
            {
                if (Equals(value, m_dataRetentionConfiguration))
                {
                    return;
                }
                m_logger.Debug?.Trace($"Data retention values changed. old value: {m_dataRetentionConfiguration} New value: {value}");
                m_dataRetentionConfiguration = value;
                OnPropertyChanged();
            }
        }

        public ParkingExportConfiguration ParkingExportConfig
        {
            get => m_exportConfiguration;
            private set
            {
                if (Equals(value, m_exportConfiguration))
                {
                    return;
                }

                m_logger.Debug?.Trace($"Parking management xml export values changed. old value: {m_exportConfiguration} New value: {value}");
                m_exportConfiguration = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Default constructor that loads module default settings.
        /// </summary>
        public ConfigurationManager() : this(new XmlAutoVu())
        {

        }

        public ConfigurationManager(XmlAutoVu settings)
        {
            // The logger is created before UpdateConfiguration because every setter traces through
            // it. No handler can be subscribed yet, so the initial assignments reach no listeners.
            m_logger = LoggerFactory.Build(this);
            UpdateConfiguration(settings);
        }

        /// <summary>
        /// Updates the config from the provided object.
        /// </summary>
        public void UpdateConfiguration(XmlAutoVu configuration)
        {
            // Each nested level is checked before it is dereferenced below. A missing level fails
            // here, before any assignment, and leaves all current values untouched.
            Guard.ArgumentNotNull(configuration, nameof(configuration));
            Guard.ArgumentNotNull(configuration.ModulesSettings, nameof(configuration.ModulesSettings));
            Guard.ArgumentNotNull(configuration.ModulesSettings.ParkingManagement, nameof(configuration.ModulesSettings.ParkingManagement));

            ParkingManagementSettings pbpSync = configuration.ModulesSettings.ParkingManagement;
            // Properties are set one at a time and each raises its own event, so a handler for an
            // earlier property can still read old values from the later ones.
            PbPSyncConfig = new PbpSyncServerConfiguration(pbpSync.Port, pbpSync.Host);
            DataRetentionConfig = new DataRetentionConfiguration(configuration.ParkingZoneDataRetention, configuration.OccupancyRetention);
            MatchToleranceThreshold = pbpSync.MatchToleranceThreshold;
            // Clamps the value into the range 1 to 100: 150 becomes 100, 0 or -5 become 1, and 40
            // stays 40.
            CapacityThresholdPercentage = Math.Max(Math.Min(MaximumCapacityThreshold, pbpSync.CapacityThreshold), MinimumCapacityThreshold);
            // The export flags, image option and folder all come from the same ParkingManagement
            // settings as the sync host and port.
            ParkingExportConfig = new ParkingExportConfiguration(pbpSync);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional invoke skips raising the event when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Disposes of the configuration object.
        /// </summary>
        public void Dispose()
        {
            // Repeat calls return here, so the logger is disposed at most once.
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
            m_logger.Dispose();
        }
        #endregion
        #region Debug commands
        /// <summary>
        /// Debug command to show current configuration.
        /// </summary>
        [DebugMethod(DisplayName = "Print User Settings", Description = "Prints the current overall configuration of the module.")]
        [UserCommand("Parking management commands")]
        public string PrintConfigurationSettings()
        {
            // Builds a multi-line report with one line per setting; the configuration objects
            // print through their ToString overrides.
            var sb = new StringBuilder();

            sb.AppendLine($"Levenstein distance match threshold: {MatchToleranceThreshold}");
            sb.AppendLine($"PBP sync configuration: {PbPSyncConfig}");
            sb.AppendLine($"Data retention configuration: {DataRetentionConfig}");
            sb.AppendLine($"Export configuration: {ParkingExportConfig}");
            sb.AppendLine($"Capacity threshold: {CapacityThresholdPercentage}");
            return sb.ToString();
        }
        #endregion
    }
}

using System;

namespace Lantedor.ParkingManagement.Configuration
{
    /// <inheritdoc />
    /// <summary>
    /// Configuration Manager
    /// </summary>
    public interface IConfigurationManager : System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the Pbp sync server configuration.
        /// </summary>
        PbpSyncServerConfiguration PbPSyncConfig { get; }

        /// <summary>
        /// Gets the data retention configuration.
        /// </summary>
        DataRetentionConfiguration DataRetentionConfig { get; }

        /// <summary>
        /// Gets the parking zone export configuration.
        /// </summary>
        ParkingExportConfiguration ParkingExportConfig { get; }

        /// <summary>
        /// Gets the match tolerance threshold.
        /// </summary>
        int MatchToleranceThreshold { get; }

        /// <summary>
        /// Gets the capacity threshold percentage.
        /// </summary>
        int CapacityThresholdPercentage { get; }

        /// <summary>Updates the configuration.</summary>
        /// <param name="configuration">The configuration.</param>
        void UpdateConfiguration(Sentinel.Common.XmlBusinessObjects.ExternalSystem.XmlAutoVu configuration);
    }
}

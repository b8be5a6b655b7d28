namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>Where a role keeps its database: server instance, name and credentials.</summary>
    public interface IDatabaseConfiguration
    {
        string DatabaseInstance { get; }
        string DatabaseName { get; }
        string DatabaseUser { get; }
        string DatabasePassword { get; }
        string DatabaseFolder { get; }
        int DatabaseUsageAsPercentage { get; }

        // The automatic backup and the notices of a role's database (051's archiver settings).
        bool EnableAutomaticBackup { get; }
        int AutomaticBackupFileCount { get; }
        /// <summary>In days.</summary>
        int AutomaticBackupFrequency { get; }
        System.DateTime AutomaticBackupTime { get; }
        string BackupFolder { get; }
        bool NotifyDatabaseUsage { get; }
        bool NotifyDiskSpace { get; }
        int RemainingGb { get; }
    }
}

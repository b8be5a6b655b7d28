// The archiver's database settings as its configuration carries them (missing from the first
// commit; written from OmnicastArchiverConfig, which builds and compares it).
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Archiver.Common
{
    [Serializable]
    public class DatabaseConfigurationXml : IDatabaseConfiguration
    {
        public string DatabaseInstance { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseUser { get; set; }
        public string DatabasePassword { get; set; }
        public string DatabaseFolder { get; set; }
        public int DatabaseUsageAsPercentage { get; set; }
        public bool EnableAutomaticBackup { get; set; }
        public int AutomaticBackupFileCount { get; set; }
        public int AutomaticBackupFrequency { get; set; }
        public DateTime AutomaticBackupTime { get; set; }
        public string BackupFolder { get; set; } = string.Empty;
        public bool NotifyDatabaseUsage { get; set; }
        public bool NotifyDiskSpace { get; set; }
        public int RemainingGb { get; set; }
    }
}

// A role's database settings as its creation page builds them (037; 051 has the same settings
// under its own namespace). In 037, so that 051, which imports both namespaces, sees one.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Role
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

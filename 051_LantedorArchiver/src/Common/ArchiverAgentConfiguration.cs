// Written from its callers (ArchiverAgent, OmnicastArchiverConfig, GxArchiverConfig, the
// responsiveness watcher, the transfer manager), in the form of the agent's other configuration
// sections (ArchiveTransferStaticConfiguration, ThumbnailQueryDispatcherConfiguration): the
// agent's process settings, each with its default unless the configuration file sets it.
using Lantedor.Configuration;

namespace Lantedor.Archiver.Common
{
    [ConfigurationClass(DefaultName = @"archiverAgent")]
    public class ArchiverAgentConfiguration
    {
        /// <summary>The settings read once, from the "Archiver" group.</summary>
        public static ArchiverAgentConfiguration Default { get; private set; }

        static ArchiverAgentConfiguration()
        {
            Default = GlobalConfigurationManager.GetConfigurationSection<ArchiverAgentConfiguration>("Archiver");
        }

        [ConfigurationProperty(DefaultValue = "ArchiverLogs", IsRequired = true)]
        public string ArchiverLogPath { get; set; }

        [ConfigurationProperty(DefaultValue = "ArchiverCache", IsRequired = true)]
        public string CachePath { get; set; }

        /// <summary>Megabytes kept free on the backup disk.</summary>
        [ConfigurationProperty(DefaultValue = 1024L, IsRequired = true)]
        public long BackupDiskMinimumFreeSpace { get; set; }

        /// <summary>Megabytes free below which the oldest backup files are deleted.</summary>
        [ConfigurationProperty(DefaultValue = 2048L, IsRequired = true)]
        public long BackupFileDeletionThreshold { get; set; }

        /// <summary>Megabytes free below which the oldest archive files are deleted.</summary>
        [ConfigurationProperty(DefaultValue = 2048L, IsRequired = true)]
        public long DeletionThreshold { get; set; }

        [ConfigurationProperty(DefaultValue = 1024L, IsRequired = true)]
        public long DeletionThresholdMinimum { get; set; }

        /// <summary>Whether the agent's process is killed rather than stopped when it is disposed.</summary>
        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool BrutalKillProcess { get; set; }

        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool Dump { get; set; }

        [ConfigurationProperty(DefaultValue = "%TEMP%", IsRequired = true)]
        public string DumpPath { get; set; }

        /// <summary>Megabytes the dump disk must keep free.</summary>
        [ConfigurationProperty(DefaultValue = 1024, IsRequired = true)]
        public int DumpMinFreeSpace { get; set; }

        [ConfigurationProperty(DefaultValue = 24, IsRequired = true)]
        public int HoursBeforeExcessRetentionHoursAreAccepted { get; set; }

        [ConfigurationProperty(DefaultValue = 0, IsRequired = true)]
        public int MaxAllowedExcessRetentionHours { get; set; }

        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool IncludeProtectedVideoInRetentionPeriod { get; set; }

        [ConfigurationProperty(DefaultValue = 7, IsRequired = true)]
        public int LogDaysToKeep { get; set; }

        [ConfigurationProperty(DefaultValue = 100000, IsRequired = true)]
        public int LogMaxLine { get; set; }

        [ConfigurationProperty(DefaultValue = "Archiver_", IsRequired = true)]
        public string LogPrefix { get; set; }

        [ConfigurationProperty(DefaultValue = true, IsRequired = true)]
        public bool LogWriteLogFile { get; set; }

        /// <summary>Milliseconds an engine thread may stay silent before it is reported unresponsive.</summary>
        [ConfigurationProperty(DefaultValue = 60000, IsRequired = true)]
        public int ThreadTimeout { get; set; }

        [ConfigurationProperty(DefaultValue = 0, IsRequired = true)]
        public int VideoUnprotectionDelayInMinute { get; set; }

        /// <summary>Milliseconds the agent waits for the engine to stop when it is disposed.</summary>
        [ConfigurationProperty(DefaultValue = 300000, IsRequired = true)]
        public int ArchiverDisposeTimeout { get; set; }
    }
}

using System.Diagnostics.CodeAnalysis;
using Lantedor.Configuration;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Configuration group with constants for ArchiveTransfer.  These constants determine the transfer behavior.
    /// </summary>
    [ConfigurationClass(DefaultName = "ArchiveTransfer")]
    public class ArchiveTransferStaticConfiguration
    {
        /// <summary>
        /// Singleton instance of the ArchiveTransferStaticConfiguration.
        /// </summary>
        public static ArchiveTransferStaticConfiguration Instance
        {
            // Every read fetches the section from the global configuration manager; nothing is
            // cached here.
            get { return GlobalConfigurationManager.GetConfigurationSection<ArchiveTransferStaticConfiguration>("Archiver"); }
        }

        /// <summary>
        /// When set to true, all archiving servers will back up each camera.  When set to false, 
        /// backing up will only occur if there have been no new files for the camera in the recent past.
        ///
        /// Any server in the federation has the same ability whether the camera was archived on them or not.
        /// This results in a configurable fail-over situation.  Any archive server you point this
        /// to can possibly back up the camera. 
        /// </summary>
        [ConfigurationProperty(
            Name = "AllowSecondHandArchiveTransfer",
            DefaultValue = false,
            IsRequired = true
        )]
        public bool AllowSecondHandArchiveTransfer { get; set; }

        /// <summary>
        /// Number of minutes to archive for each backup iteration.
        /// 0 means to ignore this setting.
        /// </summary>
        [ConfigurationProperty(
            Name = "ArchiveMinutesPerTransferForBackup",
            DefaultValue = 240, // 4 hours
            IsRequired = true
        )]
        public int ArchiveMinutesPerTransferForBackup { get; set; }

        /// <summary>
        /// Number of minutes to archive for each trickling iteration.
        /// 0 means to ignore this setting.
        /// </summary>
        [ConfigurationProperty(
            Name = "ArchiveMinutesPerTransferForTrickle",
            DefaultValue = 240, // 4 hours
            IsRequired = true
        )]
        public int ArchiveMinutesPerTransferForTrickle { get; set; }

        /// <summary>
        /// How many completed restore operations to keep.
        /// Once this number is reached, the oldest entities are deleted.
        /// </summary>
        [ConfigurationProperty(
            Name = "CompletedRestoresToKeep",
            DefaultValue = 5,
            IsRequired = true)
        ]
        public int CompletedRestoresToKeep { get; set; }

        /// <summary>
        /// How many completed temporary groups to leave in XML.
        /// </summary>
        [ConfigurationProperty(
            Name = "CompletedTemporaryDaysToKeep",
            DefaultValue = 2,
            IsRequired = true
        )]
        public int CompletedTemporaryDaysToKeep { get; set; }

        /// <summary>
        /// Setting this to false in the registry will allow backups to occur on any Archiver server, regardless the server it was originally on.
        /// </summary>
        [ConfigurationProperty(
            Name = "EnforceBackupTypeCheck",
            DefaultValue = true,
            IsRequired = true
        )]
        public bool EnforceBackupTypeCheck { get; set; }

        /// <summary>
        /// The maximum number of Arc transfer processes we can run simultaneously.
        /// </summary>
        [ConfigurationProperty(
           Name = "MaxSimultaneousArcTransferGroups",
           DefaultValue = 4,
           IsRequired = true
        )]
        public int MaxSimultaneousArcTransferGroups { get; set; }

        /// <summary>
        /// The maximum number of Arc consolidation processes we can run simultaneously.
        /// </summary>
        [ConfigurationProperty(
            Name = "MaxSimultaneousArcConsolidationGroups",
            DefaultValue = 4,
            IsRequired = true
        )]
        public int MaxSimultaneousArcConsolidationGroups { get; set; }

        /// <summary>
        /// The maximum number of simultaneous backups we can run.
        /// </summary>
        [ConfigurationProperty(
            Name = "MaxSimultaneousBackupGroups",
            DefaultValue = 4,
            IsRequired = true
        )]
        public int MaxSimultaneousBackupGroups { get; set; }

        /// <summary>
        /// The maximum number of simultaneous imports we can run.
        /// </summary>
        [ConfigurationProperty(
            Name = "MaxSimultaneousImportGroups",
            DefaultValue = 4,
            IsRequired = true
        )]
        public int MaxSimultaneousImportGroups { get; set; }

        /// <summary>
        /// The maximum number of simultaneous restores we can run.
        /// </summary>
        [ConfigurationProperty(
            Name = "MaxSimultaneousRestoreGroups",
            DefaultValue = 4,
            IsRequired = true
        )]
        public int MaxSimultaneousRestoreGroups { get; set; }


        /// <summary>
        /// Processing the archive is time intensive.  The bigger the sequence, the longer it takes, so smaller sequences means more times waiting.
        /// Changes only take effect after restarting the service.
        /// </summary>
        [ConfigurationProperty(
            Name = "MinimumSecBetweenSeq",
            DefaultValue = 10,
            IsRequired = true
        )]
        public int MinimumSecBetweenSeq { get; set; }

        /// <summary>
        /// Number of minutes between recurrences of a transfer that has a maximum duration.
        /// </summary>
        [ConfigurationProperty(
            Name = "MinutesRecurrenceForTransferWithMaxDuration",
            DefaultValue = 10,
            IsRequired = true
        )]
        public int MinutesRecurrenceForTransferWithMaxDuration { get; set; }

        /// <summary>
        /// Number of minutes to wait before a new backup attempt.
        /// </summary>
        [ConfigurationProperty(
            Name = "NumberOfMinutesBeforeNewBackupAttempt",
            DefaultValue = 1, // 1 minute
            IsRequired = true
        )]
        public int NumberOfMinutesBeforeNewBackupAttempt { get; set; }

        /// <summary>
        /// Number of minutes to wait before a new Arc transfer attempt.
        /// </summary>
        [ConfigurationProperty(
            Name = "NumberOfMinutesBeforeNewArcTransferAttempt",
            DefaultValue = 1, // 1 minute
            IsRequired = true
        )]
        public int NumberOfMinutesBeforeNewArcTransferAttempt { get; set; }

        /// <summary>
        /// Number of minutes to wait before a new Arc consolidation attempt.
        /// </summary>
        [ConfigurationProperty(
            Name = "NumberOfMinutesBeforeNewArcConsolidationAttempt",
            DefaultValue = 1, // 1 minute
            IsRequired = true
        )]
        public int NumberOfMinutesBeforeNewArcConsolidationAttempt { get; set; }

        /// <summary>
        /// Number of minutes to wait before a new import attempt.
        /// </summary>
        [ConfigurationProperty(
            Name = "NumberOfMinutesBeforeNewImportAttempt",
            DefaultValue = 1, // 1 minute
            IsRequired = true
        )]
        public int NumberOfMinutesBeforeNewImportAttempt { get; set; }

        /// <summary>
        /// Maximum number of times we ignore a ArcTransferErrors or ExportableNotAvailable error before aborting the group.
        /// </summary>
        [ConfigurationProperty(
            Name = "NumberOfRetryAttemptsBeforeArcTransferError",
            DefaultValue = 5,
            IsRequired = true
        )]
        public int NumberOfRetryAttemptsBeforeArcTransferError { get; set; }

        /// <summary>
        /// Maximum number of times we ignore an ArcTransferErrors or ExportableNotAvailable error before aborting the group.
        /// </summary>
        [ConfigurationProperty(
            Name = "NumberOfRetryAttemptsBeforeArcConsolidationError",
            DefaultValue = 5,
            IsRequired = true
        )]
        public int NumberOfRetryAttemptsBeforeArcConsolidationError { get; set; }

        /// <summary>
        /// Maximum number of times we ignore a ArchiveTransferErrors or ExportableNotAvailable error before aborting the group.
        /// </summary>
        [ConfigurationProperty(
            Name = "NumberOfRetryAttemptsBeforeBackupTransferError",
            DefaultValue = 5,
            IsRequired = true
        )]
        public int NumberOfRetryAttemptsBeforeBackupTransferError { get; set; }

        /// <summary>
        /// Maximum number of times we ignore an ImportTransferErrors or ExportableNotAvailable error before aborting the group.
        /// </summary>
        [ConfigurationProperty(
            Name = "NumberOfRetryAttemptsBeforeImportTransferError",
            DefaultValue = 2,
            IsRequired = true
        )]
        public int NumberOfRetryAttemptsBeforeImportTransferError { get; set; }
    }
}

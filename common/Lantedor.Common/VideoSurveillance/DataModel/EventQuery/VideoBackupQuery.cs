// Written from its callers in 054 (the restore wizard's list of backups).
using System;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.DataModel.EventQuery
{
    /// <summary>The backups of the archiver roles (or of a folder) in a time range, for a restore.</summary>
    public class VideoBackupQuery : ReportQueryBase
    {
        public VideoBackupQuery(bool convertUsingDeviceTimeZone)
            : base(ReportQueryType.VideoBackup, convertUsingDeviceTimeZone)
        {
        }

        public TimeZoneInfo SourceTimeZone { get; set; }

        /// <summary>The query names archiver roles only; else the roles expand the entities it names.</summary>
        public bool ContainsOnlyArchiverEntities { get; set; }

        /// <summary>The agent that reads the custom folder (a custom restore).</summary>
        public Guid DestinationAgentId { get; set; }
        public string CustomFolderPath { get; set; }
        public SortingOption SortOrder { get; set; }
    }
}

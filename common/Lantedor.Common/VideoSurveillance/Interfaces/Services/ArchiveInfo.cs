// Written from its callers in 054 (the restore wizard lists these from the backup query and restores the
// files of the time range kept).
using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>A camera's backed-up video on one archiver agent: its files and the time range to restore.</summary>
    public class ArchiveInfo
    {
        private readonly List<ArchiveFileInfo> m_files = new List<ArchiveFileInfo>();

        public ArchiveInfo(Guid sourceId, string sourceName, Guid archiveSourceId, Guid archiverAgentId, TimeZoneInfo timezone)
        {
            SourceId = sourceId;
            SourceName = sourceName;
            ArchiveSourceId = archiveSourceId;
            ArchiverAgentId = archiverAgentId;
            Timezone = timezone;
            StartTime = DateTime.MaxValue;
            EndTime = DateTime.MinValue;
        }

        /// <summary>The camera.</summary>
        public Guid SourceId { get; }
        public string SourceName { get; }
        public Guid ArchiveSourceId { get; }
        public Guid ArchiverAgentId { get; }
        public TimeZoneInfo Timezone { get; }

        /// <summary>The range to restore: the files' whole range until it is narrowed.</summary>
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        public IList<ArchiveFileInfo> ArchiveFileInfos => m_files;

        /// <summary>Adds a backed-up file; the range widens to hold it.</summary>
        public void AddArchiveFileInfo(string path, DateTime startTime, DateTime endTime)
        {
            m_files.Add(new ArchiveFileInfo(path, startTime, endTime));
            if (startTime < StartTime)
                StartTime = startTime;
            if (endTime > EndTime)
                EndTime = endTime;
        }
    }
}

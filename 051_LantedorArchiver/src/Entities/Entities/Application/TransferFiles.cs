// Written from their callers (ArchiveTransferManager.BeginImport/BeginRestore/ImportVideoFile,
// RestoreFileConfig): a file to import, and a backup file to restore with its range.
using System;

namespace Lantedor.Archiver.Entities.Entities.Application.VideoImportAction
{
    /// <summary>A media file to import into an archive.</summary>
    [Serializable]
    public class Import
    {
        public Import(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }
    }
}

namespace Lantedor.Archiver.Entities.Entities.Application.VideoRestoreAction
{
    /// <summary>A backup file to restore between two times, kept for a number of days (-1 for the default).</summary>
    [Serializable]
    public class Restore
    {
        public Restore(string filePath, DateTime startTime, DateTime endTime, int retentionPeriod)
        {
            FilePath = filePath;
            StartTime = startTime;
            EndTime = endTime;
            RetentionPeriod = retentionPeriod;
        }

        public string FilePath { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public int RetentionPeriod { get; private set; }
    }
}

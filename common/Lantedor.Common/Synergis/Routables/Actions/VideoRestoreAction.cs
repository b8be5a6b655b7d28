// Written from its callers in 054 (the archive transfer service's restores): the action asking an archiver to
// restore backup files.
using System;

namespace Lantedor.Synergis.Routables.Actions
{
    public class VideoRestoreAction : Action
    {
        /// <summary>A backup file to restore, with the time range it covers.</summary>
        public class Restore
        {
            public Restore(string filePath, DateTime startTime, DateTime endTime)
            {
                FilePath = filePath;
                StartTime = startTime;
                EndTime = endTime;
            }

            public string FilePath { get; }

            public DateTime StartTime { get; }

            public DateTime EndTime { get; }
        }
    }
}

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

        /// <summary>The restore's transfer group (one restore, one id, whatever the agents).</summary>
        public Guid TransferGroupId { get; set; }
        public string FriendlyName { get; set; }
        public System.Collections.Generic.List<Restore> Restores { get; } = new System.Collections.Generic.List<Restore>();
        /// <summary>How long the restored video stays protected.</summary>
        public TimeSpan ProtectionPeriod { get; set; }
        /// <summary>The archiver agent that restores.</summary>
        public Guid DestinationAgentId { get; set; }
        /// <summary>Stops the restore instead of starting it.</summary>
        public bool RequestToStop { get; set; }
    }
}

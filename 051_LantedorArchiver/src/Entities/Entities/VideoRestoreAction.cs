// Written from its caller (ArchiverAgent's restore debug command): a restore of backup files handed to
// the archiver as a trickling action. Its files are the restore entries of the namespace of the same
// name (the transfer manager's BeginRestore takes those).
using System;
using System.Collections.Generic;

namespace Lantedor.Archiver.Entities.Entities
{
    /// <summary>A restore of backup files for a camera (Guid.Empty for all), kept for a protection time.</summary>
    [Serializable]
    public class VideoRestoreAction : TricklingAction
    {
        public VideoRestoreAction(string friendlyName, List<Restore> restores, TimeSpan protection, Guid cameraFilter)
        {
            FriendlyName = friendlyName;
            Restores = restores;
            Protection = protection;
            EncoderId = cameraFilter;
            Start = true;
        }

        public string FriendlyName { get; private set; }
        public List<Restore> Restores { get; private set; }
        public TimeSpan Protection { get; private set; }
        public Guid TransferGroupId { get; set; }

        /// <summary>A backup file to restore, as the transfer manager takes it.</summary>
        [Serializable]
        public class Restore : Application.VideoRestoreAction.Restore
        {
            public Restore(string filePath, DateTime startTime, DateTime endTime, int retentionPeriod)
                : base(filePath, startTime, endTime, retentionPeriod)
            {
            }
        }
    }
}

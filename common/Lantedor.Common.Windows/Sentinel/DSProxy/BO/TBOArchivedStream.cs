// Written from its callers in 054 (the recording page edits an auxiliary archiver's recording of a camera).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.VideoSurveillance.BusinessObjects;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of an archived stream; the proxy makes the concrete one.</summary>
    public abstract class TBOArchivedStream : TBOEntity, IBOArchivedStream
    {
        /// <summary>True when the stream has its own recording settings rather than its archiver's.</summary>
        public abstract bool UseCustomRecordingSettings { get; set; }

        /// <summary>The stream's recording configuration as stored; null until it is loaded.</summary>
        public abstract string ArchivedStreamConfiguration { get; }

        public abstract StreamUsage Stream { get; set; }
        public abstract bool AudioRecording { get; set; }
        public abstract bool MetadataRecording { get; set; }
        public abstract bool AutomaticCleanup { get; set; }
        public abstract int RetentionPeriod { get; set; }
        public abstract int PreEventRecordingTime { get; set; }
        public abstract int PostEventRecordingTime { get; set; }
        public abstract int DefaultManualRecordingTime { get; set; }
        public abstract IDictionary<Guid, ArchivingMode> ArchivingSchedules { get; }

        public abstract void UpdateArchivingSchedule(Guid schedule, ArchivingMode archivingMode);
        public abstract void RemoveArchivingSchedule(Guid schedule);
    }
}

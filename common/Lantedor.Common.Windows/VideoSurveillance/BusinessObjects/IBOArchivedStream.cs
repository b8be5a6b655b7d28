// Written from its callers in 054 (the recording page reads and writes an auxiliary archiver's recording of a camera).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    /// <summary>A camera's stream as an (auxiliary) archiver records it, an entity of the Directory.</summary>
    public interface IBOArchivedStream : IBOEntity
    {
        /// <summary>The camera's stream recorded.</summary>
        StreamUsage Stream { get; set; }
        bool AudioRecording { get; set; }
        bool MetadataRecording { get; set; }
        bool AutomaticCleanup { get; set; }
        /// <summary>Days the video is kept.</summary>
        int RetentionPeriod { get; set; }
        /// <summary>Seconds recorded before and after an event, and a manual recording's length.</summary>
        int PreEventRecordingTime { get; set; }
        int PostEventRecordingTime { get; set; }
        int DefaultManualRecordingTime { get; set; }
        /// <summary>The archiving mode during each schedule.</summary>
        IDictionary<Guid, ArchivingMode> ArchivingSchedules { get; }
    }
}

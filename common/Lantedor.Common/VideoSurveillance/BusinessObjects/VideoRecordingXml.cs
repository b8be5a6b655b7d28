// Written from its callers in 054 (the recording page and the initial configuration's recording settings read and
// write an archiver's, an encoder's or an archived stream's recording settings through it).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    /// <summary>How video is recorded: audio and metadata, clean-up, the times around an event, and the schedules' modes.</summary>
    [Serializable]
    public class VideoRecordingXml
    {
        public bool AudioRecording { get; set; }
        public bool MetadataRecording { get; set; }
        public bool AutomaticCleanup { get; set; }
        /// <summary>Days the video is kept when it is cleaned up automatically.</summary>
        public int RetentionPeriod { get; set; }
        /// <summary>Seconds recorded before an event.</summary>
        public int PreEventRecordingTime { get; set; }
        /// <summary>Seconds recorded after an event.</summary>
        public int PostEventRecordingTime { get; set; }
        /// <summary>Seconds a manual recording lasts.</summary>
        public int DefaultManualRecordingTime { get; set; }
        public List<ScheduledArchivingModeXml> ScheduledArchivingModes { get; set; } = new List<ScheduledArchivingModeXml>();
        /// <summary>The transfer of the video the unit records on its own storage.</summary>
        public EdgeTransfer EdgeTransfer { get; set; }
    }

}

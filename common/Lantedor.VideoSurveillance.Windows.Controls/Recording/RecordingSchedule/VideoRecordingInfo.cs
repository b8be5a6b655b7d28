// Written from its callers in 054 (the recording page, the initial configuration's recording settings and its camera
// items edit an archiver's recording settings through it). Its loading from and export to the archiver role's
// recording, schedules and certificates are still to be written from the compiler's member errors.
namespace Lantedor.VideoSurveillance.Windows.Controls.Recording.RecordingSchedule
{
    /// <summary>The recording settings of an archiver (or of a camera) as the recording schedule control edits them.</summary>
    public class VideoRecordingInfo
    {
        /// <summary>True when the archiver encrypts what it records.</summary>
        public bool IsEncryptionEnabled { get; set; }
    }
}

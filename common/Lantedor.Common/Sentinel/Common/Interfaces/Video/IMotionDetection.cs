// Written from its callers in 054 (the motion detection page and zone configuration read an encoder's motion
// detection settings for a schedule and start the view's detection with them).
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    /// <summary>How motion is detected on an encoder's video during a schedule: by whom, how finely, and in which zones.</summary>
    public interface IMotionDetection
    {
        bool Enabled { get; set; }
        uint Sensitivity { get; set; }
        /// <summary>The frames in a row with motion before motion counts.</summary>
        uint ConsecutiveFrame { get; set; }
        CameraMotionDetectionMode MotionDetectorMode { get; set; }
        /// <summary>True when the unit detects motion itself.</summary>
        bool HardwareDetection { get; set; }
        /// <summary>True for an H.264 stream, whose motion is weighed from its coded values.</summary>
        bool IsH264 { get; }
        uint H264LumaWeight { get; }
        uint H264ChromaWeight { get; }
        uint H264VectorWeight { get; }
        uint H264MacroBlockWeight { get; }
        IList<IMotionDetectionZone> Zones { get; }
        /// <summary>Whether an application on the camera detects motion (054's motion zone configuration).</summary>
        Lantedor.VideoSurveillance.Common.Enumerations.CameraApplicationHardwareDetection CameraApplicationHardwareDetection { get; }
        /// <summary>The settings of the camera application's motion analytics.</summary>
        Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.MotionAnalyticsConfig MotionAnalyticsConfig { get; }
    }
}

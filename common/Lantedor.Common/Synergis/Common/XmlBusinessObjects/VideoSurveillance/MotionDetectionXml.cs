// Written from its callers in 054 (the motion detection page adds a schedule's detection, one zone, and edits copies
// of the encoder's detections; the streams page turns the unit's detection on).
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>How motion is detected on an encoder's video during a schedule, as the encoder's settings keep it.</summary>
    public class MotionDetectionXml : IMotionDetection
    {
        /// <summary>A detection of one empty zone.</summary>
        public MotionDetectionXml()
        {
            Zones = new List<IMotionDetectionZone> { new MotionDetectionZoneXml() };
            MotionAnalyticsConfig = new MotionAnalyticsConfig();
        }

        /// <summary>A copy of the detection and of its zones.</summary>
        public MotionDetectionXml(IMotionDetection detection)
        {
            Enabled = detection.Enabled;
            Sensitivity = detection.Sensitivity;
            ConsecutiveFrame = detection.ConsecutiveFrame;
            MotionDetectorMode = detection.MotionDetectorMode;
            HardwareDetection = detection.HardwareDetection;
            IsH264 = detection.IsH264;
            H264LumaWeight = detection.H264LumaWeight;
            H264ChromaWeight = detection.H264ChromaWeight;
            H264VectorWeight = detection.H264VectorWeight;
            H264MacroBlockWeight = detection.H264MacroBlockWeight;
            Zones = detection.Zones.Select(zone => (IMotionDetectionZone)new MotionDetectionZoneXml(zone)).ToList();
            CameraApplicationHardwareDetection = detection.CameraApplicationHardwareDetection;
            MotionAnalyticsConfig = new MotionAnalyticsConfig { IsZoneConfigHandledByCamera = detection.MotionAnalyticsConfig != null && detection.MotionAnalyticsConfig.IsZoneConfigHandledByCamera };
        }

        public bool Enabled { get; set; }
        public uint Sensitivity { get; set; }
        public uint ConsecutiveFrame { get; set; }
        public CameraMotionDetectionMode MotionDetectorMode { get; set; }
        public bool HardwareDetection { get; set; }
        public bool IsH264 { get; set; }
        public uint H264LumaWeight { get; set; }
        public uint H264ChromaWeight { get; set; }
        public uint H264VectorWeight { get; set; }
        public uint H264MacroBlockWeight { get; set; }
        public IList<IMotionDetectionZone> Zones { get; private set; }
        public CameraApplicationHardwareDetection CameraApplicationHardwareDetection { get; set; }
        public MotionAnalyticsConfig MotionAnalyticsConfig { get; set; }
    }
}

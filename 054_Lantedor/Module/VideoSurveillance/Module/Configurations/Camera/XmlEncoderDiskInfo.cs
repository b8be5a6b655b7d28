// Written from its callers in 054 (the recording page reads the cameras of the archiver agent's disk groups).
using System;

namespace Lantedor.VideoSurveillance.Module.Configurations.Camera
{
    /// <summary>A camera recorded on a disk group, and how long its archives are kept there.</summary>
    public class XmlEncoderDiskInfo
    {
        public Guid EncoderId { get; set; }
        public bool RetentionEnabled { get; set; }

        /// <summary>In days.</summary>
        public int Retention { get; set; }
        public bool IsDefault { get; set; }
    }
}

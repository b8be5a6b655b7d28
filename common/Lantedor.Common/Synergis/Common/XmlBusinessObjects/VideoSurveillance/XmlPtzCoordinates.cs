// Written from its callers in 054 (the PTZ calibration, field of view dialog and PTZ control read and write a
// camera's PTZ specific configuration through it).
using Lantedor.Sentinel.Common.XmlBusinessObjects;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>A camera's PTZ coordinates calibration (its PtzSpecificConfig XML).</summary>
    public class XmlPtzCoordinates : XmlBusinessObjectBase
    {
        public float MaxZoomFactor { get; set; }
        public float HorizontalFieldOfView { get; set; }
        public float VerticalFieldOfView { get; set; }

        /// <summary>Where the camera's absolute pan and tilt start, and whether they run the other way.</summary>
        public int AbsolutePanOffset { get; set; }
        public int AbsoluteTiltOffset { get; set; }
        public bool AbsolutePanInverted { get; set; }
        public bool AbsoluteTiltInverted { get; set; }

        public bool InvertPanAxis { get; set; }
        public bool InvertTiltAxis { get; set; }
        public float MinimumPanAngle { get; set; }
        public float MaximumPanAngle { get; set; }
        public float MinimumTiltAngle { get; set; }
        public float MaximumTiltAngle { get; set; }
        public FlipMode TiltFlipMode { get; set; }
        public bool UseCoordinatesControls { get; set; }
    }
}

// Written from its callers in 054 (the PTZ calibration, the field-of-view dialog and the PTZ control read and write a
// camera's PTZ-specific configuration as this XML): the camera's PTZ limits, field of view and axis settings.
using Lantedor.Sentinel.Common.XmlBusinessObjects;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    public class XmlPtzCoordinates : XmlBusinessObjectBase
    {
        public float MaxZoomFactor { get; set; }

        /// <summary>The field of view at the widest zoom, in degrees.</summary>
        public float HorizontalFieldOfView { get; set; }

        public float VerticalFieldOfView { get; set; }

        public float MinimumPanAngle { get; set; }

        public float MaximumPanAngle { get; set; }

        public float MinimumTiltAngle { get; set; }

        public float MaximumTiltAngle { get; set; }

        /// <summary>What the camera's absolute pan reads where the calibration's zero is.</summary>
        public int AbsolutePanOffset { get; set; }

        public int AbsoluteTiltOffset { get; set; }

        public bool AbsolutePanInverted { get; set; }

        public bool AbsoluteTiltInverted { get; set; }

        public bool InvertPanAxis { get; set; }

        public bool InvertTiltAxis { get; set; }

        public FlipMode TiltFlipMode { get; set; }

        /// <summary>Whether the PTZ control moves the camera by coordinates.</summary>
        public bool UseCoordinatesControls { get; set; }
    }
}

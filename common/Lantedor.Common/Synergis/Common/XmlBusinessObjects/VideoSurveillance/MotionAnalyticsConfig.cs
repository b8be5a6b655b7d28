// Written from its caller in 054 (the motion zone configuration): the settings of the motion analytics an application
// on the camera runs.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    public class MotionAnalyticsConfig
    {
        /// <summary>True when the camera's application configures the motion zones itself.</summary>
        public bool IsZoneConfigHandledByCamera { get; set; }
    }
}

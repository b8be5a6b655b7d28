// Written from its caller in 054 (the motion zone configuration hides the mask when an application on the camera
// detects motion and owns the zones).
namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    /// <summary>Whether an application running on the camera detects motion.</summary>
    public enum CameraApplicationHardwareDetection
    {
        Disabled = 0,
        Enabled,
    }
}

// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public class CameraMotionDetectionMode
    {
    }
}

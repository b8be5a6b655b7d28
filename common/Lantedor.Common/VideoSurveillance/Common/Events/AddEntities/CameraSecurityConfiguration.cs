// Written from its callers in 054 (the video module names it): the user and password a camera is added with.
namespace Lantedor.VideoSurveillance.Common.Events.AddEntities
{
    public class CameraSecurityConfiguration
    {
    }
}

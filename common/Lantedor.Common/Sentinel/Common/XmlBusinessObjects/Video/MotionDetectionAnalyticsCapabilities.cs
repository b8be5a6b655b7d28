// Written from its callers in 054.
namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Video
{
    public class MotionDetectionAnalyticsCapabilities
    {
    }
}

// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Module.Configurations.Camera
{
    public enum RecordingMode
    {
        // Named by 054.
        AlwaysNoVideoAnalytics,
        AlwaysVideoAnalyticsOnly,
        None,
        RemoteEvent,
        Scheduled,
    }
}

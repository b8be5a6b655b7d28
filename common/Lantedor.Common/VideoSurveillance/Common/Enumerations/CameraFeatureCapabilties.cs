// Written from its callers in 054.

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum CameraFeatureCapabilties
    {
        ArchiveTransfer,
        Archiving,
        CloudPlayback,
        FeatureLiveMode,
        Live,
        LiveVideo,
        LocalRecording,
        None,
        PrimaryArchiving,
        RemotePlayback,
        Storage,
        StorageBackup,
    }
}

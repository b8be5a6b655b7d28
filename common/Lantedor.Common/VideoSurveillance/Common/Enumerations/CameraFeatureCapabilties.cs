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
        /// <summary>The camera is driven in pan, tilt and zoom (047).</summary>
        PTZ,
    }
}

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    /// <summary>Where a transfer group or source stands: idle, under way, or how its last run ended.</summary>
    public enum TransferStateStatus
    {
        None = 0,
        Idle,
        Started,
        Transferring,
        Aborting,
        Ended,
        Success,
        SuccessWithWarning,
        Warning,
        Error,
        Failed,
        NotEnoughSpace,
        ServerAccessFailed,
        ServerNotAvailable,
        // The states the video module (054) shows for a transfer group.
        Disabled,
        InProgress,
        Inactive,
        Partial,
        Paused,
        Running,
        Stopped,
        Stopping,
        Waiting,
    }
}

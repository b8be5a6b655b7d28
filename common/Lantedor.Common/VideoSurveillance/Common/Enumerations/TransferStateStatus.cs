// Written from its callers in 054.

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum TransferStateStatus
    {
        Disabled,
        Error,
        Failed,
        InProgress,
        Inactive,
        Partial,
        Paused,
        Running,
        Stopped,
        Stopping,
        Success,
        Transferring,
        Waiting,
    }
}

// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public enum VideoConversionState
    {
        AuthenticationFailed,
        CameraFullException,
        Canceling,
        Cancelled,
        ControllerOverloaded,
        Converting,
        ConvertingError,
        CopyFailed,
        CopyFinished,
        Error,
        ErrorWhileDeleting,
        ExportDone,
        InError,
        InProgress,
        InvalidArchiveSource,
        NotSet,
        Pending,
        Started,
        TransferInProgress,
        Waiting,
        WaitingForCopyDestinationFolder,
        WaitingForDestination,
        WaitingToConvert,
    }
}

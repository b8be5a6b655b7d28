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
        /// <summary>The conversion tray's names of a file conversion's Waiting and Started states (the conversion dialog's).</summary>
        WaitingToConvert = Waiting,
        Converting = Started,
    }
}

// Written from its callers in 054 (the export dialog and each camera's export sequence: the states of an export and
// the reasons it ends).
namespace Lantedor.Synergis.Common.Interfaces.Export
{
    /// <summary>The state of one camera's video export.</summary>
    public enum VideoExportState
    {
        Created,
        notstarted,
        Waiting,
        authenticate,
        Authentication,
        exportinprogress,
        Transfering,
        PostProcessing,
        Completed,
        Cancelling,
        Cancelled,
        Aborted,
        Failed,
        NoData,
        NoDataFound,
        NotAllowed,
        UserNoPrivilege,
        NotEnoughFreeSpace,
        RequestSizeTooLarge,
        ConnectionClosed,
        ProductIdUnsupported,
        VersionIncompatible,
    }
}

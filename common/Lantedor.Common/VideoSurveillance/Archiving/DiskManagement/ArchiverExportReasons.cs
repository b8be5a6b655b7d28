// Written from its callers in 051 (the importers and the transfer manager).
namespace Lantedor.VideoSurveillance.Archiving.DiskManagement
{
    /// <summary>Why the archiver writes a file: a manual import, a restore, a transfer, a schedule.</summary>
    public enum ArchiverExportReasons
    {
        Manual,
        RestoreCSV,
        ArchiveTransfer,
        Scheduled,
    }
}

// Written from its callers in 054.

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    /// <summary>
    /// Values are implicit, counted from 0 in this order (Archive is 0, Backup 8, VideoOffload 24),
    /// so adding or reordering a member changes the number of every later one.
    /// </summary>
    public enum TransferGroupType
    {
        Archive,
        ArchiveBackup,
        ArchiveConsolidation,
        ArchivePartialDeletion,
        ArchiveRestore,
        ArchiveTransfer,
        ArchiverBackup,
        ArchiverTrickling,
        Backup,
        Bookmarks,
        Consolidation,
        DefaultArchive,
        Duplication,
        EdgeTricklingTransfer,
        ExportVideo,
        ExportVideoInProgress,
        ExportVideoOffload,
        FullTransfer,
        Generic,
        MediaGateway,
        RecordingTransfer,
        Standard,
        StreamTransfer,
        SystemFileDisplay,
        VideoOffload,
    }
}

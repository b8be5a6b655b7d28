/*
 * Names the kind of each SqlQuery; query constructors store it in QueryType. The values are
 * numbered implicitly from None at zero, so inserting a member shifts every later number. Many
 * members share a name with an ISqlAccess operation.
 */
namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    public enum SqlQueryType
    {
        None,
        AddEvent,
        AddVideoFile,
        UpdateEvent,
        UpdateVideoFile,
        DeleteEvent,
        DeleteVideoFiles,
        DeleteExpiredEvents,
        GetSources,
        GetCollections,
        GetAllVideoFiles,
        GetVideoFilesToDelete,
        GetExpiredVideoFiles,
        GetVideoFileFromPath,
        GetProtectionInfo,
        GetLostVideoFiles,
        CheckForGhostArchives,
        ProtectVideoFile,
        UnprotectVideoFile,
        GetDiskUsage,
        GetEncoderStats,
        UpdateBlockingInfo,
        GetBackupSetFilesToDelete,
        DeleteBackupSetFiles,
        GetExpiredBackupFiles,
        DeleteEmptySource,
        DeleteEmptyCollection,
        GetExcessiveRetentionEvent,
        TransferVideo,
    }
}

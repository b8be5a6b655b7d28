/*
 * Database operations of the archiver on events, video files, backup sets, sources and
 * collections. Most come as Begin/End pairs: the Begin method takes an AsyncCallback and a state
 * object and returns an IAsyncResult, which the matching End method takes to yield the result. A
 * few members are plain calls with no IAsyncResult: ghost-archive checks, protection and end-time
 * updates, AddEvent, UpdateBlockingInfo and GetUniqueArchivingSource.
 */
using System;
using System.Collections.Generic;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.Database
{
    public interface ISqlAccess
    {
        IAsyncResult BeginAddEvent(Event ev, AsyncCallback callback, object state);
        void EndAddEvent(IAsyncResult result);

        /// <summary>
        /// There are three overloads. The short one has no protection end time or ProtectionStatus,
        /// the long one adds both, and the third takes a whole VideoFile. All three finish with
        /// EndAddVideoFile, which returns a VideoFile.
        /// </summary>
        IAsyncResult BeginAddVideoFile(UniqueSource source, string drive, string path, DateTime startTime, DateTime endTime, bool encrypted, AsyncCallback callback, object state);
        IAsyncResult BeginAddVideoFile(UniqueSource source, string drive, string path, DateTime startTime, DateTime endTime, DateTime protectionEndTime, ProtectionStatus protectionInitiator,
                                       bool encrypted, AsyncCallback callback, object state);
        IAsyncResult BeginAddVideoFile(VideoFile file, AsyncCallback callback, object state);
        VideoFile EndAddVideoFile(IAsyncResult result);

        /// <summary>
        /// A plain call with no result that takes only a collection guid.
        /// </summary>
        void CheckForGhostArchives(Guid collection);

        IAsyncResult BeginGetVideoFilesToDelete(List<string> enabledDrives, int maxResults, AsyncCallback callback, object state);
        List<VideoFile> EndGetVideoFilesToDelete(IAsyncResult result);

        IAsyncResult BeginGetBackupSets(Guid collectionGuid, DateTime startTime, DateTime endTime, DateTime creationTime, int maxResults, string customBackupFolder, AsyncCallback callback, object state);
        List<BackupSet> EndGetBackupFilesToDelete(IAsyncResult ar);

        /// <summary>
        /// Like the delete query above, this takes the list of enabled drives. Its End returns an
        /// IEnumerable, not a List, as do the protection, disk-usage and encoder-stat queries.
        /// </summary>
        IAsyncResult BeginGetLostVideoFiles(List<string> enabledDrives, AsyncCallback callback, object state);
        IEnumerable<VideoFile> EndGetLostVideoFiles(IAsyncResult result);

        IAsyncResult BeginGetProtectionInfo(List<string> enabledDrives, AsyncCallback callback, object state);
        IEnumerable<ProtectionInfo> EndGetProtectionInfo(IAsyncResult result);

        /// <summary>
        /// deletingAllvideofiles is optional and defaults to false. Being optional, it comes after
        /// the callback and state, unlike the parameters of the other Begin methods.
        /// </summary>
        IAsyncResult BeginDeleteVideoFiles(List<VideoFile> videoFiles, AsyncCallback callback, object state, bool deletingAllvideofiles = false);
        void EndDeleteVideoFiles(IAsyncResult result);

        /// <summary>
        /// Takes BackupSet objects, the same type that EndGetBackupFilesToDelete and
        /// EndGetExpiredBackupFiles return.
        /// </summary>
        IAsyncResult BeginDeleteBackupFiles(List<BackupSet> list, AsyncCallback callback, object state);
        void EndDeleteBackupFiles(IAsyncResult asyncResult);

        IAsyncResult BeginGetAllVideoFiles(UniqueSource source, AsyncCallback callback, object state);
        IEnumerable<VideoFile> EndGetAllVideoFiles(IAsyncResult result);

        IAsyncResult BeginGetVideoFileFromPath(UniqueSource source, string path, AsyncCallback callback, object state);
        VideoFile EndGetVideoFileFromPath(IAsyncResult result);

        /// <summary>
        /// timeMap holds one DateTime per UniqueSource, and the End result groups the found
        /// VideoFile objects into one List per UniqueSource.
        /// </summary>
        IAsyncResult BeginGetExpiredVideoFiles(Dictionary<UniqueSource, DateTime> timeMap, AsyncCallback callback, object state);
        Dictionary<UniqueSource, List<VideoFile>> EndGetExpiredVideoFiles(IAsyncResult result);

        /// <summary>
        /// Unlike the expired-file query, this map holds a DateTimeRange per source rather than a
        /// single DateTime.
        /// </summary>
        IAsyncResult BeginDeleteExpiredEvents(Dictionary<UniqueSource, DateTimeRange> timeMap, AsyncCallback callback, object state);
        void EndDeleteExpiredEvents(IAsyncResult result);

        /// <summary>
        /// updateType selects an UpdateType member; UpdateVideoFileQuery defaults to
        /// EndDateTimeAndSize.
        /// </summary>
        IAsyncResult BeginUpdateVideoFile(VideoFile videoFile, UpdateType updateType, AsyncCallback callback, object state);
        void EndUpdateVideoFile(IAsyncResult result);

        void UpdateVideoFileProtection(VideoFile file, DateTime protectionEnd, ProtectionStatus newProtectionStatus);


        void UpdateVideoFileEndTimeAndSize(VideoFile file, DateTime endTime, long size);
        
        /// <summary>
        /// This overload takes a callback and state yet returns void, and this interface has no End
        /// method for it.
        /// </summary>
        void UpdateVideoFileEndTimeAndSize(VideoFile file, DateTime endTime, long size, AsyncCallback callback, object state);

        /// <summary>
        /// Takes the parts of an event rather than an Event, and returns nothing, unlike
        /// BeginAddEvent.
        /// </summary>
        void AddEvent(UniqueSource source, DateTime eventTime, int type, int value, string notes);

        IAsyncResult BeginGetDiskUsage(List<string> enabledDrives, AsyncCallback callback, object state);
        IEnumerable<DiskUsage> EndGetDiskUsage(IAsyncResult result);

        IAsyncResult BeginGetEncoderStats(List<string> enabledDrives, AsyncCallback callback, object state);
        IEnumerable<EncoderStat> EndGetEncoderStats(IAsyncResult result);

        /// <summary>
        /// Takes the same kind of List of Event that UpdateBlockingInfoQuery holds.
        /// </summary>
        void UpdateBlockingInfo(List<Event> newBlockingEvents);

        IAsyncResult BeginGetSources(Guid videoEncoderId, AsyncCallback callback, object state);
        List<UniqueSource> EndGetSources(IAsyncResult result);

        /// <summary>
        /// The three-guid overload omits usage; both overloads return a UniqueSource directly, with
        /// no callback.
        /// </summary>
        UniqueSource GetUniqueArchivingSource(Guid collectionGuid, Guid encoderId, Guid mediaType);
        UniqueSource GetUniqueArchivingSource(Guid collectionGuid, Guid encoderId, Guid mediaType, Guid usage);
        
        IAsyncResult BeginGetCollections(IEnumerable<Guid> collectionsToCheck, SourceEmptiness emptinessFilter, AsyncCallback callback, object state);
        List<CollectionIdWithEmptinessState> EndGetCollections(IAsyncResult ar);

        /// <summary>
        /// Both empty-source and empty-collection deletes report a bool from their End method.
        /// </summary>
        IAsyncResult BeginDeleteEmptySource(UniqueSource source, AsyncCallback callback, object state);
        bool EndDeleteEmptySource(IAsyncResult ar);

        IAsyncResult BeginDeleteEmptyCollection(Guid deadColl, AsyncCallback action, object state);
        bool EndDeleteEmptyCollection(IAsyncResult ar);

        /// <summary>
        /// Uses the same timeMap shape as the expired-file query, but the result holds a single
        /// Event per UniqueSource.
        /// </summary>
        IAsyncResult BeginGetExcessiveRetentionEvent(Dictionary<UniqueSource, DateTime> timeMap, AsyncCallback callback, object state);
        Dictionary<UniqueSource, Event> EndGetExcessiveRetentionEvent(IAsyncResult result);

        IAsyncResult BeginDeleteEvent(Event eventToDelete, AsyncCallback cb, object state);
        void EndDeleteEvent(IAsyncResult ar);

        /// <summary>
        /// Takes one expiration date for all backups rather than a per-source map.
        /// </summary>
        IAsyncResult BeginGetExpiredBackupFiles(DateTime expirationDate, AsyncCallback callback, object state);
        List<BackupSet> EndGetExpiredBackupFiles(IAsyncResult asyncResult);
    }
}

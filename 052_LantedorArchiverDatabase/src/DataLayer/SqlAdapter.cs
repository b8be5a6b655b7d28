using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Queries;
using Lantedor.Archiver.Database.Query;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Microsoft.Ccr.Core;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Archiver.Database.DataLayer
{
    /// <summary>
    /// Implementation of ISqlAccess.
    /// This wraps the SqlManager to queue specific queries.
    /// </summary>
    public class SqlAdapter : ISqlAccess
    {
        /// <summary>
        /// Continuations for query results run on this dispatcher queue, not on the SqlManager's
        /// threads.
        /// </summary>
        private readonly DispatcherQueue m_queue;
        private readonly ISqlManager m_sqlManager;
        /// <summary>
        /// Owner id for archiving sources. It is used whenever the media type is not
        /// CollectionEvents.
        /// </summary>
        private readonly Guid m_archiverGuid;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlAdapter"/> class.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="archiverGuid">Archiver Guid</param>
        public SqlAdapter(ISqlManager manager, DispatcherQueue queue, Guid archiverGuid)
        {
            // All three dependencies are checked here, so the other members use them without null
            // or empty checks.
            Guard.ArgumentNotNull(manager, "manager");
            Guard.ArgumentNotNull(queue, "queue");
            Guard.NotEmptyGuid(archiverGuid, "archiverGuid");

            m_sqlManager = manager;
            m_queue = queue;
            m_archiverGuid = archiverGuid;
        }

        /// <summary>
        /// Adds the event.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventTime">The event time.</param>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <param name="notes">The notes.</param>
        public void AddEvent(UniqueSource source, DateTime eventTime, int type, int value, string notes)
        {
            // UnknownEvent and PriorityAdjustment are stored with their raw value. Every other
            // type is converted to its Omnicast equivalent before it is queued.
            switch (type)
            {
                case (int)EventType.UnknownEvent:
                    break;

                case (int)EventType.PriorityAdjustment:
                    break;

                default:
                {
                    type = (int)QueryEventConverter.ToOmnicastEvent((EventType)type);
                    break;
                }
            }

            // No callback is passed and the result is discarded, so the caller gets no completion
            // or error signal.
            BeginAddEvent(new Event(source, type, eventTime, value, notes, ""), null, null);
        }
        
        /// <summary>
        /// Starts an asynchronous operation to add an event to the database
        /// </summary>
        /// <param name="ev">The event to add</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginAddEvent(Event ev, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(ev, "ev");
            Guard.ArgumentNotNull(ev.Source, "ev.Source");

            // This is fire-and-forget. The result completes right after the post, before the write
            // query has run. EndAddEvent therefore returns at once and reports no database
            // failure.
            var callbackResult = new AsyncResult(callback, state);
            // A result port is attached, but no receiver is activated on it, so anything the query
            // posts there is never read.
            var innerQuery = new AddEventQuery(ev) { ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryWritePort.Post(innerQuery);

            callbackResult.Complete(null);

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to add a video file to the database
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="drive">The drive</param>
        /// <param name="path">The path</param>
        /// <param name="startTime">The start time</param>
        /// <param name="endTime">The end time</param>
        /// <param name="protectionEndTime">The protection end time</param>
        /// <param name="protectionInitiator">The protection initiator</param>
        /// <param name="encrypted">If encrypted</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        ///<remarks>This method should never be called directly by an external component</remarks>
        public IAsyncResult BeginAddVideoFile(UniqueSource source, string drive, string path, DateTime startTime, DateTime endTime, DateTime protectionEndTime, ProtectionStatus protectionInitiator, bool encrypted, AsyncCallback callback, object state)
        {
            // DateTime.MaxValue means protection with no end: the end date becomes null and the
            // indefinite flag is set. Any other value is stored as the end date with the flag
            // cleared.
            var videoFileToAdd = new VideoFile(source, startTime, endTime, path, drive, (int)protectionInitiator, protectionEndTime == DateTime.MaxValue ? (DateTime?)null : protectionEndTime, protectionEndTime == DateTime.MaxValue,0, null, encrypted);

            // Both convenience overloads funnel into the VideoFile overload, so the guard and the
            // result handling live in one place.
            return BeginAddVideoFile(videoFileToAdd, callback, state);
        }

        /// <summary>
        /// Starts an asynchronous operation to add a video file to the database
        /// </summary>
        /// <param name="file">The file</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        /// <remarks>This method should never be called directly by an external component</remarks>
        public IAsyncResult BeginAddVideoFile(VideoFile file, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(file, "file");

            var callbackResult = new AsyncResult<VideoFile>(callback, state);
            var innerQuery = new AddVideoFileQuery(file) { ResultPort = new Port<SqlQueryResult>() };

            // The query is posted before the receiver is activated. A CCR port buffers the message
            // until a receiver is attached, so a result that arrives early is not lost.
            m_sqlManager.QueryWritePort.Post(innerQuery);

            // With persist set to false the handler fires once and is then removed, so each query
            // completes its async result exactly once.
            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var videoFileResult = result as AddVideoFileQueryResult;
                                    if (videoFileResult == null)
                                    {
                                        // A result of an unexpected type is stored as an
                                        // ArgumentException. EndAddVideoFile rethrows it through
                                        // EndInvoke rather than returning null.
                                        callbackResult.Complete(new ArgumentException("The query result was not of type AddVideoFileQueryResult."));
                                        return;
                                    }

                                    // The returned VideoFile comes from the query result, not from
                                    // the instance passed in.
                                    callbackResult.Complete(videoFileResult.File);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to add a video file to the database.
        /// </summary>
        /// <param name="source">The source</param>
        /// <param name="drive">The drive</param>
        /// <param name="path">The path</param>
        /// <param name="startTime">The start time</param>
        /// <param name="endTime">The end time</param>
        /// <param name="encrypted">If true the media is encrypted</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginAddVideoFile(UniqueSource source, string drive, string path, DateTime startTime, DateTime endTime, bool encrypted, AsyncCallback callback, object state)
        {
            // On the current version, the video file insertion is done when the file is closed, so it is 
            // normal that the video file is not considered protected by default. It is updated to protected 
            // (if required) by the backup feature in the same file.
            var videoFileToAdd = new VideoFile(source, startTime, endTime, path, drive, (int)ProtectionStatus.None, null, false, 0, null, encrypted);

            // A new file is always recorded as unprotected, with no protection end and the
            // indefinite flag cleared.
            return BeginAddVideoFile(videoFileToAdd, callback, state);
        }

        /// <summary>
        /// Starts an asynchronous operation to delete expired events from the database
        /// </summary>
        /// <param name="timeMap">All the maximum retentions per unique sources.</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginDeleteExpiredEvents(Dictionary<UniqueSource, DateTimeRange> timeMap, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(timeMap, "timeMap");

            var callbackResult = new AsyncResult(callback, state);
            // The map goes straight to the query. Each entry pairs a unique source with a
            // DateTimeRange.
            var innerQuery = new DeleteExpiredEventsQuery(timeMap) { ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryWritePort.Post(innerQuery);

            // This operation is async so we don't want anything to stack on it. 
            callbackResult.Complete(null);

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to delete expired video files from the database
        /// </summary>
        /// <param name="videoFiles">The video files to delete.</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginDeleteVideoFiles(List<VideoFile> videoFiles, AsyncCallback callback, object state, bool deletingAllvideofiles = false)
        {
            Guard.ArgumentNotNull(videoFiles, "videoFiles");

            var callbackResult = new AsyncResult(callback, state);
            // DeletingAllFiles is forwarded as given. It defaults to false, so existing callers
            // that omit it keep the partial-delete behaviour.
            var innerQuery = new DeleteVideoFilesQuery(videoFiles) { ResultPort = new Port<SqlQueryResult>(), DeletingAllFiles = deletingAllvideofiles };

            m_sqlManager.QueryWritePort.Post(innerQuery);

            // This operation is async so we don't want anything to stack on it. 
            callbackResult.Complete(null);

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to get all video files from the database for a specific encoder
        /// </summary>
        /// <param name="source">The unique source</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginGetAllVideoFiles(UniqueSource source, AsyncCallback callback, object state)
        {
            // The parameter name reported on failure is "usource", not "source".
            Guard.ArgumentNotNull(source, "usource");

            var callbackResult = new AsyncResult<IEnumerable<VideoFile>>(callback, state);
            var innerQuery = new GetAllVideoFilesQuery(source) { ResultPort = new Port<SqlQueryResult>() };

            // Read-only queries go to QueryReadPort and mutations go to QueryWritePort. Moving a
            // query between the two changes which pipeline runs it.
            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var videoFilesResult = result as GetAllVideoFilesQueryResult;
                                    if (videoFilesResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetAllVideoFilesQueryResult."));
                                        return;
                                    }

                                    callbackResult.Complete(videoFilesResult.VideoFiles);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to get all disk usages from the database
        /// </summary>
        /// <param name="enabledDrives">The enabled drives.</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginGetDiskUsage(List<string> enabledDrives, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(enabledDrives, "enabledDrives");

            var callbackResult = new AsyncResult<IEnumerable<DiskUsage>>(callback, state);
            // The drive list is copied, so the caller changing its list after this call does not
            // affect the queued query.
            var innerQuery = new GetDiskUsageQuery
                                 {
                                     EnabledDisks = new List<string>(enabledDrives),
                                     ResultPort = new Port<SqlQueryResult>(),
                                 };
            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var diskUsageResult = result as GetDiskUsageQueryResult;
                                    if (diskUsageResult == null)
                                    {
                                        // Any non-matching result type ends as an exception raised
                                        // from EndGetDiskUsage. The message text names a different
                                        // result type.
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetProtectionInfoQueryResult."));
                                        return;
                                    }

                                    callbackResult.Complete(diskUsageResult.DiskUsages);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to get all encoders and associated stats from the database
        /// </summary>
        /// <param name="enabledDrives">The enabled drives</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginGetEncoderStats(List<string> enabledDrives, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(enabledDrives, "enabledDrives");

            var callbackResult = new AsyncResult<IEnumerable<EncoderStat>>(callback, state);
            // Unlike GetDiskUsage, this passes the caller's list itself, not a copy.
            var innerQuery = new GetEncoderStatsQuery(enabledDrives) { ResultPort = new Port<SqlQueryResult>() };
            
            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var encoderStatsResult = result as GetEncoderStatsQueryResult;
                                    if (encoderStatsResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetProtectionInfoQueryResult."));
                                        return;
                                    }

                                    callbackResult.Complete(encoderStatsResult.EncoderStats);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to get all expired video files from the database
        /// </summary>
        /// <param name="timeMap">All the maximum retentions per unique sources.</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginGetExpiredVideoFiles(Dictionary<UniqueSource, DateTime> timeMap, AsyncCallback callback, object state)
        {
            // The reported parameter name on failure is "usource" even though the argument is
            // timeMap.
            Guard.ArgumentNotNull(timeMap, "usource");

            // The result groups expired files per source. It is a dictionary, not a flat list like
            // the other file queries.
            var callbackResult = new AsyncResult<Dictionary<UniqueSource, List<VideoFile>>>(callback, state);
            var innerQuery = new GetExpiredVideoFilesQuery(timeMap) { ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var videoFilesResult = result as GetExpiredVideoFilesQueryResult;
                                    if (videoFilesResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetExpiredVideoFilesQueryResult."));
                                        return;
                                    }

                                    // The dictionary from the query result is handed over as is.
                                    callbackResult.Complete(videoFilesResult.VideoFiles);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to get all lost video files from the database
        /// </summary>
        /// <param name="enabledDrives">The enabled drives</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginGetLostVideoFiles(List<string> enabledDrives, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(enabledDrives, "enabledDrives");

            var callbackResult = new AsyncResult<IEnumerable<VideoFile>>(callback, state);
            // Lost files are looked up only on the drives passed in.
            var innerQuery = new GetLostVideoFilesQuery(enabledDrives) { ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var videoFilesResult = result as GetLostVideoFilesQueryResult;
                                    if (videoFilesResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetLostVideoFilesQueryResult."));
                                        return;
                                    }

                                    callbackResult.Complete(videoFilesResult.VideoFiles);
                                }));
            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to get all protection info from the database
        /// </summary>
        /// <param name="enabledDrives">The enabled drives</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginGetProtectionInfo(List<string> enabledDrives, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(enabledDrives, "enabledDrives");

            var callbackResult = new AsyncResult<IEnumerable<ProtectionInfo>>(callback, state);
            var innerQuery = new GetProtectionInfoQuery(enabledDrives) { ResultPort = new Port<SqlQueryResult>() };
            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var protectionResult = result as GetProtectionInfoQueryResult;
                                    if (protectionResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetProtectionInfoQueryResult."));
                                        return;
                                    }

                                    // One ProtectionInfo entry per disk is returned, as produced
                                    // by the query.
                                    callbackResult.Complete(protectionResult.ProtectionInfoPerDisks);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to get a video file from the database based on its path
        /// </summary>
        /// <param name="usource">The unique source</param>
        /// <param name="path">The video file path</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginGetVideoFileFromPath(UniqueSource usource, string path, AsyncCallback callback, object state)
        {
            // The reported parameter name is "encoder".
            Guard.ArgumentNotNull(usource, "encoder");
            // Both the source and the path are required. The lookup is by this pair.
            Guard.ArgumentNotNull(path, "path");

            var callbackResult = new AsyncResult<VideoFile>(callback, state);
            var innerQuery = new GetVideoFileFromPathQuery(usource, path) { ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var videoFilesResult = result as GetVideoFileFromPathQueryResult;
                                    if (videoFilesResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetVideoFileFromPathQueryResult."));
                                        return;
                                    }

                                    // The VideoFile is passed through as the query returned it.
                                    // This method adds no not-found check.
                                    callbackResult.Complete(videoFilesResult.VideoFile);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to get all the video files to delete.
        /// </summary>
        /// <param name="enabledDrives">The enabled drives.</param>
        /// <param name="maximumResultCount">the maximum count of video files to retrieve.</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginGetVideoFilesToDelete(List<string> enabledDrives, int maximumResultCount, 
                                                       AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(enabledDrives, "enabledDrives");

            var callbackResult = new AsyncResult<List<VideoFile>>(callback, state);
            // maximumResultCount is forwarded without validation. Its interpretation, including
            // zero or negative values, is left to the query.
            var innerQuery = new GetVideoFilesToDeleteQuery(enabledDrives, maximumResultCount) { ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var videoFilesToDeleteResult = result as GetVideoFilesToDeleteQueryResult;
                                    if (videoFilesToDeleteResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetVideoFilesToDeleteQueryResult."));
                                        return;
                                    }

                                    callbackResult.Complete(videoFilesToDeleteResult.VideoFiles);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// Starts an asynchronous operation to update an existing video file from the database
        /// </summary>
        /// <param name="videoFile">The video file to update</param>
        /// <param name="updateType">The type of update</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginUpdateVideoFile(VideoFile videoFile, UpdateType updateType, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(videoFile, "videoFile");
            // Only defined UpdateType values pass. A cast integer outside the enum is rejected
            // before anything is queued.
            Guard.EnumValueIsDefined(typeof(UpdateType), updateType, "updateType");

            var callbackResult = new AsyncResult(callback, state);
            // FieldToUpdate selects which columns the query writes, so the VideoFile must already
            // hold the new values.
            var innerQuery = new UpdateVideoFileQuery(videoFile) { FieldToUpdate = updateType, ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryWritePort.Post(innerQuery);

            // Unlike the deletes, this waits for the write query's result before completing.
            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var videoFileResult = result as UpdateVideoFileQueryResult;
                                    if (videoFileResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type UpdateVideoFileQueryResult."));
                                        return;
                                    }

                                    // Success carries no value. Only a mismatched result type is
                                    // surfaced as an exception.
                                    callbackResult.Complete(null);
                                }));
            return callbackResult;
        }

        /// <summary>
        /// Checks for ghost archives.
        /// </summary>
        /// <param name="collection">Collection Guid</param>
        public void CheckForGhostArchives(Guid collection)
        {
            // An empty collection Guid is rejected before queueing.
            Guard.NotEmptyGuid(collection, "collection");
            // No ResultPort is set, so nothing waits on this query and the method returns before
            // it runs.
            var innerQuery = new CheckForGhostArchivesQuery(collection);

            // This operation is not readly useful for us, but we want to log whatever archives were removed from the DB
            // This operation is async so we don't want anything to stack on it. 
            m_sqlManager.QueryReadPort.Post(innerQuery);
        }
        
        /// <summary>
        /// Ends an asynchronous operation to add an event to the database.
        /// </summary>
        /// <param name="result">The async result</param>
        public void EndAddEvent(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // Only the non-generic AsyncResult from BeginAddEvent is accepted. A generic result
            // from another Begin method fails this cast.
            var asyncResult = result as AsyncResult;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult");
            }

            // Because BeginAddEvent completes immediately, this never blocks.
            asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to add a video file to the database
        /// </summary>
        /// <param name="result">The async result</param>
        ///<remarks>This method should never be called directly by an external component</remarks>
        public VideoFile EndAddVideoFile(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // BeginAddVideoFile and BeginGetVideoFileFromPath both produce AsyncResult<VideoFile>,
            // so this cast cannot tell their handles apart.
            var asyncResult = result as AsyncResult<VideoFile>;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<VideoFile>");
            }

            // Rethrows any exception stored by the result handler, such as a mismatched result
            // type.
            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to delete expired events from the database
        /// </summary>
        /// <param name="result">The async result</param>
        public void EndDeleteExpiredEvents(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // The handle must come from the non-generic AsyncResult.
            var asyncResult = result as AsyncResult;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult");
            }

            // Returns as soon as the delete was queued. It does not report the outcome of the
            // delete.
            asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to delete expired video files from the database.
        /// </summary>
        /// <param name="result">The async result</param>
        public void EndDeleteVideoFiles(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            var asyncResult = result as AsyncResult;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult");
            }

            // Returns once the request was queued. The database outcome is not reported here.
            asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to get all video files from the database
        /// </summary>
        /// <param name="result">The async result</param>
        /// <returns>An IEnumerable of video files</returns>
        public IEnumerable<VideoFile> EndGetAllVideoFiles(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // BeginGetAllVideoFiles and BeginGetLostVideoFiles share this result type, so either
            // handle passes the cast.
            var asyncResult = result as AsyncResult<IEnumerable<VideoFile>>;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<IEnumerable<VideoFile>>");
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to get all disk usages from the database
        /// </summary>
        /// <param name="result">The async result</param>
        /// <returns>An IEnumerable of disk usages</returns>
        public IEnumerable<DiskUsage> EndGetDiskUsage(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            var asyncResult = result as AsyncResult<IEnumerable<DiskUsage>>;
            // This cast must match the result type created in BeginGetDiskUsage.
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<IEnumerable<DiskUsage>>");
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to get all encoders and associated stats from the database
        /// </summary>
        /// <param name="result">The async result</param>
        /// <returns>An IEnumerable of encoder stats</returns>
        public IEnumerable<EncoderStat> EndGetEncoderStats(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            var asyncResult = result as AsyncResult<IEnumerable<EncoderStat>>;
            // This cast must match the result type created in BeginGetEncoderStats.
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<IEnumerable<EncoderStat>>");
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Invokes the blocking update function directly
        /// </summary>
        public void UpdateBlockingInfo(List<Event> newBlockingEvents)
        {
            // A null list is rejected, but an empty list is still queued.
            Guard.ArgumentNotNull(newBlockingEvents, "newBlockingEvents");
            // No ResultPort is set and nothing is returned, so the caller cannot observe
            // completion.
            var query = new UpdateBlockingInfoQuery(newBlockingEvents);
            m_sqlManager.QueryWritePort.Post(query);
        }
        
        #region "Get Source Generic Implementation"

        /// <summary>
        /// Begins the get sources method
        /// </summary>
        /// <param name="videoEncoderId">The encoder guid, if empty will return all the sources,
        /// otherwise it if it is a  source guid</param>
        /// <returns>An IList of source</returns>
        public IAsyncResult BeginGetSources(Guid videoEncoderId, AsyncCallback callback, object state)
        {
            // No guard is applied here. Guid.Empty is a valid input meaning "no filter".
            AsyncResult<List<UniqueSource>> asyncResult = new AsyncResult<List<UniqueSource>>(callback, state);

            SourceFilter filter = new SourceFilter();
            // With an empty Guid the filter stays empty and every source is returned. Otherwise
            // the Guid is added to CollectionsId, so it filters by collection.
            if (videoEncoderId != Guid.Empty)
            {
                filter.CollectionsId.Add(videoEncoderId);
            }

            var sourcesQuery = new GetSourcesQuery(filter) { ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryReadPort.Post(sourcesQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, sourcesQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    try
                                    {
                                        var sourceResult = result as GetSourcesQueryResult;
                                        if (sourceResult == null)
                                        {
                                            asyncResult.Complete(new ArgumentException("The query result was not of type GetSourcesQueryResult."));
                                            return;
                                        }

                                        // Each source's usage data is dropped and only its
                                        // UniqueSource is kept. ToList runs here, so the caller
                                        // gets a materialized list.
                                        asyncResult.Complete(sourceResult.Sources
                                                                         .Select(srcWithUsage => srcWithUsage.UniqueSource)
                                                                         .ToList());
                                    }
                                    catch (Exception ex)
                                    {
                                        asyncResult.Complete(ex);
                                    }
                                }));

            return asyncResult;
        }

        /// <summary>
        /// Ends the begin get sources method.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public List<UniqueSource> EndGetSources(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");
            var asyncResult = result as AsyncResult<List<UniqueSource>>;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<List<UniqueSource>>");
            }

            return asyncResult.EndInvoke();
        }
        #endregion

        /// <summary>
        /// Gets the unique archiving source.
        /// </summary>
        /// <param name="collectionGuid">The collection GUID.</param>
        /// <param name="encoderId">The video encoder id.</param>
        /// <param name="mediaType">Type of the stream.</param>
        /// <returns>The unique archiving source instance</returns>
        public UniqueSource GetUniqueArchivingSource(Guid collectionGuid, Guid encoderId, Guid mediaType)
        {
            // For CollectionEvents the collection Guid doubles as the usage. Every other media
            // type uses StreamingType.Archiving.
            return GetUniqueArchivingSource(collectionGuid, encoderId, mediaType,
                mediaType == StreamingType.CollectionEvents ? collectionGuid : StreamingType.Archiving);
        }

        public UniqueSource GetUniqueArchivingSource(Guid collectionGuid, Guid encoderId, Guid mediaType, Guid usage)
        {
            // The owner is the collection for CollectionEvents and this archiver otherwise. The
            // constants 1 and true are passed unchanged for every lookup.
            return m_sqlManager.GetUniqueSource(collectionGuid, encoderId, usage,
                mediaType == StreamingType.CollectionEvents ? collectionGuid : m_archiverGuid, mediaType, 1, true);
        }

        #region "IAsyncResult implementation"
        /// <summary>
        /// Ends an asynchronous operation to get all expired video files from the database
        /// </summary>
        /// <param name="result">The async result</param>
        /// <returns>An IEnumerable of expired video files</returns>
        public Dictionary<UniqueSource, List<VideoFile>> EndGetExpiredVideoFiles(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // This cast must match the dictionary type produced by BeginGetExpiredVideoFiles. The
            // error text names a different type.
            var asyncResult = result as AsyncResult<Dictionary<UniqueSource, List<VideoFile>>>;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<IEnumerable<VideoFile>>");
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to get all lost video files from the database
        /// </summary>
        /// <param name="result">The async result</param>
        /// <returns>An IEnumerable of lost video files</returns>
        public IEnumerable<VideoFile> EndGetLostVideoFiles(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // Accepts handles from BeginGetLostVideoFiles, and by type also from
            // BeginGetAllVideoFiles.
            var asyncResult = result as AsyncResult<IEnumerable<VideoFile>>;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<IEnumerable<VideoFile>>");
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to get all protection info from the database
        /// </summary>
        /// <param name="result">The async result</param>
        /// <returns>An IEnumerable of protection info</returns>
        public IEnumerable<ProtectionInfo> EndGetProtectionInfo(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // This cast must match BeginGetProtectionInfo's result type.
            var asyncResult = result as AsyncResult<IEnumerable<ProtectionInfo>>;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<IEnumerable<ProtectionInfo>>");
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to get a video file from the database based on its path
        /// </summary>
        /// <param name="result">The async result</param>
        /// <returns>The video file</returns>
        public VideoFile EndGetVideoFileFromPath(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // A handle from BeginAddVideoFile also satisfies this cast.
            var asyncResult = result as AsyncResult<VideoFile>;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<VideoFile>");
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous to get all the video files to delete.
        /// </summary>
        /// <param name="result">The async result.</param>
        /// <returns>An IList of video files</returns>
        public List<VideoFile> EndGetVideoFilesToDelete(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // The cast requires List<VideoFile>, so an IEnumerable-typed result from another query
            // is rejected.
            var asyncResult = result as AsyncResult<List<VideoFile>>;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult<IEnumerable<VideoFile>>");
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an asynchronous operation to update an existing video file from the database
        /// </summary>
        /// <param name="result">The async result</param>
        public void EndUpdateVideoFile(IAsyncResult result)
        {
            Guard.ArgumentNotNull(result, "result");

            // The non-generic AsyncResult from BeginUpdateVideoFile is required here.
            var asyncResult = result as AsyncResult;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult");
            }

            asyncResult.EndInvoke();
        }
        #endregion

        /// <summary>
        /// Updates the video file properties so we can know it's not finished yet
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="size">The size in bytes.</param>
        public void UpdateVideoFileEndTimeAndSize(VideoFile file, DateTime endTime, long size)
        {
            Guard.ArgumentNotNull(file, "file");

            // The caller's VideoFile is changed in place before the update is queued. The
            // in-memory values change even if the database write later fails.
            file.UpdateEndTimeAndSize(endTime, size);
            // Fire-and-forget: the async result is discarded.
            BeginUpdateVideoFile(file, UpdateType.EndDateTimeAndSize, null, null);
        }

        /// <summary>
        /// Updates the video file properties so we can know it's not finished yet
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="size">The size in bytes.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        public void UpdateVideoFileEndTimeAndSize(VideoFile file, DateTime endTime, long size, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(file, "file");

            // Same in-place change as above, but the caller's callback sees the update's
            // completion.
            file.UpdateEndTimeAndSize(endTime, size);
            BeginUpdateVideoFile(file, UpdateType.EndDateTimeAndSize, callback, state);
        }

        /// <summary>
        /// Updates the protection of the video file
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="protectionEnd">The protection end date.</param>
        /// <param name="newProtectionStatus">The new protection status.</param>
        public void UpdateVideoFileProtection(VideoFile file, DateTime protectionEnd, ProtectionStatus newProtectionStatus)
        {
            // Same convention as on insert: DateTime.MaxValue becomes a null end date with the
            // indefinite flag set. This overload has no null guard on file.
            file.UpdateProtection(protectionEnd == DateTime.MaxValue ? (DateTime?)null : protectionEnd, (int)newProtectionStatus, protectionEnd == DateTime.MaxValue);

            // The update result is discarded, so protection failures are not reported to the
            // caller.
            BeginUpdateVideoFile(file, UpdateType.Protection, null, null);
        }

        /// <summary>
        /// Starts an asynchronous operation,
        /// Gets the pending backup files from the database.
        /// </summary>
        /// <param name="collectionGuid">The collection GUID.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="creationTime">The file creation time.</param>
        /// <param name="maxResults">The amount of maximum results to return.</param>
        /// <param name="customBackupFolder">Custom backup folder.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginGetBackupSets(Guid collectionGuid, DateTime startTime, DateTime endTime, 
                                               DateTime creationTime, int maxResults, string customBackupFolder, AsyncCallback callback, object state)
        {
            var callbackResult = new AsyncResult<List<BackupSet>>(callback, state);
            // Arguments are forwarded without validation. The constructor takes them in a
            // different order than this method: customBackupFolder comes before maxResults.
            var innerQuery = new GetBackupFilesQuery(collectionGuid, startTime, endTime, creationTime, customBackupFolder, maxResults) { ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var videoFilesToDeleteResult = result as GetBackupFilesQueryResult;
                                    if (videoFilesToDeleteResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetVideoFilesToDeleteQueryResult."));
                                        return;
                                    }

                                    callbackResult.Complete(videoFilesToDeleteResult.BackupSets);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// Ends the asynchronous operation,
        /// Gets the pending backup files from the database.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public List<BackupSet> EndGetBackupFilesToDelete(IAsyncResult result)
        {
            // Must receive the handle from BeginGetBackupSets or BeginGetExpiredBackupFiles. Both
            // create AsyncResult<List<BackupSet>>.
            return GenericAsyncEnd<List<BackupSet>>(result);
        }

        /// <summary>
        /// Starts an asynchronous operation,
        /// Deletes a list of backup sets.
        /// </summary>
        /// <param name="backupFiles">The list of backup sets</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginDeleteBackupFiles(List<BackupSet> backupFiles, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(backupFiles, "backupFiles");

            var callbackResult = new AsyncResult(callback, state);
            var innerQuery = new DeleteBackupSetsQuery(backupFiles) { ResultPort = new Port<SqlQueryResult>() };

            // Backup set deletion goes through the write port. Completion below does not wait for
            // it.
            m_sqlManager.QueryWritePort.Post(innerQuery);

            // This operation is async so we don't want anything to stack on it. 
            callbackResult.Complete(null);

            return callbackResult;
        }

        /// <summary>
        /// Ends the asynchronous operation,
        /// Deletes a list of backup sets.
        /// </summary>
        /// <param name="result">The result.</param>
        public void EndDeleteBackupFiles(IAsyncResult result)
        {
            // Returns immediately, because BeginDeleteBackupFiles completed at post time.
            GenericAsyncEnd(result);
        }

        /// <summary>
        /// Starts an asynchronous operation to get a list of collection Id that are empty. If there is no empty 
        /// collection return an empty list.
        /// </summary>
        /// <param name="collectionsToCheck">The collections to check.</param>
        /// <param name="emptinessFilter">The emptiness filter.</param>
        /// <param name="callback">The callback</param>
        /// <param name="state">The user's state</param>
        /// <returns>The async result</returns>
        public IAsyncResult BeginGetCollections(IEnumerable<Guid> collectionsToCheck, SourceEmptiness emptinessFilter, 
                                                AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(collectionsToCheck, "collectionsToCheck");
            var callbackResult = new AsyncResult<List<CollectionIdWithEmptinessState>>(callback, state);
            // The emptiness filter is passed within the search criteria. With no empty collection,
            // the result is an empty list rather than null.
            var innerQuery = new GetCollectionsQuery(new CollectionSearchCriteria(collectionsToCheck, emptinessFilter))
            { 
                ResultPort = new Port<SqlQueryResult>()
            };

             // Here the receiver is activated before the post. Either order works, because CCR
             // ports buffer messages.
             Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var getEmptyQueryResult = result as GetCollectionsQueryResult;
                                    if (getEmptyQueryResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetCollectionsQueryResult."));
                                        return;
                                    }

                                    // An exception recorded by the query is forwarded, so
                                    // EndGetCollections throws it instead of returning a partial
                                    // list.
                                    if (getEmptyQueryResult.Exception == null)
                                    {
                                        callbackResult.Complete(getEmptyQueryResult.Collections);
                                    }
                                    else
                                    {
                                        callbackResult.Complete(getEmptyQueryResult.Exception);
                                    }
                                }));

            // This lookup is posted on the write port.
            m_sqlManager.QueryWritePort.Post(innerQuery);

            return callbackResult;
        }

        /// <summary>
        /// Ends the asynchronous operation, 
        /// to get a list of collection Id that are empty. 
        /// If there is no collection empty return an empty list.
        /// </summary>
        /// <param name="ar">The result</param>
        /// <returns>A list of empty collection id.</returns>
        public List<CollectionIdWithEmptinessState> EndGetCollections(IAsyncResult ar)
        {
            return GenericAsyncEnd<List<CollectionIdWithEmptinessState>>(ar);
        }


        /// <summary>
        /// Starts an asynchronous operation,
        /// Deletes an empty source.
        /// </summary>
        /// <param name="emptySource">The empty source</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginDeleteEmptySource(UniqueSource emptySource, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(emptySource, "emptySource");

            var callbackResult = new AsyncResult<bool>(callback, state);
            var innerQuery = new DeleteEmptySourceQuery(emptySource) { ResultPort = new Port<SqlQueryResult>() };
            
            // This never completes with an exception. Any failure, including a result of the wrong
            // type, becomes false.
            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult genericResult) =>
                                {
                                    var result = genericResult as DeleteEmptySourceQueryResult;
                                    if (result != null)
                                    {
                                        // True only when the query reports no error at all.
                                        callbackResult.Complete(!result.HadAnyError);
                                    }
                                    else
                                    {
                                        callbackResult.Complete(false);
                                    }
                                }));

            // Posted after the receiver is in place.
            m_sqlManager.QueryWritePort.Post(innerQuery);
            return callbackResult;
        }

        /// <summary>
        /// Ends the asynchronous operation,
        /// Deletes an empty source.
        /// </summary>
        /// <param name="ar">The result.</param>
        /// <returns>True if the deletion had no error</returns>
        public bool EndDeleteEmptySource(IAsyncResult ar)
        {
            // Returns false rather than throwing when the delete failed.
            return GenericAsyncEnd<bool>(ar);
        }

        /// <summary>
        /// Generic async end method
        /// </summary>
        /// <typeparam name="T">Type of the result returned by the method</typeparam>
        /// <param name="ar">The async result</param>
        /// <returns>the actual result</returns>
        private static T GenericAsyncEnd<T>(IAsyncResult ar)
        {
            Guard.ArgumentNotNull(ar, "ar");

            // The exact generic type must match the Begin method's result. A handle from a
            // different Begin method is rejected with an ArgumentException.
            var asyncResult = ar as AsyncResult<T>;
            if (asyncResult == null)
            {
                // Name gives the generic type's name, so the message does not show the type
                // argument.
                throw new ArgumentException("The result parameter was not of type " + typeof(AsyncResult<T>).Name);
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Ends an async operation that returns nothing
        /// </summary>
        /// <param name="ar"></param>
        private static void GenericAsyncEnd(IAsyncResult ar)
        {
            Guard.ArgumentNotNull(ar, "ar");

            // Used for the Begin methods that complete with no value.
            var asyncResult = ar as AsyncResult;
            if (asyncResult == null)
            {
                throw new ArgumentException("The result parameter was not of type AsyncResult");
            }

            asyncResult.EndInvoke();
        }

        /// <summary>
        /// Starts an asynchronous operation,
        /// Deletes an empty collection.
        /// </summary>
        /// <param name="emptyColl">The empty collection</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginDeleteEmptyCollection(Guid emptyColl, AsyncCallback callback, object state)
        {
            // The reported parameter name is "deadColl".
            Guard.NotEmptyGuid(emptyColl, "deadColl");

            var callbackResult = new AsyncResult<bool>(callback, state);
            var innerQuery = new DeleteEmptyCollectionQuery(emptyColl) { ResultPort = new Port<SqlQueryResult>() };
            
            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult genericResult) =>
                                {
                                    // As with sources, a missing or mismatched result ends as
                                    // false, not as an exception.
                                    var result = genericResult as DeleteEmptyCollectionQueryResult;
                                    if (result != null)
                                    {
                                        callbackResult.Complete(!result.HadAnyError);
                                    }
                                    else
                                    {
                                        callbackResult.Complete(false);
                                    }
                                }));

            m_sqlManager.QueryWritePort.Post(innerQuery);
            return callbackResult;
        }

        /// <summary>
        /// Ends the asynchronous operation,
        /// Deletes a empty collection.
        /// </summary>
        /// <param name="ar">The result.</param>
        /// <returns>True if the deletion had no error</returns>
        public bool EndDeleteEmptyCollection(IAsyncResult ar)
        {
            return GenericAsyncEnd<bool>(ar);
        }

        /// <summary>
        /// Begins delete event.
        /// </summary>
        /// <param name="eventToDelete">The event to delete.</param>
        /// <param name="cb">The cb.</param>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        public IAsyncResult BeginDeleteEvent(Event eventToDelete, AsyncCallback cb, object state)
        {
            Guard.ArgumentNotNull(eventToDelete, "eventToDelete");

            var callbackResult = new AsyncResult(cb, state);
            var innerQuery = new DeleteEventQuery(eventToDelete) { ResultPort = new Port<SqlQueryResult>() };
            
            m_sqlManager.QueryWritePort.Post(innerQuery);
            // Completes before the delete runs, so EndDeleteEvent reports only that the request
            // was queued.
            callbackResult.Complete(null);

            return callbackResult;
        }

        /// <summary>
        /// Ends the delete event.
        /// </summary>
        /// <param name="ar">The ar.</param>
        public void EndDeleteEvent(IAsyncResult ar)
        {
            GenericAsyncEnd(ar);
        }

        /// <summary>
        /// Starts an asynchronous operation to get the excessive retention event
        /// for ech source
        /// </summary>
        /// <param name="timeMap">The maximum get expired date per unique source</param>
        /// <param name="callback">Callback after it's done</param>
        /// <param name="state">Instance state</param>
        /// <returns>An async result</returns>
        public IAsyncResult BeginGetExcessiveRetentionEvent(Dictionary<UniqueSource, DateTime> timeMap, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull(timeMap, "timeMap");

            var callbackResult = new AsyncResult<Dictionary<UniqueSource, Event>>(callback, state);
            var innerQuery = new GetExcessiveRetentionEventQuery(timeMap) { ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var eventResult = result as GetExcessiveRetentionEventQueryResult;
                                    if (eventResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetExcessiveRetentionEventQueryResult."));
                                        return;
                                    }

                                    // A disconnected database is raised as an exception from End,
                                    // so callers can tell it apart from "no events found".
                                    if (eventResult.WasDisconnected)
                                    {
                                        callbackResult.Complete(new InvalidOperationException("The database is disconnected"));
                                        return;
                                    }

                                    // The dictionary maps each source to the event found for it,
                                    // as returned by the query.
                                    callbackResult.Complete(eventResult.FoundEvents);
                                }));
            return callbackResult;
        }

        /// <summary>
        /// Ends the begin get excessive retention operation
        /// </summary>
        /// <param name="result">The parameter passed from the async btaps</param>
        /// <returns>A Dictionary source/event of all source that have passed the 
        /// retention of an event type</returns>
        public Dictionary<UniqueSource, Event> EndGetExcessiveRetentionEvent(IAsyncResult result)
        {
            return GenericAsyncEnd<Dictionary<UniqueSource, Event>>(result);
        }

        /// <summary>
        /// Starts an operation to get expired backup files
        /// </summary>
        /// <returns>An async result</returns>
        public IAsyncResult BeginGetExpiredBackupFiles(DateTime expirationDate, AsyncCallback callback, object state)
        {
            var callbackResult = new AsyncResult<List<BackupSet>>(callback, state);
            // Only the expiration date comes from the caller. The collection, the time range and
            // the folder are passed as Guid.Empty, DateTime.MinValue and null, and maxResults as
            // -1. The query interprets these values.
            var innerQuery = new GetBackupFilesQuery(Guid.Empty, DateTime.MinValue, DateTime.MinValue, expirationDate, null, -1){ ResultPort = new Port<SqlQueryResult>() };

            m_sqlManager.QueryReadPort.Post(innerQuery);

            Arbiter.Activate(m_queue, Arbiter.Receive(false, innerQuery.ResultPort,
                                (SqlQueryResult result) =>
                                {
                                    var videoFilesToDeleteResult = result as GetBackupFilesQueryResult;
                                    if (videoFilesToDeleteResult == null)
                                    {
                                        callbackResult.Complete(new ArgumentException("The query result was not of type GetVideoFilesToDeleteQueryResult."));
                                        return;
                                    }

                                    // This returns the same BackupSet list shape as
                                    // BeginGetBackupSets, so both End methods share
                                    // GenericAsyncEnd<List<BackupSet>>.
                                    callbackResult.Complete(videoFilesToDeleteResult.BackupSets);
                                }));

            return callbackResult;
        }

        /// <summary>
        /// End of an operation to get expired backup files
        /// </summary>
        /// <param name="asyncResult">The asynchronous result</param>
        /// <returns>A list of backup sets</returns>
        public List<BackupSet> EndGetExpiredBackupFiles(IAsyncResult asyncResult)
        {
            return GenericAsyncEnd<List<BackupSet>>(asyncResult);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Queries;
using Lantedor.Archiver.Database.Query;
using Lantedor.Concurrency;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Microsoft.Ccr.Core;
using SourceFilter = Lantedor.Archiver.Database.Query.SourceFilter;

namespace Lantedor.Archiver.Database.DataLayer
{
    /// <summary>
    /// This class manages the sql database.
    /// </summary>
    public partial class SqlManager : SessionActivity, ISqlManager, IArchiverDatabaseContainer
    {
        /// <summary>
        /// Receive iterator to get the sources matching a filter.
        /// </summary>
        /// <param name="query">Query</param>
        /// <returns>Enumerator.</returns>
        private IEnumerator<ITask> DoGetSources(GetSourcesQuery query)
        {
            // A null filter is answered with an empty list so the caller always gets a result.
            if (query.SourceFilter == null)
            {
                Logger.TraceWarning("Invalid sourcefilter for query : " + query.QueryType);
                ReturnQueryResult(query, new GetSourcesQueryResult(query, new List<UniqueSourceWithEmptinessState>()));
                yield break;
            }
            Logger.TraceInformation(
                "SqlManager: Get all sources for filter {0}",
                query.SourceFilter.ToString());
            Port<IAsyncResult> getAllSourcePort = new Port<IAsyncResult>();

            m_archiverDatabase.BeginGetData<UniqueSourceWithEmptinessState>(
                new SourceSearchCriteria(query.SourceFilter), null, getAllSourcePort.Post);

            IAsyncResult asyncResult = null;
            yield return getAllSourcePort.Receive(ar => asyncResult = ar);
            List<UniqueSourceWithEmptinessState> sources;

            try
            {
                sources = ArchiverDatabase.EndGetData<UniqueSourceWithEmptinessState>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex,
                     "SqlManager: Error getting all sources for filter {0}.",
                     query.SourceFilter.ToString());

                // A failed read is reported to the caller as "no sources", the same as an empty
                // database.
                sources = new List<UniqueSourceWithEmptinessState>();
            }
            ReturnQueryResult(query, new GetSourcesQueryResult(query, sources));
        }

        /// <summary>
        /// Receive iterator to find video file from path
        /// </summary>
        /// <param name="query">Query</param>
        /// <returns>Enumerator.</returns>
        private IEnumerator<ITask> DoGetVideoFileFromPath(GetVideoFileFromPathQuery query)
        {
            // An invalid source gets VideoFile.InvalidInstance, whereas a failed read below
            // answers with null. Callers may see either one.
            if (query.Source == null || !query.Source.IsValid())
            {
                Logger.TraceWarning("Invalid source for query : " + query.QueryType);
                ReturnQueryResult(query, new GetVideoFileFromPathQueryResult(query, VideoFile.InvalidInstance));
                yield break;
            }
            Logger.TraceInformation(
                "SqlManager: Get video files from path {0} for source {1}.",
                query.Path, query.Source);
            Port<IAsyncResult> getVideosPort = new Port<IAsyncResult>();

            // The date range is left open and the path is the real filter. One result, newest
            // first, gives the latest file with that path.
            m_archiverDatabase.BeginGetData<VideoFile>(
                new VideoFileSearchCriteria(DateTime.MinValue, DateTime.MaxValue, DateTime.MinValue,
                                            QueryCriteria.SearchComparison.GreaterOrEqual,
                                            QueryCriteria.SearchComparison.LessOrEqual,
                                            QueryCriteria.SearchComparison.Less)
                    {
                        MaximumResultsCount = 1,
                        DateTimeAscending = false,
                        Path = query.Path
                    }, new List<UniqueSource> { query.Source }, getVideosPort.Post);

            IAsyncResult asyncResult = null;
            yield return getVideosPort.Receive(ar => asyncResult = ar);

            VideoFile file = null;

            try
            {
                file = ArchiverDatabase.EndGetData<VideoFile>(asyncResult).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex,
                    "SqlManager: Error getting video file from path {0} for source {1}. ",
                    query.Path, query.Source);
            }

            ReturnQueryResult(query, new GetVideoFileFromPathQueryResult(query, file));
        }

        private IEnumerator<ITask> GetVideoFilesToDelete(GetVideoFilesToDeleteQuery query)
        {
            Port<IAsyncResult> getVideoFilesToDeletePort = new Port<IAsyncResult>();
            Logger.TraceInformation("SqlManager: Get video files to delete.");
            IAsyncResult asyncResult = null;

            DateTime now = DateTime.UtcNow;
            // Files are eligible only when older than now minus one minute. For example, at
            // 12:00:00 UTC only files before 11:59:00 are returned, which leaves out files that
            // may still be written.
            DateTime cutoffTime = now.AddMinutes(-1.0d); // Do not delete videos that are not older than 1 minute

            m_archiverDatabase.BeginGetData<VideoFile>(
                new VideoFileSearchCriteria(
                	cutoffTime, DateTime.MaxValue, DateTime.MaxValue,
                    QueryCriteria.SearchComparison.Less,
                    QueryCriteria.SearchComparison.LessOrEqual, QueryCriteria.SearchComparison.Less)
                    {
                        DateTimeAscending = true,
                        Disks = query.EnabledDisks,
                        Lost = false,
                        MaximumResultsCount = query.MaximumResultCount,
                        ProtectionStates = new[] { (int)FileProtectionStatus.Unprotected, (int)FileProtectionStatus.UnprotectionPending, 0}
                    }, new List<UniqueSource>(),
                    getVideoFilesToDeletePort.Post);

            yield return getVideoFilesToDeletePort.Receive(ar => asyncResult = ar);

            List<VideoFile> files;

            try
            {
                files = ArchiverDatabase.EndGetData<VideoFile>(asyncResult);
                if (Logger.IsDebugEnabled)
                {
                    // The size is converted with integer division by 1048576, so 1572864 bytes is
                    // logged as 1 MB. The file list is joined only when debug output is on, so
                    // large results cost nothing otherwise.
                    Logger.TraceDebug(new TraceEntry("Found {0} oldest files, total size: {1} MB", files.Count, files.Sum(x => x.Size) / 1048576L)
                    {
                        DetailedMessage = " - " + files.StringJoin("\n - ")
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex,
                     "SqlManager: Error getting videofiles to delete");

                // A failed read returns an empty list rather than an error, so the caller sees
                // nothing to delete on this pass.
                files = new List<VideoFile>();
            }
            ReturnQueryResult(query, new GetVideoFilesToDeleteQueryResult(query, files));
        }

        /// <summary>
        /// Receive iterator to find unused sources to delete.
        /// </summary>
        /// <returns>Enumerator.</returns>
        private IEnumerator<ITask> FindUnusedSourcesToRemove()
        {
            // While disconnected, no query is made and the search is retried after the same timer
            // span.
            bool databaseConnected = m_databaseConnected;
            if (!databaseConnected)
            {
                Queue.EnqueueTimer(m_timerFindUnusedSourcesSpan, m_timerFindUnusedSourcesPort);
                yield break;
            }

            Port<IAsyncResult> getAllSourcePort = new Port<IAsyncResult>();

            ArchiverDatabase.BeginGetData<UniqueSourceWithEmptinessState>(
                new SourceSearchCriteria(new SourceFilter())
                {
                    SourceEmptinessState = SourceEmptiness.All
                }, new List<UniqueSource>(0), getAllSourcePort.Post);

            IAsyncResult asyncResult = null;
            yield return getAllSourcePort.Receive(ar => asyncResult = ar);
            List<UniqueSourceWithEmptinessState> sources = null;

            try
            {
                // On failure, sources stays null. This skips the whole analysis and leaves the
                // unused counters unchanged for this pass.
                sources = ArchiverDatabase.EndGetData<UniqueSourceWithEmptinessState>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceInformation(
                    ex,
                    "SqlManager: Error while getting data from database. we will try again later.");
            }

            List<UniqueSource> unusedSources = new List<UniqueSource>();
            List<Guid> unusedCollections = new List<Guid>();
            List<DbEncoderInfo> unusedEncoders = new List<DbEncoderInfo>();

            if (sources != null)
            {
                try
                {
                    // Sources are handled one collection at a time. The archiver's own collection
                    // is skipped, so its sources, encoders and collection are never reported as
                    // unused.
                    foreach (IGrouping<Guid, UniqueSourceWithEmptinessState> groupedSources in sources.ToLookup(srcWithEmptiness => srcWithEmptiness.UniqueSource.Collection))
                    {
                        Guid collection = groupedSources.Key;

                        // Avoid removing sources from the archiver itself
                        if (collection == ArchiverGuid)
                        {
                            continue;
                        }

                        Dictionary<Guid, DbEncoderInfo> sourcesByEncoders = new Dictionary<Guid, DbEncoderInfo>(FairGuidComparer.Default);
                        UniqueSource camSrc = null;
                        
                        foreach (var srcWithEmptiness in groupedSources)
                        {
                            UniqueSource source = srcWithEmptiness.UniqueSource;

                            int timesUnused;
                            // A source counts as unused only when it has no event now and was also
                            // seen without events on at least one earlier pass. Its counter is
                            // bumped only after this loop, so a source must be empty on two passes
                            // in a row before it is reported. A null entry marks its encoder as in
                            // use, and a null entry is never replaced by an unused one.
                            if (srcWithEmptiness.HasAnyEvent || !m_consecutiveTimesSourceUnused.TryGetValue(source, out timesUnused) || timesUnused < 1)
                            {
                                sourcesByEncoders[source.Encoder] = null;
                                continue;
                            }

                            // Every source of an encoder must be unused for the encoder to be
                            // reported. The first unused source creates the entry, and any in-use
                            // source of the same encoder sets it back to null.
                            if (!sourcesByEncoders.ContainsKey(source.Encoder))
                            {
                                sourcesByEncoders[source.Encoder] = new DbEncoderInfo(source.Encoder, source.Collection, source.MediaType);
                            }

                            // The CollectionEvents source is held back and reported only if the
                            // whole collection is unused. Removing it while other encoders of the
                            // collection are still in use would leave those encoders without their
                            // collection events source.
                            if (source.MediaType != StreamingType.CollectionEvents)
                            {
                                unusedSources.Add(source);
                            }
                            else
                            {
                                camSrc = source;
                            }
                        }

                        bool atLeastOneEncoderInUse = false;
                        foreach (var encoder in sourcesByEncoders.Values)
                        {
                            if (encoder == null)
                            {
                                atLeastOneEncoderInUse = true;
                                continue;
                            }

                            unusedEncoders.Add(encoder);
                        }

                        // A collection is unused only when none of its encoders holds a null
                        // entry. A collection with no encoder entries cannot occur here, since
                        // every group has at least one source.
                        if (!atLeastOneEncoderInUse)
                        {
                            unusedCollections.Add(collection);
                            if (camSrc != null)
                            {
                                unusedSources.Add(camSrc);
                            }
                        }
                    }

                    // The counters are updated only after the decisions above, so this pass's
                    // emptiness counts toward the next pass. Any event resets the count by
                    // removing the entry. Entries for sources that no longer come back from the
                    // query are never removed here.
                    foreach (UniqueSourceWithEmptinessState srcWithEmptiness in sources)
                    {
                        if (srcWithEmptiness.HasAnyEvent)
                        {
                            m_consecutiveTimesSourceUnused.Remove(srcWithEmptiness.UniqueSource);
                        }
                        else
                        {
                            int timesUnused;
                            m_consecutiveTimesSourceUnused.TryGetValue(srcWithEmptiness.UniqueSource, out timesUnused);
                            m_consecutiveTimesSourceUnused[srcWithEmptiness.UniqueSource] = timesUnused + 1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "SqlManager: Error while handling Unused Sources result");
                }

                // Deletion work and the event start only when something was found. The iterative
                // task is awaited before the event is raised. The event is raised on a thread-pool
                // task so that handlers do not block this CCR iterator.
                if (unusedSources.Count > 0 || unusedEncoders.Count > 0 || unusedCollections.Count > 0)//only if there is something, launch the delete contiguous
                {
                    yield return new SafeIterativeTask(() => OnUniqueSourcesUnused(unusedSources, unusedEncoders, unusedCollections));

                    if (UniqueSourcesUnused != null)
                    {
                        var args = new UniqueSourcesUnusedEventArgs(unusedSources, unusedEncoders, unusedCollections);
                        System.Threading.Tasks.Task.Factory.StartNew(() => UniqueSourcesUnused.Raise(this, args));
                    }
                }
            }
            // The timer is re-armed on every path, including a failed read, so the search keeps
            // running periodically. The disconnected branch above re-arms it too.
            Queue.EnqueueTimer(m_timerFindUnusedSourcesSpan, m_timerFindUnusedSourcesPort);
        }

        // ProtectVideoFile, TransferVideo, UnprotectVideoFile and UpdateBlockingVideoFileInfo below
        // are written against another revision's queries (ProtectVideoFileQuery with Sources,
        // Period, Protection and audit fields; TransferVideoQuery with file paths, copy status and
        // pre-processing; UnprotectVideoFileQuery with a date range; UpdateBlockingInfoQuery with an
        // IP end point, system and logon) and result classes that this checkout does not hold.
        // They stay out of the build; SqlManager.Handlers.cs handles this checkout's queries.
#if SQLMANAGER_OTHER_REVISION
        /// <summary>
        /// Receive iterator to update video file criteria.
        /// </summary>
        /// <param name="query">Query</param>
        /// <returns>Enumerator.</returns>
        private IEnumerator<ITask> ProtectVideoFile(ProtectVideoFileQuery query)
        {
            Port<IAsyncResult> getSourcesPort = new Port<IAsyncResult>();
            SourceSearchCriteria srcSearchCriteria = new SourceSearchCriteria(query.SourceFilter);

            m_archiverDatabase.BeginGetData<UniqueSourceWithEmptinessState>(srcSearchCriteria, query.Sources, getSourcesPort.Post);

            IAsyncResult asyncResult = null;
            yield return getSourcesPort.Receive(ar => asyncResult = ar);

            // Unlike the other queries, this read is not wrapped in a try block. A failure ends
            // the iterator without any query result being returned.
            List<UniqueSourceWithEmptinessState> sources = ArchiverDatabase.EndGetData<UniqueSourceWithEmptinessState>(asyncResult);

            List<VideoFile> files;

            if (sources.Count > 0)
            {
                List<UniqueSource> usersIdSrc = new List<UniqueSource>();
                foreach (UniqueSourceWithEmptinessState source in sources)
                {
                    // Sources that match the filter are added to the explicit list without
                    // duplicates. Note that query.Sources itself is modified.
                    if (!query.Sources.Contains(source.UniqueSource))
                    {
                        usersIdSrc.Add(source.UniqueSource);
                    }
                }

                query.Sources.AddRange(usersIdSrc);

                switch (query.Type)
                {
                    case UpdateVideoFileQueryType.ProtectVideoFile:
                        Port<IAsyncResult> videoFilesToProtectPort = new Port<IAsyncResult>();
                        DateTime now = DateTime.UtcNow;

                        // Protection covers files strictly between now minus Period and now plus
                        // Period. For example, a 10-minute period at 12:00 covers 11:50 to 12:10
                        // exclusive.
                        DateTime from = now - query.Period;
                        DateTime to = now + query.Period;

                        m_archiverDatabase.BeginGetData<VideoFile>(
                            new VideoFileSearchCriteria(from, to, DateTime.MinValue,
                                                        QueryCriteria.SearchComparison.Greater,
                                                        QueryCriteria.SearchComparison.Less, QueryCriteria.SearchComparison.Less)
                                {
                                }, query.Sources, videoFilesToProtectPort.Post);

                        asyncResult = null;
                        yield return videoFilesToProtectPort.Receive(ar => asyncResult = ar);

                        files = ArchiverDatabase.EndGetData<VideoFile>(asyncResult);

                        // The protection update is started but never awaited, and no query result
                        // is returned from this iterator.
                        m_archiverDatabase.BeginUpdateProtectionCriteria(files, query.Protection, query.HasAudit,
                                                                         query.AuditReason, query.Expiration, query.Comment, null);

                        break;
                    case UpdateVideoFileQueryType.ProtectVideoFileFromPath:
                        Port<IAsyncResult> fileToProtectPort = new Port<IAsyncResult>();

                        m_archiverDatabase.BeginGetData<VideoFile>(
                            new VideoFileSearchCriteria(DateTime.MinValue, DateTime.MaxValue, DateTime.MinValue,
                                                        QueryCriteria.SearchComparison.GreaterOrEqual,
                                                        QueryCriteria.SearchComparison.LessOrEqual,
                                                        QueryCriteria.SearchComparison.Less)
                            {
                                MaximumResultsCount = 1,
                                DateTimeAscending = false,
                                Path = query.Path
                            }, query.Sources, fileToProtectPort.Post);

                        asyncResult = null;
                        yield return fileToProtectPort.Receive(ar => asyncResult = ar);

                        files = ArchiverDatabase.EndGetData<VideoFile>(asyncResult);

                        m_archiverDatabase.BeginUpdateProtectionCriteria(files, query.Protection, query.HasAudit, query.AuditReason, query.Expiration, query.Comment,
                                                                         null);
                        break;
                }
            }
        }

        /// <summary>
        /// Receive iterator to copy a file in another location.
        /// </summary>
        /// <param name="query">Query</param>
        /// <returns>Enumerator</returns>
        private IEnumerator<ITask> TransferVideo(TransferVideoQuery query)
        {
            Logger.TraceInformation(
                "SqlManager: Transfer video with file {0} from source {1}; copy video to : {2}",
                query.File, query.Source, query.DestinationPath);
            var getFilesPort = new Port<IAsyncResult>();
            m_archiverDatabase.BeginGetData<VideoFile>(
                new VideoFileSearchCriteria(query.StartDate, query.EndDate, DateTime.MinValue,
                                            QueryCriteria.SearchComparison.Greater,
                                            QueryCriteria.SearchComparison.Less,
                                            QueryCriteria.SearchComparison.Less), new List<UniqueSource> { query.Source },
                                            getFilesPort.Post);

            IAsyncResult asyncResult = null;
            yield return getFilesPort.Receive(ar => asyncResult = ar);

            List<VideoFile> foundFiles;

            try
            {
                foundFiles = ArchiverDatabase.EndGetData<VideoFile>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex, "SqlManager : Error while getting for files {0}", query.File);

                var errorResult = new TransferVideoQueryResult(query, FileCopy.FileCopyStatus.Aborted, null, 0, null)
                {
                    CancellationDetails = "Error getting video files to copy from Archiver Database",
                    CancellationType = FileCopy.CancellationType.Database
                };
                ReturnQueryResult(query, errorResult);
                yield break;
            }

            if (foundFiles.Count == 0)
            {
                Logger.TraceWarning("SqlManager: Transfer aborted, no video file found for source {0}", query.Source);
                var emptyResult = new TransferVideoQueryResult(query, FileCopy.FileCopyStatus.Aborted, null, 0, null)
                {
                    CancellationDetails = "No video file found to copy",
                    CancellationType = FileCopy.CancellationType.Database
                };
                ReturnQueryResult(query, emptyResult);
                yield break;
            }

            foreach (VideoFile file in foundFiles)
            {
                // Files flagged for delete may still be transferred when the query has a
                // pre-process, because that path sets the flag itself below.
                if ((file.FlaggedForDelete && !query.HasPreProcess) // Aborting due to delete in progress
                    || file.UpdateProtectionCriteriaInProgress) // Update protection in progress
                {
                    Logger.TraceWarning("SqlManager: Transfer aborted for file {0}", file.Path);
                    var result =
                       new TransferVideoQueryResult(query, FileCopy.FileCopyStatus.Aborted, null, 0, null)
                       {
                           CancellationDetails =
                               file.FlaggedForDelete ? "Video File is flagged for deletion" : "Update Protection Criteria is running",
                           CancellationType = FileCopy.CancellationType.Database
                       };

                    // An aborted result is returned for each rejected file, and the loop then
                    // tries the next one. A query can therefore receive several aborted results
                    // before a success. If no files are found, an aborted result is returned.
                    ReturnQueryResult(query, result);
                }
                else if (!file.IsShared) // Aborting due to file not shared
                {
                    Logger.TraceWarning("SqlManager: Transfer aborted for file {0}", file.Path);
                    var result =
                       new TransferVideoQueryResult(query, FileCopy.FileCopyStatus.Aborted, null, 0, null)
                       {
                           CancellationDetails = "Video File not shared",
                           CancellationType = FileCopy.CancellationType.Database
                       };

                    ReturnQueryResult(query, result);
                }
                else
                {
                    Logger.TraceInformation("SqlManager: Video file found {0}", file);
                    Port<IAsyncResult> updatePort = null;

                    // The flag update is started before the paths are built and is awaited only
                    // afterwards, so the two overlap. The flag must be stored before the success
                    // result goes out.
                    if (query.HasPreProcess)
                    {
                        // Going into transferring state we will flag the video file for delete
                        updatePort = new Port<IAsyncResult>();
                        m_archiverDatabase.BeginUpdateFlaggedForDeleteInCopy(file.Id, true, updatePort.Post);
                    }

                    query.File = file;
                    query.SourcePath = Path.Combine(file.Source, file.Folder, file.Path);
                    string destinationFile = Path.Combine(query.DestinationPath, Path.GetFileName(file.Path));
                    // The destination is combined under the file's source and folder. If
                    // DestinationPath is rooted, Path.Combine keeps it as the root instead.
                    destinationFile = Path.Combine(file.Source, file.Folder, destinationFile);
                    query.AddInformation(destinationFile, file.Size, query.BreakingSize, file.Id);

                    if (updatePort != null)
                    {
                        // asyncResult is reused here, and the receive overwrites the earlier
                        // value.
                        yield return updatePort.Receive(ar => asyncResult = ar);
                        ArchiverDatabase.EndUpdateFlaggedForDeleteInCopy(asyncResult);
                    }

                    Logger.TraceInformation("SqlManager: Transferring video from {0} to {1}",
                                query.SourcePath, query.DestinationPath);

                    query.Skip = false;
                    ReturnQueryResult(query, new TransferVideoQueryResult(query, query.CopyStatus, query.DestinationPath, 0));
                    // Only the first acceptable file is transferred.
                    break;
                }
            }
        }

        /// <summary>
        /// Receive iterator to unprotect a video file.
        /// </summary>
        /// <param name="query">Query</param>
        /// <returns>Enumerator</returns>
        private IEnumerator<ITask> UnprotectVideoFile(UnprotectVideoFileQuery query)
        {
            Port<IAsyncResult> getVideoPort = new Port<IAsyncResult>();

            // The path picks the newest matching file inside the date range. Nothing is
            // unprotected when no file matches or the read fails, yet the caller still gets a
            // result.
            m_archiverDatabase.BeginGetData<VideoFile>(
                new VideoFileSearchCriteria(query.StartDate, query.EndDate, DateTime.MinValue,
                                            QueryCriteria.SearchComparison.Greater,
                                            QueryCriteria.SearchComparison.Less,
                                            QueryCriteria.SearchComparison.Less)
                    {
                        MaximumResultsCount = 1,
                        DateTimeAscending = false,
                        Path = query.Path
                    }, query.Sources, getVideoPort.Post);

            IAsyncResult asyncResult = null;
            yield return getVideoPort.Receive(ar => asyncResult = ar);

            VideoFile file = null;

            try
            {
                file = ArchiverDatabase.EndGetData<VideoFile>(asyncResult).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex, "SqlManager: Error getting video file with path {0}.",
                                  query.Path);
            }

            if (file != null)
            {
                Port<IAsyncResult> updateDbUnprotectVideoFilesPort = new Port<IAsyncResult>();
                m_archiverDatabase.BeginUnprotectVideoFiles(new List<VideoFile> { file }, updateDbUnprotectVideoFilesPort.Post);

                yield return updateDbUnprotectVideoFilesPort.Receive(ar => asyncResult = ar);
                ArchiverDatabase.EndUnprotectVideoFiles(asyncResult);
            }

            ReturnQueryResult(query, new UnprotectVideoFileQueryResult(query));
        }

        /// <summary>
        /// Receive iterator to update the blocking information.
        /// </summary>
        /// <param name="query">Query</param>
        /// <returns>Enumerator</returns>
        private IEnumerator<ITask> UpdateBlockingVideoFileInfo(UpdateBlockingInfoQuery query)
        {
            Port<IAsyncResult> getVideoBlockingInfoPort = new Port<IAsyncResult>();
            m_archiverDatabase.BeginGetBlockingInfo(query.IpEndpoint, query.SystemId, query.LogonGuid, getVideoBlockingInfoPort.Post);

            IAsyncResult asyncResult = null;
            yield return getVideoBlockingInfoPort.Receive(ar => asyncResult = ar);

            DbCursor<BlockingInfo> blockingInfoCursor = ArchiverDatabase.EndGetBlockingInfo(asyncResult);

            // Each existing row is kept in line with the query, and its BlockingTaskId is set to
            // its cursor position. A row is written only when something differs, and the writes
            // are done one at a time.
            if (blockingInfoCursor.Count > 0)
            {
                // For each blocking info, update the information only if it is different from the blocking information in the database
                Port<IAsyncResult> updateVideoBlockingInfoPort = new Port<IAsyncResult>();

                blockingInfoCursor.MoveToIndex(0);

                do
                {
                    BlockingInfo info = blockingInfoCursor.GetCurrentItem();

                    // A null stored Ip always counts as a difference, so the row is rewritten.
                    if (info.Ip == null || !info.Ip.SequenceEqual(query.IpEndpoint.Address.GetAddressBytes())
                        || info.SystemId != query.SystemId
                        || info.LogonId != query.LogonGuid
                        || info.BlockingTaskId != blockingInfoCursor.CurrentIndex)
                    {
                        BlockingInfoData infoData = info.DataForUpdate;
                        infoData.Ip = query.IpEndpoint.Address.GetAddressBytes();
                        infoData.SystemId = query.SystemId;
                        infoData.LogonId = query.LogonGuid;
                        infoData.BlockingTaskId = blockingInfoCursor.CurrentIndex;

                        m_archiverDatabase.BeginUpdateBlockingInfoIfChanged(infoData, updateVideoBlockingInfoPort.Post);

                        yield return updateVideoBlockingInfoPort.Receive(ar => asyncResult = ar);

                        ArchiverDatabase.EndUpdateBlockingInfoIfChanged(asyncResult);
                    }
                }
                while (blockingInfoCursor.MoveNext());
            }
            else // No information found in the database. Create a new entry with the information
            {
                Port<IAsyncResult> createBlockingInfoPort = new Port<IAsyncResult>();
                // A new entry gets BlockingTaskId -1, unlike existing rows, which get their cursor
                // index.
                m_archiverDatabase.BeginCreateBlockingInfo(new BlockingInfoData
                                                           {
                                                               Ip = query.IpEndpoint.Address.GetAddressBytes(),
                                                               SystemId = query.SystemId,
                                                               LogonId = query.LogonGuid,
                                                               BlockingTaskId = -1
                                                           }, createBlockingInfoPort.Post);

                yield return createBlockingInfoPort.Receive(ar => asyncResult = ar);

                ArchiverDatabase.EndCreateBlockingInfo(asyncResult);
            }

            ReturnQueryResult(query, new UpdateBlockingInfoQueryResult(query));
        }
#endif
    }
}

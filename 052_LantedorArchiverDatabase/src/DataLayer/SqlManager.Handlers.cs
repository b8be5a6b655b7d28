/*
 * Holds the SqlManager's write-side handlers, each an iterator run by the manager's receivers. A
 * handler starts a call on ArchiverDatabase with a port's Post as callback, yields until the port
 * receives the async result, ends the call, and posts the outcome to the query's result ports.
 * Failures are logged and carried in the result, not thrown. The timer handlers run periodic
 * clean-ups and always arm their timer again; the unused-source handler posts delete queries to
 * the write port so those deletes pass through the same one-at-a-time queue as every other write.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Queries;
using Lantedor.Archiver.Database.Management;
using Lantedor.Archiver.Database.Query;
using Lantedor.Concurrency;
using Lantedor.Data;
using Lantedor.Diagnostics.Logging;
using Microsoft.Ccr.Core;
using Microsoft.Ccr.Core.Arbiters;

namespace Lantedor.Archiver.Database.DataLayer
{
    /// <summary>
    /// The SqlManager's own pieces that its other files call and none holds: the database layer
    /// it creates, the receivers that run its ports, the answer to a query, and the handlers
    /// ExecuteQuery dispatches to for this checkout's write queries.
    /// </summary>
    public partial class SqlManager
    {
        /// <summary>Seconds a database dump may take.</summary>
        private const int DatabaseDumpTimeout = 600;

        private string ArchiverDBServer
        {
            get { return ServerName; }
        }

        private string ArchiverDBName
        {
            get { return DatabaseName; }
        }

        /// <summary>Builds the state machine and the database layer for the configured database and listens to them.</summary>
        private void CreateDatabaseLayer()
        {
            // The state machine is built first because the layer is initialised with it; its
            // events are hooked before the layer exists.
            m_archiverDatabaseStateMachine = new ArchiverDatabaseStateMachine(ArchiverGuid, GlobalLogManager.GetClassLogger(typeof(ArchiverDatabaseStateMachine)), IsAuxArchiverDBManager);
            m_archiverDatabaseStateMachine.DatabaseStateChanged += OnDatabaseStateChanged;
            m_archiverDatabaseStateMachine.DroppingCurrentDatabase += OnDroppingCurrentDatabase;

            m_archiverDatabaseLayer = new ArchiverDatabaseLayer();
            m_archiverDatabaseLayer.Initialize(ArchiverGuid, m_archiverDatabaseStateMachine, m_serviceDomain);
            m_archiverDatabaseLayer.DatabaseNotificationReceived += OnArchiverDatabaseLayerNotificationRaised;
            m_archiverDatabaseLayer.DatabaseUsage += OnArchiverDatabaseLayerDatabaseUsageRaised;
            m_archiverDatabaseLayer.AvailableDiskSpace += OnArchiverDatabaseLayerAvailableDiskSpaceRaised;
            // Called last, once the layer is built and all its events are hooked.
            OnDatabaseLayerChanged();
        }

        /// <summary>Reads run side by side; writes, the timers and the layer's notices run one at a time.</summary>
        protected override ReceiverTask[] CreateExclusiveReceiversList()
        {
            // The base receivers come first; each added receiver is persistent, and the iterator
            // ones are wrapped by SafeIterativeMethod.
            var tasks = new List<ReceiverTask>(base.CreateExclusiveReceiversList())
            {
                Arbiter.ReceiveWithIterator(true, QueryWritePort, query => SafeIterativeMethod(query, ExecuteQuery)),
                Arbiter.ReceiveWithIterator(true, m_initializePort, value => SafeIterativeMethod(value, OnInitialize)),
                Arbiter.Receive(true, m_databaselayerPort, OnPostedAction),
                Arbiter.Receive(true, m_timerWaitForDBReconnectionPort, OnTimerWaitForDBReconnection),
                Arbiter.ReceiveWithIterator(true, m_timerFindUnusedSourcesPort, time => SafeIterativeMethod(time, t => FindUnusedSourcesToRemove())),
                Arbiter.ReceiveWithIterator(true, m_timerProtectionStatusPort, time => SafeIterativeMethod(time, OnTimerProtectionStatus)),
                Arbiter.ReceiveWithIterator(true, m_timerArchiverEventsPort, time => SafeIterativeMethod(time, OnTimerArchiverEvents)),
            };
            return tasks.ToArray();
        }

        private IEnumerable<ReceiverTask> ReadReceivers()
        {
            // Read queries go to the same ExecuteQuery as writes but are received outside the
            // exclusive group.
            yield return Arbiter.ReceiveWithIterator(true, QueryReadPort, query => SafeIterativeMethod(query, ExecuteQuery));
        }

        /// <summary>Sends the result to the query's port and to the ports of the queries merged into it.</summary>
        protected void ReturnQueryResult(SqlQuery query, SqlQueryResult result)
        {
            // A query without a port of its own still answers the merged ones; every port gets the
            // same result object.
            if (query.ResultPort != null)
                query.ResultPort.Post(result);
            foreach (var port in query.ExtraResultPorts)
                port.Post(result);
        }

        /// <summary>Ends a batch of video file updates: each query gets its file back, and the next batch may go.</summary>
        private IEnumerator<ITask> OnSqlCallback(IAsyncResult asyncResult)
        {
            try
            {
                // A failed batch is only logged: the queries below still get their files back as
                // if the update had succeeded.
                ArchiverDatabase.EndUpdateData(asyncResult);
            }
            catch (Exception e)
            {
                LogError("SqlManager: Unhandled exception occurred: {0}", e.ToDetailedString());
            }

            // The waiting flag is cleared and the stopwatch reset before CheckPendingQueries, so
            // the next batch can be sent from there.
            m_waitingSqlCallback = false;
            m_stopWatch.Reset();
            // The async state must be the batch's queries; only its video file updates are
            // answered here.
            foreach (var query in ((IEnumerable<SqlQuery>)asyncResult.AsyncState).OfType<UpdateVideoFileQuery>())
                ReturnQueryResult(query, new UpdateVideoFileQueryResult(query) { File = query.File });
            CheckPendingQueries();
            yield break;
        }

        /// <summary>Runs one database call and waits for its end; its exception, if any, is what it returns.</summary>
        private IEnumerator<ITask> Await(Func<AsyncCallback, IAsyncResult> begin, Action<IAsyncResult> end, Action<Exception> done)
        {
            // The callback posts to a private port, so the yield below resumes this iterator when
            // the pool work ends.
            var port = new Port<IAsyncResult>();
            Exception error = null;
            try
            {
                // If starting the call throws, nothing will ever be posted, so the wait is
                // skipped.
                begin(port.Post);
            }
            catch (Exception e)
            {
                error = e;
            }

            if (error == null)
            {
                IAsyncResult asyncResult = null;
                yield return port.Receive(ar => asyncResult = ar);
                try
                {
                    // End exceptions, such as those from the pool work, are caught here; done then
                    // receives exactly one value, the error or null.
                    end(asyncResult);
                }
                catch (Exception e)
                {
                    error = e;
                }
            }

            if (error != null)
                Logger.TraceWarning(error, "SqlManager: database call failed");
            done(error);
        }

        private IEnumerator<ITask> Write<T>(SqlQuery query, Func<AsyncCallback, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            // The end's value is dropped; the query gets a void result holding the error, if any.
            return Await(begin, ar => end(ar), e => ReturnQueryResult(query, new VoidQueryResult(query, e)));
        }

        private IEnumerator<ITask> AddVideoFile(AddVideoFileQuery query)
        {
            // The file goes back on success and null on failure, so the caller can tell the two
            // apart.
            return Await(cb => m_archiverDatabase.BeginInsertData(new[] { query.File }, cb),
                ar => ArchiverDatabase.EndInsertData(ar),
                e => ReturnQueryResult(query, new AddVideoFileQueryResult(query) { File = e == null ? query.File : null }));
        }

        private IEnumerator<ITask> AddEvent(AddEventQuery query)
        {
            return Write(query, cb => m_archiverDatabase.BeginInsertData(new[] { query.Event }, cb), ArchiverDatabase.EndInsertData);
        }

        /// <summary>The notes of the event of the query's source at its time (any type).</summary>
        private IEnumerator<ITask> UpdateEvent(UpdateEventQuery query)
        {
            // Without an event, one is built from the source, time and notes with type and value
            // 0, and its update command is used.
            var ev = query.Event ?? new Event(query.Source, 0, query.EventTime, 0, query.Notes, string.Empty);
            return Write(query, cb => m_archiverDatabase.BeginUpdateData(new[] { ev }, cb), ArchiverDatabase.EndUpdateData);
        }

        private IEnumerator<ITask> DeleteEvent(DeleteEventQuery query)
        {
            // As for updates, a missing event is built from the source and timestamp, and its
            // type's delete command does the work.
            var ev = query.Event ?? new Event(query.Source, 0, query.Timestamp, 0, string.Empty, string.Empty);
            return Write(query, cb => m_archiverDatabase.BeginDeleteData(new[] { ev }, cb), ArchiverDatabase.EndDeleteData);
        }

        private IEnumerator<ITask> DeleteVideoFiles(DeleteVideoFilesQuery query)
        {
            return Write(query, cb => m_archiverDatabase.BeginDeleteData(query.Files, cb), ArchiverDatabase.EndDeleteData);
        }

        private IEnumerator<ITask> DeleteBackupSets(DeleteBackupSetsQuery query)
        {
            return Write(query, cb => m_archiverDatabase.BeginDeleteData(query.BackupSets, cb), ArchiverDatabase.EndDeleteData);
        }

        /// <summary>Deletes, for each source of the map, its events inside the expired range.</summary>
        private IEnumerator<ITask> DeleteExpiredEvents(DeleteExpiredEventsQuery query)
        {
            // Each source's events in the range are deleted with the start kept and the end
            // excluded; sources without a number are skipped. Example: source 33 deletes from
            // [Event1].
            return Write(query, cb => m_archiverDatabase.BeginExecute(connection =>
            {
                int deleted = 0;
                foreach (var pair in query.TimeMap)
                {
                    var id = m_archiverDatabase.GetUniqueSourceId(pair.Key, false);
                    if (id.HasValue)
                        deleted += ArchiverDatabase.Execute(connection, "DELETE FROM [Event" + (id.Value % 32) + "] WHERE [SourceNo] = @SourceNo AND [DateTime] >= @Start AND [DateTime] < @End",
                            "@SourceNo", id.Value, "@Start", pair.Value.StartTime, "@End", pair.Value.EndTime);
                }

                return deleted;
            }, cb), ArchiverDatabase.EndExecute);
        }

        /// <summary>Marks lost the video files of the collections whose file is no longer on disk.</summary>
        private IEnumerator<ITask> CheckForGhostArchives(CheckForGhostArchivesQuery query)
        {
            var port = new Port<IAsyncResult>();
            var sources = new List<UniqueSource>();
            // With collections given, their sources are read first; a failed read leaves the list
            // empty.
            if (query.Collections != null && query.Collections.Count > 0)
            {
                m_archiverDatabase.BeginGetData<UniqueSource>(new SourceSearchCriteria(new SourceFilter(collections: query.Collections)), null, port.Post);
                IAsyncResult sourcesResult = null;
                yield return port.Receive(ar => sourcesResult = ar);
                try
                {
                    sources = ArchiverDatabase.EndGetData<UniqueSource>(sourcesResult);
                }
                catch (Exception e)
                {
                    Logger.TraceWarning(e, "SqlManager: cannot read the sources of the ghost archive check");
                }
            }

            List<VideoFile> files = new List<VideoFile>();
            // Files are read only when sources were found or no collections were given, so given
            // collections with no sources read nothing and the query gets a void result.
            if (sources.Count > 0 || query.Collections == null || query.Collections.Count == 0)
            {
                m_archiverDatabase.BeginGetData<VideoFile>(new VideoFileSearchCriteria { Lost = false }, sources, port.Post);
                IAsyncResult filesResult = null;
                yield return port.Receive(ar => filesResult = ar);
                try
                {
                    files = ArchiverDatabase.EndGetData<VideoFile>(filesResult);
                }
                catch (Exception e)
                {
                    Logger.TraceWarning(e, "SqlManager: cannot read the video files of the ghost archive check");
                }
            }

            // A file is a ghost only if it has a path and nothing exists there; files without a
            // path are never marked.
            var ghosts = files.Where(f => !string.IsNullOrEmpty(f.Path) && !File.Exists(f.Path)).ToList();
            foreach (var ghost in ghosts)
                ghost.UpdateLostDateTime(DateTime.UtcNow);
            if (ghosts.Count > 0)
            {
                Logger.TraceWarning("SqlManager: {0} video files are not on disk any more and are marked lost", ghosts.Count);
                // Write's iterator runs inline, its tasks yielded from here, so the query is
                // answered once the update ends.
                var inner = Write(query, cb => m_archiverDatabase.BeginUpdateData(ghosts, cb), ArchiverDatabase.EndUpdateData);
                while (inner.MoveNext())
                    yield return inner.Current;
            }
            else
            {
                ReturnQueryResult(query, new VoidQueryResult(query));
            }
        }

        /// <summary>The initial check: the ghost archive check over every collection.</summary>
        private IEnumerator<ITask> CheckDatabaseIntegrity()
        {
            // An empty collection list takes the branch that reads files without reading sources
            // first.
            return CheckForGhostArchives(new CheckForGhostArchivesQuery(new List<Guid>()));
        }

        /// <summary>Protects the encoder's files recorded in the range (or the file of the given path) until the given time or for ever.</summary>
        private IEnumerator<ITask> ProtectVideoFiles(ProtectVideoFileQuery query)
        {
            // Only files whose protection would grow are rewritten; files already protected longer
            // keep theirs.
            return UpdateFiles(query, query.EncoderId, ProtectionCriteria(query.StartTime, query.EndTime, query.Filepath),
                file => file.IsLongerProtection(query.ProtectionEndTime, query.Infinite),
                file => file.UpdateProtection(query.ProtectionEndTime, (int)FileProtectionStatus.Protected, query.Infinite));
        }

        /// <summary>The file of the path becomes pending unprotection: retention deletes it when its time comes.</summary>
        private IEnumerator<ITask> UnprotectVideoFiles(UnprotectVideoFileQuery query)
        {
            // No encoder is given, so no source lookup happens, and the full time range leaves the
            // path to pick the file; only protected files change.
            return UpdateFiles(query, Guid.Empty, ProtectionCriteria(DateTime.MinValue, DateTime.MaxValue, query.Path),
                file => file.IsProtected(),
                file => file.UpdateProtection(DateTime.UtcNow, (int)FileProtectionStatus.UnprotectionPending, false));
        }

        /// <summary>Files that overlap the range (a file starting before its end and ending after its start), or the file of the path.</summary>
        internal static VideoFileSearchCriteria ProtectionCriteria(DateTime start, DateTime end, string path)
        {
            // An empty path becomes null so it adds no path filter.
            return new VideoFileSearchCriteria(end, start, DateTime.MinValue, QueryCriteria.SearchComparison.LessOrEqual, QueryCriteria.SearchComparison.GreaterOrEqual, QueryCriteria.SearchComparison.Less)
            {
                Path = string.IsNullOrEmpty(path) ? null : path,
            };
        }

        /// <summary>Reads the files the criteria selects (of the encoder's sources when one is given), changes those that need it, and writes them back.</summary>
        private IEnumerator<ITask> UpdateFiles(SqlQuery query, Guid encoderId, VideoFileSearchCriteria criteria, Func<VideoFile, bool> needsUpdate, Action<VideoFile> update)
        {
            var port = new Port<IAsyncResult>();
            IAsyncResult asyncResult = null;
            List<UniqueSource> sources = null;
            List<VideoFile> files;
            // With an encoder, only its sources' files are read; an encoder without sources
            // answers an empty void result before reading files.
            if (encoderId != Guid.Empty)
            {
                m_archiverDatabase.BeginGetData<UniqueSource>(new SourceSearchCriteria(new SourceFilter(encoders: new List<Guid> { encoderId })), null, port.Post);
                yield return port.Receive(ar => asyncResult = ar);
                sources = EndOrEmpty<UniqueSource>(asyncResult);
                if (sources.Count == 0)
                {
                    ReturnQueryResult(query, new VoidQueryResult(query));
                    yield break;
                }
            }

            m_archiverDatabase.BeginGetData<VideoFile>(criteria, sources, port.Post);
            yield return port.Receive(ar => asyncResult = ar);
            try
            {
                // Files are filtered before anything is changed, so update runs only on those
                // needing it; a read failure is returned with the error.
                files = ArchiverDatabase.EndGetData<VideoFile>(asyncResult).Where(needsUpdate).ToList();
            }
            catch (Exception e)
            {
                Logger.TraceWarning(e, "SqlManager: cannot read the video files of query {0}", query.QueryType);
                ReturnQueryResult(query, new VoidQueryResult(query, e));
                yield break;
            }

            foreach (var file in files)
                update(file);
            // An empty list still goes through Write and answers with a void result.
            var inner = Write(query, cb => m_archiverDatabase.BeginUpdateData(files, cb), ArchiverDatabase.EndUpdateData);
            while (inner.MoveNext())
                yield return inner.Current;
        }

        /// <summary>
        /// A failed read counts as no rows, so the caller goes on with an empty list and the query
        /// gets no error.
        /// </summary>
        private List<T> EndOrEmpty<T>(IAsyncResult asyncResult)
        {
            try
            {
                return ArchiverDatabase.EndGetData<T>(asyncResult);
            }
            catch (Exception e)
            {
                Logger.TraceWarning(e, "SqlManager: cannot read {0} rows", typeof(T).Name);
                return new List<T>();
            }
        }

        /// <summary>The recordings of one camera (collection) pass to another: its sources are renamed to the destination.</summary>
        private IEnumerator<ITask> TransferVideo(TransferVideoQuery query)
        {
            // Every Source row of the old collection moves to the new one in a single statement;
            // the cached source numbers are not touched.
            return Write(query, cb => m_archiverDatabase.BeginExecute(connection =>
                ArchiverDatabase.Execute(connection, "UPDATE [Source] SET [Collection] = @Destination WHERE [Collection] = @Source",
                    "@Destination", query.DestCollection, "@Source", query.SourceCollection), cb), ArchiverDatabase.EndExecute);
        }

        /// <summary>Stores the blocking events: each replaces the one of its source and time, if any.</summary>
        private IEnumerator<ITask> UpdateBlockingInfo(UpdateBlockingInfoQuery query)
        {
            // Invalid events are dropped first, so the delete and insert steps work on the same
            // list.
            var events = query.BlockingEvents.Where(e => e.IsValid()).ToList();
            return Write(query, cb => m_archiverDatabase.BeginExecute(connection =>
            {
                foreach (var ev in events)
                {
                    // This overload creates a missing source and throws when it cannot, failing
                    // the whole call.
                    var id = m_archiverDatabase.GetUniqueSourceId(ev.Source);
                    ArchiverDatabase.Execute(connection, "DELETE FROM [Event" + (id % 32) + "] WHERE [SourceNo] = @SourceNo AND [DateTime] = @DateTime AND [Type] = @Type",
                        "@SourceNo", id, "@DateTime", ev.Time, "@Type", ev.Type);
                }

                // The count of events handled, not of rows deleted, is returned.
                return events.Count;
            }, cb), ar => ArchiverDatabase.EndExecute(ar) + ArchiverDatabase.EndInsertData(m_archiverDatabase.BeginInsertData(events)));
        }

        private IEnumerator<ITask> DeleteEmptySource(DeleteEmptySourceQuery query)
        {
            var source = query.SourceToDelete;
            return Await(cb => m_archiverDatabase.BeginExecute(connection =>
                {
                    var id = m_archiverDatabase.GetUniqueSourceId(source, false);
                    // A source with no number deletes nothing and counts 0; the result flag is
                    // true when the call failed.
                    return id.HasValue ? DeleteSourceIfEmpty(connection, id.Value) : 0;
                }, cb),
                ar => ArchiverDatabase.EndExecute(ar),
                e => ReturnQueryResult(query, new DeleteEmptySourceQueryResult(query, e != null)));
        }

        private IEnumerator<ITask> DeleteEmptyCollection(DeleteEmptyCollectionQuery query)
        {
            return Await(cb => m_archiverDatabase.BeginExecute(connection =>
                {
                    // All numbers are read and the reader closed before any delete runs, since a
                    // connection cannot run another command while a reader is open.
                    var numbers = new List<int>();
                    using (var command = new SqlCommand("SELECT [No] FROM [Source] WHERE [Collection] = @Collection", connection))
                    {
                        command.Parameters.AddWithValue("@Collection", query.CollectionToDelete);
                        using (var reader = command.ExecuteReader())
                            while (reader.Read())
                                numbers.Add(Convert.ToInt32(reader.GetValue(0)));
                    }

                    // The sum is how many of the collection's sources were empty and deleted.
                    return numbers.Sum(no => DeleteSourceIfEmpty(connection, no));
                }, cb),
                ar => ArchiverDatabase.EndExecute(ar),
                e => ReturnQueryResult(query, new DeleteEmptyCollectionQueryResult(query, e != null)));
        }

        /// <summary>Deletes the source row when no video file and no event points at it.</summary>
        private static int DeleteSourceIfEmpty(SqlConnection connection, int sourceNo)
        {
            // One statement checks both tables of the source's shard and deletes the row only if
            // both are empty, giving 1 or 0. Example: source 45 checks [VideoFile13] and
            // [Event13].
            return ArchiverDatabase.Execute(connection,
                "DELETE FROM [Source] WHERE [No] = @No AND NOT EXISTS (SELECT 1 FROM [VideoFile" + (sourceNo % 32) + "] WHERE [SourceNo] = @No) AND NOT EXISTS (SELECT 1 FROM [Event" + (sourceNo % 32) + "] WHERE [SourceNo] = @No)",
                "@No", sourceNo);
        }

        /// <summary>The sources found unused are deleted (with their collection when it is left empty).</summary>
        private IEnumerator<ITask> OnUniqueSourcesUnused(List<UniqueSource> unusedSources, List<DbEncoderInfo> unusedEncoders, List<Guid> unusedCollections)
        {
            // Deletes are posted as queries, so they run later and one at a time on the write
            // receiver, not inside this handler.
            foreach (var source in unusedSources)
                QueryWritePort.Post(new DeleteEmptySourceQuery(source));
            foreach (var collection in unusedCollections)
                QueryWritePort.Post(new DeleteEmptyCollectionQuery(collection));
            yield break;
        }

        /// <summary>Files whose protection has ended become pending unprotection; the timer is armed again.</summary>
        private IEnumerator<ITask> OnTimerProtectionStatus(DateTime time)
        {
            // When disconnected the check is skipped, but the timer is still armed again below.
            if (m_databaseConnected)
            {
                var port = new Port<IAsyncResult>();
                m_archiverDatabase.BeginExecute(connection =>
                {
                    int changed = 0;
                    // No source filter is used, so all 32 video file tables are updated; files
                    // with infinite protection never change here.
                    for (int table = 0; table < 32; table++)
                        changed += ArchiverDatabase.Execute(connection,
                            "UPDATE [VideoFile" + table + "] SET [ProtectionStatus] = @Pending WHERE [ProtectionStatus] = @Protected AND [InfiniteProtection] = 0 AND [ProtectionEndDateTime] < @Now",
                            "@Pending", (int)FileProtectionStatus.UnprotectionPending, "@Protected", (int)FileProtectionStatus.Protected, "@Now", DateTime.UtcNow);
                    return changed;
                }, port.Post);
                IAsyncResult asyncResult = null;
                yield return port.Receive(ar => asyncResult = ar);
                try
                {
                    ArchiverDatabase.EndExecute(asyncResult);
                }
                catch (Exception e)
                {
                    Logger.TraceWarning(e, "SqlManager: protection status check failed");
                }
            }

            Queue.EnqueueTimer(m_timerProtectionStatusSpan, m_timerProtectionStatusPort);
        }

        /// <summary>Events older than their source's retention period (when the provider gives one) are deleted; the timer is armed again.</summary>
        private IEnumerator<ITask> OnTimerArchiverEvents(DateTime time)
        {
            // Without a provider or a connection, nothing is read and only the timer is re-armed.
            if (m_databaseConnected && m_retentionPeriodConfigProvider != null)
            {
                var port = new Port<IAsyncResult>();
                m_archiverDatabase.BeginGetData<UniqueSource>(new SourceSearchCriteria(), null, port.Post);
                IAsyncResult asyncResult = null;
                yield return port.Receive(ar => asyncResult = ar);
                List<UniqueSource> sources;
                try
                {
                    sources = ArchiverDatabase.EndGetData<UniqueSource>(asyncResult);
                }
                catch (Exception e)
                {
                    Logger.TraceWarning(e, "SqlManager: cannot read the sources for the event clean-up");
                    sources = new List<UniqueSource>();
                }

                var timeMap = new Dictionary<UniqueSource, DateTimeRange>();
                foreach (var source in sources)
                {
                    // One retention request per source, each awaited before the next; sources
                    // without a period are left out of the map.
                    m_retentionPeriodConfigProvider.BeginGetRetentionPeriod(source, port.Post, null);
                    yield return port.Receive(ar => asyncResult = ar);
                    var days = m_retentionPeriodConfigProvider.EndGetRetentionPeriod(asyncResult);
                    if (days.HasValue)
                        timeMap[source] = new DateTimeRange(System.Data.SqlTypes.SqlDateTime.MinValue.Value, DateTime.UtcNow.AddDays(-days.Value));
                }

                if (timeMap.Count > 0)
                    QueryWritePort.Post(new DeleteExpiredEventsQuery(timeMap));
            }

            Queue.EnqueueTimer(m_timerArchiverEventsSpan, m_timerArchiverEventsPort);
        }
    }
}

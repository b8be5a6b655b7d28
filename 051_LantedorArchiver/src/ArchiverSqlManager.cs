/*
 * ArchiverSqlManager accepts archiver queries on CCR ports and routes each one by its runtime
 * type, then reports the outcome through the QueryCompleted event. Event, file and sequence
 * queries run as iterative tasks. Thumbnail and backup queries go to dispatcher objects whose
 * asynchronous callbacks raise the event. Sequence results come from pairing recording-on and
 * recording-off events per source into time ranges, with clear and encrypted ranges built
 * separately and then merged. The thumbnail dispatcher is created or replaced by configuration
 * messages, and the backup dispatcher is rebound to the database whenever a connection is made.
 */
namespace Lantedor.Archiver
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using Lantedor.Archiver.ArchiveTransfer.Backup;
    using Lantedor.Archiver.Database.Data;
    using Lantedor.Archiver.Database.DataLayer;
    using Lantedor.Archiver.Database.DataLayer.Messages;
    using Lantedor.Archiver.Database.DataLayer.Queries;
    using Lantedor.Archiver.Database.Query;
    using Lantedor.Archiver.DataSets;
    using Lantedor.Archiver.Entities;
    using Lantedor.Archiver.Entities.Query;
    using ArchiverEventType = Lantedor.Video.IO.ArchiverEventType;
    using Lantedor.Archiver.Overlay;
    using Lantedor.Concurrency;
    using Lantedor.Concurrency.Messages;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.RoleManagement.Utilities.DatabaseManagement;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.ServiceModel.Publishing;
    using Lantedor.StreamManagement.Playback.Data;
    using Lantedor.Utils;
    using Lantedor.VideoSurveillance.DataModel.DataSet;
    using Microsoft.Ccr.Core;
    using Microsoft.Ccr.Core.Arbiters;
    using IteratorHandler = System.Collections.Generic.IEnumerator<Microsoft.Ccr.Core.ITask>;
    using Event = Lantedor.Archiver.Database.Data.Event;
    using EventSearchCriteria = Lantedor.Archiver.Database.Query.EventSearchCriteria;
    using QueryCriteria = Lantedor.Archiver.Database.Query.QueryCriteria;

    #endregion

    /// <summary>
    /// The ArchiverSqlManager class is responsible for all the query performed to the database.
    /// This manager is also responsible to make sure that the connection to the database
    /// is up and running and will take care to reconnect in case of failure after a certain
    /// timeout. Several query feature like archiver query are implemented and implement IDisposable.
    /// </summary>
    partial class ArchiverSqlManager : SqlManager, IArchiverSqlManager
    {
        #region Fields

        /// <summary>
        /// Guards Dispose so that concurrent callers release resources only once.
        /// </summary>
        private readonly object m_disposingLock = new object();
        /// <summary>
        /// Set only after base disposal completes, and read only while holding m_disposingLock.
        /// </summary>
        bool m_isDisposed;
        /// <summary>
        /// Set by AssociateWithRole and copied into StateMachine.OwnerGuid in
        /// OnDatabaseLayerChanged, so it must be set before the database layer changes for
        /// ownership to carry the right role.
        /// </summary>
        Guid m_roleGuid;
        /// <summary>
        /// Stays null until a SetConfigurationMessage arrives, so OnPlaybackQuery and Dispose both
        /// check it for null before use.
        /// </summary>
        ThumbnailQueryDispatcher m_thumbnailQueryDispatcher;
        /// <summary>
        /// Built once in the constructor; OnDatabaseConnected later hands it the current database
        /// object.
        /// </summary>
        readonly BackupQueryDispatcher m_backupQueryDispatcher;
        /// <summary>
        /// Last thumbnail flag received from configuration, kept so that ProcessControlMessage can
        /// detect a change.
        /// </summary>
        bool m_thumbnailQueryEnabled;

        #endregion

        #region Events

        /// <summary>
        /// Event fired when a query has completed
        /// </summary>
        public event EventHandler<ArchiverQueryCompletedEventArgs> QueryCompleted;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Initializes a new instance of the ArchiverSqlManager class.
        /// </summary>
        public ArchiverSqlManager(Guid agentId, string roleName, ServiceDomain domain, DispatcherQueue queue)
            : base(agentId, roleName, domain, queue, false)
        {
            // Both ports are drained by the persistent receivers that
            // CreateConcurrentReceiversList registers.
            PlaybackQueryPort = new Port<IArchiverQuery>();
            CancelPlaybackQueryPort = new Port<IArchiverQuery>();
            // ArchiverDatabase at this point may not be the connected instance, which is why
            // OnDatabaseConnected passes it again.
            m_backupQueryDispatcher = new BackupQueryDispatcher(ArchiverDatabase, agentId);
        }

        /// <summary>
        /// This function MUST be called when the class is destroyed, to make sure
        /// that no thread is alive after the Dispose has been done.
        /// </summary>
        /// <param name="isDisposing">True if the child class is calling the method Dispose()
        /// and not the destructor</param>
        protected override void Dispose(bool isDisposing)
        {
            lock (m_disposingLock)
            {
                if (!m_isDisposed)
                {
                    // Release managed resources.
                    if (isDisposing)
                    {
                        // Null when no configuration message was ever processed.
                        if (m_thumbnailQueryDispatcher != null)
                        {
                            m_thumbnailQueryDispatcher.Dispose();
                        }
                    }

                    // Runs on both the Dispose path and the finalizer path, but only the first
                    // time under the lock.
                    base.Dispose(isDisposing);
                    m_isDisposed = true;
                }
            }
        }

        protected override void OnDatabaseLayerChanged()
        {
            // Ownership is stamped with the role guid before the state machine is registered as
            // the backup status provider for this archiver.
            StateMachine.OwnerGuid = m_roleGuid;
            DatabaseLayer.RegisterBackupStatusProvider(StateMachine, ArchiverGuid);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Completion callback for thumbnail queries started in OnPlaybackQuery, where the query
        /// itself was passed as the async state. Every outcome raises QueryCompleted. Success
        /// carries the dispatcher's dataset. A timeout carries an empty dataset plus an extra
        /// trailing true argument. Any other exception carries an empty dataset. This way the
        /// requester gets a completion on each path.
        /// </summary>
        private void OnThumbnailQueryCompleted(IAsyncResult ar)
        {
            var query = (IArchiverQuery)ar.AsyncState;

            try
            {
                var ds = (ThumbnailDataSet)m_thumbnailQueryDispatcher.EndQuery(ar);

                // The handler is copied to a local first, so an unsubscribe between the null check
                // and the call cannot cause a null invocation.
                var handler = QueryCompleted;
                if (handler != null)
                {
                    handler(this, new ThumbnailQueryCompletedEventArgs(query.SourceApplication, query.QueryContext, ds, true));
                }
            }
            catch (TimeoutException)
            {
                Logger.TraceWarning("A thumbnail query timed out.");

                var handler = QueryCompleted;
                if (handler != null)
                {
                    handler(this, new ThumbnailQueryCompletedEventArgs(query.SourceApplication, query.QueryContext, new ThumbnailDataSet(), true, true));
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "An error occured while retreiving the thumbnail results");

                var handler = QueryCompleted;
                if (handler != null)
                {
                    handler(this, new ThumbnailQueryCompletedEventArgs(query.SourceApplication, query.QueryContext, new ThumbnailDataSet(), true));
                }
            }
        }

        /// <summary>
        /// Backup counterpart of OnThumbnailQueryCompleted with the same three outcomes: data,
        /// empty set with the timeout flag, or empty set after any other error.
        /// </summary>
        private void OnBackupQueryCompleted(IAsyncResult ar)
        {
            var query = (IArchiverQuery)ar.AsyncState;

            try
            {
                var ds = (VideoBackupDataSet)m_backupQueryDispatcher.EndQuery(ar);

                var handler = QueryCompleted;
                if (handler != null)
                {
                    handler(this, new BackupQueryCompletedEventArgs(query.SourceApplication, query.QueryContext, ds, true));
                }
            }
            catch (TimeoutException)
            {
                Logger.TraceWarning("A backup query timed out.");

                var handler = QueryCompleted;
                if (handler != null)
                {
                    handler(this, new BackupQueryCompletedEventArgs(query.SourceApplication, query.QueryContext, new VideoBackupDataSet(), true, true));
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "An error occured while retreiving the backup results");

                var handler = QueryCompleted;
                if (handler != null)
                {
                    handler(this, new BackupQueryCompletedEventArgs(query.SourceApplication, query.QueryContext, new VideoBackupDataSet(), true));
                }
            }
        }

        protected override void OnDatabaseConnected()
        {
            base.OnDatabaseConnected();
            // Rebinds the backup dispatcher on every connection, so backup queries use the live
            // database object rather than the one captured at construction.
            m_backupQueryDispatcher.SetArchiverDatabase(ArchiverDatabase);
        }

        /// <summary>
        /// Immutable bundle that carries one source's query, target dataset and reply port into
        /// SequenceQuerySingleSource as a single argument.
        /// </summary>
        private class SequenceQuerySingleSourceArg
        {
            public ArchiverSequenceQuery Query { get; private set; }
            public UniqueSource UniqueSource { get; private set; }
            public SequenceDataSet SequenceDataSet { get; private set; }

            /// <summary>
            /// The reply is either the list of built rows or the exception that stopped the work.
            /// </summary>
            public PortSet<List<SequenceDataSet.SequencesRow>, Exception> ResponsePort { get; private set; }

            public SequenceQuerySingleSourceArg(ArchiverSequenceQuery query, UniqueSource uniqueSource, SequenceDataSet ds, PortSet<List<SequenceDataSet.SequencesRow>, Exception> responsePort)
            {
                Query = query;
                UniqueSource = uniqueSource;
                SequenceDataSet = ds;
                ResponsePort = responsePort;
            }
        }

        /// <summary>
        /// Builds the recorded ranges for one source. It fetches both recording event types in the
        /// query window asynchronously, splits them by type, builds and merges the clear and
        /// encrypted ranges, trims them to MaxResults, and converts them into dataset rows. The
        /// rows are posted on ResponsePort. A failed fetch or a failed build posts the exception
        /// instead and ends the iterator.
        /// </summary>
        private IteratorHandler SequenceQuerySingleSource(SequenceQuerySingleSourceArg arg)
        {
            var uniqueSource = arg.UniqueSource;
            var query = arg.Query;
            var ds = arg.SequenceDataSet;
            var responsePort = arg.ResponsePort;
            // Get record Events for each source, ordered by time
            var port = new Port<IAsyncResult>();
            IAsyncResult asyncResult = null;
            IList<Event> events = null;
            // RecordingOnOff marks clear recording and RecordingModeOnOff marks encrypted
            // recording; both are fetched in one call and separated afterwards.
            var encodingTypesToFind = new [] { (int)ArchiverEventType.RecordingOnOff, (int)ArchiverEventType.RecordingModeOnOff };
            var deferResult = new List<SequenceDataSet.SequencesRow>();

            // The search bounds are inclusive on both ends. The callback is port.Post, so the
            // completion resumes this iterator through the Receive below.
            ArchiverDatabase.BeginGetData<Event>(
                new EventSearchCriteria(query.StartTime, query.EndTime, encodingTypesToFind, 0, QueryCriteria.SearchComparison.GreaterOrEqualThan, QueryCriteria.SearchComparison.LessOrEqualThan), 
                new List<UniqueSource> { uniqueSource }, 
                port.Post, 
                null);
            // Suspends the iterator without blocking a thread until the database posts the async
            // result.
            yield return Arbiter.Receive(false, port, value => asyncResult = value);

            try
            {
                events = Lantedor.Archiver.Database.ArchiverDatabase.EndGetDataThrowingIfNotConnected<Event>(asyncResult);
            }
            catch (Exception ex)
            {
                responsePort.Post(ex);
                yield break;
            }
            // Each event type is paired on its own stream, so a clear "on" can never be closed by
            // an encrypted "off".
            var clearEvents = events.Where(x => x.Type == (int)ArchiverEventType.RecordingOnOff).ToList();
            var encryptedEvents = events.Where(x => x.Type == (int)ArchiverEventType.RecordingModeOnOff).ToList();

            var sequences = new List<Sequence>();
            try
            {
                var clearSequences = BuildSequences(query, uniqueSource, clearEvents, false);
                var encryptedSequences = BuildSequences(query, uniqueSource, encryptedEvents, true);

                // The helper combines the two lists, and Sort then orders them by the Sequence
                // type's comparison.
                sequences = SequenceHelper.MergeByEncryption(clearSequences.Concat(encryptedSequences)).ToList();
                sequences.Sort();
            }
            catch (Exception ex)
            {
                responsePort.Post(ex);
                yield break;
            }

            // A MaxResults of -1 means no limit. BuildSequences may return one range more than
            // MaxResults, and Take removes that extra range here.
            var trimmedSequences = 
                query.MaxResults == -1 
                ? sequences
                : sequences.Take(query.MaxResults);

            // The count logged is the untrimmed count, so it can exceed the number of rows
            // produced.
            Logger.TraceDebug(
                    new TraceEntry("Source {0} got {1} ranges", uniqueSource, sequences.Count) { DetailedMessage = sequences.StringJoin("\n") });

            foreach (var sequence in trimmedSequences)
            {
                // NewSequencesRow only creates a row that matches the table schema. The row is
                // collected in deferResult rather than added to the table, leaving that step to
                // whoever receives the list.
                var row = ds.Sequences.NewSequencesRow();
                row.ArchiverGuid = ArchiverGuid;
                // SourceGuid comes from the query entity, while the encoder, origin, usage and
                // media type come from this particular UniqueSource.
                row.SourceGuid = query.EntityIdentifier;
                row.Capabilities = (uint)0;
                row.EndTime = sequence.EndTime;
                row.StartTime = sequence.StartTime;

                row.EncoderGuid = uniqueSource.Encoder;
                row.OriginGuid = uniqueSource.Origin;
                row.OriginType = uniqueSource.OriginType;
                row.UsageGuid = uniqueSource.Usage;
                row.MediaTypeGuid = uniqueSource.MediaType;
                row.Encrypted = sequence.Encrypted;

                deferResult.Add(row);
            }

            responsePort.Post(deferResult);
        }

        /// <summary>
        /// Turns one stream of on/off events into ranges. Unlike the caller, this method blocks:
        /// BeginGetData is given no callback and is followed directly by the End call. If the query
        /// has a start time, it first looks up the latest event of the same type strictly before
        /// that start. If that event has value 1, recording was already active, so the first range
        /// opens at the later of that event's time and the query start.
        /// </summary>
        private List<Sequence> BuildSequences(ArchiverSequenceQuery query, UniqueSource source, IList<Event> events, bool encryptedEvent)
        {
            var sequences = new List<Sequence>();
            Event firstRecordingEvent = null;

            // Get initial recording event in range of interest
            if (query.StartTime != DateTime.MinValue)
            {
                var queryCriteria = new EventSearchCriteria
                {
                    StartTime = query.StartTime,
                    StartTimeSearchComparison = QueryCriteria.SearchComparison.LessThan,
                    Types = new [] { encryptedEvent ? (int)ArchiverEventType.RecordingModeOnOff : (int)ArchiverEventType.RecordingOnOff },
                    DateTimeAscending = false,
                    MaximumResultsCount = 1
                };

                var asyncResult = ArchiverDatabase.BeginGetData<Event>(
                    queryCriteria,
                    new List<UniqueSource> { source },
                    null,
                    null);
                var recordingEvents = Lantedor.Archiver.Database.ArchiverDatabase.EndGetDataThrowingIfNotConnected<Event>(asyncResult);

                // Value 1 means recording switched on. If the latest earlier event is an "off"
                // (value 0), no range is carried into the window.
                if (recordingEvents != null && recordingEvents.Any() && recordingEvents[0].Value == 1)
                {
                    firstRecordingEvent = recordingEvents[0];
                }
            }

            var enumerator = events.GetEnumerator();
            var moveNext = true;
            var sequenceRange = new DateTimeRange();
            // Because the events passed in are already filtered to one type, the updates made by
            // GetNextRecordingEvent leave this equal to encryptedEvent.
            var encrypted = encryptedEvent;

            if (firstRecordingEvent != null)
            {
                sequenceRange.StartTime = firstRecordingEvent.Timestamp > query.StartTime ? firstRecordingEvent.Timestamp : query.StartTime;

                var endTime = default(DateTime);
                // Only an "off" event (startRecording false) closes the carried-over range. If
                // none exists, EndTime stays MinValue and the range is treated as still open.
                moveNext = GetNextRecordingEvent(ref enumerator, ref endTime, ref encrypted, false);

                if (moveNext)
                {
                    sequenceRange.EndTime = endTime;
                }
            }
            else
            {
                moveNext = GetNextRecordingPair(ref enumerator, ref sequenceRange, ref encrypted);
            }

            Sequence previousSequence = null;
            // The loop keeps running while pairs are found, or while a range has a start but no
            // end. The increment resets the range before searching for the next pair, in that
            // left-to-right order. If the search finds an "on" but no "off", the loop runs one
            // last time for that open range. If it finds no "on" at all, StartTime is MinValue and
            // the loop exits.
            for (; moveNext || sequenceRange.StartTime != DateTime.MinValue;
                   sequenceRange = new DateTimeRange(), moveNext = GetNextRecordingPair(ref enumerator, ref sequenceRange, ref encrypted))
            {
                var startTime = sequenceRange.StartTime;
                // An open range ends at the query end when that end is finite and already past,
                // and at the current UTC time otherwise. For example, an "on" at 10:00 with no
                // "off" and an unbounded query yields a range from 10:00 to now.
                var endTime = sequenceRange.EndTime != DateTime.MinValue ? sequenceRange.EndTime
                                    : (query.EndTime != DateTime.MaxValue && query.EndTime < DateTime.UtcNow) ? query.EndTime
                                    : DateTime.UtcNow;

                // Concat with previous sequence if within precision
                if (previousSequence != null && sequences.Count > 0)
                {
                    // Gaps of at most Precision seconds are bridged. For example, with Precision
                    // 5, a previous range ending at 10:05:00 and a new one starting at 10:05:03
                    // give a gap of 3, so the previous range is extended to the new end and no
                    // entry is added. Bridging still happens after the result limit is reached.
                    if ((startTime - previousSequence.EndTime).TotalSeconds <= query.Precision)
                    {
                        previousSequence.EndTime = endTime;
                        continue;
                    }
                }

                // Query request max results, stop when we reached it
                if (query.MaxResults >= 0 && sequences.Count > query.MaxResults)
                {
                    // The test runs before adding, so the list can hold MaxResults + 1 entries
                    // before this break fires.
                    break;
                }

                // Only add ranges longer than 2 seconds, otherwise encryption events are problematic
                if ((endTime - startTime).TotalSeconds <= 2)
                {
                    // A range of exactly 2 seconds is dropped and a range of 3 seconds is kept. A
                    // dropped range never becomes previousSequence, so the next gap is measured
                    // from the last range that was kept.
                    continue;
                }

                sequenceRange.EndTime = endTime;
                var sequence = new Sequence
                {
                    StartTime = sequenceRange.StartTime,
                    EndTime = sequenceRange.EndTime,
                    Encrypted = encrypted
                };
                sequences.Add(sequence);
                previousSequence = sequence;
            }

            return sequences;
        }

        /// <summary>
        /// Gets first record event in the event list.
        /// Sets the time of the event to the <paramref name="time"/>.
        /// </summary>
        /// <param name="enumerator"></param>
        /// <param name="time"></param>
        /// <param name="encrypted"></param>
        /// <param name="startRecording"></param>
        /// <returns></returns>
        private bool GetNextRecordingEvent(ref IEnumerator<Event> enumerator, ref DateTime time, ref bool encrypted, bool startRecording)
        {
            // Moves forward until it reaches an event of either recording type whose value matches
            // the wanted state (1 for on, 0 for off), or until the enumerator runs out. The return
            // value reports whether the last MoveNext succeeded.
            var moveNext = false;
            Event currentEvent = null;
            do
            {
                moveNext = enumerator.MoveNext();
                currentEvent = enumerator.Current;
            }
            while (moveNext && currentEvent != null && (
                            (currentEvent.Type != (int)ArchiverEventType.RecordingOnOff && currentEvent.Type != (int)ArchiverEventType.RecordingModeOnOff) ||
                            (currentEvent.Value != (startRecording ? 1 : 0))));

            // time and encrypted are written only when the loop stopped on a non-null event.
            // Otherwise the caller's values are left unchanged.
            if (currentEvent != null)
            {
                time = currentEvent.Timestamp;
                encrypted = currentEvent.Type == (int)ArchiverEventType.RecordingModeOnOff;
            }
            return moveNext;
        }

        private bool GetNextRecordingPair(ref IEnumerator<Event> enumerator, ref DateTimeRange range, ref bool encrypted)
        {
            var time = default(DateTime);
            // Searches for an "on" and then the following "off". StartTime is set even when no
            // "off" follows, which is how the caller detects an open trailing range.
            var moveNext = GetNextRecordingEvent(ref enumerator, ref time, ref encrypted, true);
            if (moveNext)
            {
                range.StartTime = time;
                moveNext = GetNextRecordingEvent(ref enumerator, ref time, ref encrypted, false);
                if (moveNext)
                {
                    range.EndTime = time;
                }
            }
            return moveNext;
        }

        private IteratorHandler OnCancelPlaybackQuery(IArchiverQuery query)
        {
            // Cancellation requests posted through CancelQuery are consumed here and complete at
            // once.
            yield break;
        }

        IteratorHandler OnPlaybackQuery(IArchiverQuery query)
        {
            // Dispatches on the runtime type of the query, checking the types in this order.
            if (query is ArchiverEventQuery)
            {
                yield return new SafeIterativeTask<ArchiverEventQuery>((ArchiverEventQuery)query, ArchiverEventQuery);
            }
            else if (query is ArchiverFileQuery)
            {
                yield return new SafeIterativeTask<ArchiverFileQuery>((ArchiverFileQuery)query, ArchiverFileQuery);
            }
            else if (query is ArchiverSequenceQuery)
            {
                yield return new SafeIterativeTask<ArchiverSequenceQuery>((ArchiverSequenceQuery)query, ArchiverSequenceQuery);
            }
            else if (query is ArchiverThumbnailQuery)
            {
                // Without a dispatcher, the thumbnail query completes immediately with an empty
                // dataset, using false and true as the trailing arguments.
                if (m_thumbnailQueryDispatcher != null)
                {
                    var thumbnailQuery = (ArchiverThumbnailQuery)query;
                    m_thumbnailQueryDispatcher.BeginQuery(query.EntityIdentifier, thumbnailQuery.Timestamps, thumbnailQuery.UserLevel, OnThumbnailQueryCompleted, query);
                }
                else
                {
                    var hdlr = QueryCompleted;
                    if (hdlr != null)
                    {
                        hdlr(this, new ThumbnailQueryCompletedEventArgs(query.SourceApplication, query.QueryContext, new ThumbnailDataSet(), false, true));
                    }
                }
            }
            else if (query is ArchiverBackupQuery)
            {
                var backupQuery = (ArchiverBackupQuery)query;
                // The query is passed as the async state, which lets OnBackupQueryCompleted
                // recover its application and context.
                m_backupQueryDispatcher.BeginQuery(backupQuery, OnBackupQueryCompleted, query);
            }
            else
            {
                // Unrecognised query types only trigger an assertion, and no QueryCompleted is
                // raised for them.
                Logger.Assert(false, string.Format("Unsupported archiver query in SQL Manager ({0})", query.GetType()));
            }
        }

        protected override IteratorHandler GetBackupSets(GetBackupFilesQuery query)
        {
            // Lists backup sets through the backup dispatcher and always replies with a result.
            // Any error is logged and answered with an empty list.
            Logger.TraceInformation("SqlManager: Get backup sets with possible cache update.");

            var backupSetsQueryPort = new Port<IAsyncResult>();
            IAsyncResult asyncResult = null;

            // An empty CollectionGuid becomes an empty collection array rather than an array
            // holding Guid.Empty.
            var backupQuery = new ArchiverBackupQuery(
                    (query.CollectionGuid != Guid.Empty) ? new[] { query.CollectionGuid } : new Guid[0],
                    query.CustomBackupFolder, 
                    Guid.Empty, 
                    query.CreationTime)
            {
                SortAscending = true,
                MaxResults = query.MaxResults,
                StartTime = query.StartTime,
                EndTime = query.EndTime
            };

            m_backupQueryDispatcher.BeginQueryBackupSets(backupQuery, backupSetsQueryPort.Post, null);
            // Resumes once the dispatcher posts the completion to the port.
            yield return Arbiter.Receive(false, backupSetsQueryPort, value => asyncResult = value);

            List<BackupSet> backupSets;
            try
            {
                backupSets = m_backupQueryDispatcher.EndQueryBackupSets(asyncResult);
                // The size sum and the joined detail text are built only when debug logging is
                // enabled.
                if (Logger.IsDebugEnabled)
                {
                    Logger.TraceDebug(
                            new TraceEntry("Found {0} files, total size: {1}", 
                                backupSets.Count, 
                                Utilities.FormatFileSize(backupSets.Sum(x => x.Size))) { DetailedMessage = " - " +  backupSets.StringJoin("\n - ") }
                    );
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex, "SqlManager: Error getting backup sets");
                backupSets = new List<BackupSet>();
            }

            ReturnQueryResult(
                query,
                new GetBackupFilesQueryResult(query, backupSets));
        }

        public virtual void CancelQuery(IArchiverQuery query)
        {
            // Returns immediately; the request is handled later on the dispatcher queue by
            // OnCancelPlaybackQuery.
            CancelPlaybackQueryPort.Post(query);
        }

        internal void AssociateWithRole(Guid newRoleGuid)
        {
            m_roleGuid = newRoleGuid;
        }

        public void LaunchQuery(IArchiverQuery query)
        {
            // Returns immediately; the result arrives later through QueryCompleted once
            // OnPlaybackQuery has run.
            PlaybackQueryPort.Post(query);
        }

        public void UpdateDefaultBackupFolder(string backupFolderPath)
        {
            m_backupQueryDispatcher.SetBackupFolder(backupFolderPath);
        }

        protected override ReceiverTask[] CreateConcurrentReceiversList()
        {
            var receiversList = new List<ReceiverTask>(base.CreateConcurrentReceiversList());

            // The true argument makes each receiver persistent, so it handles every posted query
            // rather than only the first. SafeIterativeMethod wraps the iterator for each message.
            receiversList.Add(Arbiter.ReceiveWithIterator(true, PlaybackQueryPort, query => SafeIterativeMethod(query, OnPlaybackQuery)));
            receiversList.Add(Arbiter.ReceiveWithIterator(true, CancelPlaybackQueryPort, query => SafeIterativeMethod(query, OnCancelPlaybackQuery)));

            return receiversList.ToArray();
        }

        internal void TakeDatabaseOwnership()
        {
            // The overwrite flag must be set before the reset so that the reset state machine
            // takes over ownership.
            StateMachine.OverwriteOwner = true;
            DatabaseLayer.ResetStateMachine();
        }

        /// <summary>
        /// Process a control message that is sent to the manager.
        /// </summary>
        /// <param name="message">The message that is being processed</param>
        /// <param name="transmitToTheNextActivity">True if this message must be transmit to the next activity, False otherwise</param>
        protected override void ProcessControlMessage(IControlMessage message, out bool transmitToTheNextActivity)
        {
            // Only SetConfigurationMessage is inspected here. Every message, including that one,
            // is then passed to the base class.
            var setConfigurationMessage = message as SetConfigurationMessage;
            if (setConfigurationMessage != null)
            {
                // The database instance and name are compared with Equals on the current values,
                // while the user and password use string.Equals, which also accepts null on either
                // side.
                var sameDatabaseConfiguration =
                    DatabaseConfiguration.DatabaseInstance.Equals(setConfigurationMessage.Configuration.DatabaseInstance) &&
                    DatabaseConfiguration.DatabaseName.Equals(setConfigurationMessage.Configuration.DatabaseName) &&
                    string.Equals(DatabaseConfiguration.DatabaseUser, setConfigurationMessage.Configuration.DatabaseUser) &&
                    string.Equals(DatabaseConfiguration.DatabasePassword, setConfigurationMessage.Configuration.DatabasePassword);

                // The dispatcher is rebuilt only when the thumbnail flag or the database settings
                // change. The old one is disposed first, so two dispatchers never exist at once.
                if (m_thumbnailQueryEnabled != setConfigurationMessage.ThumbnailQueryEnabled || !sameDatabaseConfiguration)
                {
                    m_thumbnailQueryEnabled = setConfigurationMessage.ThumbnailQueryEnabled;
                    if (m_thumbnailQueryDispatcher != null)
                    {
                        m_thumbnailQueryDispatcher.Dispose();
                    }

                    m_thumbnailQueryDispatcher = new ThumbnailQueryDispatcher(
                        setConfigurationMessage.Configuration, ArchiverGuid, string.Empty, m_thumbnailQueryEnabled);
                }
            }

            // Call base.
            base.ProcessControlMessage(message, out transmitToTheNextActivity);
        }

        /// <summary>
        /// Generic completion helper. TEventArgs must have a parameterless constructor so the
        /// arguments can be built with an initializer that sets the application, context, dataset
        /// and error, with the query always marked as completed.
        /// </summary>
        protected void ReturnQueryResult<TEventArgs, TDataSet>(IArchiverQuery query, TDataSet ds, ArchiverQueryError error = ArchiverQueryError.None)
            where TEventArgs : ArchiverQueryCompletedEventArgs, new()
            where TDataSet : DataSet
        {
            var hdlr = QueryCompleted;
            if (hdlr != null)
            {
                var args = new TEventArgs
                {
                    SourceApplication = query.SourceApplication,
                    QueryContext = query.QueryContext,
                    QueryCompleted = true,
                    ResultSet = ds,
                    Error = error
                };
                
                hdlr(this, args);
            }
        }

        #endregion

        #region Properties

        private Port<IArchiverQuery> CancelPlaybackQueryPort { get; set; }

        private Port<IArchiverQuery> PlaybackQueryPort { get; set; }

        /// <summary>
        /// Gets the database owner's guid meaning the role that has taken over
        /// the database.
        /// </summary>
        public Guid ActualDatabaseOwner
        {
            get
            {
                // Reads the owner from the state machine. This can differ from m_roleGuid when
                // another role holds the database.
                return StateMachine.ActualDatabaseOwner;
            }
        }

        #endregion
    }
}

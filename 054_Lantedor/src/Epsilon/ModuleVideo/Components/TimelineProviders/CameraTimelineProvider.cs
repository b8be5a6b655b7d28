/*
 * Feeds a playback timeline with three kinds of events for one camera: recorded sequences, motion
 * events and bookmarks. Sequences arrive either pushed through AcceptSequences or from a report
 * query started by ForceRefreshSequences. Finishing that query starts a motion query, and
 * finishing the motion query starts a bookmark query; OnProxyQueryCompleted drives this chain by
 * matching message ids. Result batches reach OnProxyQueryResultReceived, which hands each one, by
 * query id, to a processor that builds timeline events, keeps them in a per-kind list and
 * publishes them. Camera, StartTime, EndTime and EventPrecision hold the last window, and
 * NeedsRefresh compares against them to decide whether motions must be queried again; the static
 * ForceRefresh flag overrides that decision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.Video;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Platform.Windows.Controls.Timeline.TimelineInfo;
using Lantedor.Synergis.Common.DataSet;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.Timeline.TimelineInfo;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Events;
using Lantedor.VideoSurveillance.Windows.Controls.Motions;
using SequencesDataTable = Lantedor.Sentinel.Common.DataSet.VideoSequenceDataSet.SequencesDataTable;
using VideoEventsDataTable = Lantedor.Sentinel.Common.DataSet.VideoEventDataSet.VideoEventsDataTable;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Platform.Windows.Controls.Timeline;
using Lantedor.Platform.Windows.Controls.Timeline.Events;

namespace Lantedor.Epsilon.ModuleVideo.Components.TimelineProviders
{
    /// <summary>
    /// Provide information for the timeline
    /// </summary>
    public sealed class CameraTimelineProvider : TimelineProviderBase, IAcceptSequences, IEventLauncherSynchronize
    {
        #region Fields

        #region Private

        /// <summary>
        /// Lower bound, used by EvaluatePrecision, for the precision of motion and bookmark
        /// queries. ProcessMotionQueryResult also reads the resulting EventPrecision as a number of
        /// seconds.
        /// </summary>
        private const int QueryMinEventPrecision = 30;
        private const int QueryMinSequencePrecision = 5;
        /// <summary>
        /// Divisor that turns a query range in seconds into a precision, which keeps results to
        /// about this many buckets; it is also the MaxResultsCount of sequence queries.
        /// </summary>
        private const int QueryMaxresults = 1000;

        /// <summary>
        /// Ids returned by BeginReportQuery, or -1 before any query of that kind. Results and
        /// completions are routed by comparing against these ids.
        /// </summary>
        private System.Int32 m_sequencesQueryId = -1;
        private System.Int32 m_motionsQueryId = -1;
        private System.Int32 m_bookmarksQueryId = -1;

        /// <summary>
        /// Events currently published for each kind. They are kept so they can be passed to
        /// OnEventsCleared before being replaced.
        /// </summary>
        private readonly List<ITimelineEvent> m_listSequences = new List<ITimelineEvent>();
        private readonly List<ITimelineEvent> m_listMotions = new List<ITimelineEvent>();
        private readonly List<ITimelineEvent> m_listBookmark = new List<ITimelineEvent>();

        /// <summary>
        /// Set when a query is launched. The first result batch clears the old list and resets the
        /// flag, so later batches of the same query append instead of wiping earlier ones.
        /// </summary>
        private Boolean m_waitingForMotions;
        private Boolean m_waitingForBookmarks;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Guid.Empty means no camera is selected; motion and bookmark refreshes return early in
        /// that case.
        /// </summary>
        private System.Guid Camera { get; set; }

        public override Boolean CanSeekEvents => true;

        private int EventPrecision { get; set; }

        /// <summary>
        /// Static, so it is shared by every instance. Log-on and LaunchQuery set it, and
        /// AcceptSequences consumes it.
        /// </summary>
        public static Boolean ForceRefresh { get; set; }

        #endregion

        #region Methods

        #region Public

        public CameraTimelineProvider()
        {
            // EvaluatePrecision never returns less than 5, so -1 never matches. The first
            // precision comparison in NeedsRefresh therefore always reports a refresh.
            this.EventPrecision = -1;
        }

        public override void Initialize(IWorkspace workspace, Int32 timeout)
        {
            base.Initialize(workspace, timeout);

            // StreamStarted and StreamStopped are added to the proxy filter so that
            // OnProxyEventReceived receives them.
            AppFilter filter = this.Proxy.EntityManager.GetFilter();
            filter.InternalEventFilter.Add(EventType.StreamStarted);
            filter.InternalEventFilter.Add(EventType.StreamStopped);

            this.Proxy.EntityManager.AddFilter(filter);
        }

        public override void Reset()
        {
            Camera = Guid.Empty;

            if (m_listSequences.Count > 0)
            {
                OnEventsCleared(m_listSequences);
                m_listSequences.Clear();
            }
            if (m_listMotions.Count > 0)
            {
                OnEventsCleared(m_listMotions);
                m_listMotions.Clear();
            }
            if (m_listBookmark.Count > 0)
            {
                OnEventsCleared(m_listBookmark);
                m_listBookmark.Clear();
            }

            base.Reset();
        }

        /// <summary>
        /// Acts only while IsSeekingEvents. It records the new window and requests bookmarks
        /// directly. EventPrecision keeps the value from the last AcceptSequences, and motions wait
        /// for the next AcceptSequences, which ForceRefresh makes re-query.
        /// </summary>
        public override void LaunchQuery(ITimelineEventsQuery query)
        {
            var cameraId = ExtractCameraId(query.Content);

            if (cameraId == Guid.Empty)
            {
                return;
            }

            // Emptying both lists starts completion and failure tracking fresh for this query.
            LaunchedQueries.Clear();
            FailedQueries.Clear();

            if (IsSeekingEvents)
            {
                Camera = cameraId;

                // The ticks are reused and relabelled as UTC without conversion; a Local value
                // keeps its clock time.
                StartTime = new DateTime(query.Start.Ticks, DateTimeKind.Utc);
                EndTime = new DateTime(query.End.Ticks, DateTimeKind.Utc);

                // Always update results when we initiate a new query
                ForceRefresh = true;

                RefreshBookmarks();
            }
        }

        public override bool IsQuerySupported(ITimelineEventsQuery query)
        {
            return ExtractCameraId(query.Content) != Guid.Empty;
        }

        public override bool NeedsRefresh(ITimelineEventsQuery query)
        {
            Guid cameraId = ExtractCameraId(query.Content);

            return NeedsRefresh(cameraId, query.Start, query.End);
        }

        public void AcceptSequences(Guid camera, DateTime start, DateTime end, IList<IDateTimeRange> list)
        {
            // Sequences are always replaced, but motions and bookmarks are dropped only when the
            // camera changes.
            if (m_listSequences.Count > 0)
            {
                OnEventsCleared(m_listSequences);
                m_listSequences.Clear();
            }
            if (camera != Camera)
            {
                if (m_listMotions.Count > 0)
                {
                    OnEventsCleared(m_listMotions);
                    m_listMotions.Clear();
                }
                if (m_listBookmark.Count > 0)
                {
                    OnEventsCleared(m_listBookmark);
                    m_listBookmark.Clear();
                }
            }

            // Must run before Camera, StartTime and EndTime are overwritten, because NeedsRefresh
            // compares against the previous window.
            Boolean forceRefresh = this.NeedsRefresh(camera, start, end);

            this.Camera = camera;
            this.StartTime = new DateTime(start.Ticks, DateTimeKind.Utc);
            this.EndTime = new DateTime(end.Ticks, DateTimeKind.Utc);

            TimeSpan queryRange = this.EndTime - this.StartTime;
            // Example: a 10-hour range is 36000 s, and 36000/1000 = 36, so the precision is 36. A
            // 1-hour range gives 3600/1000 = 3, and max(30, 3) = 30.
            this.EventPrecision = EvaluateEventPrecision(queryRange);

            // For Guid.Empty the window and precision are still stored and the sequences stay
            // cleared, but nothing is published.
            if (camera == Guid.Empty)
            {
                return;
            }

            if (list != null)
            {
                var arrayList = list.ToArray();

                var results = new List<ITimelineEvent>();

                foreach (IDateTimeRange t in arrayList)
                {
                    var sequenceEvent = new SequenceEvent(this.Identifier, camera, t.StartTime, t.EndTime);
                    results.Add(sequenceEvent);
                    this.m_listSequences.Add(sequenceEvent);
                }
                OnQueryResult(results);
            }

            // Either starts a motion query, whose completion then requests bookmarks, or
            // republishes the cached motions by clearing them and sending the same list again.
            if (ForceRefresh || forceRefresh)
            {
                ForceRefresh = false;
                RefreshMotions();
            }
            else
            {
                OnEventsCleared(this.m_listMotions);
                OnQueryResult(this.m_listMotions);
            }
        }
        #region IEventLauncherSynchornize Members

        /// <summary>
        /// Always false.
        /// </summary>
        public bool Synchronize
        {
            get { return false; }
        }

        /// <summary>
        /// Motions are re-queried only when sequences are currently shown.
        /// </summary>
        public void RefreshEvents()
        {
            if (this.m_listSequences.Count > 0)
            {
                RefreshMotions();
            }
        }
        #endregion
        #endregion

        #region IProxySubscribable Members
        protected override void SubscribeProxy()
        {
            base.SubscribeProxy();

            // With no proxy, neither the log-on handler nor the routable handler is attached.
            if (this.Proxy != null)
            {
                ((Lantedor.Synergis.Common.Interfaces.DatastoreProxy.ITodoRemoveFromProxy)this.Proxy).LoggedOn += this.OnProxyLogOn;
                this.Proxy.RoutableReceived += OnProxyEventReceived;
            }
        }

        protected override void UnsubscribeProxy()
        {
            base.UnsubscribeProxy();

            if (this.Proxy != null)
            {
                ((Lantedor.Synergis.Common.Interfaces.DatastoreProxy.ITodoRemoveFromProxy)this.Proxy).LoggedOn -= this.OnProxyLogOn;
                this.Proxy.RoutableReceived -= OnProxyEventReceived;
            }
        }

        #endregion

        #region Private

        private static int EvaluateEventPrecision(TimeSpan queryRange)
        {
            return EvaluatePrecision(queryRange, QueryMinEventPrecision);
        }

        private static int EvaluateSequencePrecision(TimeSpan queryRange)
        {
            return EvaluatePrecision(queryRange, QueryMinSequencePrecision);
        }

        /// <summary>
        /// The cast applies to TotalSeconds before the integer division. Example: 2500 s gives
        /// 2500/1000 = 2, and with a minimum of 5 the result is 5.
        /// </summary>
        private static int EvaluatePrecision(TimeSpan queryRange, int minPrevision)
        {
            int desiredPrecision = minPrevision;
            int optimalPrecision = (int)queryRange.TotalSeconds / QueryMaxresults;
            return Math.Max(desiredPrecision, optimalPrecision);
        }

        /// <summary>
        /// A window that shrinks inside the cached one with the same precision reuses the data.
        /// Example: cached 0–10 h at precision 36, then a new 1–9 h window gives 28800/1000 = 28,
        /// raised to 30; 30 differs from 36, so a refresh is reported.
        /// </summary>
        private bool NeedsRefresh(Guid cameraId, DateTime startTime, DateTime endTime)
        {
            if (cameraId != Camera)
            {
                // New query, definitely need to refresh.
                return true;
            }

            if (startTime < this.StartTime)
            {
                // The new query needs an earlier start time, need to refresh.
                return true;
            }

            if (endTime > this.EndTime)
            {
                // The new query needs a later end time, need to refresh.
                return true;
            }

            TimeSpan queryRange = endTime - startTime;
            int requiredEventPrecision = EvaluateEventPrecision(queryRange);

            // Continue to refresh only when a different precision is needed
            return requiredEventPrecision != this.EventPrecision;
        }

        private void RefreshBookmarks()
        {
            // Without the bookmark report privilege, no bookmarks are shown or queried.
            if (!this.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.VideoBookmarkReport))
            {
                return;
            }
            if (this.Camera == Guid.Empty)
            {
                return;
            }
            // When the base reports no query is needed, bookmarks come from the base Events cache.
            // Entries are kept if their time key lies in the window, with both ends inclusive.
            if (!IsQueryNeeded())
            {
                IList<ITimelineEvent> list = new List<ITimelineEvent>();
                foreach (var ev in this.Events)
                {
                    if (this.StartTime <= ev.Key && this.EndTime >= ev.Key)
                    {
                        list.Add(ev.Value);
                    }
                }

                OnEventsCleared(this.m_listBookmark);
                this.m_listBookmark.Clear();
                this.m_listBookmark.AddRange(list);
                OnQueryResult(list);

                // No proxy query is issued on this path, so completion is raised here directly.
                OnQueryCompleted();
                return;
            }

            // The start is inclusive and the end exclusive, unlike the cached-path filter above.
            var timeRange = new DataRange<DateTime>(this.StartTime, FieldRangeType.InclusiveMinimum,
                                                       this.EndTime, FieldRangeType.ExclusiveMaximum);

            var query = new BookmarkEventQuery(false);
            query.AddEntityToQuery(this.Camera, EntityType.Camera);
            query.Precision = EventPrecision;
            query.SortOrder = SortingOption.SortByOldest;
            query.TimeRange = timeRange;

            this.m_bookmarksQueryId = this.Proxy.ReportManager.BeginReportQuery(query, this.Timeout);
            // Registering the id lets OnProxyQueryCompleted count this query and record a failure.
            LaunchedQueries.Add(this.m_bookmarksQueryId);
            this.m_waitingForBookmarks = true;

        }

        private void RefreshMotions()
        {
            // When not logged on, nothing is queried. The log-on handler sets ForceRefresh, so the
            // next AcceptSequences queries again.
            if (!((Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IConnectionHandler)this.Proxy).IsLoggedOn)
            {
                return;
            }
            if (this.Camera == Guid.Empty)
            {
                return;
            }

            var timeRange = new DataRange<DateTime>(this.StartTime, FieldRangeType.InclusiveMinimum,
                                                       this.EndTime, FieldRangeType.ExclusiveMaximum);

            var query = new MotionEventQuery(false);
            query.AddEntityToQuery(this.Camera, EntityType.Camera);
            query.Precision = EventPrecision;
            query.SortOrder = SortingOption.SortByOldest;
            query.TimeRange = timeRange;

            this.m_motionsQueryId = this.Proxy.ReportManager.BeginReportQuery(query, this.Timeout);
            LaunchedQueries.Add(this.m_motionsQueryId);
            this.m_waitingForMotions = true;
        }

        /// <summary>
        /// Unlike AcceptSequences, this leaves the times unconverted, leaves EventPrecision
        /// unchanged and keeps the motions and bookmarks. Only the sequence list is cleared before
        /// the query starts.
        /// </summary>
        public void ForceRefreshSequences(Guid camera, DateTime start, DateTime end, IList<Guid> archiveSources)
        {
            this.Camera = camera;
            this.StartTime = start;
            this.EndTime = end;

            TimeSpan queryRange = this.EndTime - this.StartTime;

            OnEventsCleared(this.m_listSequences);
            this.m_listSequences.Clear();
            var timeRange = new DataRange<DateTime>(this.StartTime, FieldRangeType.InclusiveMinimum,
                                                       this.EndTime, FieldRangeType.ExclusiveMaximum);

            var query = new SequenceQuery(false);
            query.AddEntityToQuery(this.Camera, EntityType.Camera);
            query.Precision = EvaluateSequencePrecision(queryRange);

            if (archiveSources != null)
            {
                // This changes the caller's list itself, removing a Guid.Empty entry before the
                // count check.
                archiveSources.Remove(Guid.Empty);

                // TargetRoles is set only when real sources remain; otherwise the query keeps its
                // default.
                if (archiveSources.Count > 0)
                {
                    query.TargetRoles = archiveSources.ToList();
                }
            }

            query.SortOrder = SortingOption.SortByOldest;
            query.TimeRange = timeRange;
            query.MaxResultsCount = QueryMaxresults;

            this.m_sequencesQueryId = this.Proxy.ReportManager.BeginReportQuery(query, this.Timeout);
            LaunchedQueries.Add(this.m_sequencesQueryId);
        }

        private void ProcessBookmarkQueryResult(VideoEventsDataTable dt)
        {
            // Only the first batch after a launch clears the previous bookmarks.
            if (this.m_waitingForBookmarks)
            {
                OnEventsCleared(this.m_listBookmark);
                this.m_listBookmark.Clear();
                this.m_waitingForBookmarks = false;
            }

            if (dt != null)
            {
                List<ITimelineEvent> listBookmarks = new List<ITimelineEvent>();
                foreach (VideoEventDataSet.VideoEventsRow row in dt.Rows)
                {
                    var bookmarkEvent = new BookmarkEvent(this.Identifier, this.Camera, row.EventTime, row.Notes);
                    listBookmarks.Add(bookmarkEvent);
                    // AddEvent stores the bookmark in the base cache, which RefreshBookmarks reads
                    // when no query is needed.
                    this.AddEvent(bookmarkEvent);
                    this.m_listBookmark.Add(bookmarkEvent);
                }

                OnQueryResult(listBookmarks);
            }
        }

        private void ProcessMotionQueryResult(VideoEventsDataTable dt)
        {
            if (this.m_waitingForMotions)
            {
                OnEventsCleared(this.m_listMotions);
                this.m_listMotions.Clear();
                this.m_waitingForMotions = false;
            }

            if (dt != null)
            {
                // EventPrecision is read as seconds. For example, a precision of 30 gives each
                // motion a 30-second duration.
                var duration = new TimeSpan(0, 0, this.EventPrecision);
                // The current sequences are passed along with the raw rows to build the motion
                // events.
                var list = MotionEventHelper.RetrieveMotionEvents(this.Identifier, this.Camera, duration, dt, this.m_listSequences);
                this.m_listMotions.AddRange(list);
                OnQueryResult(list);
            }
        }

        private void ProcessSequenceQueryResult(SequencesDataTable dt)
        {
            // Batches are appended. The list is emptied beforehand by ForceRefreshSequences or
            // AcceptSequences.
            if (dt != null)
            {
                var results = new List<ITimelineEvent>();

                foreach (VideoSequenceDataSet.SequencesRow row in dt.Rows)
                {
                    var sequenceEvent = new SequenceEvent(this.Identifier, this.Camera, row.StartTime, row.EndTime);
                    results.Add(sequenceEvent);
                    this.m_listSequences.Add(sequenceEvent);
                }

                OnQueryResult(results);
            }
        }

        private void OnProxyLogOn(object sender, LoggedOnEventArgs args)
        {
            ForceRefresh = true;
        }

        private void OnProxyEventReceived(object sender, RoutableReceivedEventArgs e)
        {
            if (e.Routable.RoutableType == RoutableType.Event)
            {
                var sdkEvent = e.Routable as Event;

                // Only events whose source is the current camera are handled.
                if (sdkEvent != null && sdkEvent.SourceEntity == this.Camera)
                {
                    EventType eventType = ((Event)e.Routable).Type;
                    if (eventType == EventType.StreamStarted
                        || eventType == EventType.StreamStopped)
                    {
                        //a stream has been started or stopped, force bookmarks refresh
                        this.ClearCache();
                        // The cache is cleared first so that this call works against the emptied
                        // cache.
                        this.RefreshBookmarks();
                    }
                }
            }
        }

        protected override void OnProxyQueryCompleted(object sender, ReportQueryCompletedEventArgs e)
        {
            // Queries not launched since the last LaunchQuery or refresh are not counted, but the
            // id checks below still run for them.
            if (this.LaunchedQueries.Contains(e.MessageId))
            {
                if (!e.Successful)
                {
                    this.FailedQueries.Add(e.MessageId);
                }

                this.LaunchedQueries.Remove(e.MessageId);
                OnQueryCompleted();
            }

            //we have completed a sequence query, we can proceed with motions
            if (e.MessageId == this.m_sequencesQueryId)
            {
                RefreshMotions();
            }

            //we have completed motions query. we can proceed with bookmarks
            if (e.MessageId == this.m_motionsQueryId)
            {
                RefreshBookmarks();
            }

            //we have completed a bookmark query, for the time range to cache;
            if (e.MessageId == this.m_bookmarksQueryId)
            {
                // FailedQueries is emptied only in LaunchQuery, so any failure since then prevents
                // the window from being recorded as covered.
                if (this.FailedQueries.Count == 0)
                {
                    this.AddCoveredTime();
                }
            }
        }

        protected override void OnProxyQueryResultReceived(object sender, ReportQueryResultReceivedEventArgs e)
        {
            // Results for other ids are ignored. Only the first table of a result is read, and it
            // is cast to the type its query produces.
            if (e.MessageId == this.m_sequencesQueryId || e.MessageId == this.m_motionsQueryId || e.MessageId == this.m_bookmarksQueryId)
            {
                // Empty or missing results leave the current lists and waiting flags untouched.
                if (e.Result == null || e.Result.Tables.Count == 0)
                {
                    return;
                }
                if (e.MessageId == this.m_sequencesQueryId)
                {
                    this.ProcessSequenceQueryResult(e.Result.Tables[0] as SequencesDataTable);
                }
                else if (e.MessageId == this.m_motionsQueryId)
                {
                    this.ProcessMotionQueryResult(e.Result.Tables[0] as VideoEventsDataTable);
                }
                else if (e.MessageId == this.m_bookmarksQueryId)
                {
                    this.ProcessBookmarkQueryResult(e.Result.Tables[0] as VideoEventsDataTable);
                }
            }
        }
        #endregion
        #endregion
    }
}

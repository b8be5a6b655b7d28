// Written from its callers in 054: the camera and video file timeline providers derive from it (they query the
// Directory for what a tile plays, with the workspace's proxy and the timeout they were given, and hand the events they
// find or drop to the timeline through the base's notifications).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
    /// <summary>
    /// The base of a timeline provider: its workspace, proxy and timeout, its queries, and its events. It keeps the
    /// events found and the time ranges whose events are all found (covered), so that a range inside them is
    /// answered from the kept events with no query.
    /// </summary>
    public abstract class TimelineProviderBase : ITimelineProvider
    {
        private readonly List<KeyValuePair<DateTime, ITimelineEvent>> m_events = new List<KeyValuePair<DateTime, ITimelineEvent>>();
        private readonly List<KeyValuePair<DateTime, DateTime>> m_coveredTimes = new List<KeyValuePair<DateTime, DateTime>>();

        public Guid Identifier { get; } = Guid.NewGuid();

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The workspace's Directory connection.</summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>The timeout of the provider's queries, in milliseconds.</summary>
        public int Timeout { get; private set; }

        public virtual bool CanSeekEvents
        {
            get { return false; }
        }

        public event EventHandler<TimelineEventsEventArgs> EventsCleared;

        public event EventHandler<TimelineEventsEventArgs> QueryResult;

        public event EventHandler QueryCompleted;

        /// <summary>Takes the workspace, its proxy and the timeout, and subscribes to the proxy.</summary>
        public virtual void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, int timeout)
        {
            Workspace = workspace;
            Proxy = workspace != null ? workspace.Proxy : null;
            Timeout = timeout;
            SubscribeProxy();
        }

        /// <summary>Gets or sets whether the timeline asks the provider for the events to seek to (next or previous event).</summary>
        public bool IsSeekingEvents { get; set; }

        /// <summary>The start of the range the provider works on.</summary>
        protected DateTime StartTime { get; set; }

        /// <summary>The end of the range the provider works on.</summary>
        protected DateTime EndTime { get; set; }

        /// <summary>The ids of the report queries launched and not completed yet.</summary>
        protected ICollection<int> LaunchedQueries { get; } = new HashSet<int>();

        /// <summary>The ids of the report queries that failed since the provider's last launch.</summary>
        protected ICollection<int> FailedQueries { get; } = new HashSet<int>();

        /// <summary>The events kept, by their time.</summary>
        protected IEnumerable<KeyValuePair<DateTime, ITimelineEvent>> Events => m_events;

        /// <summary>Drops what the provider found.</summary>
        public virtual void Reset()
        {
            ClearCache();
        }

        /// <summary>The camera whose video the contents show now; empty when they show none.</summary>
        protected static Guid ExtractCameraId(ITileContentGroup content)
        {
            var videoContent = (content?.CurrentOverride ?? content?.Current) as IVideoContent;
            return videoContent != null && !(videoContent is IVideoFileContent) ? videoContent.Camera : Guid.Empty;
        }

        /// <summary>Keeps an event found.</summary>
        protected void AddEvent(ITimelineEvent timelineEvent)
        {
            m_events.Add(new KeyValuePair<DateTime, ITimelineEvent>(timelineEvent.EventTime, timelineEvent));
        }

        /// <summary>Notes that every event of the range StartTime-EndTime is kept.</summary>
        protected void AddCoveredTime()
        {
            m_coveredTimes.Add(new KeyValuePair<DateTime, DateTime>(StartTime, EndTime));
        }

        /// <summary>True when the range StartTime-EndTime is not inside a range whose events are all kept.</summary>
        protected bool IsQueryNeeded()
        {
            foreach (var covered in m_coveredTimes)
            {
                if (covered.Key <= StartTime && covered.Value >= EndTime)
                    return false;
            }

            return true;
        }

        /// <summary>Drops the events kept and the ranges they cover.</summary>
        protected void ClearCache()
        {
            m_events.Clear();
            m_coveredTimes.Clear();
        }

        /// <summary>True when the provider answers this query.</summary>
        public virtual bool IsQuerySupported(ITimelineEventsQuery query)
        {
            return false;
        }

        /// <summary>True when the query asks for more than the provider found for the last one.</summary>
        public virtual bool NeedsRefresh(ITimelineEventsQuery query)
        {
            return false;
        }

        /// <summary>Starts finding the events the query asks for.</summary>
        public virtual void LaunchQuery(ITimelineEventsQuery query)
        {
        }

        /// <summary>Subscribes to the proxy's notifications; called by Initialize.</summary>
        protected virtual void SubscribeProxy()
        {
        }

        protected virtual void UnsubscribeProxy()
        {
        }

        /// <summary>Called when a report query of the provider has ended.</summary>
        protected virtual void OnProxyQueryCompleted(object sender, ReportQueryCompletedEventArgs e)
        {
        }

        /// <summary>Called with the results of a report query of the provider.</summary>
        protected virtual void OnProxyQueryResultReceived(object sender, ReportQueryResultReceivedEventArgs e)
        {
        }

        /// <summary>Tells the timeline that these events are dropped.</summary>
        protected void OnEventsCleared(IEnumerable<ITimelineEvent> events)
        {
            EventsCleared?.Invoke(this, new TimelineEventsEventArgs(events));
        }

        /// <summary>Gives the timeline events a query found.</summary>
        protected void OnQueryResult(IEnumerable<ITimelineEvent> events)
        {
            QueryResult?.Invoke(this, new TimelineEventsEventArgs(events));
        }

        /// <summary>Tells the timeline that the query has ended.</summary>
        protected void OnQueryCompleted()
        {
            QueryCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}

// Written from its callers in 054: the camera and video file timeline providers derive from it (they query the
// Directory for what a tile plays, with the workspace's proxy and the timeout they were given, and hand the events they
// find or drop to the timeline through the base's notifications).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
    /// <summary>The base of a timeline provider: its workspace, proxy and timeout, its queries, and its events.</summary>
    public abstract class TimelineProviderBase : ITimelineProvider
    {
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

        /// <summary>Drops what the provider found.</summary>
        public virtual void Reset()
        {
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

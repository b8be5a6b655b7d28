using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Threading.Tasks;

namespace Lantedor.Media.Gateway.Source.Timeline
{
    /// <summary>
    /// Keeps a stream's timeline: for the range a client sets, fetches the events of every source
    /// (bookmarks, recorded sequences) and raises them as one update; fetches again when a source
    /// says its events changed. A null range stops the updates. A fetch for an older range is
    /// cancelled, and its result dropped, when the range changes.
    /// </summary>
    internal class TimelinePoller : Loggable
    {
        private readonly List<ITimelineSource> m_sources;
        private readonly object m_lock = new object();
        private IDateTimeRange m_range;
        private CancellationTokenSource m_fetch;

        public event EventHandler<TimelineEventsUpdateEventArgs> TimelineUpdate;

        public TimelinePoller(ITimelineSourceFactory sourceFactory)
        {
            m_sources = sourceFactory.CreateTimelineSources();
            foreach (var source in m_sources)
                source.SourceInvalidated += OnSourceInvalidated;
        }

        public void SetTimelineRange(IDateTimeRange range)
        {
            lock (m_lock)
            {
                m_range = range;
            }
            Refresh();
        }

        private void OnSourceInvalidated(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            IDateTimeRange range;
            CancellationTokenSource fetch;
            lock (m_lock)
            {
                m_fetch?.Cancel();
                m_fetch = null;
                range = m_range;
                if (range == null || IsDisposed)
                    return;
                fetch = m_fetch = new CancellationTokenSource();
            }
            TaskEx.FireAndForget(FetchAsync(range, fetch));
        }

        private async Task FetchAsync(IDateTimeRange range, CancellationTokenSource fetch)
        {
            var results = await Task.WhenAll(m_sources.Select(source => FetchSourceAsync(source, range, fetch.Token))).ConfigureAwait(false);
            lock (m_lock)
            {
                if (fetch.IsCancellationRequested || !ReferenceEquals(m_fetch, fetch))
                    return;
                m_fetch = null;
            }
            var events = results.SelectMany(r => r)
                .Where(e => e.EventTime + e.Duration >= range.StartTime && e.EventTime <= range.EndTime)
                .OrderBy(e => e.EventTime)
                .ToList();
            TimelineUpdate?.Invoke(this, new TimelineEventsUpdateEventArgs(new TimelineEventsUpdate(range, events)));
        }

        private async Task<IEnumerable<ITimelineEvent>> FetchSourceAsync(ITimelineSource source, IDateTimeRange range, CancellationToken token)
        {
            try
            {
                return await source.FetchAsync(range, token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // A failing source leaves its events out; the others still reach the client.
                Logger.TraceWarning(e, $"Timeline source {source} failed for {range}...");
                return Enumerable.Empty<ITimelineEvent>();
            }
        }

        protected override void OnDispose()
        {
            lock (m_lock)
            {
                m_fetch?.Cancel();
                m_range = null;
            }
            foreach (var source in m_sources)
            {
                source.SourceInvalidated -= OnSourceInvalidated;
                source.Dispose();
            }
            base.OnDispose();
        }
    }
}

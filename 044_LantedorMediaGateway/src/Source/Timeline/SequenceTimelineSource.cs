/*
 * Fetches playback sequences for a time range from a media player proxy by turning the proxy's
 * event-based reply into an awaitable result. FetchAsync attaches a temporary handler, asks the
 * proxy for the scope's range, and waits for a reply, a ten-second delay or cancellation,
 * detaching the handler on every path. Each allowed sequence becomes a SequenceEvent. A disposed
 * proxy, a timeout or a cancellation all give an empty list. The proxy's TimelineInvalidated is
 * forwarded as SourceInvalidated until OnDispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Events;

namespace Lantedor.Media.Gateway.Source.Timeline
{
    internal class SequenceTimelineSource : Loggable, ITimelineSource
    {
        private readonly MediaPlayerProxy m_proxy;
        public event EventHandler SourceInvalidated;

        public SequenceTimelineSource(MediaPlayerProxy proxy)
        {
            m_proxy = proxy;
            m_proxy.TimelineInvalidated += OnTimelineInvalidated;
        }

        protected override void OnDispose()
        {
            m_proxy.TimelineInvalidated -= OnTimelineInvalidated;
            base.OnDispose();
        }

        public override string ToString()
        {
            return GetType().Name;
        }

        public async Task<IEnumerable<ITimelineEvent>> FetchAsync(IDateTimeRange scope, CancellationToken token)
        {
            var events = new List<ITimelineEvent>();
            if (m_proxy.IsDisposed)
            {
                return events;
            }

            // The completion source bridges the proxy event to await, and TrySetResult ignores any
            // reply after the first.
            var sequenceList = new TaskCompletionSource<PlaybackSequenceListRetrievedEventArgs>();
            EventHandler<PlaybackSequenceListRetrievedEventArgs> handler = (o, e) =>
            {
                // Cancelled replies are skipped, so waiting continues until a real reply, the
                // delay or the token ends it.
                if (e.IsCancelled)
                {
                    return;
                }

                sequenceList.TrySetResult(e);
            };

            // The handler is attached before the range is set, so a reply raised during
            // SetTimeLineRange is not missed.
            m_proxy.PlaybackSequenceListRetrieved += handler;
            m_proxy.SetTimeLineRange(scope.StartTime, scope.EndTime);

            if (Logger.IsDebugEnabled)
            {
                Logger.TraceDebug($"Querying sequences for range {scope.ToString(true)}");
            }

            try
            {
                await Task.WhenAny(sequenceList.Task, Task.Delay(10000, token));
            }
            catch (TaskCanceledException)
            {
                return events;
            }
            finally
            {
                // Detaching in finally means a late reply can no longer reach this finished fetch.
                m_proxy.PlaybackSequenceListRetrieved -= handler;
            }

            // This is reached when the delay finished first, either after ten seconds or through
            // cancellation, and only the timeout case is logged.
            if (!sequenceList.Task.IsCompleted)
            {
                if (!token.IsCancellationRequested)
                {
                    Logger.TraceWarning("Could not fetch sequences in due time");
                }

                return events;
            }

            // Reading Result does not block here, because the task is known to be completed.
            events.AddRange(sequenceList.Task.Result.AllowedSequences.Select(ss => new SequenceEvent(new DateTimeRange(ss.StartTime, ss.EndTime))));

            if (Logger.IsInformationEnabled)
            {
                Logger.TraceInformation(new TraceEntry($"Received {events.Count} sequences under range {scope.ToString(true)}...").SetDetailedMessage(events.StringJoin(Environment.NewLine)));
            }

            return events;
        }

        private void OnTimelineInvalidated(object sender, EventArgs e)
        {
            SourceInvalidated.Raise(this, EventArgs.Empty);
        }
    }
}

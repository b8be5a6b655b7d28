/*
 * Relays media player events for one stream to a caller object whose receive methods are bound at
 * runtime through dynamic dispatch. SendAsync offers each content item to a chain of typed
 * senders. The first sender whose Try call yields a value invokes the matching receive method with
 * the stream id and a wrapped event, then records the event kind, time and detail. GetStatus reads
 * those records back as text, and a lock on the shared dictionary keeps sends and status reads
 * from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Events;
using Lantedor.Media.Diagnostics;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.Media.Gateway.Source.Timeline;
using Lantedor.Utils;

using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Controllers.Hubs
{
    /// <summary>
    /// An IEventSink that forwards media player events to SignalR.
    /// </summary>
    internal class SignalREventSink : Loggable, IEventSink
    {
        private readonly Guid m_streamId;
        /// <summary>
        /// Declared dynamic, so receive method names such as receivePlayerState are looked up only
        /// at call time; a missing or mismatched method fails at runtime rather than at compile
        /// time.
        /// </summary>
        private readonly dynamic m_caller;
        /// <summary>
        /// Holds only the latest send for each event kind, keyed by the names given to AddLogEntry,
        /// as a UTC time and a detail string; it also serves as the lock object for readers and
        /// writers.
        /// </summary>
        private readonly Dictionary<string, Tuple<DateTime, string>> m_lastEventSent = new Dictionary<string, Tuple<DateTime, string>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalREventSink"/> class.
        /// </summary>
        /// <param name="streamId">The stream identifier.</param>
        /// <param name="caller">The caller.</param>
        public SignalREventSink(Guid streamId, object caller) : base(streamId.ToString())
        {
            m_streamId = streamId;
            m_caller = caller;
        }

        /// <summary>
        /// Builds a header plus one "- time name: detail" line per recorded kind, for example
        /// "Buffering: 40" after a 40 percent progress send, then indents the block by tabCount;
        /// line order follows the dictionary's enumeration.
        /// </summary>
        public string GetStatus(int tabCount)
        {
            StringBuilder info = new StringBuilder($"SignalR last events:\r\n");

            lock (m_lastEventSent)
            {
                foreach (var tuple in m_lastEventSent)
                {
                    info.AppendLine("- {0} {1}: {2}", tuple.Value.Item1.ToLogTime(), tuple.Key, tuple.Value.Item2);
                }
            }
            return info.ToString().Tabify(tabCount);
        }

        /// <summary>
        /// Sends the specified content.
        /// </summary>
        /// <param name="content">The content.</param>
        public async Task SendAsync(StreamableContent content)
        {
            // The || chain short-circuits, so senders run in this order and stop at the first that
            // returns true; content matching several types is sent once, by the earliest sender.
            // If none matches, sent stays false and the assert receives the content type and
            // channel.
            bool sent = await SendPlayerState(content)
             || await SendsStreamingStatus(content)
             || await SendBufferingProgress(content)
             || await SendTimelineContent(content)
             || await SendErrorDetails(content)
             || await SendPlaySpeed(content);
            Logger.Assert(sent, $"Unknown streamable content: {content.ContentType} for channel {content.Channel}");
        }

        private async Task<bool> SendPlaySpeed(StreamableContent content)
        {
            var playSpeed = content.Try<PlaySpeed>();
            if (playSpeed == null)
            {
                return false;
            }
            Logger.Info?.Trace("update play speed ({0})", playSpeed);
            await m_caller.receivePlaySpeedChange(m_streamId, new SignalREvent.PlaySpeedChange(playSpeed.RealSpeedValue));
            // The entry is recorded only after the await returns, so a send that throws leaves the
            // previous entry for this kind unchanged; the same holds in every sender.
            AddLogEntry("PlaySpeed", playSpeed.RealSpeedValue.ToString());
            return true;
        }

        private async Task<bool> SendBufferingProgress(StreamableContent content)
        {
            var bufferingProgress = content.Try<BufferingProgressChangedEventArgs>();
            if (bufferingProgress == null)
            {
                return false;
            }
            Logger.Performance?.Trace("buffering ({0})", bufferingProgress);
            await m_caller.receiveBufferingProgress(m_streamId, new SignalREvent.BufferingProgress(bufferingProgress.BufferingProgressPercentage));
            AddLogEntry("Buffering", bufferingProgress.BufferingProgressPercentage.ToString());
            return true;
        }

        private async Task<bool> SendErrorDetails(StreamableContent content)
        {
            var errorDetails = content.Try<ErrorDetails>();
            if (errorDetails == null)
            {
                return false;
            }
            Logger.Info?.Trace("error ({0})", errorDetails);
            await m_caller.receiveErrorDetails(m_streamId, new SignalREvent.ErrorDetails(errorDetails));
            AddLogEntry("Error", errorDetails.ToString());
            return true;
        }

        private async Task<bool> SendsStreamingStatus(StreamableContent content)
        {
            var streamingStatus = content.Try<StreamingConnectionStatusChangeEventArgs>();
            if (streamingStatus == null)
            {
                return false;
            }
            Logger.Debug?.Trace("streaming status ({0})", streamingStatus);
            await m_caller.receiveStreamingConnectionStatus(m_streamId, new SignalREvent.StreamingStatus(streamingStatus.Status));
            AddLogEntry("StreamingStatus", streamingStatus.Status.ToString());
            return true;
        }

        private async Task<bool> SendPlayerState(StreamableContent content)
        {
            // Requests the nullable PlayerState so the enum result can be tested against null like
            // the reference-type results in the other senders.
            var playerState = content.Try<PlayerState?>();
            if (playerState == null)
            {
                return false;
            }
            Logger.Debug?.Trace("player state ({0})", playerState.Value);
            await m_caller.receivePlayerState(m_streamId, new SignalREvent.PlayerState(playerState.Value));
            AddLogEntry("PlayerState", playerState.Value.ToString());
            return true;
        }

        private async Task<bool> SendTimelineContent(StreamableContent content)
        {
            var timelineContent = content.Try<TimelineEventsUpdate>();
            if (timelineContent == null)
            {
                return false;
            }
            Logger.Debug?.Trace("timeline update ({0})", timelineContent);
            await m_caller.receiveTimelineContent(m_streamId, new SignalREvent.TimelineContentUpdate(timelineContent));
            // Summarises the update as its range and event count instead of the full event list.
            AddLogEntry("TimelineContent", $"{timelineContent.Range} ({timelineContent.Events.Count} event(s))");
            return true;
        }

        private void AddLogEntry(string eventName, string detail)
        {
            lock (m_lastEventSent)
            {
                // Overwrites any earlier entry with the same name, so the dictionary holds at most
                // one entry per event kind.
                m_lastEventSent[eventName] = new Tuple<DateTime, string>(DateTime.UtcNow, detail);
            }
        }
    }
}

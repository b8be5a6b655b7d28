using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lantedor.Media.Diagnostics;
using Lantedor.Media.Events;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Controllers.Streaming;
using Lantedor.Media.Gateway.Source.Streaming;
using Lantedor.Media.Gateway.Source.Timeline;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Media.Gateway.Controllers.Hubs
{
    /// <summary>
    /// Class to list allowed SignalR events,
    /// to be used by the client to determine how to
    /// handle each event.
    /// </summary>
    public class SignalREvent
    {
        /// <summary>
        /// Information about a segment
        /// </summary>
        public class SegmentInfo
        {
            /// <summary>
            /// True if the received info as to do with a print
            /// event instead of a segment
            /// </summary>
            public bool IsInit { get; set; }

            /// <summary>
            /// The total number of seconds since 1601.
            /// </summary>
            public double TotalSeconds { get; set; }

            /// <summary>
            /// The frame time.
            /// </summary>
            public DateTime FrameTime { get; set; }

            /// <summary>
            /// The sequence id
            /// </summary>
            public int SequenceId { get; set; }

            /// <summary>
            /// The base decode time.
            /// </summary>
            public ulong BaseDecodeTime { get; set; }

            /// <summary>
            /// The timimg information from tfdt (time since timebase)
            /// </summary>
            public ulong MediaTime { get; set; }

            /// <summary>
            /// True if the segment is entirely hidden
            /// </summary>
            public bool IsFrameHidden { get; set; }

            /// <summary>
            /// True if this video segment started with a keyframe
            /// </summary>
            public bool IsKeyFrame { get; set; }

            /// <summary>
            /// ID of the segment
            /// </summary>
            public uint Id { get; set; }

            /// <summary>
            /// Actual segment generation (1,2 or 3)
            /// </summary>
            public int Generation { get; set; }
        }

        /// <summary>
        /// Player state of the Gateway
        /// </summary>
        public class PlayerState
        {
            /// <summary>
            /// Externally visible state representation
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Internal state representation. 
            /// </summary>
            public int State { get; set; }

            /// <summary>
            /// Parameterless constructor
            /// </summary>
            public PlayerState()
            {
            }

            /// <summary>
            /// Create a player state from a PlayerState
            /// </summary>
            /// <param name="state">the player state</param>
            public PlayerState(Lantedor.Media.Events.PlayerState state)
            {
                State = (int)state;
                // The player state passes through VideoStateConverter before its enumeration
                // attribute is read, so the localized Value comes from the converted enum while
                // State keeps the raw player state number. Both fields can therefore name
                // different enum members, and the client should switch on State.
                int resourceId = ((Enum)VideoStateConverter.Convert(state.GetType(), state)).GetEnumerationAttribute().ResourceId;
                // Value is text in the server's current language and changes with it; clients must
                // not compare against it.
                Value = TLanguage.GetString(resourceId);
            }
        }

        /// <summary>
        /// Streaming State of the Gateway
        /// </summary>
        public class StreamingStatus
        {
            /// <summary>
            /// Externally visible state representation. 
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Internal state representation. 
            /// </summary>
            public int State { get; set; }

            /// <summary>
            /// Parameterless constructor
            /// </summary>
            public StreamingStatus()
            {
            }

            /// <summary>
            /// Create a streaming status from a StreamingConnectionStatus
            /// </summary>
            /// <param name="state">the connection state</param>
            public StreamingStatus(StreamingConnectionStatus state)
            {
                State = (int)state;
                // Unlike PlayerState there is no conversion step; the resource id is read straight
                // from the StreamingConnectionStatus member, so each member needs an enumeration
                // attribute with a resource id.
                int resourceId = ((Enum)state).GetEnumerationAttribute().ResourceId;
                // As with PlayerState, Value is for display only and State carries the number to
                // compare.
                Value = TLanguage.GetString(resourceId);
            }
        }

        /// <summary>
        /// The buffering progress
        /// </summary>
        public class BufferingProgress
        {
            /// <summary>
            /// Ranging from 0 to 100
            /// </summary>
            public int Value { get; set; }

            /// <summary>
            /// Parameterless constructor 
            /// </summary>
            public BufferingProgress()
            {
            }

            /// <summary>
            /// Create a progress State
            /// </summary>
            /// <param name="progressPrecentage">percentage</param>
            public BufferingProgress(int progressPrecentage)
            {
                // The percentage is stored without clamping; keeping it within 0 to 100 is up to
                // the caller.
                Value = progressPrecentage;
            }
        }

        /// <summary>
        /// Error detail of the Gateway
        /// </summary>
        public class ErrorDetails
        {
            /// <summary>
            /// Description of the error
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Error code value.
            /// </summary>
            public int ErrorCode { get; set; }

            /// <summary>
            /// Parameterless constructor
            /// </summary>
            public ErrorDetails()
            {
            }

            /// <summary>
            /// Create an ErrorDetails from the player's error details
            /// </summary>
            /// <param name="ea">the error details</param>
            public ErrorDetails(Lantedor.Media.Events.ErrorDetails ea)
            {
                // A non-null Details string from the player wins over the localized text for the
                // code, so an empty string is sent as it is and does not fall back to the
                // resource.
                Value = ea.Details
                    ?? TLanguage.GetString(((Enum)ea.Code).GetEnumerationAttribute().ResourceId);
                // ErrorCode is always the numeric code, even when Value holds free-form details,
                // so clients should branch on ErrorCode.
                ErrorCode = (int)ea.Code;
            }
        }

        /// <summary>
        /// The play speed state
        /// </summary>
        public class PlaySpeedChange
        {
            /// <summary>
            /// Signed representation fo the play speed
            /// </summary>
            public double Value { get; set; }

            /// <summary>
            /// Parameterless constructor
            /// </summary>
            public PlaySpeedChange()
            {
            }

            /// <summary>
            /// Create a PlaySpeedChange from a play speed value
            /// </summary>
            /// <param name="playSpeed">The play speed value</param>
            public PlaySpeedChange(double playSpeed)
            {
                // The sign carries the direction, so a negative value means reverse playback, and
                // the value is stored as given.
                Value = playSpeed;
            }
        }

        /// <summary>
        /// The timeline content update.
        /// </summary>
        public class TimelineContentUpdate
        {
            /// <summary>
            /// Gets or sets the coverage that was evaluated for the positioned camera
            /// </summary>
            public SerializableDateTimeSpan Coverage { get; set; }

            /// <summary>
            /// Gets or sets the events within the coverage period
            /// </summary>
            public List<TimelineEvent> Events { get; set; }

            /// <summary>
            /// Parameterless constructor
            /// </summary>
            public TimelineContentUpdate()
            {
            }

            /// <summary>
            /// Creates a new <see cref="TimelineContentUpdate"/>
            /// </summary>
            /// <param name="update">The timeline update to encapsulate</param>
            public TimelineContentUpdate(TimelineEventsUpdate update)
            {
                // Coverage is copied field by field from the update range so the payload carries
                // only its start and end times.
                Coverage = new SerializableDateTimeSpan
                    { Start = update.Range.StartTime, End = update.Range.EndTime };
                // ToList evaluates every event right away, so an exception from
                // CreateTimelineEvent is thrown from this constructor and not later during
                // serialization. Events keep the order in which the update yields them.
                Events = update.Events.Select(this.CreateTimelineEvent).ToList();
            }

            /// <summary>
            /// This builds one wire event per timeline event and picks the kind from the runtime
            /// type of the event.
            /// </summary>
            private TimelineEvent CreateTimelineEvent(ITimelineEvent timelineEvent)
            {
                switch (timelineEvent)
                {
                    case SequenceEvent _:
                        // Duration is the sequence range length in seconds, so a sequence spanning
                        // 10:00:00 to 10:02:30 is sent with Duration 150. Bookmarks leave Duration
                        // null and sequences leave Details null, so the client has to check Kind
                        // before reading either field.
                        return new TimelineEvent(TimelineEventKind.RecordingSequence, timelineEvent.EventTime) { Duration = ((SequenceEvent)timelineEvent).Range.SpanBetweenBoundaries.TotalSeconds };
                    case BookmarkEvent _:
                        // Details is copied as given and may be null; unlike ErrorDetails there is
                        // no fallback to localized text here.
                        return new TimelineEvent(TimelineEventKind.Bookmark, timelineEvent.EventTime) { Details = ((BookmarkEvent)timelineEvent).Details };
                    default:
                        // Only sequence and bookmark events can be sent; any other ITimelineEvent
                        // throws, and because the conversion runs inside the Select in the
                        // constructor, one unknown event fails the whole TimelineContentUpdate
                        // rather than being dropped.
                        throw new ArgumentException($"timelineEvent unknown {timelineEvent.GetType().Name}", nameof(timelineEvent));
                }
            }
        }

        /// <summary>
        /// An event that serves as a marker or annotation within a recording
        /// </summary>
        public class TimelineEvent
        {
            /// <summary>
            /// Gets or sets the kind of timeline event in backward JS enum format
            /// </summary>
            public TimelineEventKind Kind { get; set; }

            /// <summary>
            /// Gets or sets the time the event happened
            /// </summary>
            public DateTime EventTime { get; set; }
           
            /// <summary>
            /// Gets or sets the event duration
            /// </summary>
            public double? Duration { get; set; }

            /// <summary>
            /// Gets or sets details about the event
            /// </summary>
            public string Details { get; set; }

            /// <summary>
            /// Constructs a new <see cref="TimelineEvent"/>
            /// </summary>
            /// <param name="kind">The kind of timeline event</param>
            /// <param name="eventTime">The time of the timeline event</param>
            public TimelineEvent(TimelineEventKind kind, DateTime eventTime)
            {
                // Kind is serialized with its enum value, so RecordingSequence is 0 and Bookmark
                // is 1. Reordering or inserting members changes what clients receive.
                Kind = kind;
                EventTime = eventTime;
            }
        }

        /// <summary>
        /// The timeline event kind (may be used in API)
        /// </summary>
        public enum TimelineEventKind
        {
            /// <summary>
            /// An event describing a video recording sequence
            /// </summary>
            RecordingSequence,
            /// <summary>
            /// An event describing a bookmark within a recording
            /// </summary>
            Bookmark
        }

        /// <summary>
        /// Export progress information
        /// </summary>
        public class ExportProgress
        {
            /// <summary>
            /// Export status. When this value is different from 0(Running), it indicates that export has been completed(either an error or success).
            /// </summary>
            public ExportStatus Status { get; set; }

            /// <summary>
            /// Progress of the export from 0 to 1
            /// </summary>
            public float Progress { get; set; }

            /// <summary>
            /// Parameterless constructor
            /// </summary>
            public ExportProgress()
            {
            }
        }

        /// <summary>
        /// Export status
        /// </summary>
        public enum ExportStatus
        {
            /// <summary>
            /// Still running...
            /// </summary>
            Running,

            /// <summary>
            /// Successful export.
            /// </summary>
            Success,

            /// <summary>
            /// No video error
            /// </summary>
            NoVideoError,

            /// <summary>
            /// Encrypted
            /// </summary>
            EncryptedError,

            /// <summary>
            /// Codec not supported
            /// </summary>
            CodecNotSupportedError,

            /// <summary>
            /// Camera not found
            /// </summary>
            CameraNotFoundError,

            /// <summary>
            /// Too many connections.
            /// </summary>
            TooManyConnectionsError,

            /// <summary>
            /// User has insufficient privileges.
            /// </summary>
            InsufficientPrivilegeError,

            /// <summary>
            /// Unknown error
            /// </summary>
            UnknownError,

            /// <summary>
            /// User cancelled the request
            /// </summary>
            Cancelled,

            /// <summary>
            /// Server overloaded.
            /// </summary>
            TooManyConcurrentRequestsError,

            /// <summary>
            /// The request has been throttled (user isn't allowed to have more than n requests at once)
            /// </summary>
            RequestIsThrottled
        }
    }
}

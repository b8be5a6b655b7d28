// Part of the media engine stand-in (see MediaPlayerProxy.cs): the player's states and events.
using System;
using Lantedor.Memory;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Media.Events
{
    public enum PlayerState
    {
        Stopped = 0,
        Initializing,
        Buffering,
        Playing,
        Paused,
        EndReached,
        BeginReached,
        NoVideo,
        InsufficientPrivilege,
        MissingCertificate,
        EncryptionFailed,
        UnhandledError,
        // Named by 054.
        Closed = 1000,
        Closing,
        Debug,
        EndOfStream,
        Error,
        Finished,
        NoData,
        NoMoreData,
        PlaybackReachedBegin,
        PlaybackReachedEnd,
        Stalled,
        Waiting,
    }

    public static class PlayerStateExtensions
    {
        /// <summary>True for the states in which no frame will come; with <paramref name="includeErrors"/>, the error states too.</summary>
        public static bool IsPlaybackImpossible(this PlayerState state, bool includeErrors)
        {
            switch (state)
            {
                case PlayerState.NoVideo:
                case PlayerState.InsufficientPrivilege:
                    return true;
                case PlayerState.MissingCertificate:
                case PlayerState.EncryptionFailed:
                case PlayerState.UnhandledError:
                    return includeErrors;
                default:
                    return false;
            }
        }
    }

    public enum ErrorCode
    {
        NoError = 0,
        StreamNotFound,
        ConnectionFailed,
        UnsupportedEncoding,
        Error,
        // Named by 054.
        FilterNotFound,
        GatewayProxyGatewayError,
    }

    /// <summary>Why the player failed: a code and, when the player has one, a text of its own.</summary>
    public class ErrorDetails
    {
        public ErrorDetails(ErrorCode code, string details)
        {
            Code = code;
            Details = details;
        }

        public ErrorCode Code { get; }

        public string Details { get; }

        public override string ToString() => Code + (Details == null ? string.Empty : ": " + Details);
    }

    /// <summary>The state of the player's connection to the camera's stream, each by its translated string (as a viewer shows it).</summary>
    public enum StreamingConnectionStatus
    {
        [Lantedor.Synergis.Common.Enumerations.Enumeration(13011)] Disconnected = 0,
        [Lantedor.Synergis.Common.Enumerations.Enumeration(13012)] Connecting,
        [Lantedor.Synergis.Common.Enumerations.Enumeration(13013)] Connected,
        [Lantedor.Synergis.Common.Enumerations.Enumeration(13014)] Blocked,
        // Named by 054.
        Idle = 1000,
        // 1001 and 1002 stood for two names 054 calls as methods (see StreamingStatusExtensions).
        StatusRequestReceived = 1003,
        VideoBlocked,
    }

    /// <summary>What a player's states mean to a viewer (054's video viewer asks).</summary>
    public static class StreamingStatusExtensions
    {
        /// <summary>The connection is being made.</summary>
        public static bool IsStatusInProgress(this StreamingConnectionStatus status)
        {
            return status == StreamingConnectionStatus.Connecting;
        }

        /// <summary>The stream is refused: no waiting brings the video.</summary>
        public static bool IsImpossibleToPlay(this StreamingConnectionStatus status)
        {
            return status == StreamingConnectionStatus.Blocked || status == StreamingConnectionStatus.VideoBlocked;
        }

        /// <summary>The player shows pictures: playing, paused, or stopped at either end.</summary>
        public static bool IsPlayable(this PlayerState state)
        {
            return state == PlayerState.Playing || state == PlayerState.Paused || state == PlayerState.EndReached || state == PlayerState.BeginReached;
        }
    }

    public enum FrameKind
    {
        Unknown = 0,
        I,
        P,
        B,
        T,
        Audio,
        Metadata,
    }

    public class FrameReceivedEventArgs : EventArgs
    {
        public FrameReceivedEventArgs(IReferencableData data, FrameKind frameKind, DateTime frameTime)
        {
            Data = data;
            FrameKind = frameKind;
            FrameTime = frameTime;
        }

        /// <summary>The frame as the player's pipeline gives it (RTP packets or an encoded frame).</summary>
        public IReferencableData Data { get; }
        public FrameKind FrameKind { get; }
        public DateTime FrameTime { get; }
        /// <summary>The generation of the stream the frame belongs to (null: the stand-in's players start none).</summary>
        public Lantedor.VideoSurveillance.Common.Definitions.Generation Generation { get; set; }
    }

    public class SdpChangeEventArgs : EventArgs
    {
        public SdpChangeEventArgs(Lantedor.Net.Streaming.Sdp.SessionDescriptor sessionDescriptor)
        {
            SessionDescriptor = sessionDescriptor;
        }

        public Lantedor.Net.Streaming.Sdp.SessionDescriptor SessionDescriptor { get; }
    }

    public class PlayerStateChangedEventArgs : EventArgs
    {
        public PlayerStateChangedEventArgs(PlayerState previous, PlayerState state)
        {
            Previous = previous;
            State = state;
        }

        public PlayerState Previous { get; }
        public PlayerState State { get; }
    }

    public class StreamingConnectionStatusChangeEventArgs : EventArgs
    {
        public StreamingConnectionStatusChangeEventArgs(StreamingConnectionStatus status)
        {
            Status = status;
        }

        public StreamingConnectionStatus Status { get; }
    }

    public class PlaySpeedChangeEventArgs : EventArgs
    {
        public PlaySpeedChangeEventArgs(PlaySpeed speed)
        {
            Speed = speed;
        }

        public PlaySpeed Speed { get; }
    }

    public class BufferingProgressChangedEventArgs : EventArgs
    {
        public BufferingProgressChangedEventArgs(int percentage)
        {
            BufferingProgressPercentage = percentage;
        }

        public int BufferingProgressPercentage { get; }
    }

    public class PlaybackSequenceListRetrievedEventArgs : EventArgs
    {
        public PlaybackSequenceListRetrievedEventArgs(System.Collections.Generic.IList<Lantedor.IDateTimeRange> allowedSequences, bool isCancelled)
        {
            AllowedSequences = allowedSequences;
            IsCancelled = isCancelled;
        }

        public System.Collections.Generic.IList<Lantedor.IDateTimeRange> AllowedSequences { get; }
        public bool IsCancelled { get; }
    }
}

namespace Lantedor.Media.Diagnostics
{
    using Lantedor.Media.Events;
    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>What a viewer shows of a player's state, each by its translated string.</summary>
    public enum VideoState
    {
        [Enumeration(13001)] Stopped,
        [Enumeration(13002)] Loading,
        [Enumeration(13003)] Playing,
        [Enumeration(13004)] Paused,
        [Enumeration(13005)] EndOfVideo,
        [Enumeration(13006)] NoVideo,
        [Enumeration(13007)] InsufficientPrivilege,
        [Enumeration(13008)] CannotDecrypt,
        [Enumeration(13009)] Error,
    }

    /// <summary>Turns a player's state into what a viewer shows of it.</summary>
    public static class VideoStateConverter
    {
        /// <summary>The <see cref="VideoState"/> of a <see cref="PlayerState"/>; any other value as it is.</summary>
        public static object Convert(Type type, object value)
        {
            if (type != typeof(PlayerState))
                return value;
            switch ((PlayerState)value)
            {
                case PlayerState.Initializing:
                case PlayerState.Buffering: return VideoState.Loading;
                case PlayerState.Playing: return VideoState.Playing;
                case PlayerState.Paused: return VideoState.Paused;
                case PlayerState.EndReached:
                case PlayerState.BeginReached: return VideoState.EndOfVideo;
                case PlayerState.NoVideo: return VideoState.NoVideo;
                case PlayerState.InsufficientPrivilege: return VideoState.InsufficientPrivilege;
                case PlayerState.MissingCertificate:
                case PlayerState.EncryptionFailed: return VideoState.CannotDecrypt;
                case PlayerState.UnhandledError: return VideoState.Error;
                default: return VideoState.Stopped;
            }
        }
    }
}

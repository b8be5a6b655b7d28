// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum VideoState
    {
        BeginReached,
        Closed,
        Closing,
        Connecting,
        Disconnected,
        Disconnecting,
        End,
        EndReached,
        Exit,
        Forward,
        Invalid,
        Live,
        LiveAndTailPaused,
        Loading,
        NoSignal,
        None,
        NotInitialized,
        NotStarted,
        Paused,
        Play,
        Playback,
        PlaybackModeFrozen,
        Playing,
        PlayingForward,
        PlayingReverse,
        ReadyToPlay,
        Resetting,
        Reverse,
        Rewind,
        Rewinding,
        SeeFrame,
        Started,
        Still,
        Stopped,
        WaitForTime,
        WaitingForRecordedVideo,
        Zero,
        // The media engine's viewer states (Lantedor.Media.Diagnostics.VideoState) the others do not name, by the
        // same names: 054's viewer takes the engine's state by its name.
        EndOfVideo,
        NoVideo,
        InsufficientPrivilege,
        CannotDecrypt,
        Error,
    }
}

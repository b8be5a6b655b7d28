using UnitDriverCommon;

namespace ONVIFProfileG.Playback
{
    /// <summary>
    /// The parameters a playback command carries: the search session, its time range, the track
    /// (the channel name a sequence report gave) and the custom RTSP request header.
    /// </summary>
    public static class ParameterAndTypesDefinition
    {
        public const ParameterType SessionIDParameterType = ParameterType.SessionId;
        public const ParameterType RecordingTimeRangeStart = ParameterType.PlaybackStartTime;
        public const ParameterType RecordingTimeRangeEnd = ParameterType.PlaybackEndTime;
        public const ParameterType RecordingTrackIdParameterType = ParameterType.VIDEO_CHANNEL_NAME;
        public const ParameterType CustomRequestHeaderParameterType = ParameterType.UnitPlayback_RTSPCustomRequestHeader;
    }
}

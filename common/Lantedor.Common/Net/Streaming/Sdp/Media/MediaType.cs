namespace Lantedor.Net.Streaming.Sdp.Media
{
    /// <summary>The media of an SDP "m=" line.</summary>
    public enum MediaType
    {
        Unknown,
        Audio,
        Video,
        Text,
        Application,
        Message
    }
}

// Written from its caller in 054 (the event extender shows the picture a video analytics event carries as the
// event's snapshot).
namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>An event a camera's video analytics raised, with the picture it was raised on.</summary>
    public class VideoAnalyticsEvent : Event
    {
        /// <summary>The picture (an encoded image), or null when the event carries none.</summary>
        public byte[] Image { get; set; }
    }
}

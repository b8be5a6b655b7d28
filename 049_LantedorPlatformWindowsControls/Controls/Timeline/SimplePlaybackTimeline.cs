// Written from its callers in 054 (the simple tile controls): the playback timeline in its simple form.
namespace Lantedor.Platform.Windows.Controls.Timeline
{
    public class SimplePlaybackTimeline : PlaybackTimeline
    {
    }
}

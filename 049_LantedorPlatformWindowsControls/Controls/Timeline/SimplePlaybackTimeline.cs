// Written from its callers in 054 (the simple tile controls): the playback timeline in its simple form.
namespace Lantedor.Platform.Windows.Controls.Timeline
{
    public class SimplePlaybackTimeline : PlaybackTimeline
    {
        /// <summary>Fits the timeline's height to what it shows.</summary>
        public void RefreshHeight()
        {
            InvalidateMeasure();
        }
    }
}

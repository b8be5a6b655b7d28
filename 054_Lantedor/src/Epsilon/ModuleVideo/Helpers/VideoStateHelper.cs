using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleVideo.Helpers
{
    public static class VideoStateHelper
    {
        /// <summary>
        /// True if the video content state is a started state.
        /// </summary>
        /// <param name="state">The video state</param>        
        /// <returns>true or false</returns>
        public static bool IsVideoStarted(VideoState state)
        {
            // Only these three states count as started; Still, Stopped, waiting and end states do
            // not.
            return state == VideoState.PlayingForward ||
                   state == VideoState.Paused ||
                   state == VideoState.PlayingReverse;
        }
    }
}

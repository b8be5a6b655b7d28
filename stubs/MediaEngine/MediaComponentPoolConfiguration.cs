// Stand-in for the media engine (see MediaPlayerProxy.cs): the limits of the engine's pool of media processes, which
// the video module lowers in the server administration application. The stand-in plays in process: it keeps the
// limits and starts no process.
namespace Lantedor.Media
{
    public class MediaComponentPoolConfiguration
    {
        /// <summary>The configuration the engine's players use.</summary>
        public static MediaComponentPoolConfiguration Default { get; } = new MediaComponentPoolConfiguration();

        /// <summary>The fewest media processes kept running.</summary>
        public int MinimumProcessCount { get; set; }

        /// <summary>The most media processes run at once.</summary>
        public int MaximumProcessCount { get; set; }

        /// <summary>The fewest idle media processes kept ready.</summary>
        public int MinimumAvailableProcessCount { get; set; }
    }
}

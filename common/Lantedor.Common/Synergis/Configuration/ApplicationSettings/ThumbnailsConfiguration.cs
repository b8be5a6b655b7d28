// Written from its caller in 054 (the thumbnail service reads its settings from the client's configuration): the
// thumbnail settings of a client application. Unset, each holds the value the service itself starts from.
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    public class ThumbnailsConfiguration
    {
        /// <summary>The folder of the thumbnail cache (empty: the service's own).</summary>
        public string CacheFolder { get; set; } = string.Empty;

        public int CleanInterval { get; set; } = 30;

        public bool ClearCache { get; set; } = true;

        public bool DisableOptimization { get; set; }

        /// <summary>How old, in minutes, a cached thumbnail may get (one week).</summary>
        public int MaxCacheAging { get; set; } = 7 * 24 * 60;

        public int MaxCacheSize { get; set; } = 1000;

        /// <summary>How long, in milliseconds, a thumbnail query may take.</summary>
        public int Timeout { get; set; } = 15000;

        public bool UseLocalCache { get; set; } = true;

        /// <summary>The width of the thumbnails, in pixels.</summary>
        public int Width { get; set; } = 320;

        public int UpdateAllInterval { get; set; }

        /// <summary>Whether the monitoring tasks show event thumbnails (054's event extender).</summary>
        public bool SupportsMonitoring { get; set; } = true;
    }
}

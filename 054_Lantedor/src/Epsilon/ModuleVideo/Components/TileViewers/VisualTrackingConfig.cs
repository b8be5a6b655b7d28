using Lantedor.Configuration;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Per-tile and global caps on tailing pre-loads. A value of 0 or less in either one disables
    /// pre-loading.
    /// </summary>
    [ConfigurationClass(DefaultName = "visualTracking")]
    public class VisualTrackingConfig
    {
        /// <summary>
        /// Gets the maximum prepare video per tile.
        /// </summary>
        [ConfigurationProperty(Name = "maxPrepareVideoPerTile", DefaultValue = 5)]
        public int MaxPrepareVideoPerTile { get; set; }

        /// <summary>
        /// Gets the maximum prepare video for total.
        /// </summary>
        [ConfigurationProperty(Name = "maxPrepareVideoTotal", DefaultValue = 10)]
        public int MaxPrepareVideoTotal { get; set; }
    }
}

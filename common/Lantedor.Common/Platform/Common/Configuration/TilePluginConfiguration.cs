// Written from its callers in 048 (Tile) and 054.
namespace Lantedor.Platform.Common.Configuration
{
    /// <summary>How tile viewers run.</summary>
    public class TilePluginConfiguration
    {
        private static readonly TilePluginConfiguration s_current = new TilePluginConfiguration();

        public static TilePluginConfiguration Current { get { return s_current; } }

        /// <summary>Gets or sets whether viewers may draw from a process of their own (off: they run in the tile's).</summary>
        public bool IsExternalProcessEnabled { get; set; }
    }
}

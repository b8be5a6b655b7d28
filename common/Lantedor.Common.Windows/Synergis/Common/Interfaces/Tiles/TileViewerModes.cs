// Written from its callers in 048 (Tile.GetPlugins).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>Which of a tile's viewers to list: the normal ones, the standalone ones, or all.</summary>
    [Flags]
    public enum TileViewerModes
    {
        Normal = 1,
        Standalone = 2,
        All = Normal | Standalone,
    }
}

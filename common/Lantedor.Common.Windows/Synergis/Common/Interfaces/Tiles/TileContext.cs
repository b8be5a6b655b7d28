// Written from its callers in 048 (Tile): what a tile's plug-ins and their hosts share.
using System.Windows;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The context of one tile shared by its plug-ins: the size the tile was last drawn at.</summary>
    public class TileContext
    {
        public Size RenderSize { get; set; }
    }
}

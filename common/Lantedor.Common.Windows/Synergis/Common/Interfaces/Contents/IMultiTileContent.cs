// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>A content group whose contents are shown one a tile.</summary>
    public interface IMultiTileContent : Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup
    {
    }
}

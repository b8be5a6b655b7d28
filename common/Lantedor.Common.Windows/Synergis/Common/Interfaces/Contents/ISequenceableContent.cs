// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>A content group that can be played as a sequence (one content after the other).</summary>
    public interface ISequenceableContent : Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup
    {
    }
}

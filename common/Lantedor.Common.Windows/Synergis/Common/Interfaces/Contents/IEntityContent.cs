// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>A content that shows one entity.</summary>
    public interface IEntityContent : Lantedor.Synergis.Common.Interfaces.Tiles.ITileContent, IContent
    {
        Guid EntityGuid { get; }
    }
}

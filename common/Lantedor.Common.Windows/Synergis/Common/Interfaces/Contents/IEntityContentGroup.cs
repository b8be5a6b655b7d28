// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>A content group built for one entity.</summary>
    public interface IEntityContentGroup : Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup
    {
        Guid EntityGuid { get; }
    }
}

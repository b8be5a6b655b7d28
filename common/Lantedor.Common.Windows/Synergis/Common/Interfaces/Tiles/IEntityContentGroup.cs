// Written from its callers in 048 (Tile, TileLayout) and the contents of 039, 043 and 054.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A content group built for one entity.</summary>
    public interface IEntityContentGroup : ITileContentGroup
    {
        Guid EntityGuid { get; }

        /// <summary>The fields the group was built from, or null.</summary>
        Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection Fields { get; }
    }
}

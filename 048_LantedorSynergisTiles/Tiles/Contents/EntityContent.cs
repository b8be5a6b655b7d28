// Written from its callers in 048 (TileLayout) and the contents of 039 and 054 that derive from it.
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>A content that shows one entity; it needs the entity loaded ahead.</summary>
    public abstract class EntityContent : TileContent, IEntityContent
    {
        public Guid EntityGuid { get; set; }

        public override ICollection<PrefetchQueryData> Prefetch()
        {
            return new List<PrefetchQueryData> { new PrefetchQueryData(EntityGuid, ValidFlags.Entity) };
        }
    }
}

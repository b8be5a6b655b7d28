// Written from its callers in 048 (TileLayout) and the content builders of 039 and 054.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>The contents built for one entity, shown together in a tile.</summary>
    public class EntityContentGroup : TileContentGroup, IEntityContentGroup
    {
        public EntityContentGroup(Guid entityGuid, IEnumerable<ITileContent> contents)
            : base(contents)
        {
            EntityGuid = entityGuid;
        }

        public Guid EntityGuid { get; private set; }
    }
}

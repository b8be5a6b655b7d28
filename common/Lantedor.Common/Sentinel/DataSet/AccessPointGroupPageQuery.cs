// Written from its callers: 039's people-counting map viewer, which asks for the access point groups linked to an
// area.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>A page of access point groups linked to the given entities (of the link type).</summary>
    public class AccessPointGroupPageQuery : EntityPageQuery
    {
        public AccessPointGroupPageQuery(EntityType linkType)
        {
            LinkType = linkType;
            EntityTypes.Add(EntityType.AccessPointGroup);
        }

        /// <summary>The type of the entities the groups are linked to (an area).</summary>
        public EntityType LinkType { get; private set; }

        /// <summary>The entities the groups are linked to; empty for any.</summary>
        public List<Guid> Links { get; set; } = new List<Guid>();
    }
}

// Written from its callers in 054 (the archive transfer's offline recipients) and 039 (the unit swap): an entity
// asked for by id, with its type and the data groups to load.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class EntityGuidQueryData : EntityGuidQuery.Entry
    {
        public EntityGuidQueryData(Guid entityGuid, EntityType entityType, ValidFlags flags)
        {
            EntityGuid = entityGuid;
            EntityType = entityType;
            Flags = flags;
        }
    }
}

// Written from its callers (040's access report): the entity query of a kind.
using System;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;

namespace Lantedor.Sentinel.Common.DataSet
{
    public static class QueryBuilder
    {
        public static EntityQuery.EntityQuery Build(EntityQueryType type)
        {
            switch (type)
            {
                case EntityQueryType.SynergisBusinessObjectId:
                    return new EntityGuidQuery();
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}

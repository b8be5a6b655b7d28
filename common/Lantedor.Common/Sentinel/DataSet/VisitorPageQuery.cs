// Written from its callers: 040's status and management reports, which page through the visitors that match
// their filters.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>A page of visitors matching the query's criteria.</summary>
    public class VisitorPageQuery : EntityPageQuery
    {
        public VisitorPageQuery()
        {
            EntityTypes.Add(EntityType.Visitor);
        }
    }
}

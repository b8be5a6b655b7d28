// Written from its callers: 040's status and management reports, which page through the cardholders that match
// their filters.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>A page of cardholders matching the query's criteria.</summary>
    public class CardholderPageQuery : EntityPageQuery
    {
        public CardholderPageQuery()
        {
            EntityTypes.Add(EntityType.Cardholder);
        }
    }
}

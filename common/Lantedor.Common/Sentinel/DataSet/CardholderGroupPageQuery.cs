// Written from its callers: 039's cardholder search, which pages through cardholder groups (or visitor groups).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>A page of cardholder groups matching the query's criteria.</summary>
    public class CardholderGroupPageQuery : EntityPageQuery
    {
        public CardholderGroupPageQuery()
        {
            EntityTypes.Add(EntityType.CardholderGroup);
        }

        /// <summary>True for the visitor groups only, false for the cardholder groups only; null for both.</summary>
        public bool? VisitorGroupsOnly { get; set; }
    }
}

// Written from its callers: 040's status and management reports, which page through the credentials that match
// their filters.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>A page of credentials matching the query's criteria.</summary>
    public class CredentialPageQuery : EntityPageQuery
    {
        public CredentialPageQuery()
        {
            EntityTypes.Add(EntityType.Credential);
        }
    }
}

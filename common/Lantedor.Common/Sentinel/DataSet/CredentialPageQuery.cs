// Written from its callers: 040's status and management reports, which page through the credentials that match
// their filters.
using System;
using System.Collections.Generic;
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

        public int MaxResultsCount { get; set; }

        /// <summary>The credential types, as numbers; 0 for any.</summary>
        public int CredentialType { get; set; }
        public List<AccessStatus> AccessStatus { get; set; } = new List<AccessStatus>();
        public DataRange<DateTime> ExpirationDate { get; set; }

        /// <summary>True for the credentials assigned to a cardholder, false for the others; null for both.</summary>
        public bool? Assigned { get; set; }
        public List<Guid> Cardholders { get; set; }
        public List<Guid> CardholderGroups { get; set; }

        /// <summary>Credential codes matched (SQL LIKE patterns), and the formats they must be of.</summary>
        public List<string> UniqueID { get; } = new List<string>();
        public List<Guid> FormatType { get; } = new List<Guid>();

        /// <summary>True when only the number of credentials found is wanted (039's card request count).</summary>
        public bool CountOnly { get; set; }
    }
}

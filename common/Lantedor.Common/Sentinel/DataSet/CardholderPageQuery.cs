// Written from its callers: 040's status and management reports, which page through the cardholders that match
// their filters.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;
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

        public int MaxResultsCount { get; set; }

        public string FirstName { get; set; }
        public StringSearchMode FirstNameSearchMode { get; set; }
        public string LastName { get; set; }
        public StringSearchMode LastNameSearchMode { get; set; }
        public string Email { get; set; }
        public StringSearchMode EmailSearchMode { get; set; }
        public string CredentialName { get; set; }
        public StringSearchMode CredentialNameSearchMode { get; set; }

        /// <summary>The access statuses the cardholders and their credentials must have; empty or null for any (039's search adds to it).</summary>
        public List<AccessStatus> AccessStatus { get; set; } = new List<AccessStatus>();
        public List<AccessStatus> CredentialStatus { get; set; }

        public DataRange<DateTime> CreationTime { get; set; }
        public DataRange<DateTime> ActivationDate { get; set; }
        public DataRange<DateTime> ExpirationDate { get; set; }

        /// <summary>True for the cardholders with a picture, false for those without; null for both.</summary>
        public bool? AssignedPicture { get; set; }
        public List<Guid> CardholderGroups { get; set; }
        public List<Guid> Escorts { get; } = new List<Guid>();
        public bool? MandatoryEscort { get; set; }
        /// <summary>True for visitors only, false for cardholders only; null for both.</summary>
        public bool? VisitorsOnly { get; set; }

        /// <summary>Credential codes the cardholders' credentials match (SQL LIKE patterns), and their formats.</summary>
        public List<string> CredentialUniqueID { get; } = new List<string>();
        public List<Guid> CredentialFormatType { get; } = new List<Guid>();

        // Written by 039's management pages: the searched full name (first and last names together).
        public string FullName { get; set; }
        public StringSearchMode FullNameSearchMode { get; set; }
    }
}

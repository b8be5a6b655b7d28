// Written from its callers: 040's status and management reports, which page through the visitors that match
// their filters.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;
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

        public int MaxResultsCount { get; set; }

        public string FirstName { get; set; }
        public StringSearchMode FirstNameSearchMode { get; set; }
        public string LastName { get; set; }
        public StringSearchMode LastNameSearchMode { get; set; }
        public DataRange<DateTime> ActivationDate { get; set; }
        public DataRange<DateTime> ExpirationDate { get; set; }
        public List<Guid> Escorts { get; } = new List<Guid>();
        public bool? MandatoryEscort { get; set; }
        public VisitorState VisitorState { get; set; }
        public List<CustomFieldFilterValue> CustomFieldValues { get; } = new List<CustomFieldFilterValue>();
    }
}

using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's report tasks): the credential requests and printings over a time range.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public class CardRequestReportQuery : ReportQueryBase
    {
        public CardRequestReportQuery()
            : base(ReportQueryType.CardRequest, false)
        {
        }

        /// <summary>The number of rows the answering role returns at most.</summary>
        public int TopResult { get; set; }

        public List<ActivityType> ActivitiesSelected { get; } = new List<ActivityType>();
        public List<Guid> RequestingUsersEntities { get; } = new List<Guid>();
        public List<Guid> PrintingUsersEntities { get; } = new List<Guid>();

        /// <summary>The cardholders the requests are for, and their groups.</summary>
        public List<Guid> ImpactedEntities { get; } = new List<Guid>();
        public List<Guid> CardholderGroups { get; } = new List<Guid>();

        /// <summary>The credentials the requests are for.</summary>
        public List<Guid> ImpactedEntitiesSecondary { get; } = new List<Guid>();
        public List<ICustomFieldRange> CustomFieldsImpactedEntities { get; } = new List<ICustomFieldRange>();
        public List<ICustomFieldRange> CustomFieldsImpactedEntitiesSecondary { get; } = new List<ICustomFieldRange>();
    }
}

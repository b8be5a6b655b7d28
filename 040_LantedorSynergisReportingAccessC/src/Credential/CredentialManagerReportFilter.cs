using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.ConfigFilters;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.Filters;

namespace Lantedor.Synergis.Reporting.AccessControl.Credential
{
    /// <summary>
    /// This class is the filter for the credential manager report.
    /// </summary>
    [XmlRoot]
    public class CredentialManagerReportFilter : CredentialStatusReportFilter
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the report description related filter.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(118, false, typeof(StringFilter), 1, new object[]
        {
        })]
        public StringCriteria Description { get; set; }

        /// <summary>
        /// Gets or sets the report partition related filter.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(100, false, typeof(EntityFilter), 2, new object[]
        {
            typeof(PartitionFilterConfigWithoutSystem)
        })]
        public EntityCriteria Partition { get; set; }

        /// <summary>
        /// Gets or sets the report status related filter.
        /// </summary>
        [XmlIgnore]
        [ReportFilter(478, false, typeof(EnumerationFilter), 3, new object[]
        {
            typeof(Lantedor.Synergis.Common.Enumerations.AccessStatus),
            new Lantedor.Synergis.Common.Enumerations.AccessStatus[]
            {
                Lantedor.Synergis.Common.Enumerations.AccessStatus.Granted,
                Lantedor.Synergis.Common.Enumerations.AccessStatus.Expired,
                Lantedor.Synergis.Common.Enumerations.AccessStatus.PendingActivation,
                Lantedor.Synergis.Common.Enumerations.AccessStatus.InactiveCardholder,
                Lantedor.Synergis.Common.Enumerations.AccessStatus.InactiveCredential
            }
        })]
        public override EnumCriteria<Lantedor.Synergis.Common.Enumerations.AccessStatus> Status
        {
            // Only the attributes differ from the base here: they limit the offered access
            // statuses to five values and mark the property XmlIgnore, so the status is not
            // serialized with this filter.
            get { return base.Status; }
            set { base.Status = value; }
        }

        /// <summary>
        /// Gets or sets the report acces status (assignments) related filter.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(113, false, typeof(EnumerationFilter), 4, new object[]
        {
            typeof(SearchAssignments),
            new SearchAssignments[]
            {
                SearchAssignments.Assigned,
                SearchAssignments.Unassigned
            }
        })]
        public override EnumCriteria<SearchAssignments> Credential { get; set; }

        /// <summary>
        /// Gets or sets the report cardholder related filter.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(146, false, typeof(EntityFilter), 5, new object[]
        {
            EntityType.Visitor,
            EntityType.Cardholder,
            EntityType.CardholderGroup
        })]
        public override EntityCriteria Cardholders { get; set; }

        /// <summary>
        /// Gets or sets the report expiry related filter.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(830, false, typeof(DateTimeFilter), 6, new object[] { typeof(DateTimeFilterInFutureConfig) })]
        public DateTimeCriteria ExpirationDate { get; set; }

        #endregion Public Properties
    }
}

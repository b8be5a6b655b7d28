using System;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting;

namespace Lantedor.Synergis.Reporting.AccessControl.Credential
{
    /// <summary>
    /// Report filter for credential request history reports.
    /// </summary>
    [XmlRoot]
    public class CredentialRequestHistoryReportFilter : ProxyReportFilter
    {
        /// <summary>
        ///     Gets / sets the activities for which to fetch data.
        /// </summary>
        [ReportFilter(Tokens.T7162MemActivities, false, typeof(EnumerationFilter), typeof(ActivityType), new[] { ActivityType.CardIssuance, ActivityType.CardReturn, ActivityType.CardLost }, 2), XmlElement(IsNullable = true)]
        public EnumCriteria<ActivityType> Activities { get; set;}

        /// <summary>
        /// Gets or sets the cardholder custom field filters.
        /// </summary>
        [ReportFilter(Tokens.T8648Ccf, false, typeof(CustomFieldFilter), EntityType.Cardholder, 7), XmlElement(IsNullable = true)]
        public CustomFieldCriteria CardholderCustomFields { get; set;}

        /// <summary>
        ///     Gets / sets the cardholders to include.
        /// </summary>
        [ReportFilter(Tokens.T146MemCardholders, false, typeof(EntityFilter), typeof(CardholderFilterConfig), 6), XmlElement(IsNullable = true)]
        public EntityCriteria Cardholders { get; set; }

        /// <summary>
        /// Gets or sets the credential custom field filters.
        /// </summary>
        [ReportFilter(Tokens.T8649Ccf, false, typeof(CustomFieldFilter), EntityType.Credential, 9), XmlElement(IsNullable = true)]
        public CustomFieldCriteria CredentialCustomFields { get; set;}

        /// <summary>
        ///     Gets / sets the credentials to include.
        /// </summary>
        [ReportFilter(Tokens.T142MemCredentials, false, typeof(EntityFilter), typeof(CredentialFilterConfig), 8), XmlElement(IsNullable = true)]
        public EntityCriteria Credentials { get; set; }

        /// <summary>
        ///     Gets / sets the time interval on which to fetch events.
        /// </summary>
        [ReportFilter(Tokens.T914Aggregate, false, typeof(DateTimeFilter), 1), XmlElement(IsNullable = true)]
        public DateTimeCriteria EventTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the printing users.
        /// </summary>
        [ReportFilter(Tokens.T8647Memprintingusers, false, typeof(EntityFilter), EntityType.User, 4), XmlElement(IsNullable = true)]
        public EntityCriteria PrintingUsers { get; set;}

        /// <summary>
        /// Gets or sets the requesting users.
        /// </summary>
        [ReportFilter(Tokens.T8646Memrequestingusers, false, typeof(EntityFilter), EntityType.User, 3), XmlElement(IsNullable = true)]
        public EntityCriteria RequestingUsers { get; set;}

        /// <summary>
        ///     Initializes a new instance of the <see cref="CredentialRequestHistoryReportFilter" /> class.
        /// </summary>
        public CredentialRequestHistoryReportFilter()
        {
            // Only the time range gets a default; every other criterion stays null until the user
            // sets it, and each is serialized with IsNullable so a null criterion round-trips as
            // nil rather than being dropped.
            this.EventTimestamp = new DateTimeCriteria();
        }

        /// <summary>
        /// Limits the cardholder picker to visitors, cardholders and cardholder groups, so a group
        /// can be chosen to cover its members.
        /// </summary>
        internal sealed class CardholderFilterConfig : EntityFilterConfig
        {
            public override IEntityTypeCollection EntityTypes
            {
                get
                {
                    var entityTypes = new EntityTypeCollection();
                    // Each type is added with an empty byte array and no further data.
                    entityTypes.Add(EntityType.VisitorInfo, Array.Empty<byte>());
                    entityTypes.Add(EntityType.Cardholder, Array.Empty<byte>());
                    entityTypes.Add(EntityType.CardholderGroup, Array.Empty<byte>());
                    return entityTypes;
                }
            }

            /// <summary>
            /// Synchronized entities are hidden from the picker for this report.
            /// </summary>
            public override bool AllowSynchronizedEntities
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Limits the credential picker to credentials only.
        /// </summary>
        internal sealed class CredentialFilterConfig : EntityFilterConfig
        {
            public override IEntityTypeCollection EntityTypes
            {
                get
                {
                    var entityTypes = new EntityTypeCollection();
                    entityTypes.Add(EntityType.Credential, Array.Empty<byte>());
                    return entityTypes;
                }
            }

            /// <summary>
            /// Synchronized credentials are hidden from the picker, as for cardholders.
            /// </summary>
            public override bool AllowSynchronizedEntities
            {
                get { return false; }
            }
        }
    }
}

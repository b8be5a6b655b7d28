using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.Interfaces.Services.Persistences;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.Filters;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Filter for the visitor report
    /// </summary>
    [XmlRoot]
    public class VisitorManagerReportFilter : CardholderManagerReportFilter
    {
        #region Properties

        /// <summary>
        /// <para>Gets or sets the check-in date filter.</para>
        /// <para>Valid filter types are <see cref="Lantedor.Platform.Windows.Controls.Filters.DateTimeFilter"/>.</para>
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter((int)TLanguage.TID.CheckInDate, false, typeof(DateTimeFilter), 12)]
        public DateTimeCriteria CheckinDate { get; set; }

        /// <summary>
        /// Gets or sets the escort filter
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter((int)TLanguage.TID.Escort, false, typeof(EntityFilter), EntityType.Cardholder, EntityType.CardholderGroup, Common.Interfaces.Reporting.WarningMode.EntityExisting)]
        public EntityCriteria Escort { get; set; }

        /// <summary>
        /// Gets or sets the mandatory escort filter
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(10047, false, typeof(EnumerationFilter), typeof(AskYesNo), new[] { AskYesNo.No, AskYesNo.Yes })]
        public EnumCriteria<AskYesNo> MandatoryEscort { get; set; }

        /// <summary>
        /// Gets or sets the cardholder groups property
        /// </summary>
        [XmlIgnore]
        [ReportFilter(145, false, typeof(EntityFilter), 11, typeof(CardholderGroupFilterConfig))]
        public override EntityCriteria CardholderGroups { get => base.CardholderGroups; set => base.CardholderGroups = value; }

        /// <summary>
        /// Gets or sets the sharing criteria
        /// </summary>
        public override EntitySharingCriteria SharingCriteria { get; set; }

        /// <summary>
        /// Gets or sets the visitor custom fields
        /// </summary>
        [XmlIgnore]
        [ReportFilter(1823, false, typeof(CustomFieldFilter), 15, EntityType.Visitor)]
        public override CustomFieldCriteria CustomFields
        {
            get => base.CustomFields;
            set => base.CustomFields = value;
        }
        #endregion

        /// <summary>
        /// A config for the create filter.
        /// </summary>
        private sealed class CardholderGroupFilterConfig : EntityFilterConfig
        {
            /// <summary>
            /// Gets the collection of permissible entity types in this industry.
            /// </summary>
            public override IEntityTypeCollection EntityTypes
            {
                get
                {
                    var availableEntityTypes = new EntityTypeCollection();
                    // Limited to groups of the Visitor child type, so groups of other cardholders
                    // cannot be picked.
                    availableEntityTypes.Add(EntityType.CardholderGroup, new byte[] { (byte)CardholderChildTypes.Visitor });
                    return availableEntityTypes;
                }
            }
            /// <summary>
            /// Gets the collection of selectable entity types.
            /// </summary>
            public override System.Collections.Generic.IList<EntityType> SelectableEntityTypes => new System.Collections.Generic.List<EntityType> { EntityType.CardholderGroup };
        }
    }
}

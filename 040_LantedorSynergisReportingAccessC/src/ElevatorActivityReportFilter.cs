using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.PlatformInterface.Common.Enumerations;
using Lantedor.Synergis.Reporting.Filters;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Defines the filter for the elevator activity report.
    /// </summary>
    [XmlRoot]
    public class ElevatorActivityReportFilter : AccessPointGroupActivityReportFilter
    {
        /// <summary>
        /// Gets or sets the filter for the <see cref="ElevatorActivityReport"/> class.
        /// </summary>
        [ReportFilter(  146,
                        false,
                        typeof(EntityFilter),
                        new object[] { EntityType.Cardholder, EntityType.AccessRule, EntityType.ConfigurationCardholder, WarningMode.Successful })]
        [XmlElement(IsNullable = true)]
        public EntityCriteria Cardholders { get; set; }

        /// <summary>
        /// Gets or sets the filter for the <see cref="ElevatorActivityReport"/> class.
        /// </summary>
        [ReportFilter(  142,
                        false,
                        typeof(EntityFilter),
                        new object[] { EntityType.Credential, WarningMode.Successful })]
        [XmlElement(IsNullable = true)]
        public EntityCriteria Credentials { get; set; }

        /// <summary>
        /// Gets or sets the filter for the <see cref="ElevatorActivityReport"/> class.
        /// </summary>
        [ReportFilter(  144,
                        true,
                        typeof(EntityFilter),
                        new object[] { EntityType.ElevatorGroup })]
        [DefaultFilter]
        [XmlElement(IsNullable = false)]
        public EntityCriteria Elevators { get; set; }

        /// <summary>
        /// Gets or sets the filter for the <see cref="ElevatorActivityReport"/> class.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(1823,
                      false,
                      typeof(CustomFieldFilter),
                      new object[] { EntityType.ElevatorGroup })]
        public CustomFieldCriteria CustomFields { get; set; }

        /// <summary>
        /// Gets or sets the filter for the <see cref="ElevatorActivityReport"/> class.
        /// </summary>
        [ReportFilter(  841,
                        false,
                        typeof(EventFilter),
                        new object[] { true, typeof(ElevatorActivityReportConfig) })]
        [XmlIgnore]
        public override EventTypeCriteria Events
        {
            // The event filter is declared here with its own attribute so the dialog uses
            // ElevatorActivityReportConfig and its exclusions, while storage stays with the base
            // property, which is why this override carries XmlIgnore.
            get => base.Events;
            set => base.Events = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElevatorActivityReportFilter"/> class.
        /// </summary>
        public ElevatorActivityReportFilter()
        {
            // Elevators is the default and only required filter, so it starts as an empty criteria
            // and is never serialized as null.
            Elevators = new EntityCriteria();
            // Credential and cardholder filters start unset so that they are omitted from the
            // query until the operator adds them.
            Credentials = null;
            Cardholders = null;
        }
    }
}

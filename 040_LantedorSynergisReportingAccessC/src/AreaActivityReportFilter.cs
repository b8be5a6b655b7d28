using System;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Windows.Controls.Classes;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Resources;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using WarningMode = Lantedor.Synergis.Common.Interfaces.Reporting.WarningMode;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    [XmlRoot]
    public class AreaActivityReportFilter : AccessPointGroupActivityReportFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AreaActivityReportFilter"/> class.
        /// </summary>
        public AreaActivityReportFilter() : base()
        {
            // Activate by default
            this.Cardholders = null;
            // Areas starts as an empty criteria while Cardholders is null, so the execute step
            // always reads area inclusions and skips cardholders until one is chosen.
            this.Areas = new EntityCriteria();
        }

        /// <summary>
        /// Gets or sets the patterns used when searching for areas.
        /// </summary>
        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        [ReportFilter(141, true,
            typeof(EntityFilter), EntityType.OrgEntry, EntityFilter.Flags.Standard)]
        public EntityCriteria Areas { get; set; }

        /// <summary>
        /// Gets or sets the patterns used when searching for cardholders.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(146, false,
            typeof(EntityFilter), EntityType.HoldersGrp, EntityType.Holder, EntityType.Cardholder, WarningMode.Disabled)]
        public EntityCriteria Cardholders { get; set; }

        /// <summary>
        /// Gets or sets a set of entity types to query.
        /// </summary>
        [XmlIgnore]
        [ReportFilter(841, false, typeof(EventFilter), true, typeof(AreaActivityReportConfig))]
        public override EventTypeCriteria Events
        {
            // Overridden only to attach the event filter attributes; storage stays in the base
            // class.
            get { return base.Events; }
            set { base.Events = value; }
        }

        /// <summary>
        /// Gets or sets the Custom Field Filter.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(1823, false, typeof(CustomFieldFilter), EntityType.OrgEntry)]
        public CustomFieldCriteria CustomFields { get; set; }

    }
}

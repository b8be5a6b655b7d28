namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.Platform.Windows.Controls.Filters;
    using Lantedor.Sentinel.Common.DataSet.Asset;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Enumerations.Events;
    using Lantedor.Synergis.Reporting.Filters;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// This class is the filter for a <see cref="AssetActivityReport"/>.
    /// </summary>
    [XmlRoot]
    [Serializable]
    public class AssetActivityReportFilter : ActivityReportFilterBase
    {
        #region Properties

        /// <summary>
        /// Gets or sets the assets.
        /// </summary>
        /// <value>The assets.</value>
        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        [ReportFilter(8118, true, typeof(EntityFilter), EntityType.Asset, EntityFilter.Flags.IncludeEntities  | EntityFilter.Flags.Required)]
        public EntityCriteria Asset
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the events.
        /// </summary>
        /// <value>The events.</value>
        [XmlIgnore]
        [ReportFilter(841, false, typeof(EventFilter), true, typeof(AssetActivityReportEventConfig))]
        public override EventTypeCriteria Events
        {
            get
            {
                return base.Events;
            }

            set
            {
                base.Events = value;
            }
        }

        /// <summary>
        /// Gets or sets the custom fields.
        /// </summary>
        /// <value>The custom fields.</value>
        [XmlElement(IsNullable = true)]
        [ReportFilter(1823, false, typeof(CustomFieldFilter), EntityType.Asset)]
        public CustomFieldCriteria CustomFields
        {
            get;
            set;
        }

        #endregion

        ///<summary>
        /// Constructor
        ///</summary>
        public AssetActivityReportFilter()
        {            
            // CustomFields is left null so that Execute skips the custom-field criteria until the
            // user sets them.
            CustomFields = null;
            // Asset is required and is not nullable in XML, so it starts as an empty criteria
            // rather than null.
            Asset = new EntityCriteria();
        }

        /// <summary>
        /// Event configuration class
        /// </summary>
        internal sealed class AssetActivityReportEventConfig : EventFilterConfig
        {
            /// <summary>
            /// Gets the entity types associated to this event config
            /// </summary>
            public override IList<EntityType> EntityTypes
            {
                get
                {
                    // A new list is built on each read, so callers can change it without affecting
                    // this config.
                    IList<EntityType> types = new List<EntityType>
                    {
                        EntityType.Asset
                    };
                    return types;
                }
            }
        }
    }
}

using System;
using System.Xml.Serialization;
using Lantedor.Collections.Generic;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Resources;
using WarningMode = Lantedor.Synergis.Common.Interfaces.Reporting.WarningMode;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Enumeration of what Area and/or CH is set in the Presence Report
    /// </summary>
    public enum AreaPresenceFilterSelected
    {
        OnlyAreas,
        OnlyCardholders,
        BothAreaAndCardholders,
    }
    /// <summary>
    ///     Cardholder presence report filter implementation.
    /// </summary>
    [XmlRoot]
    public class AreaPresenceReportFilter : ProxyReportFilter
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AreaPresenceReportFilter"/> class.
        /// </summary>
        public AreaPresenceReportFilter()
            : base()
        {
            // Both criteria start empty rather than null.
            Areas = new EntityCriteria();
            CardholdersAndOrCardholderGroups = new EntityCriteria();
        }

        /// <summary>
        ///     Gets or sets whether sub areas are included.
        /// </summary>
        [XmlAttribute]
        public bool IncludeSubAreas { get; set; }

        /// <summary>
        ///     Gets or sets the patterns used when searching for areas.
        /// </summary>
        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        [ReportFilter(141, true,
                      typeof(EntityFilter), typeof(AreaPresenceFilterConfig))]
        public EntityCriteria Areas { get; set; }

        /// <summary>
        ///     Gets or sets the patterns used when searching for cardholders and cardholder groups.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [DefaultFilter]
        [ReportFilter(146, false,
                      typeof(EntityFilter), typeof(CardholderFilterConfig))]
        public EntityCriteria CardholdersAndOrCardholderGroups { get; set; }

        #region IReportFilter Implementation

        /// <summary>
        /// Set a default in the report filter to the right field
        /// </summary>
        /// <param name="objValue"></param>
        /// <returns></returns>
        public override bool SetDefaultFilter(object objValue)
        {
            bool res = false;

            if (Proxy != null && objValue is Guid)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>((Guid)objValue);
                if (entity != null)
                {
                    // A cardholder default goes to the cardholder criteria, an area default to the
                    // area criteria; any other entity type leaves the filter unchanged and returns
                    // false.
                    if (entity.Type == EntityType.Holder || entity.Type == EntityType.Cardholder)
                    {
                        CardholdersAndOrCardholderGroups.IncludedEntities.Add((Guid)objValue);
                        res = true;
                    }
                    if (entity.Type == EntityType.OrgEntry)
                    {
                        Areas.IncludedEntities.Add((Guid)objValue);
                        res = true;
                    }
                }
            }

            return res;
        }
        #endregion
    }
}

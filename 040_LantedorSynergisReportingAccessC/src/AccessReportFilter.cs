/*
 * Holds the access report's filter. The access point group selection is serialized, while
 * AccessPoint and Timestamp are ignored by the XML serializer and so are not persisted. Leaving
 * AccessPoint empty or Timestamp null turns off the permission check or the schedule coverage
 * check in AccessReport.
 */
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Reporting.Filters;
using System;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting.AccessControl;

[XmlRoot]
public class AccessReportFilter : ReportFilterBase
{
    /// <summary>
    /// This is the default filter, offered through an entity picker that allows hierarchy entities
    /// and all entities and whose types are limited by AccessReportFilterConfig.
    /// </summary>
    [XmlElement(IsNullable = false)]
    [DefaultFilter]
    [ReportFilter(1869, true, typeof(EntityFilter), new object[]
    {
        EntityFilter.Flags.AllowsHierarchyEntities | EntityFilter.Flags.AllowsAllEntities,
        typeof(AccessReportFilterConfig)
    })]
    public EntityCriteria AccessPointGroups
    {
        get;
        set;
    }

    [XmlIgnore]
    public Guid AccessPoint
    {
        get;
        set;
    }

    [XmlIgnore]
    public DateTime? Timestamp
    {
        get;
        set;
    }

    public AccessReportFilter()
    {
        AccessPointGroups = new EntityCriteria();
        AccessPoint = Guid.Empty;
    }
}

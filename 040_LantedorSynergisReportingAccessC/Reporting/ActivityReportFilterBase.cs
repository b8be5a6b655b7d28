// Written from its callers: the filters of 040's event-history reports (the event types and the time range).
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>The filter of an event-history report: which events, and when.</summary>
    [XmlRoot]
    public abstract class ActivityReportFilterBase : AccessControlReportFilter
    {
        /// <summary>The event types to list; null lists every event the entities report.</summary>
        [XmlIgnore]
        public virtual EventTypeCriteria Events { get; set; }

        /// <summary>The time range of the events; null keeps the query's own range.</summary>
        [XmlElement(IsNullable = true)]
        public DateTimeCriteria EventTime { get; set; }
    }
}

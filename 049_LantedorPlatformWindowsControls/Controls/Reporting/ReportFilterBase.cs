// Written from its callers: the report filters of 040 (XML-serialised criteria properties marked [ReportFilter],
// SetDefaultFilter when a report is opened from an entity). Here, in 049, because the criteria are 049's.
using System;
using System.Reflection;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>The filter of a report: its public criteria properties are the report pane's filters.</summary>
    [XmlRoot]
    public abstract class ReportFilterBase
    {
        /// <summary>The Directory connection of the report the filter belongs to (set by the report).</summary>
        [XmlIgnore]
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy { get; set; }

        /// <summary>
        /// Sets the filter marked [DefaultFilter] from a drill-down value: an entity's guid becomes the only entity
        /// of that entity criteria. False when the filter has no such criteria or the value is no guid.
        /// </summary>
        public virtual bool SetDefaultFilter(object value)
        {
            if (!(value is Guid))
            {
                return false;
            }

            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.IsDefined(typeof(DefaultFilterAttribute), true) && property.PropertyType == typeof(EntityCriteria))
                {
                    var criteria = property.GetValue(this, null) as EntityCriteria;
                    if (criteria == null)
                    {
                        criteria = new EntityCriteria();
                        property.SetValue(this, criteria, null);
                    }

                    criteria.IncludedEntities.Clear();
                    criteria.IncludedEntities.Add((Guid)value);
                    return true;
                }
            }

            return false;
        }
    }
}

// Written from its callers (040's access report keeps the rules whose schedule covers the time asked about). A
// schedule's coverage is its list of time ranges, <Coverage><Range Start="..." End="..."/></Coverage> (UTC, xs:dateTime);
// a schedule with none covers every time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    public static class CoverageSerializer
    {
        public static Coverage Deserialize(string xml)
        {
            var coverage = new Coverage();
            if (string.IsNullOrEmpty(xml))
                return coverage;
            foreach (var range in XElement.Parse(xml).Elements("Range"))
                coverage.Ranges.Add(new DataRange<DateTime>(
                    XmlConvert.ToDateTime((string)range.Attribute("Start"), XmlDateTimeSerializationMode.Utc),
                    XmlConvert.ToDateTime((string)range.Attribute("End"), XmlDateTimeSerializationMode.Utc)));
            return coverage;
        }
    }

    /// <summary>The times a schedule covers.</summary>
    public class Coverage
    {
        public List<DataRange<DateTime>> Ranges { get; } = new List<DataRange<DateTime>>();

        /// <summary>True when no range is set, or a range holds the time (start included, end excluded).</summary>
        public bool IsTimeCovered(DateTime time)
        {
            var utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
            return Ranges.Count == 0 || Ranges.Any(range => range.LowerBound <= utc && utc < range.UpperBound);
        }
    }
}

// Written from its callers (040's access report keeps the rules whose schedule covers the time asked about; 054's initial
// configuration writes its recording schedules). A schedule's coverage is its list of time ranges,
// <Coverage><Range Start="..." End="..."/></Coverage> (UTC, xs:dateTime), or its days of the week with their ranges of the
// time of day, <Coverage><Day Name="Monday"><Range Start="08:00:00" End="17:00:00"/></Day></Coverage> (xs:duration);
// a schedule with neither covers every time.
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
            foreach (var day in XElement.Parse(xml).Elements("Day"))
            {
                var daily = new DailyCoverage();
                foreach (var range in day.Elements("Range"))
                    daily.Ranges.Add(new DataRange<TimeSpan>(XmlConvert.ToTimeSpan((string)range.Attribute("Start")), XmlConvert.ToTimeSpan((string)range.Attribute("End"))));
                coverage.Weekly[(DayOfWeek)Enum.Parse(typeof(DayOfWeek), (string)day.Attribute("Name"))] = daily;
            }
            return coverage;
        }

        /// <summary>The weekly coverage as a schedule keeps it (read back by Deserialize).</summary>
        public static string Serialize(WeeklyCoverage coverage)
        {
            var root = new XElement("Coverage");
            foreach (var day in coverage.Days.Where(day => day.Value != null))
                root.Add(new XElement("Day", new XAttribute("Name", day.Key.ToString()),
                    day.Value.Ranges.Select(range => new XElement("Range",
                        new XAttribute("Start", XmlConvert.ToString(range.LowerBound)),
                        new XAttribute("End", XmlConvert.ToString(range.UpperBound))))));
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }

    /// <summary>The times a schedule covers.</summary>
    public class Coverage
    {
        public List<DataRange<DateTime>> Ranges { get; } = new List<DataRange<DateTime>>();

        /// <summary>The days of the week covered, when the schedule is laid out by day.</summary>
        public WeeklyCoverage Weekly { get; } = new WeeklyCoverage();

        /// <summary>True when neither a range nor a day is set, or a range holds the time (start included, end excluded),
        /// or the time's day holds its time of day.</summary>
        public bool IsTimeCovered(DateTime time)
        {
            if (Weekly.Days.Any())
            {
                var daily = Weekly[time.DayOfWeek];
                return daily != null && daily.IsTimeCovered(time.TimeOfDay);
            }
            var utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
            return Ranges.Count == 0 || Ranges.Any(range => range.LowerBound <= utc && utc < range.UpperBound);
        }
    }
}

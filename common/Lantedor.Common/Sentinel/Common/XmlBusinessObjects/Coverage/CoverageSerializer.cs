// Written from its callers (040's access report keeps the rules whose schedule covers the time asked about; 054's initial
// configuration writes its recording schedules). A schedule's coverage is its list of time ranges,
// <Coverage><Range Start="..." End="..."/></Coverage> (UTC, xs:dateTime), or its days of the week with their ranges of the
// time of day, <Coverage><Day Name="Monday"><Range Start="08:00:00" End="17:00:00"/></Day></Coverage> (xs:duration);
// a schedule with neither covers every time. 039's pages read the other kinds of coverage (Type="Daily": the time-of-day
// ranges of every day; "Specific": <Date Value="2026-12-24"> days with their ranges; "Ordinal": <DayOfMonth Day="1"
// Months="January, July"> and <DayOfWeek Ordinal="Last" Day="Friday" Months="..."> days with their ranges).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    public static class CoverageSerializer
    {
        /// <summary>The coverage the schedule's XML holds, of its kind (<see cref="Coverage.CoverageType"/>).</summary>
        public static Coverage Deserialize(string xml)
        {
            var coverage = new Coverage();
            if (string.IsNullOrEmpty(xml))
                return coverage;
            var root = XElement.Parse(xml);
            switch ((string)root.Attribute("Type"))
            {
                case "Daily":
                    return ReadDaily(root);
                case "Specific":
                    var specific = new SpecificCoverage();
                    foreach (var date in root.Elements("Date"))
                        specific.Items.Add(new SpecificCoverageItem(XmlConvert.ToDateTime((string)date.Attribute("Value"), XmlDateTimeSerializationMode.Unspecified).Date, ReadDaily(date)));
                    return specific;
                case "Ordinal":
                    var ordinal = new OrdinalCoverage();
                    foreach (var item in root.Elements())
                    {
                        OrdinalCoverageInfo info;
                        if (item.Name == "DayOfMonth")
                            info = new OrdinalCoverageInfoByDayOfMonth { DayOfMonth = (int)item.Attribute("Day") };
                        else if (item.Name == "DayOfWeek")
                            info = new OrdinalCoverageInfoByDayOfWeek
                            {
                                Ordinal = (CoverageOrdinal)Enum.Parse(typeof(CoverageOrdinal), (string)item.Attribute("Ordinal")),
                                Selection = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), (string)item.Attribute("Day")),
                            };
                        else
                            continue;
                        var months = (string)item.Attribute("Months");
                        info.CoverageMonths = string.IsNullOrEmpty(months) ? CoverageMonths.All : (CoverageMonths)Enum.Parse(typeof(CoverageMonths), months);
                        info.Coverage = ReadDaily(item);
                        ordinal.Items.Add(info);
                    }
                    return ordinal;
            }
            if (root.Elements("Day").Any())
            {
                var weekly = new WeeklyCoverage();
                foreach (var day in root.Elements("Day"))
                    weekly[(DayOfWeek)Enum.Parse(typeof(DayOfWeek), (string)day.Attribute("Name"))] = ReadDaily(day);
                return weekly;
            }
            foreach (var range in root.Elements("Range"))
                coverage.Periods.Add(new DataRange<DateTime>(
                    XmlConvert.ToDateTime((string)range.Attribute("Start"), XmlDateTimeSerializationMode.Utc),
                    XmlConvert.ToDateTime((string)range.Attribute("End"), XmlDateTimeSerializationMode.Utc)));
            return coverage;
        }

        /// <summary>The time-of-day ranges under the element.</summary>
        private static DailyCoverage ReadDaily(XElement element)
        {
            var daily = new DailyCoverage();
            foreach (var range in element.Elements("Range"))
                daily.Ranges.Add(new DataRange<TimeSpan>(XmlConvert.ToTimeSpan((string)range.Attribute("Start")), XmlConvert.ToTimeSpan((string)range.Attribute("End"))));
            return daily;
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

    /// <summary>The times a schedule covers: here ranges of dates and times; the kinds laid out by day derive from it.</summary>
    public class Coverage : CoverageBase
    {
        /// <summary>How the coverage is laid out; <see cref="CoverageType.Undefined"/> for ranges of dates and times.</summary>
        public virtual CoverageType CoverageType => CoverageType.Undefined;

        /// <summary>The ranges of dates and times (UTC) a coverage of no kind holds.</summary>
        public List<DataRange<DateTime>> Periods { get; } = new List<DataRange<DateTime>>();

        /// <summary>True when no range is set, or a range holds the time (start included, end excluded).</summary>
        public virtual bool IsTimeCovered(DateTime time)
        {
            var utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
            return Periods.Count == 0 || Periods.Any(range => range.LowerBound <= utc && utc < range.UpperBound);
        }

        public override bool IsTimeCovered(CoverageDateContext context)
        {
            return IsTimeCovered(context.Date);
        }
    }
}

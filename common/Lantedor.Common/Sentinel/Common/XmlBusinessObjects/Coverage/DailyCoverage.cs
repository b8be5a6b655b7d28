// Written from its callers in 054 (the initial configuration's Always schedule gives every day a copy of AllDay).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>The times of a day a schedule covers: ranges of the time of day, start included, end excluded.</summary>
    public class DailyCoverage : Coverage, ICloneable
    {
        public override Lantedor.Synergis.Common.Enumerations.CoverageType CoverageType => Lantedor.Synergis.Common.Enumerations.CoverageType.Daily;

        /// <summary>A new coverage of the whole day.</summary>
        public static DailyCoverage AllDay
        {
            get
            {
                var coverage = new DailyCoverage();
                coverage.Ranges.Add(new DataRange<TimeSpan>(TimeSpan.Zero, TimeSpan.FromDays(1)));
                return coverage;
            }
        }

        public List<DataRange<TimeSpan>> Ranges { get; } = new List<DataRange<TimeSpan>>();

        /// <summary>True when a range holds the time of day.</summary>
        public bool IsTimeCovered(TimeSpan timeOfDay)
        {
            return Ranges.Any(range => range.LowerBound <= timeOfDay && timeOfDay < range.UpperBound);
        }

        /// <summary>True when a range holds the time's time of day (every day is laid out alike).</summary>
        public override bool IsTimeCovered(DateTime time)
        {
            return IsTimeCovered(time.TimeOfDay);
        }

        /// <summary>The ranges as "08:00:00-17:00:00", comma separated (039's access rights list shows a day's coverage so).</summary>
        public override string ToString()
        {
            return string.Join(", ", Ranges.Select(range => range.LowerBound + "-" + range.UpperBound));
        }

        public object Clone()
        {
            var copy = new DailyCoverage();
            copy.Ranges.AddRange(Ranges.Select(range => new DataRange<TimeSpan>(range.LowerBound, range.UpperBound)));
            return copy;
        }
    }
}

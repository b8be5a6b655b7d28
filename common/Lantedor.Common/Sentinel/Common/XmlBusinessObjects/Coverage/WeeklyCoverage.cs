// Written from its callers in 054 (the initial configuration's recording schedules: the Always schedule covers every
// day all day) and 049 (the schedule control edits one). In the non-WPF library, beside the serializer that writes it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>The times of day a schedule covers, day by day of the week; a day it has none of is not covered.</summary>
    public class WeeklyCoverage : Coverage
    {
        public override Lantedor.Synergis.Common.Enumerations.CoverageType CoverageType => Lantedor.Synergis.Common.Enumerations.CoverageType.Weekly;

        private readonly Dictionary<DayOfWeek, DailyCoverage> m_days = new Dictionary<DayOfWeek, DailyCoverage>();

        /// <summary>Gets or sets the coverage of the day; null when the day is not covered.</summary>
        public DailyCoverage this[DayOfWeek day]
        {
            get
            {
                DailyCoverage coverage;
                return m_days.TryGetValue(day, out coverage) ? coverage : null;
            }
            set
            {
                m_days[day] = value;
            }
        }

        /// <summary>The days covered, with their coverage.</summary>
        public IEnumerable<KeyValuePair<DayOfWeek, DailyCoverage>> Days => m_days;

        /// <summary>True when the time's day holds its time of day.</summary>
        public override bool IsTimeCovered(DateTime time)
        {
            var daily = this[time.DayOfWeek];
            return daily != null && daily.IsTimeCovered(time.TimeOfDay);
        }

        /// <summary>A new weekly coverage: the first's days with the daily coverage's ranges added to every day of the week.</summary>
        public static WeeklyCoverage Merge(WeeklyCoverage weekly, DailyCoverage daily)
        {
            var merged = Merge(weekly, (WeeklyCoverage)null);
            if (daily != null)
                foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                    merged.AddRanges(day, daily);
            return merged;
        }

        /// <summary>A new weekly coverage: each day's ranges of both.</summary>
        public static WeeklyCoverage Merge(WeeklyCoverage first, WeeklyCoverage second)
        {
            var merged = new WeeklyCoverage();
            foreach (var source in new[] { first, second })
                if (source != null)
                    foreach (var day in source.Days)
                        if (day.Value != null)
                            merged.AddRanges(day.Key, day.Value);
            return merged;
        }

        private void AddRanges(DayOfWeek day, DailyCoverage daily)
        {
            if (this[day] == null)
                this[day] = new DailyCoverage();
            this[day].Ranges.AddRange(daily.Ranges.Select(range => new DataRange<TimeSpan>(range.LowerBound, range.UpperBound)));
        }
    }
}

// Written from its callers in 054 (the initial configuration's recording schedules: the Always schedule covers every
// day all day) and 049 (the schedule control edits one). In the non-WPF library, beside the serializer that writes it.
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>The times of day a schedule covers, day by day of the week; a day it has none of is not covered.</summary>
    public class WeeklyCoverage
    {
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
    }
}

// Written from its callers in 039 (the access rights tab reads an ordinal item's kind, months and coverage).
using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>A day of an ordinal coverage, in the months chosen, with the times of that day it covers.</summary>
    public abstract class OrdinalCoverageInfo
    {
        /// <summary>How the day is given: a date of the month or a day of the week.</summary>
        public abstract CoverageSpecification CoverageSpecificationType { get; }

        public CoverageMonths CoverageMonths { get; set; } = CoverageMonths.All;

        public DailyCoverage Coverage { get; set; }

        /// <summary>True when the date is in one of the months chosen and is the day the item gives.</summary>
        public bool IsDayCovered(DateTime date)
        {
            return (CoverageMonths & (CoverageMonths)(1 << (date.Month - 1))) != 0 && IsDay(date);
        }

        protected abstract bool IsDay(DateTime date);
    }
}

// Written from its callers in 039 (the access rights tab shows the ordinal, the day of the week and the months).
using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>A day of an ordinal coverage given as the first, second, third, fourth or last given day of the week of the month.</summary>
    public class OrdinalCoverageInfoByDayOfWeek : OrdinalCoverageInfo
    {
        public override CoverageSpecification CoverageSpecificationType => CoverageSpecification.SpecifiedDayOfWeek;

        public CoverageOrdinal Ordinal { get; set; }

        /// <summary>The day of the week.</summary>
        public DayOfWeek Selection { get; set; }

        protected override bool IsDay(DateTime date)
        {
            if (date.DayOfWeek != Selection)
                return false;
            if (Ordinal == CoverageOrdinal.Last)
                return date.Day + 7 > DateTime.DaysInMonth(date.Year, date.Month);
            return (date.Day - 1) / 7 == (int)Ordinal;
        }
    }
}

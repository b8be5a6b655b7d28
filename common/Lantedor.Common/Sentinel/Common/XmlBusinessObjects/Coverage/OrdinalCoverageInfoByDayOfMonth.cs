// Written from its callers in 039 (the access rights tab shows the day of the month and the months).
using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>A day of an ordinal coverage given by its date in the month (1 to 31).</summary>
    public class OrdinalCoverageInfoByDayOfMonth : OrdinalCoverageInfo
    {
        public override CoverageSpecification CoverageSpecificationType => CoverageSpecification.SpecifiedDate;

        public int DayOfMonth { get; set; }

        protected override bool IsDay(DateTime date)
        {
            return date.Day == DayOfMonth;
        }
    }
}

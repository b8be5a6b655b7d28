// Written from its callers in 039 (the access rights tab shows each item's date and coverage).
using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>A date of a specific coverage and the times of that day it covers.</summary>
    public class SpecificCoverageItem
    {
        public SpecificCoverageItem(DateTime date, DailyCoverage coverage)
        {
            Date = date;
            Coverage = coverage;
        }

        public DateTime Date { get; }

        public DailyCoverage Coverage { get; }
    }
}

// Written from its callers in 039 (the access rights tab lists a specific schedule's dates and their coverage).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>A coverage of given dates, each with the times of that day it covers.</summary>
    public class SpecificCoverage : Coverage
    {
        public override CoverageType CoverageType => CoverageType.Specific;

        public List<SpecificCoverageItem> Items { get; } = new List<SpecificCoverageItem>();

        /// <summary>True when an item of the time's date covers its time of day.</summary>
        public override bool IsTimeCovered(DateTime time)
        {
            return Items.Any(item => item.Date == time.Date && item.Coverage.IsTimeCovered(time.TimeOfDay));
        }
    }
}

// Written from its callers in 039 (the access rights tab lists an ordinal schedule's days: a day of the month, or the
// first, second, ... or last given day of the week, in the months chosen).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>A coverage of days given by their place in the month, each with the times of that day it covers.</summary>
    public class OrdinalCoverage : Coverage
    {
        public override CoverageType CoverageType => CoverageType.Ordinal;

        public List<OrdinalCoverageInfo> Items { get; } = new List<OrdinalCoverageInfo>();

        /// <summary>True when an item names the time's day and covers its time of day.</summary>
        public override bool IsTimeCovered(DateTime time)
        {
            return Items.Any(item => item.IsDayCovered(time.Date) && item.Coverage != null && item.Coverage.IsTimeCovered(time.TimeOfDay));
        }
    }
}

// Written from its callers in 039 (the authorized locations page tests a time in the access point's time zone).
using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>The time a coverage is tested at, in the time zone of the place the schedule applies to.</summary>
    public class CoverageDateContext
    {
        public CoverageDateContext(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; }
    }
}

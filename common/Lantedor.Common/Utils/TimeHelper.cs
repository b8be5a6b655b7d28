// Written from its callers in 051 (time arithmetic of the archive importer) and 040 (the credential
// manager report turns "within N units" into a time range).
using System;

namespace Lantedor.Utils
{
    public static class TimeHelper
    {
        /// <summary>The length of the span whatever its sign.</summary>
        public static TimeSpan AbsoluteValue(TimeSpan span)
        {
            return span.Duration();
        }

        /// <summary>The length of one unit, in ticks.</summary>
        public static long GetTickCountPerTimeUnit(RelativeTimeUnit unit)
        {
            switch (unit)
            {
                case RelativeTimeUnit.Minute:
                    return TimeSpan.TicksPerMinute;
                case RelativeTimeUnit.Hour:
                    return TimeSpan.TicksPerHour;
                default:
                    throw new ArgumentOutOfRangeException("unit", unit, null);
            }
        }
    }
}

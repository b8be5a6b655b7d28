using System;

// Written from its callers (040's credential manager report turns "within N units" into a time range).
namespace Lantedor.Utils
{
    public static class TimeHelper
    {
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

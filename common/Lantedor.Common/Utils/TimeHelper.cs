// Written from its callers in 051: time arithmetic of the archive importer.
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
    }
}

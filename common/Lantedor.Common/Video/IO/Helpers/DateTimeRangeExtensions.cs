// Written from its callers in 051: time ranges merged where they overlap or lie closer than a gap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Video.IO.Helpers
{
    public static class DateTimeRangeExtensions
    {
        /// <summary>The ranges in time order, each run of ranges less than the gap apart made one range.</summary>
        public static List<DateTimeRange> Simplify(this IEnumerable<DateTimeRange> ranges, TimeSpan gap)
        {
            var result = new List<DateTimeRange>();
            foreach (var range in ranges.OrderBy(r => r.StartTime))
            {
                var last = result.Count == 0 ? null : result[result.Count - 1];
                if (last != null && range.StartTime - last.EndTime < gap)
                {
                    if (range.EndTime > last.EndTime)
                        last.EndTime = range.EndTime;
                }
                else
                {
                    result.Add(new DateTimeRange(range.StartTime, range.EndTime));
                }
            }
            return result;
        }
    }
}

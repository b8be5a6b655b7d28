using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantedor.Utils;

namespace Lantedor
{
    /// <summary>A span of time between a start and an end.</summary>
    public interface IDateTimeRange : IComparable<IDateTimeRange>
    {
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        TimeSpan SpanBetweenBoundaries { get; }
        bool ContainsTime(DateTime dateTime);
        bool ContainsRange(IDateTimeRange range);
        string ToString(bool detailed);
    }

    /// <summary>A time range that may also carry the RTP timestamps of its two ends.</summary>
    public interface IPrecisionDateTimeRange : IDateTimeRange, IComparable<IPrecisionDateTimeRange>, IEquatable<IPrecisionDateTimeRange>
    {
        uint? StartRtpTimestamp { get; set; }
        uint? StopRtpTimestamp { get; set; }
    }

    /// <summary>
    /// A mutable time range. Setting a start after the end (or an end before the start) swaps the
    /// two, so the range stays ordered; MinValue ends count as "not set" and are never swapped.
    /// </summary>
    [DataContract]
    public class DateTimeRange : IDateTimeRange, IEquatable<IDateTimeRange>
    {
        [DataMember(Name = "StartTime")]
        protected DateTime m_startTime;
        [DataMember(Name = "EndTime")]
        protected DateTime m_endTime;

        /// <summary>Orders ranges by start time, then by end time.</summary>
        public static readonly Comparison<IDateTimeRange> DateTimeRangeComparison = (x, y) =>
        {
            int result = x.StartTime.CompareTo(y.StartTime);
            return result != 0 ? result : x.EndTime.CompareTo(y.EndTime);
        };

        public DateTimeRange()
        {
        }

        public DateTimeRange(DateTime startTime, DateTime endTime)
        {
            if (startTime > endTime && endTime != DateTime.MinValue)
            {
                var t = startTime;
                startTime = endTime;
                endTime = t;
            }
            m_startTime = startTime;
            m_endTime = endTime;
        }

        public DateTimeRange(IDateTimeRange other)
            : this(other.StartTime, other.EndTime)
        {
        }

        public DateTime StartTime
        {
            get { return m_startTime; }
            set
            {
                if (value > m_endTime && m_endTime != DateTime.MinValue)
                {
                    m_startTime = m_endTime;
                    m_endTime = value;
                }
                else
                {
                    m_startTime = value;
                }
            }
        }

        public DateTime EndTime
        {
            get { return m_endTime; }
            set
            {
                if (value < m_startTime && value != DateTime.MinValue)
                {
                    m_endTime = m_startTime;
                    m_startTime = value;
                }
                else
                {
                    m_endTime = value;
                }
            }
        }

        public TimeSpan SpanBetweenBoundaries
        {
            get { return m_endTime - m_startTime; }
        }

        public bool ContainsTime(DateTime dateTime)
        {
            return m_startTime <= dateTime && dateTime <= m_endTime;
        }

        public bool ContainsRange(IDateTimeRange range)
        {
            return m_startTime <= range.StartTime && range.EndTime <= m_endTime;
        }

        /// <summary>Whether the two ranges share some time (ranges that only touch do not).</summary>
        public bool IsOverlaping(IDateTimeRange range)
        {
            return m_startTime < range.EndTime && range.StartTime < m_endTime;
        }

        public int CompareTo(IDateTimeRange other)
        {
            return StartTime.CompareTo(other.StartTime);
        }

        public bool Equals(IDateTimeRange other)
        {
            return other != null && StartTime == other.StartTime && EndTime == other.EndTime;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IDateTimeRange);
        }

        public override int GetHashCode()
        {
            return StartTime.GetHashCode() ^ EndTime.GetHashCode();
        }

        public virtual string ToString(bool detailed)
        {
            return detailed
                ? string.Format("[{0} -> {1}] ({2})", StartTime.ToLogTime(true), EndTime.ToLogTime(true), SpanBetweenBoundaries)
                : ToString();
        }

        public override string ToString()
        {
            return string.Format("{0} -> {1}", StartTime.ToLogTime(true), EndTime.ToLogTime(true));
        }
    }

    /// <summary>Orders ranges by start time, then end time (ascending).</summary>
    public class DateTimeRangeComparer : IComparer<IDateTimeRange>
    {
        public int Compare(IDateTimeRange x, IDateTimeRange y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            return DateTimeRange.DateTimeRangeComparison(x, y);
        }
    }

    /// <summary>Orders ranges newest first (descending start, then end).</summary>
    public class DateTimeRangeReverseComparer : IComparer<IDateTimeRange>
    {
        public int Compare(IDateTimeRange x, IDateTimeRange y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return 1;
            if (y == null) return -1;
            return DateTimeRange.DateTimeRangeComparison(y, x);
        }
    }

    public static class DateTimeRangeHelper
    {
        /// <summary>
        /// The parts of <paramref name="ranges"/> that <paramref name="covered"/> does not cover:
        /// with 10:00-10:30 covered, a range 10:15-11:00 gives 10:30-11:00.
        /// </summary>
        public static List<DateTimeRange> Complement(this IEnumerable<IDateTimeRange> covered, IEnumerable<IDateTimeRange> ranges)
        {
            return TrimListWithMasksInverted(ranges.ToList(), covered.ToList()).Select(r => new DateTimeRange(r.StartTime, r.EndTime)).ToList();
        }

        /// <summary>The gaps between the ranges (in time order): 10:00-10:30 and 11:00-11:30 give 10:30-11:00.</summary>
        public static List<DateTimeRange> Complement(this IEnumerable<DateTimeRange> ranges)
        {
            var result = new List<DateTimeRange>();
            DateTime? end = null;
            foreach (var range in ranges.OrderBy(r => r.StartTime))
            {
                if (end.HasValue && range.StartTime > end.Value)
                    result.Add(new DateTimeRange(end.Value, range.StartTime));
                if (!end.HasValue || range.EndTime > end.Value)
                    end = range.EndTime;
            }
            return result;
        }

        /// <summary>The time both lists cover: 10:00-11:00 and 10:30-12:00 give 10:30-11:00.</summary>
        public static List<DateTimeRange> Intersection(this IEnumerable<DateTimeRange> ranges, IEnumerable<DateTimeRange> others)
        {
            var otherList = others.ToList();
            var result = new List<DateTimeRange>();
            foreach (var range in ranges.OrderBy(r => r.StartTime))
            {
                foreach (var other in otherList.OrderBy(r => r.StartTime))
                {
                    var start = range.StartTime > other.StartTime ? range.StartTime : other.StartTime;
                    var end = range.EndTime < other.EndTime ? range.EndTime : other.EndTime;
                    if (start < end)
                        result.Add(new DateTimeRange(start, end));
                }
            }
            return result;
        }

        /// <summary>Both lists in time order, ranges that overlap or touch made one.</summary>
        public static List<DateTimeRange> Merge(this IEnumerable<DateTimeRange> ranges, IEnumerable<DateTimeRange> others)
        {
            var result = new List<DateTimeRange>();
            foreach (var range in ranges.Concat(others).OrderBy(r => r.StartTime))
            {
                var last = result.Count == 0 ? null : result[result.Count - 1];
                if (last != null && range.StartTime <= last.EndTime)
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

        /// <summary>
        /// Returns the parts of <paramref name="ranges"/> not covered by any of <paramref name="masks"/>:
        /// the masks are inverted (the gaps between them) and each range is cut to those gaps.
        /// </summary>
        public static List<IDateTimeRange> TrimListWithMasksInverted(List<IDateTimeRange> ranges, List<IDateTimeRange> masks)
        {
            var orderedMasks = masks.Where(m => m.EndTime > m.StartTime).OrderBy(m => m.StartTime).ToList();
            var result = new List<IDateTimeRange>();
            foreach (var range in ranges.OrderBy(r => r.StartTime))
            {
                var cursor = range.StartTime;
                foreach (var mask in orderedMasks)
                {
                    if (mask.EndTime <= cursor) continue;
                    if (mask.StartTime >= range.EndTime) break;
                    if (mask.StartTime > cursor)
                    {
                        result.Add(new DateTimeRange(cursor, mask.StartTime));
                    }
                    if (mask.EndTime > cursor)
                    {
                        cursor = mask.EndTime;
                    }
                    if (cursor >= range.EndTime) break;
                }
                if (cursor < range.EndTime)
                {
                    result.Add(new DateTimeRange(cursor, range.EndTime));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the parts of <paramref name="ranges"/> that the <paramref name="masks"/> cover: each range cut to each
        /// mask it overlaps, in the ranges' order.
        /// </summary>
        public static List<IDateTimeRange> TrimListWithMasks(List<IDateTimeRange> ranges, List<IDateTimeRange> masks)
        {
            var orderedMasks = masks.Where(m => m.EndTime > m.StartTime).OrderBy(m => m.StartTime).ToList();
            var result = new List<IDateTimeRange>();
            foreach (var range in ranges.OrderBy(r => r.StartTime))
            {
                foreach (var mask in orderedMasks)
                {
                    var start = mask.StartTime > range.StartTime ? mask.StartTime : range.StartTime;
                    var end = mask.EndTime < range.EndTime ? mask.EndTime : range.EndTime;
                    if (start < end)
                    {
                        result.Add(new DateTimeRange(start, end));
                    }
                }
            }
            return result;
        }
    }
}

using System;

namespace Lantedor.Sentinel.Common.Config
{
    /// <summary>
    /// A time of day to the second (an entry of a unit's offline synchronisation schedule), ordered and compared by
    /// its hours, minutes and seconds. Written from its callers in 039.
    /// </summary>
    public class Time : IComparable<Time>, IComparable, IEquatable<Time>
    {
        private TimeSpan m_timeOfDay;

        public Time(TimeSpan timeOfDay)
        {
            m_timeOfDay = new TimeSpan(timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
        }

        public Time(DateTime dateTime)
            : this(dateTime.TimeOfDay)
        {
        }

        /// <summary>The time of day now (local time).</summary>
        public static Time Now => new Time(DateTime.Now);

        public int Hour => m_timeOfDay.Hours;

        public int Minute => m_timeOfDay.Minutes;

        /// <summary>The seconds; 039's synchronization tab clears them so that times within one minute are one entry.</summary>
        public int Second
        {
            get { return m_timeOfDay.Seconds; }
            set { m_timeOfDay = new TimeSpan(m_timeOfDay.Hours, m_timeOfDay.Minutes, value); }
        }

        public TimeSpan ToTimeSpan()
        {
            return m_timeOfDay;
        }

        /// <summary>Today at this time (local time).</summary>
        public DateTime ToDateTime()
        {
            return DateTime.Today + m_timeOfDay;
        }

        public int CompareTo(Time other)
        {
            return other is null ? 1 : m_timeOfDay.CompareTo(other.m_timeOfDay);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as Time);
        }

        public bool Equals(Time other)
        {
            return !(other is null) && m_timeOfDay == other.m_timeOfDay;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Time);
        }

        public override int GetHashCode()
        {
            return m_timeOfDay.GetHashCode();
        }

        public override string ToString()
        {
            return ToDateTime().ToShortTimeString();
        }

        public static bool operator >(Time left, Time right) => Compare(left, right) > 0;

        public static bool operator <(Time left, Time right) => Compare(left, right) < 0;

        public static bool operator >=(Time left, Time right) => Compare(left, right) >= 0;

        public static bool operator <=(Time left, Time right) => Compare(left, right) <= 0;

        private static int Compare(Time left, Time right)
        {
            if (left is null)
                return right is null ? 0 : -1;
            return left.CompareTo(right);
        }
    }
}

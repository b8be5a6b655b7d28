/*
 * Represents the time window of a stream request in one of two modes: absolute start and stop
 * dates, or offsets from an origin supplied later. IsRelative selects the mode, and each accessor
 * throws InvalidOperationException when used in the other mode, so callers must check IsRelative
 * first.
 */
using System;
using Lantedor.Utils;

namespace Lantedor.Media.Gateway
{
    public class StreamRequestTime
    {
        private readonly DateTimeSpan m_span;

        public TimeSpan RelativeStart { get; }
        public TimeSpan RelativeStop { get; }
        public bool IsRelative { get; }

        /// <summary>
        /// A zero stop means no end. Since the constructor requires stop &gt;= start, this happens
        /// only when start is zero or negative.
        /// </summary>
        public bool IsRelativeStopSet => RelativeStop != TimeSpan.Zero;

        public TimeSpan RelativeSpan
        {
            get
            {
                // Example: start 2 s and stop 10 s give 8 s.
                if (!IsRelative || !IsRelativeStopSet) throw new InvalidOperationException();
                return RelativeStop - RelativeStart;
            }
        }



        /// <summary>
        /// A request to send media samples with a capture timestamp between these [start, stop]
        /// </summary>
        public StreamRequestTime(DateTime start, DateTime stop)
        {
            IsRelative = false;
            // Absolute ranges are not checked for order; only the relative constructor validates
            // start against stop.
            m_span = new DateTimeSpan(start, stop);
        }

        /// <summary>
        /// A request to send media samples with a capture timestamp between these [start, stop] relative to a variable time origin.
        /// </summary>
        public StreamRequestTime(TimeSpan start, TimeSpan stop)
        {
            if (stop < start)
                throw new ArgumentException($"Start cannot be greater than stop. Start: {start} Stop: {stop}");

            IsRelative = true;
            RelativeStart = start;
            RelativeStop = stop;
        }

        /// <summary>
        /// Returns the absolute datetime span of this request. This operation is only valid for absolute time requests.
        /// </summary>
        public DateTimeSpan GetSpan()
        {
            if (IsRelative) throw new InvalidOperationException("This request is relative, you need to call GetSpan with an origin.");
            return m_span;
        }
        
        /// <summary>
        /// Returns the absolute datetime span of this request. This operation is only valid for relative time requests.
        /// </summary>
        public DateTimeSpan GetSpan(DateTime origin)
        {
            if (!IsRelative) throw new InvalidOperationException("Can only translate to absolute DateTime from a relative one.");
                
            var s = origin + RelativeStart;
            // Example: origin T, start 2 s and stop 10 s give [T+2 s, T+10 s]; with stop zero the
            // end becomes DateTime.MaxValue.
            var e = RelativeStop != TimeSpan.Zero ? origin + RelativeStop : DateTime.MaxValue;

            return new DateTimeSpan(s,e);
        }

        public override string ToString()
        {
            if (IsRelative)
                return $"{RelativeStart.ToLogSpan()} - {RelativeStop.ToLogSpan()} (Relative)";

            return m_span.ToString();
        }

    }
}

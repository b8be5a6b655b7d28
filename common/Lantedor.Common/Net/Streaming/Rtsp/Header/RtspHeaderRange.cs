/*
 * Parses an RTSP Range value into either a relative npt span in seconds or an absolute clock span
 * in UTC. IsValid is set only when both bounds parse and the stop is not before the start.
 * Anything else leaves every property at its default, with IsValid false.
 */
using System;
using System.Globalization;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    /// <summary>
    /// Range: the playback range a PLAY asks for: absolute as "clock=20250101T100000Z-20250101T101000Z",
    /// or relative to the request time as "npt=START-[STOP]" in seconds.
    /// </summary>
    public class RtspHeaderRange : RtspHeaderField
    {
        public const string HeaderName = "Range";

        public RtspHeaderRange(string value) : base(HeaderName, value)
        {
            Parse(value);
        }

        public bool IsValid { get; private set; }
        public bool IsRelative { get; private set; }
        public TimeSpan RelativeTimeStart { get; private set; }
        public TimeSpan RelativeTimeStop { get; private set; }
        public DateTime AbsoluteTimeStart { get; private set; }
        public DateTime AbsoluteTimeStop { get; private set; }

        private void Parse(string value)
        {
            var separator = value.IndexOf('=');
            if (separator < 0)
                return;
            var unit = value.Substring(0, separator).Trim();
            // Exactly one '-' is accepted: "npt=10-30" gives two bounds, while a value with a
            // second '-' is left invalid.
            var bounds = value.Substring(separator + 1).Split('-');
            if (bounds.Length != 2)
                return;
            if (unit.Equals("npt", StringComparison.OrdinalIgnoreCase))
            {
                double start, stop = 0;
                // Numbers use the invariant culture, so the decimal point is always '.' whatever
                // the machine's locale.
                if (!double.TryParse(bounds[0], NumberStyles.Float, CultureInfo.InvariantCulture, out start)
                    || bounds[1].Length > 0 && !double.TryParse(bounds[1], NumberStyles.Float, CultureInfo.InvariantCulture, out stop))
                    return;
                IsRelative = true;
                RelativeTimeStart = TimeSpan.FromSeconds(start);
                // An open end such as "npt=10-" leaves RelativeTimeStop at zero and still counts
                // as valid. "npt=30-10" parses but is invalid.
                RelativeTimeStop = bounds[1].Length > 0 ? TimeSpan.FromSeconds(stop) : TimeSpan.Zero;
                IsValid = bounds[1].Length == 0 || stop >= start;
            }
            else if (unit.Equals("clock", StringComparison.OrdinalIgnoreCase))
            {
                DateTime start, stop;
                const string format = "yyyyMMdd'T'HHmmss.FFF'Z'";
                // Both clock bounds are required and read as UTC; a missing stop leaves the range
                // invalid.
                if (!DateTime.TryParseExact(bounds[0], format, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out start)
                    || !DateTime.TryParseExact(bounds[1], format, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out stop))
                    return;
                AbsoluteTimeStart = start;
                AbsoluteTimeStop = stop;
                IsValid = stop >= start;
            }
        }
    }
}

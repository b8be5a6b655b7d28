using System;
using System.Globalization;

namespace Lantedor.Utils
{
    public static class FormattingExtensions
    {
        /// <summary>UTC time as logs show it; <paramref name="withDate"/> adds the date.</summary>
        public static string ToLogTime(this DateTime time, bool withDate = false)
        {
            var utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
            return utc.ToString(withDate ? "yyyy-MM-dd HH:mm:ss.fff" : "HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static string ToLogTime(this DateTime? time, bool withDate = false)
        {
            return time.HasValue ? time.Value.ToLogTime(withDate) : "(none)";
        }

        /// <summary>A span as logs show it: [-][d.]hh:mm:ss.fff.</summary>
        public static string ToLogSpan(this TimeSpan span)
        {
            return span.ToString(span.Days != 0 ? @"d\.hh\:mm\:ss\.fff" : @"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture).Insert(0, span < TimeSpan.Zero ? "-" : string.Empty);
        }

        /// <summary>The Guid in braces, as entity ids are written in logs.</summary>
        public static string ToBracket(this Guid id)
        {
            return id.ToString("B");
        }
    }
}

// Written from its caller in 054 (the vault shows the time up to which a file's watermark is valid in the file's
// time zone). In 054: a Lantedor.TimeZone namespace in the shared library would hide System.TimeZone from other parts.
using System;

namespace Lantedor.TimeZone
{
    public static class TimeZoneDateTimeExtensions
    {
        /// <summary>The time, taken as universal unless it is local, in the time zone.</summary>
        public static DateTime ToLocalTime(this DateTime dateTime, TimeZoneInfo timeZone)
        {
            var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return TimeZoneInfo.ConvertTimeFromUtc(utc, timeZone);
        }
    }
}

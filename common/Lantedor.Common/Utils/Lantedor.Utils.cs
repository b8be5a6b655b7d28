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

        /// <summary>The Guid in braces, as entity ids are written in logs.</summary>
        public static string ToBracket(this Guid id)
        {
            return id.ToString("B");
        }
    }
}

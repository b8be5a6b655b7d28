// Written from its callers in 051 (the restore, the import of archives): the time zone an archive
// file's header names.
using System;

namespace Lantedor.Video.IO.Helpers
{
    public static class OmnicastTimezoneUtilities
    {
        /// <summary>The time zone of the header's hash (OmnicastTimezoneHashGenerator); UTC when this machine has none of that hash.</summary>
        public static TimeZoneInfo ConvertOmnicastTimezone(this OCTimeZoneInfo timeZone)
        {
            string id;
            return timeZone != null && OmnicastTimezoneHashGenerator.TryGenerateTimeZoneId(timeZone.TimezoneIndex, out id)
                ? TimeZoneInfo.FindSystemTimeZoneById(id) : TimeZoneInfo.Utc;
        }
    }
}

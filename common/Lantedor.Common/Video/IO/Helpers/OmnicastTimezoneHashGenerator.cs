// Written from its callers in 051 (media file import, archive import, backup queries): the number
// an archive file's header gives its camera's time zone, made from the zone's id.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Lantedor.Video.IO.Helpers
{
    public static class OmnicastTimezoneHashGenerator
    {
        /// <summary>
        /// The first eight bytes of the MD5 hash of the id (UTF-8, as given) as a little-endian
        /// number; false and 0 for an empty id.
        /// </summary>
        public static bool TryGenerateOmnicastTimezoneHash(string timezoneId, out ulong hash)
        {
            hash = 0;
            if (string.IsNullOrEmpty(timezoneId))
                return false;
            using (var md5 = MD5.Create())
            {
                hash = BitConverter.ToUInt64(md5.ComputeHash(Encoding.UTF8.GetBytes(timezoneId)), 0);
            }
            return true;
        }

        /// <summary>The id of this machine's time zone whose hash is the number; false when none has it.</summary>
        public static bool TryGenerateTimeZoneId(ulong hash, out string timezoneId)
        {
            foreach (var zone in TimeZoneInfo.GetSystemTimeZones())
            {
                ulong zoneHash;
                if (TryGenerateOmnicastTimezoneHash(zone.Id, out zoneHash) && zoneHash == hash)
                {
                    timezoneId = zone.Id;
                    return true;
                }
            }
            timezoneId = null;
            return false;
        }
    }
}

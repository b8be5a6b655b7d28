// Written from its callers in 051 (the archive generation's writers, the import of archives):
// where an archive file goes. A file is <drive>\<collection>\<local date>\<file name>; its name is
// the encoder's, the media type's and the local start time's, and an index when several files
// share that start (the encryption key files of several certificates).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantedor.IO;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Video.IO.Helpers
{
    public static class ArchivePathUtilities
    {
        /// <summary>The file's path on the first of the drives, its date and name in the time zone.</summary>
        public static string BuildArchiveFullPath(IList<string> drives, string collectionName, string encoderName, Guid mediaType, DateTime startTime, TimeZoneInfo timeZone)
        {
            var localTime = TimeZoneInfo.ConvertTime(startTime, timeZone);
            return Path.Combine(drives.First(), collectionName.SanitizeAll("_", false), localTime.ToString("yyyy-MM-dd"),
                BuildArchiveFilename(encoderName, mediaType, localTime, false, int.MaxValue, false, 0));
        }

        /// <summary>
        /// The file's name, at most <paramref name="maximumLength"/> characters before its
        /// extension; with milliseconds in the time when asked, with the time's UTC offset when
        /// asked, and with the index when it is above 0.
        /// </summary>
        public static string BuildArchiveFilename(string encoderName, Guid mediaType, DateTime localStartTime, bool withMilliseconds, int maximumLength, bool withUtcOffset, int index)
        {
            var name = encoderName.SanitizeAll("_", false) + "_" + StreamingType.FriendlyName(mediaType).SanitizeAll("_", false) + "_"
                       + localStartTime.ToString(withMilliseconds ? "yyyy-MM-dd_HH-mm-ss-fff" : "yyyy-MM-dd_HH-mm-ss");
            if (withUtcOffset)
                name += "_" + TimeZoneInfo.Local.GetUtcOffset(localStartTime).TotalMinutes;
            if (index > 0)
                name += "_" + index;
            return (name.Length > maximumLength ? name.Substring(0, maximumLength) : name) + ".g64";
        }
    }
}

// Written from its callers in 051 and 052 (the archive importers, the restore, the repair of
// unclosed files): an archive file's header as read back (see G64FileWriter): what the writer was
// given, and its frames' times.
using System;
using Lantedor.Video.IO.Helpers;

namespace Lantedor.Video.IO
{
    public class G64FileHeader : G64FileInfo
    {
        /// <summary>The name the archive importers read the time zone under.</summary>
        public OCTimeZoneInfo TheOcTimeZoneInfo
        {
            get { return OcTimeZoneInfo; }
            set { OcTimeZoneInfo = value; }
        }

        /// <summary>The first frame's time; null before the first frame is written.</summary>
        public DateTime? StartTimeUtc { get; set; }
        /// <summary>The last frame written's time (the file may have been cut since); null before the first frame.</summary>
        public DateTime? EndTimeUtc { get; set; }
    }
}

// Written from its callers in 051 and 052 (the archive importers, the restore, the repair of
// unclosed files): an archive file's header as read back (see G64FileWriter).
using System;
using Lantedor.Video.IO.Helpers;

namespace Lantedor.Video.IO
{
    public class G64FileHeader
    {
        public Guid CollectionGuid { get; set; }
        public string CollectionName { get; set; }
        public Guid EncoderGuid { get; set; }
        public string EncoderName { get; set; }
        public Guid UsageGuid { get; set; }
        public Guid OriginGuid { get; set; }
        public Guid MediaTypeGuid { get; set; }
        public OCTimeZoneInfo TheOcTimeZoneInfo { get; set; }
        public bool Encrypted { get; set; }
        /// <summary>The first frame's time; null before the first frame is written.</summary>
        public DateTime? StartTimeUtc { get; set; }
        /// <summary>The last frame written's time (the file may have been cut since); null before the first frame.</summary>
        public DateTime? EndTimeUtc { get; set; }
    }
}

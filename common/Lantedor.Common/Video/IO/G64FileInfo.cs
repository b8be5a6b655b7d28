// Moved from the media engine stand-in (stubs/MediaEngine): what an archive file's header holds
// (see G64FileWriter).
using System;
using Lantedor.Video.IO.Helpers;

namespace Lantedor.Video.IO
{
    /// <summary>What an archive file holds: its source and the time zone of its camera.</summary>
    public class G64FileInfo
    {
        public Guid CollectionGuid { get; set; }
        public string CollectionName { get; set; }
        public Guid EncoderGuid { get; set; }
        public string EncoderName { get; set; }
        public Guid UsageGuid { get; set; }
        public Guid OriginGuid { get; set; }
        public Guid MediaTypeGuid { get; set; }
        public OCTimeZoneInfo OcTimeZoneInfo { get; set; }
        public bool Encrypted { get; set; }

        /// <summary>The name the encrypted archive generation sets.</summary>
        public bool IsStreamEncrypted
        {
            get { return Encrypted; }
            set { Encrypted = value; }
        }
    }
}

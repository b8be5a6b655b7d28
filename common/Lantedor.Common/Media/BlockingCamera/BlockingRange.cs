// Written from its callers (051's archive importer, 054's video viewer): one span of time during
// which a camera's video was blocked.
using System;

namespace Lantedor.Media.BlockingCamera
{
    public class BlockingRange
    {
        /// <summary>When the blocking began; MinValue when the archive holds only its end.</summary>
        public DateTime Start { get; set; } = DateTime.MinValue;

        /// <summary>When it ended; MaxValue while it goes on.</summary>
        public DateTime End { get; set; } = DateTime.MaxValue;

        /// <summary>How much is hidden; byte.MaxValue hides nothing.</summary>
        public byte BlockLevel { get; set; }

        /// <summary>The user security level the blocking was set for.</summary>
        public int UserLevel { get; set; }
    }
}

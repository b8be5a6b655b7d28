// Written from its callers (051's archive importer, 054's video viewer): a camera's blocking
// ranges built from its blocking events. Event 1545 starts a blocking (its value the block level,
// its note the user level), 1546 ends the one that is open.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lantedor.Video.IO;

namespace Lantedor.Media.BlockingCamera
{
    public class MediaBlockingConfiguration
    {
        public const int BlockingStartedEventType = 1545;
        public const int BlockingStoppedEventType = 1546;

        public MediaBlockingConfiguration(IEnumerable<IG64Event> events)
        {
            BlockingRanges = new List<BlockingRange>();
            BlockingRange open = null;
            foreach (var e in events.OrderBy(x => x.Timestamp))
            {
                if ((int)e.Type == BlockingStartedEventType)
                {
                    int userLevel;
                    int.TryParse(e.Note, NumberStyles.Integer, CultureInfo.InvariantCulture, out userLevel);
                    if (open != null)
                        open.End = e.Timestamp;
                    open = new BlockingRange { Start = e.Timestamp, BlockLevel = (byte)Math.Max(0, Math.Min(byte.MaxValue, e.Value)), UserLevel = userLevel };
                    BlockingRanges.Add(open);
                }
                else if ((int)e.Type == BlockingStoppedEventType)
                {
                    if (open == null)
                        BlockingRanges.Add(new BlockingRange { End = e.Timestamp, BlockLevel = (byte)Math.Max(0, Math.Min(byte.MaxValue, e.Value)) });
                    else
                        open.End = e.Timestamp;
                    open = null;
                }
            }
        }

        /// <summary>The ranges in time order; the last one has no end while its blocking goes on.</summary>
        public List<BlockingRange> BlockingRanges { get; private set; }

        /// <summary>The blocking security level of the user who views the video (054's viewer; 0 until it is given).</summary>
        public byte UserSecurityLevel { get; set; }

        /// <summary>
        /// Whether the user may block or unblock the video at the time: as for a camera's live blocking (054's viewer),
        /// when the video is not blocked then or its block level is at least the user's, and the user's level is below 254.
        /// </summary>
        public bool CanBlockUnblock(DateTime time)
        {
            var range = BlockingRanges.LastOrDefault(r => r.Start <= time && time <= r.End && r.BlockLevel < byte.MaxValue);
            return UserSecurityLevel < 254 && (range == null || range.BlockLevel >= UserSecurityLevel);
        }
    }
}

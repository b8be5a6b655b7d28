// Written from its callers in 054 (the block/unblock action editor and the video service): the action that blocks
// (or unblocks) a camera's video, its recipient, for users whose level is weaker than the blocking level.
using System;

namespace Lantedor.Synergis.Routables.Actions.VideoManagement
{
    public class BlockUnblockVideoAction : Action
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>How long the block lasts from its start, when it has no end time.</summary>
        public TimeSpan Duration { get; set; }

        public int BlockingLevel { get; set; }

        /// <summary>The level of the user who blocks or unblocks.</summary>
        public int UserLevel { get; set; }

        public bool IsUnblocking { get; set; }
    }
}

// Written from its callers in 054 (the block/unblock action editor and the video service): blocks a camera's video
// for users under a level, from a time until an end time, for a duration, or for ever.
using System;

namespace Lantedor.Synergis.Routables.Actions.VideoManagement
{
    public class BlockUnblockVideoAction : Action
    {
        public bool IsUnblocking { get; set; }
        public DateTime StartTime { get; set; }
        /// <summary>DateTime.MaxValue for a block with no end; DateTime.MinValue when the duration sets it.</summary>
        public DateTime EndTime { get; set; }
        public TimeSpan Duration { get; set; }
        /// <summary>Users whose blocking level is under this one no longer see the video.</summary>
        public int BlockingLevel { get; set; }
        /// <summary>The level of the user who sets the block.</summary>
        public int UserLevel { get; set; }
    }
}

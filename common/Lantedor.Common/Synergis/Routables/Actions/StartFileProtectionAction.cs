// Written from its callers in 054 (the protect video action's control): protects a camera's video from
// deletion for a time.
using System;

namespace Lantedor.Synergis.Routables.Actions
{
    public class StartFileProtectionAction : Action
    {
        /// <summary>How long the video stays protected; TimeSpan.MaxValue for ever.</summary>
        public TimeSpan ProtectionLength { get; set; }

        /// <summary>How far back from the action the video to protect goes; TimeSpan.MaxValue for all of it.</summary>
        public TimeSpan ApplyingProtectionLength { get; set; }
    }
}

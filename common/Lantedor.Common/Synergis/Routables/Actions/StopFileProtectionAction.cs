// Written from its callers in 054 (the protect video action's control): ends the protection of a
// camera's video.
using System;

namespace Lantedor.Synergis.Routables.Actions
{
    public class StopFileProtectionAction : Action
    {
        /// <summary>How far back from the action the protection ends; TimeSpan.MaxValue for all of it.</summary>
        public TimeSpan StopApplyingProtectionLength { get; set; }
    }
}

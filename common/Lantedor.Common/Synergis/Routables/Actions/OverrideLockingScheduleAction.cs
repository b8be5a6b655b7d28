// Written from its callers in 037 (the Access Manager carries it out).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Overrides a door's unlock schedule for a while: from now for a relative time, or between two times.</summary>
    public class OverrideLockingScheduleAction : Action
    {
        public OverrideLockingScheduleAction()
        {
            ActionType = ActionType.SetMainlockOrReaderSchedule;
        }

        public Guid Door { get; set; }
        /// <summary>True to keep the door unlocked for the while, false to keep it locked.</summary>
        public bool IsUnlocking { get; set; }
        public bool IsRelative { get; set; }
        public RelativeTimeUnit RelativeTimeUnit { get; set; }
        public int RelativeTimeValue { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}

// Written from its caller in 043 (the postpone-arming action's editor).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Postpones the arming of the intrusion area named as recipient.</summary>
    public class PostponeIntrusionAreaArming : Action
    {
        public PostponeIntrusionAreaArming()
        {
            ActionType = ActionType.PostponeIntrusionAreaArming;
        }

        /// <summary>How long the arming is put off.</summary>
        public TimeSpan PostponeDelay { get; set; }

        /// <summary>The delay of the arming once it starts.</summary>
        public TimeSpan ArmingDelay { get; set; }

        /// <summary>True for a master arming, false for a perimeter one.</summary>
        public bool IsMasterArm { get; set; }
    }
}

// Written from its callers in 037 (the Access Manager carries it out).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Empties the people count of an area (antipassback).</summary>
    public class ResetPeopleCountAction : Action
    {
        public ResetPeopleCountAction()
        {
            ActionType = ActionType.AntipassbackResetPeopleCount;
        }

        public Guid Area { get; set; }
    }
}

// Written from its callers in 045 (an operator enforces in-lot violations of a parking zone).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class EnforceInLotViolationAction : Action
    {
        public EnforceInLotViolationAction()
        {
            ActionType = ActionType.EnforceInLotViolation;
            SessionIds = new List<Guid>();
        }

        /// <summary>The sessions to enforce.</summary>
        public ICollection<Guid> SessionIds { get; set; }
    }
}

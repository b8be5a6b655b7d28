// Written from its callers in 037 (the Access Manager carries it out).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Puts a cardholder in an area's people count, or takes them out of it.</summary>
    public class ModifyPeopleCountAction : Action
    {
        public ModifyPeopleCountAction()
        {
            ActionType = ActionType.ModifyPeopleCount;
        }

        public Guid Area { get; set; }
        public Guid Cardholder { get; set; }
        /// <summary>True to count the cardholder in the area, false to take them out.</summary>
        public bool InAccess { get; set; }
    }
}

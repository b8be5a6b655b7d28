// Written from its callers in 037 (the Access Manager carries it out).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Puts a door in maintenance mode or takes it out.</summary>
    public class SetDoorMaintenanceAction : Action
    {
        public SetDoorMaintenanceAction()
        {
            ActionType = ActionType.SetDoorMaintenanceMode;
        }

        public Guid Door { get; set; }
        public bool Enabled { get; set; }
    }
}

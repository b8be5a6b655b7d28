// The Directory stand-in's side of the members the access-control client module (039) calls: a door asked to open
// sends the Access Manager the manual unlock action (as a client's unlock reaches the role), and keeps the behaviors
// and unit it is given; an area's override reaches each of its doors; the system tells whether a door override
// needs an incident report (its element's attribute).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Directory.StandIn
{
    public partial class BODoor
    {
        private readonly Dictionary<BehaviorType, DoorBehavior> m_behaviors = new Dictionary<BehaviorType, DoorBehavior>();

        public Guid MainUnit
        {
            get { return AttributeGuid("MainUnit"); }
            set { Attributes["MainUnit"] = value.ToString(); }
        }

        public bool SupportsOfflineOpenDoor => string.Equals(Attribute("SupportsOfflineOpenDoor"), "true", StringComparison.OrdinalIgnoreCase);

        /// <summary>Sends the door's owner the manual unlock action, the door the source of its event.</summary>
        public void ForceOpenDoor(int transaction)
        {
            var action = ActionBuilder.Build(ActionType.UnlockDoorOnDoorOpening);
            action.Recipient = EntityGuid;
            action.SourceEvent = new CustomEvent { Type = EventType.ManualAction, SourceEntity = EntityGuid, Timestamp = DateTime.UtcNow };
            Server.Send(action);
        }

        public void UpdateBehavior(DoorBehavior behavior)
        {
            m_behaviors[behavior.Type] = behavior;
        }
    }
}

// Written from its caller (047's door item): a behavior of a door and whether it is in force.
namespace Lantedor.Synergis.Common.Enumerations
{
    public class DoorBehavior : Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBehavior
    {
        public DoorBehavior(BehaviorType type, bool active)
        {
            Type = type;
            Active = active;
        }

        public BehaviorType Type { get; }

        public bool Active { get; set; }

        public string XmlData { get; set; }
    }
}

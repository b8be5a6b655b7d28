using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    // In this namespace, which every caller (039's and 040's door pages and reports, 047, 050, 038 and the
    // Directory stand-in) imports.
    public partial interface IBODoor : IBOEntity
    {
        void FetchDoorSides(out IBOAccessPoint entrance, out IBOAccessPoint exit);

        /// <summary>The operator's override of the door's unlock schedule; null when none.</summary>
        Lantedor.Synergis.Common.Interfaces.AccessManager.IDoorAutoUnlockOverride AutoUnlockOverride { get; set; }
        /// <summary>The door's lock output; null when the door has none.</summary>
        IBOAccessPoint DoorLock { get; }
        bool IsLocked { get; }
        bool DoorOpened { get; }
        /// <summary>The door's behavior of the kind (a lock override), or null.</summary>
        Lantedor.Synergis.Common.Enumerations.DoorBehavior GetBehavior(Lantedor.Synergis.Common.Enumerations.BehaviorType type);
    }
}

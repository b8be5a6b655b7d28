// Written from its caller (047's door item): the kinds of behavior a door can be given.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum BehaviorType
    {
        /// <summary>The door is kept unlocked (for maintenance).</summary>
        LockOverride,
        // Named by 039.
        ForceOpenDoor,
        InterlockArea,
        UnlockDoorSubject,
        UnlockForMaintenance,
        // Named by 039 (the door pages and commands).
        AutoUnlockOverridable,
        DoorForced,
        DoorOpenTooLong,
        DoorRex,
        DoorMaintenance = LockOverride,
        // Named by 039's area page: the interlock behavior, whose XML is an XmlSas.
        XmlSas = InterlockArea,
    }
}

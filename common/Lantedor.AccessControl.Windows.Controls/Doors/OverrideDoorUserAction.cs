// Written from its callers in 039 (the door and area tiles' and the system status page's override of the unlock
// schedule): the action the operator picks in the override schedule dialog. The callers only switch on distinct
// members; the product's numbers are not in the checkout, so these are the compiler's values.
namespace Lantedor.AccessControl.Windows.Controls.Doors
{
    public enum OverrideDoorUserAction
    {
        Unlock,
        Lock,
        Secure,
        Cycle,
        UnlockSchedule,
        LockSchedule,
        NormalSchedule,
        LockDown,
        OpenDoorPermanently,
    }
}

// Written from its callers in 045 (the activity trail of operator actions on a parking zone).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ParkingManagementActivitySubType
    {
        InventoryResetRequested = 1,
        EnforcementRequested,
    }
}

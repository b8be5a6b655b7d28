// Written from its callers in 045 (what a camera is to a parking zone).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ParkingCameraPosition
    {
        Undefined,
        Entry,
        Exit,
    }
}

// Written from its callers in 045 (the direction a plate read shows the vehicle moving in).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ParkingCameraRelativeMotion
    {
        Unknown,
        Approaching,
        MovingAway,
    }
}

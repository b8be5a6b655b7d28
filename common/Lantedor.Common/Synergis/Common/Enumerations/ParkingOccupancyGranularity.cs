// Written from its callers in 046 (occupancy reports).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The bucket size of an occupancy report.</summary>
    public enum ParkingOccupancyGranularity
    {
        OneMinute,
        OneHour,
        OneDay,
    }
}

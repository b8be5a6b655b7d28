// Written from its callers in 048 (TileLayout).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>Which alarms a monitoring page's new tiles are armed for: CameraEvents leaves it to the alarm tracking flag.</summary>
    public enum AlarmMonitoredMode
    {
        CameraEvents = 0,
        AllAlarms,
    }
}

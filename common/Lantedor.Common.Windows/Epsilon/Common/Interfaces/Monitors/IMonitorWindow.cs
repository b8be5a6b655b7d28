// Written from its callers in 048 (TileLayout).
namespace Lantedor.Epsilon.Common.Interfaces.Monitors
{
    /// <summary>The window of a monitor.</summary>
    public interface IMonitorWindow
    {
        /// <summary>Gets or sets whether the window shows only the video of the active page, full screen.</summary>
        bool IsFullscreenVideo { get; set; }
        /// <summary>The native handle of the window (054's video renders into it).</summary>
        System.IntPtr Hwnd { get; }
    }
}

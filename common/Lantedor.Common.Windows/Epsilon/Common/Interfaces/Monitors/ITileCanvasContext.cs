// Written from its caller in 054 (a video tile stops synchronizing its video while the canvas collapses).
namespace Lantedor.Epsilon.Common.Interfaces.Monitors
{
    /// <summary>The state of a monitor's tile canvas that its tiles read.</summary>
    public interface ITileCanvasContext
    {
        /// <summary>True while the canvas collapses its tiles.</summary>
        bool IsCollapsing { get; }
    }
}

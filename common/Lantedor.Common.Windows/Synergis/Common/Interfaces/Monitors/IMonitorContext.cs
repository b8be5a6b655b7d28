// Written from its caller in 048 (Tile): the data context a monitor gives the elements it shows.
namespace Lantedor.Synergis.Common.Interfaces.Monitors
{
    /// <summary>Tells an element which monitor it is shown in.</summary>
    public interface IMonitorContext
    {
        Lantedor.Epsilon.Common.Interfaces.Workspace.IMonitor Monitor { get; }
    }
}

// Written from its caller in 048 (Tile): the data context a monitor gives the elements it shows.
namespace Lantedor.Synergis.Common.Interfaces.Monitors
{
    /// <summary>Tells an element which monitor it is shown in.</summary>
    public interface IMonitorContext
    {
        Lantedor.Epsilon.Common.Interfaces.Workspace.IMonitor Monitor { get; }
        /// <summary>The monitor's named parts the element may look at ("canvas": the tile canvas's context); null for a name it lacks.</summary>
        object this[string name] { get; }
    }
}

// Written from its caller in 048 (TileLayout).
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Windows.Data.Remoting
{
    /// <summary>A page that shows the tile page of another workstation.</summary>
    public interface IRemotingPage
    {
        /// <summary>Gets the tile page shown.</summary>
        ITileLayout DisplayedLayout { get; }
    }
}

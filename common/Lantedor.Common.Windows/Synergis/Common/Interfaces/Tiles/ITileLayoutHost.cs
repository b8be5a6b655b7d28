// Written from its callers in 054: a page that shows a page of tiles (048's TileLayout is one).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A monitor page that shows tiles.</summary>
    public interface ITileLayoutHost
    {
        /// <summary>Gets the page of tiles shown, or null.</summary>
        ITileLayout DisplayedLayout { get; }
    }
}

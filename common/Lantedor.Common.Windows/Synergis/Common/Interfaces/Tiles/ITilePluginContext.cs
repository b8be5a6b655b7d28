// Written from its callers in 048 and the plug-ins of 039 and 054.
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>What a tile asks its plug-ins to show: the content group, its current content, the tile's state and page.</summary>
    public interface ITilePluginContext
    {
        ITileLayout Layout { get; }

        ITileState State { get; }

        ITileContentGroup ContentGroup { get; }

        /// <summary>Gets the content currently shown of the group, or null.</summary>
        ITileContent Content { get; }

        TileContext TileContext { get; }
    }
}

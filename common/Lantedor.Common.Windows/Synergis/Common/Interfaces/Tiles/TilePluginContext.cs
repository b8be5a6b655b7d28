// Written from its callers in 048 (Tile, TileLayout).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The context a tile hands its plug-ins; Empty clears them.</summary>
    public class TilePluginContext : ITilePluginContext
    {
        /// <summary>
        /// Every member of Empty is null, so its Content is null as well and ToString reports no
        /// content.
        /// </summary>
        public static readonly TilePluginContext Empty = new TilePluginContext(null, null, null, null);

        public TilePluginContext(ITileLayout layout, ITileState state, ITileContentGroup contentGroup, TileContext tileContext)
        {
            Layout = layout;
            State = state;
            ContentGroup = contentGroup;
            TileContext = tileContext;
        }

        public ITileLayout Layout { get; private set; }

        public ITileState State { get; private set; }

        public ITileContentGroup ContentGroup { get; private set; }

        /// <summary>
        /// Read through the group on each call, so it follows the group's Current as that changes
        /// instead of keeping the value at construction.
        /// </summary>
        public ITileContent Content { get { return ContentGroup == null ? null : ContentGroup.Current; } }

        public TileContext TileContext { get; private set; }

        public override string ToString()
        {
            // A null Content prints "none"; the state is written by its own ToString.
            return string.Format("content {0}, tile state {1}", Content == null ? "none" : Content.Title, State);
        }
    }
}

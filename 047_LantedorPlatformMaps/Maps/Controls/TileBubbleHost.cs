// Written from its callers (BubbleManager, MapHost): the bubble showing a tile of a view's content on a
// map: the content goes into the tile box's tile and the bubble opens beside the view.
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Maps.Controls
{
    public sealed class TileBubbleHost : BubbleHost
    {
        private IMapObjectView m_view;
        private IMapInstance m_mapInstance;

        public TileBubbleHost(MapBubbleControl bubble, TileBox tileBox)
        {
            Bubble = bubble;
            TileBox = tileBox;
        }

        public TileBox TileBox { get; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
        }

        /// <summary>Shows the content in the tile and opens the bubble beside the view.</summary>
        public void Attach(IMapObjectView view, IMapInstance mapInstance, ITileContentGroup content)
        {
            m_view = view;
            m_mapInstance = mapInstance;
            TileBox.ContentGroup = content;
            Refresh();
            Bubble.Show(false);
        }

        /// <summary>Places the bubble again beside its view.</summary>
        public void Refresh()
        {
            if (m_view != null && m_mapInstance != null)
            {
                Bubble.Attach(m_mapInstance, m_view.Location, m_view.ActualWidth, m_view.ActualHeight);
            }
        }

        /// <summary>Closes the bubble and empties the tile.</summary>
        public void Detach()
        {
            Bubble.Hide();
            TileBox.ContentGroup = null;
            m_view = null;
            m_mapInstance = null;
        }
    }
}

// Written from its callers in 048 (Tile): what a tile's plug-ins and their hosts share.
using System;
using System.Windows;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public class TileContext : ITileContext
    {
        private Size m_renderSize;

        public Size RenderSize
        {
            get { return m_renderSize; }
            set
            {
                if (m_renderSize == value)
                    return;
                m_renderSize = value;
                RenderSizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler RenderSizeChanged;
    }
}

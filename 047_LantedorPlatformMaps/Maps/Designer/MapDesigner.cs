// Written from its callers (the designer's toolbar items): the map designer the toolbar acts on; it
// tells when its map is loaded and passes its keys and clicks to the toolbar.
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Maps.Designer
{
    public class MapDesigner : UserControl
    {
        private bool m_isMapLoaded;

        public event EventHandler IsMapLoadedChanged;

        public bool IsMapLoaded
        {
            get { return m_isMapLoaded; }
            set
            {
                if (m_isMapLoaded != value)
                {
                    m_isMapLoaded = value;
                    IsMapLoadedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}

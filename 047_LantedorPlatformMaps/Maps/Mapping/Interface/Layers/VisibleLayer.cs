// Written from its caller (MapLayerSelectionCtl): a sub-layer of an imported layer and whether it shows.
using System.Collections.Generic;

namespace Lantedor.Mapping.Interface.Layers
{
    public class VisibleLayer
    {
        public string Id { get; set; }

        public bool IsVisible { get; set; }

        public List<VisibleLayer> SubLayers { get; set; }
    }
}

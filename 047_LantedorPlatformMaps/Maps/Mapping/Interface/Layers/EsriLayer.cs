// Written from its callers (MapLayerSelectionCtl, GeographicMapCanvas): a layer imported into a
// map (a KML file), as the map's configuration keeps it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Mapping.Interface.Layers
{
    public class EsriLayer : ICloneable
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }

        public bool IsDisplayed { get; set; }

        public bool IsPartialChecked { get; set; }

        public int Opacity { get; set; }

        public int ZIndex { get; set; }

        public EsriLayerType Type { get; set; }

        public List<VisibleLayer> SubLayers { get; set; }

        public object Clone()
        {
            var clone = (EsriLayer)MemberwiseClone();
            clone.SubLayers = SubLayers?.ToList();
            return clone;
        }
    }
}

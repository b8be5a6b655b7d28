// Written from its caller (MapLayerSelectionCtl): the layers imported into a map.
using System;
using System.Collections.Generic;

namespace Lantedor.Mapping.Interface.Layers
{
    public class SpecificMapConfiguration : ISpecificMapConfiguration
    {
        public Guid Id { get; set; }

        public List<EsriLayer> Layers { get; set; }

        public EsriLayerType Type { get; set; }
    }
}

// Written from its callers (MapLayerSelectionCtl, GeographicMapCanvas): the layers imported into a map.
using System;
using System.Collections.Generic;

namespace Lantedor.Mapping.Interface.Layers
{
    public interface ISpecificMapConfiguration
    {
        Guid Id { get; }

        List<EsriLayer> Layers { get; set; }

        EsriLayerType Type { get; set; }
    }
}

// Written from its implementer (LayerDescriptor) and callers (MapHost, the layers audit formatter): a
// layer the map service offers, which creates the layer.
using System;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ILayerDescriptor
    {
        Guid Id { get; }

        string Name { get; }

        IMapLayer CreateLayer();
    }
}

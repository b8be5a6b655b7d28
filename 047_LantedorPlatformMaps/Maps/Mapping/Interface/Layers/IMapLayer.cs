// Written from its callers (MapHost, GeographicMapCanvas, LayerDescriptor, the diagnostic control):
// a layer of the map engine. The map host also named it under Lantedor.Platform.Interfaces.Maps;
// its callers name this one.
using System;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Mapping.Interface.Layers
{
    public interface IMapLayer
    {
        Guid Id { get; }

        int Priority { get; }

        string DisplayName { get; }

        bool IsDisplayed { get; set; }

        void Initialize(IMapEngine mapEngine);

        void Update(IMapContext context);
    }
}

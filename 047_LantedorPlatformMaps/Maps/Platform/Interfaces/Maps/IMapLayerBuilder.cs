// Written from its caller (MapHost): a component that builds the layers a kind of map shows.
using System;
using System.Collections.Generic;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapLayerBuilder
    {
        Guid UniqueId { get; }

        int Priority { get; }

        bool IsSupported(IMapContext context);

        IList<IMapLayer> CreateLayers(IMapContext context);
    }
}

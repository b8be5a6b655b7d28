// Written from its implementer (MapContext): the map a view is created for.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapContext
    {
        bool EditMode { get; }

        Guid MapId { get; }

        Guid MapType { get; }
    }
}

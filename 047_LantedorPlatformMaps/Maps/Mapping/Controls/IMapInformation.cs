// Written from its implementer (GeographicMapCanvas.MapInformation) and the engine that is given it:
// the map the engine shows.
using System;

namespace Lantedor.Mapping.Controls
{
    public interface IMapInformation
    {
        Guid Id { get; }

        string Name { get; }
    }
}

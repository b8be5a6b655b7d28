// Written from its implementer (MapItem) and callers: a view the map engine places on the map.
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Mapping.Controls
{
    public interface IMapItem : IMapObjectView
    {
    }
}

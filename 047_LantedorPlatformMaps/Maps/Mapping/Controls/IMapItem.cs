// Written from its implementer (MapItem) and callers: a view the map engine places on the map, told when
// its tile opens and closes (MapItem has those members).
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Mapping.Controls
{
    public interface IMapItem : IMapObjectView, ITileMapObjectViewCallback
    {
    }
}

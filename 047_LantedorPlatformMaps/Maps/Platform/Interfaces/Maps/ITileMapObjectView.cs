// Written from its callers (MapHost): a map view that can show a tile of its own content.
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ITileMapObjectView : IMapObjectView
    {
        ITileContentGroup RetrieveContent();
    }
}

// Written from its caller (MapHost): the page and tile a map control is shown in.
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapControlContext
    {
        object Page { get; }

        ITileState TileState { get; }
    }
}

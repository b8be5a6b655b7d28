// Written from its caller (MapHost): the page and tile a map control is shown in.

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapControlContext
    {
    }
}

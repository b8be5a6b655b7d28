// Written from its caller (MapHost): a map object drawn through several points, in view when one of
// them is.
using Lantedor.Mapping.Interface;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMultiplePoints
    {
        bool IsPartOfArea(LatLngRectangle area);
    }
}

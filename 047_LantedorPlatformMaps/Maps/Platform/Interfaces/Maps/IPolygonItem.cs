// Written from its caller (MapItem): a map item drawn as a polygon of points rather than placed at one.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IPolygonItem
    {
    }
}

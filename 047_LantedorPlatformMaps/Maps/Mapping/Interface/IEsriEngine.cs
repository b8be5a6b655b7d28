// Written from its caller (GeographicMapCanvas): a map engine drawing a GIS server's maps.
namespace Lantedor.Mapping.Interface
{
    public interface IEsriEngine : IMapEngine
    {
    }
}

// Written from its callers: a tile source of the map library (TilesMapProviderBase).
namespace Lantedor.Platform.Maps.Interfaces
{
    public interface IMapProvider
    {
        bool IsGeoLocalized { get; set; }

        double GetScale();
    }
}

// Written from its callers (GeographicMapCanvas, MappingHelper, the map provider configuration): the
// kind of a map, which tells the licence it needs.
namespace Lantedor.Platform.Maps.Helpers
{
    public enum MappingType
    {
        /// <summary>No known provider.</summary>
        None,
        /// <summary>A floor plan drawn from an image (its tiles made by MapCruncher).</summary>
        Image,
        /// <summary>A geographic map from a tile provider.</summary>
        Geographic,
        /// <summary>A geographic map from a custom tile server address.</summary>
        Custom,
        /// <summary>A map from a GIS server.</summary>
        GIS
    }
}

// Written from its caller (SymbolVisual): a KML point placemark and its icon.
namespace Lantedor.Mapping.Interface
{
    public class MapSymbol : MapMarker
    {
        public MapPoint LatLng { get; set; }

        public MapIcon IconUri { get; set; }
    }
}

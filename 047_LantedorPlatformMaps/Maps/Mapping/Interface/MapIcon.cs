// Written from its caller (SymbolVisual): the icon of a KML placemark, at an address or embedded,
// with its scale and hot spot.
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;

namespace Lantedor.Mapping.Interface
{
    public class MapIcon
    {
        public string IconUri { get; set; }

        public byte[] IconEmbedded { get; set; }

        public bool IsUri => !string.IsNullOrEmpty(IconUri);

        public double Scale { get; set; } = 1.0;

        public double HotSpotX { get; set; }

        public double HotSpotY { get; set; }

        public HotSpotUnits HotSpotXUnits { get; set; }

        public HotSpotUnits HotSpotYUnits { get; set; }

        public bool IsInitialized()
        {
            return IsUri || (IconEmbedded != null && IconEmbedded.Length > 0);
        }
    }
}

// Written from its callers (PolyLineVisual, SymbolVisual): a KML placemark with its name and description.
using System.Windows.Media;

namespace Lantedor.Mapping.Interface
{
    public abstract class MapMarker
    {
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>The colour of a KML colour value, whose bytes are alpha, blue, green, red from the highest.</summary>
        public static Color ToColor(uint kmlColor)
        {
            return Color.FromArgb((byte)(kmlColor >> 24), (byte)kmlColor, (byte)(kmlColor >> 8), (byte)(kmlColor >> 16));
        }
    }
}

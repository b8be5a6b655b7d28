// Written from its caller (047's GeographicMapCanvas): the map providers' settings of the map canvas.
using System.Collections.Generic;

namespace Lantedor.Synergis.Configuration.Sections
{
    public class MapCanvasSection
    {
        /// <summary>The section the application read; its defaults until the host sets another.</summary>
        public static MapCanvasSection Config { get; set; } = new MapCanvasSection();

        public List<MapProviderConfiguration> MapProviderConfigurations { get; } = new List<MapProviderConfiguration>();
    }

    /// <summary>The settings of one map provider, found by its name.</summary>
    public class MapProviderConfiguration
    {
        public string Name { get; set; }

        public int MaxZoomLevel { get; set; } = 17;
    }
}

// Written from its callers (047's map canvas, host, tile provider, smart-click, 039's notification
// viewers): a map entity, as the Directory keeps it. In the map library, because its members use the
// map library's geometry.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOMap : IBOEntity
    {
        /// <summary>The tile or GIS provider; empty for an image map.</summary>
        Guid ProviderId { get; }

        /// <summary>Whether the map's coordinates are latitudes and longitudes.</summary>
        bool GeoLocalized { get; }

        /// <summary>Whether the map is an image cut into tiles.</summary>
        bool IsMapImage { get; }

        int MaxZoom { get; }

        /// <summary>Meters per unit of an image map; zero or less when unknown.</summary>
        double ScaleFactor { get; }

        /// <summary>Changes whenever the map's tiles do.</summary>
        Guid Version { get; }

        int DPI { get; }

        uint BackgroundColor { get; }

        bool HideEmptyLayers { get; set; }

        bool IsSynchronizing { get; }

        bool IsFederated { get; }

        /// <summary>The servers that serve the map's tiles.</summary>
        List<string> ServerUris { get; }

        /// <summary>The objects placed on the map.</summary>
        IList<Lantedor.Platform.Interfaces.Maps.IMapObject> MapObjects { get; }

        /// <summary>The points tying an image map to the earth; null for a geographic map.</summary>
        Lantedor.Mapping.Interface.GeoReference GeoReference { get; }

        /// <summary>The view the map opens at.</summary>
        Lantedor.Mapping.Controls.MapViewXml DefaultView { get; }

        /// <summary>The part of the image the map shows.</summary>
        System.Windows.Rect Crop { get; }

        /// <summary>The layers shown, their order and opacity, as the user left them.</summary>
        List<Lantedor.Mapping.Interface.Layers.IVisibleLayer> Layers { get; set; }

        /// <summary>The layers imported from other maps.</summary>
        List<Lantedor.Mapping.Interface.Layers.ISpecificMapConfiguration> SpecificMaps { get; set; }
    }
}

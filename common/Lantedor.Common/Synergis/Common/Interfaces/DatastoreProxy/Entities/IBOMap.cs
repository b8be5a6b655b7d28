// Written from its callers (047's map canvas, host, tile provider, smart-click): a map entity, as the
// Directory keeps it. Only the members whose types stand so far.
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

        bool HideEmptyLayers { get; }

        bool IsSynchronizing { get; }

        bool IsFederated { get; }

        /// <summary>The servers that serve the map's tiles.</summary>
        List<string> ServerUris { get; }
    }
}

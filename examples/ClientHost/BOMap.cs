// The client's map entity as the Directory stand-in holds it: the map interface is the map library's (047, a WPF
// library the stand-in does not reference), so the host declares the map and the stand-in makes it for <Map> elements
// (DirectoryServer.Load with BOMap.Creators). Its members are the element's attributes:
//   <Map Id=".." Name=".." Provider="TILE OR GIS PROVIDER" GeoLocalized="false" MaxZoom="22" ScaleFactor="0"
//        Version=".." Dpi="96" BackgroundColor="4294967295" Servers="URI..." />
// A map without Provider is an image map (its own tiles).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lantedor.Directory.StandIn;
using Lantedor.Mapping.Controls;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace ClientHost
{
    public class BOMap : BOEntity, IBOMap
    {
        /// <summary>The makers the host hands DirectoryServer.Load: a map for each Map element.</summary>
        public static readonly IDictionary<EntityType, Func<DirectoryServer, Guid, BOEntity>> Creators =
            new Dictionary<EntityType, Func<DirectoryServer, Guid, BOEntity>> { { EntityType.Map, (server, id) => new BOMap(server, id) } };

        public BOMap(DirectoryServer server, Guid id)
            : base(server, id, EntityType.Map)
        {
        }

        public Guid ProviderId { get { return Value("Provider", Guid.Empty); } }

        public bool GeoLocalized { get { return Value("GeoLocalized", false); } }

        /// <summary>True when the map names no provider: it is an image cut into its own tiles.</summary>
        public bool IsMapImage { get { return ProviderId == Guid.Empty; } }

        public int MaxZoom { get { return Value("MaxZoom", 22); } }

        public double ScaleFactor { get { return Value("ScaleFactor", 0d); } }

        public Guid Version { get { return Value("Version", Guid.Empty); } }

        public int DPI { get { return Value("Dpi", 96); } }

        public uint BackgroundColor { get { return Value("BackgroundColor", 0xFFFFFFFFu); } }

        public bool HideEmptyLayers { get; set; }

        /// <summary>False: the stand-in's maps are not being synchronized from another system.</summary>
        public bool IsSynchronizing { get { return false; } }

        /// <summary>The Servers attribute's URIs.</summary>
        public List<string> ServerUris
        {
            get { return Value("Servers", string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
        }

        public IList<IMapObject> MapObjects { get; } = new List<IMapObject>();

        /// <summary>None: the file ties no map to the earth.</summary>
        public GeoReference GeoReference { get { return null; } }

        /// <summary>None: the map opens at its whole extent.</summary>
        public MapViewXml DefaultView { get { return null; } }

        /// <summary>Empty: the whole image is shown.</summary>
        public System.Windows.Rect Crop { get { return System.Windows.Rect.Empty; } }

        public List<IVisibleLayer> Layers { get; set; } = new List<IVisibleLayer>();

        public List<ISpecificMapConfiguration> SpecificMaps { get; set; } = new List<ISpecificMapConfiguration>();

        /// <summary>The attribute of that name of the map's element; the fallback when it has none.</summary>
        private T Value<T>(string name, T fallback)
        {
            string text;
            if (!Attributes.TryGetValue(name, out text))
                return fallback;
            return typeof(T) == typeof(Guid) ? (T)(object)Guid.Parse(text) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}

/*
 * Tests map-library rules that need no window: licence checks, mapping-type lookup, quadkeys, the
 * tile cache and tile servers, layer-visibility audit and the two tile projections. The licence
 * and mapping-type tests share the MappingHelper.Instance singleton, so each one calls Initialize
 * itself with a proxy from LogOn before asserting, and never relies on what an earlier test left
 * there. The tile tests build a TilesMapProvider over a TileMap and a TileServers list. The
 * provider first looks in a cache folder named after the map's entity guid, and only then asks the
 * listed servers. That folder is deleted in a finally block so no tile outlives its test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using GMap.NET;
using Lantedor.Directory.StandIn;
using Lantedor.Geometry;
using Lantedor.Mapping.Controls;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Audit;
using Lantedor.Platform.Maps.Audit;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Platform.Maps.Storage;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Common.XmlBusinessObjects.Map;
using Xunit;

namespace Tests.ClientLibraries
{
    /// <summary>The map library's (047) rules that run without WPF: the licence check, quadkeys, the tile cache, clustering.</summary>
    public class MapLibraryTests
    {
        private static DirectoryProxy LogOn()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            return proxy;
        }

        [Fact]
        public void MapLicenceCheckRefusesEveryKindOfMapUnderTheSystemsLicence()
        {
            DirectoryProxy proxy = LogOn();
            // With no proxy the helper has nothing to read a licence from, so even the image kind
            // is refused.
            MappingHelper.Instance.Initialize(null);
            Assert.False(MappingHelper.Instance.IsLicenseAvailable(MappingType.Image));

            // Re-initialized with the logged-on proxy, every value of MappingType is still
            // refused, and so is the provider-id overload called with Guid.Empty.
            MappingHelper.Instance.Initialize(proxy);
            foreach (MappingType kind in Enum.GetValues(typeof(MappingType)))
            {
                Assert.False(MappingHelper.Instance.IsLicenseAvailable(kind));
            }
            Assert.False(MappingHelper.Instance.IsLicenseAvailable(Guid.Empty));
        }

        [Fact]
        public void MappingTypeComesFromTheProviderAndTheSystemsMapConfiguration()
        {
            DirectoryProxy proxy = LogOn();
            var custom = new XmlMapProviderConfiguration { ProviderId = Guid.NewGuid(), Name = "Custom", IsCustom = true, UrlAddress = "http://127.0.0.1/{z}/{x}/{y}.png" };
            var gis = new XmlMapProviderConfiguration { ProviderId = Guid.NewGuid(), Name = "Gis", MappingType = MappingType.GIS };
            var management = new XmlMapManagement();
            management.MapProviders.Add(custom);
            management.MapProviders.Add(gis);
            // The provider list is stored in the system configuration before Initialize runs, so
            // the helper has both providers to look up when it is initialized.
            proxy.EntityManager.SystemConfiguration.AddOrUpdateSystemConfigElement(SystemConfigurationType.MapProviders, Guids.SystemConfiguration, Guid.Empty, management.Serialize(), 1);
            MappingHelper.Instance.Initialize(proxy);

            // Each lookup takes a different route: Guid.Empty gives Image, the Esri id gives GIS,
            // the IsCustom flag gives Custom, the configured MappingType gives GIS, and an unknown
            // id gives None.
            Assert.Equal(MappingType.Image, MappingHelper.Instance.FindMappingType(Guid.Empty));
            Assert.Equal(MappingType.GIS, MappingHelper.Instance.FindMappingType(MappingHelper.EsriProviderId));
            Assert.Equal(MappingType.Custom, MappingHelper.Instance.FindMappingType(custom.ProviderId));
            Assert.Equal(MappingType.GIS, MappingHelper.Instance.FindMappingType(gis.ProviderId));
            Assert.Equal(MappingType.None, MappingHelper.Instance.FindMappingType(Guid.NewGuid()));
            Assert.Equal("Custom", MappingHelper.Instance.GetProviderName(proxy, custom.ProviderId));
        }

        [Fact]
        public void QuadKeyInterleavesTheTileBitsFromTheTopLevel()
        {
            // Digits run from the top level down, each digit being the x bit plus twice the y bit.
            // For x=3 (011) and y=5 (101) at level 3: mask 4 gives 0+2=2, mask 2 gives 1+0=1, mask
            // 1 gives 1+2=3, so the key is "213". Level 0 has no digits.
            Assert.Equal("213", MapsHelper.TileXyToQuadKey(3, 5, 3));
            Assert.Equal("0", MapsHelper.TileXyToQuadKey(0, 0, 1));
            Assert.Equal(string.Empty, MapsHelper.TileXyToQuadKey(0, 0, 0));
        }

        [Fact]
        public void TilesAreServedFromTheMapsCacheOnlyWhileTheMapsVersionIsTheCachedOne()
        {
            var map = new TileMap { Version = Guid.NewGuid() };
            // The cache folder is the map's entity guid in "N" format, 32 hex digits without
            // hyphens, under MapsHelper.CacheFolder.
            string cacheFolder = Path.Combine(MapsHelper.CacheFolder, map.EntityGuid.ToString("N"));
            try
            {
                var servers = new TileServers();
                using (var provider = new TilesMapProvider(servers, "tiles", map, true, 0, 3))
                {
                    // The first provider of a map records its version in the cache's status.
                    Assert.Equal(map.Version, MapsHelper.GetMapStatus(new FolderTilesStorage(MapsHelper.CacheFolder), map.EntityGuid).Version);
                    Directory.CreateDirectory(cacheFolder);
                    // Tile (1,2) at level 2 has quadkey "21" (mask 2: 0+2, mask 1: 1+0), so the
                    // bytes are written as 21.png where the provider will look for them.
                    File.WriteAllBytes(Path.Combine(cacheFolder, MapsHelper.TileXyToQuadKey(1, 2, 2) + ".png"), new byte[] { 1, 2, 3 });
                    PureImage cached = provider.GetTileImage(new GPoint(1, 2), 2);
                    Assert.Equal(new byte[] { 1, 2, 3 }, cached.Data.ToArray());
                    // A tile not in the cache needs a server; there is none.
                    Assert.Null(provider.GetTileImage(new GPoint(0, 0), 2));
                }

                // A new version makes the recorded cache status stale. The next provider no longer
                // serves 21.png, and with no server listed it returns null.
                map.Version = Guid.NewGuid();
                using (var stale = new TilesMapProvider(servers, "tiles", map, true, 0, 3))
                {
                    Assert.Null(stale.GetTileImage(new GPoint(1, 2), 2));
                }
            }
            finally
            {
                // Removed even when an assertion fails, so a cached tile cannot leak into another
                // test that uses the same map folder.
                if (Directory.Exists(cacheFolder))
                {
                    Directory.Delete(cacheFolder, true);
                }
            }
        }

        [Fact]
        public void TilesAreFetchedFromTheMapServerThatAnswersAndItIsKeptForTheNextTiles()
        {
            var map = new TileMap { Version = Guid.NewGuid() };
            string cacheFolder = Path.Combine(MapsHelper.CacheFolder, map.EntityGuid.ToString("N"));
            try
            {
                using (var server = new TileServerStandIn())
                {
                    // The URL path is the "tiles" name passed to the provider, followed by the map
                    // guid in "N" format, then the quadkey file.
                    string prefix = "/tiles/" + map.EntityGuid.ToString("N") + "/";
                    server.Tiles[prefix + MapsHelper.TileXyToQuadKey(1, 2, 2) + ".png"] = new byte[] { 7, 8, 9 };
                    // Tile (2,2) at level 2 has quadkey "30": mask 2 gives 1+2=3 and mask 1 gives
                    // 0.
                    server.Tiles[prefix + MapsHelper.TileXyToQuadKey(2, 2, 2) + ".png"] = new byte[] { 4 };
                    var servers = new TileServers();
                    servers.BaseUris.Add(server.Address);
                    using (var provider = new TilesMapProvider(servers, "tiles", map, true, 0, 3))
                    {
                        Assert.Equal(new byte[] { 7, 8, 9 }, provider.GetTileImage(new GPoint(1, 2), 2).Data.ToArray());
                        Assert.Equal("https://" + server.Address + prefix.TrimEnd('/'), provider.CurrentBaseUri);
                        Assert.Equal(new byte[] { 4 }, provider.GetTileImage(new GPoint(2, 2), 2).Data.ToArray());
                        // The server kept answers a missing tile with 404: the provider reports it.
                        Assert.ThrowsAny<Exception>(() => provider.GetTileImage(new GPoint(0, 0), 2));
                        // Three requests for three tiles: each GetTileImage asked the server
                        // exactly once, with no retry or extra probing.
                        Assert.Equal(3, server.Requests.Count);
                    }
                }
            }
            finally
            {
                if (Directory.Exists(cacheFolder))
                {
                    Directory.Delete(cacheFolder, true);
                }
            }
        }

        [Fact]
        public void LayersAuditRecordsOnlyTheLayersWhoseVisibilityFlipped()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid(), map = Guid.NewGuid();
            // Layer a goes from hidden to shown, b from shown to hidden, and c stays shown, so
            // only a and b should be recorded.
            var oldLayers = new[] { new LayerXml { Id = a, IsDisplayed = false }, new LayerXml { Id = b, IsDisplayed = true }, new LayerXml { Id = c, IsDisplayed = true } };
            var newLayers = new[] { new LayerXml { Id = a, IsDisplayed = true }, new LayerXml { Id = b, IsDisplayed = false }, new LayerXml { Id = c, IsDisplayed = true } };
            var attribute = new CustomAuditAttribute("ACC6522E-63D2-4613-A763-CF0A1FB69FCC", 4794, typeof(AuditFormatterMapLayers));

            List<AuditData> records = new AuditFormatterMapLayers().GetAuditData(new AuditDataStorage(map, oldLayers, newLayers), attribute).ToList();

            Assert.Equal(2, records.Count);
            // Both records carry an AuditDataListItemAddition whose ItemName is the layer guid as
            // a string. The change type tells an addition from a removal, and records follow the
            // order of the layer lists.
            var added = AuditData.Deserialize<AuditDataListItemAddition>(records[0].ValueEx);
            var removed = AuditData.Deserialize<AuditDataListItemAddition>(records[1].ValueEx);
            Assert.Equal(ListItemAdditionType.Add, added.ChangeType);
            Assert.Equal(a.ToString(), added.ItemName);
            Assert.Equal(ListItemAdditionType.Remove, removed.ChangeType);
            Assert.Equal(b.ToString(), removed.ItemName);
            Assert.All(records, r => Assert.Equal(attribute.PropertyId, r.PropertyId));
            // Identical old and new lists produce no record at all.
            Assert.Empty(new AuditFormatterMapLayers().GetAuditData(new AuditDataStorage(map, oldLayers, oldLayers), attribute));
        }

        [Fact]
        public void GeographicTilesUseAnUnclampedMercatorAndImageTilesAPlainGrid()
        {
            NonRestrictedMercatorProjection mercator = NonRestrictedMercatorProjection.Instance;
            // At zoom 1 the world is two 256-pixel tiles across, 512 pixels, so latitude 0 and
            // longitude 0 fall on pixel (256,256).
            GPoint center = mercator.FromLatLngToPixel(0, 0, 1);
            Assert.Equal(256, center.X);
            Assert.Equal(256, center.Y);
            // Pixel (0,0) maps back to the Mercator latitude limit, about 85.0511, and to
            // longitude -180.
            PointLatLng topLeft = mercator.FromPixelToLatLng(0, 0, 1);
            Assert.Equal(85.0511, topLeft.Lat, 4);
            Assert.Equal(-180, topLeft.Lng, 6);
            // Beyond the Mercator limit the pixel leaves the tile matrix instead of being clamped.
            Assert.True(mercator.FromLatLngToPixel(89, 0, 1).Y < 0);

            var image = new ImageProjection(3);
            // At zoom 2 the plain grid is 1024 pixels across, with latitude running down from 90
            // and longitude across from -180, so (-90,180) is the far corner (1024,1024).
            GPoint corner = image.FromLatLngToPixel(-90, 180, 2);
            Assert.Equal(1024, corner.X);
            Assert.Equal(1024, corner.Y);
            // Tracing the grid back: x 512 of 1024 is longitude 0, and y 256 of 1024 is 90 -
            // 180×0.25 = 45.
            PointLatLng middle = image.FromPixelToLatLng(512, 256, 2);
            Assert.Equal(45, middle.Lat, 6);
            Assert.Equal(0, middle.Lng, 6);
        }

        /// <summary>
        /// Server list for the provider. The event's accessors do nothing, so subscriptions are
        /// dropped and it is never raised. BaseUris starts empty, which leaves the provider only
        /// the cache unless a test adds a server.
        /// </summary>
        private sealed class TileServers : ITilesMapServerProvider
        {
            public event EventHandler MapServerChanged { add { } remove { } }

            public List<string> BaseUris { get; } = new List<string>();
        }

        /// <summary>
        /// Minimal map entity for the tile provider. Version is settable so a test can make the
        /// cache stale, and ProviderId is Guid.Empty, which the mapping-type test shows resolves to
        /// Image.
        /// </summary>
        private sealed class TileMap : FakeEntity, IBOMap
        {
            public TileMap() : base(EntityType.Map) { }
            public Guid Version { get; set; }
            public Guid ProviderId => Guid.Empty;
            public bool GeoLocalized => true;
            public bool IsMapImage => true;
            public int MaxZoom => 3;
            public double ScaleFactor => 0;
            public int DPI => 96;
            public uint BackgroundColor => 0;
            public bool HideEmptyLayers { get; set; }
            public bool IsSynchronizing => false;
            public bool IsFederated => false;
            public List<string> ServerUris { get; } = new List<string>();
            public IList<IMapObject> MapObjects { get; } = new List<IMapObject>();
            public GeoReference GeoReference => null;
            public MapViewXml DefaultView => null;
            public Rect Crop => Rect.Empty;
            public List<IVisibleLayer> Layers { get; set; }
            public List<ISpecificMapConfiguration> SpecificMaps { get; set; }
        }
    }
}

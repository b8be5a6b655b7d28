// Written from its callers (map items, bubbles, MapHost, GeographicMapCanvas): the map library's helpers
// for entities on maps: layers by entity type, linked entities, prefetching views' entities, the
// default map and provider, the tree of imported layers, item bounds and menus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GMap.NET.MapProviders;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Geometry;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Controls;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Mapping.WPF.Controls;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Controls.Menu;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.Helpers
{
    public static partial class MapsHelper
    {
        /// <summary>The map items whose [MapLayer] gives the layer of an entity type (apart, so that the helper's other rules need no WPF).</summary>
        private static class LayerItems
        {
            internal static readonly Dictionary<EntityType, Type> ByEntityType = new Dictionary<EntityType, Type>
            {
            { EntityType.Zone, typeof(Zone) },
            { EntityType.IntrusionDetectionArea, typeof(IntrusionArea) },
            { EntityType.ParkingZone, typeof(ParkingZone) },
            { EntityType.Camera, typeof(Camera) },
            { EntityType.Door, typeof(Door) },
            { EntityType.Sequence, typeof(Sequence) },
            { EntityType.BaseAccessControlUnit, typeof(AccessControlUnit) },
            };
        }

        /// <summary>The layer the items of an entity type are drawn in: the [MapLayer] of their item, else the default layer.</summary>
        public static Guid GetLayerIdForEntityType(EntityType entityType)
        {
            Type itemType;
            if (LayerItems.ByEntityType.TryGetValue(entityType, out itemType))
            {
                var attribute = (MapLayerAttribute)Attribute.GetCustomAttribute(itemType, typeof(MapLayerAttribute));
                if (attribute != null)
                {
                    return attribute.Id;
                }
            }
            return DefaultMapLayers.DefaultId;
        }

        /// <summary>The entities an entity shows the events of: its children (a door's sides, a unit's devices).</summary>
        public static List<Guid> GetLinkedEntities(IDatastoreProxy proxy, Guid entityId)
        {
            var linked = new List<Guid>();
            if (proxy == null || entityId == Guid.Empty)
            {
                return linked;
            }
            var entity = proxy.EntityManager.GetEntity<IBOEntity>(entityId);
            if (entity != null && entity.Children != null)
            {
                linked.AddRange(entity.Children);
            }
            return linked;
        }

        /// <summary>The map of an entity that holds one (an area), else the id itself.</summary>
        public static Guid GetMapId(IDatastoreProxy proxy, Guid mapOrAreaId)
        {
            var support = proxy?.EntityManager.GetEntity<IBOSupportMaps>(mapOrAreaId);
            return support != null && support.Map != Guid.Empty ? support.Map : mapOrAreaId;
        }

        /// <summary>The map opened when none is chosen: the user's default map, else the world map.</summary>
        public static Guid GetDefaultSystemMap(IDatastoreProxy proxy)
        {
            var user = proxy?.EntityManager.GetEntity<IBOUser>(proxy.CurrentUserGuid);
            Guid map = user != null ? GetMapId(proxy, user.DefaultMapId) : Guid.Empty;
            return map != Guid.Empty ? map : Guids.DefaultMapId;
        }

        /// <summary>The provider of the world map: the first tile provider offered, or none.</summary>
        public static Guid GetDefaultMapProvider(IDatastoreProxy proxy)
        {
            List<Guid> excluded = MappingHelper.RetrieveExcludedProviders();
            GMapProvider provider = GMapProviders.List.FirstOrDefault(p => !excluded.Contains(p.Id));
            return provider != null ? provider.Id : MappingHelper.BeNomadProviderId;
        }

        /// <summary>Sets a new engine up for the connection; the stand-in engine keeps no more than its view, so nothing is set.</summary>
        public static void ConfigureMapEngine(IDatastoreProxy proxy, IMapEngine mapEngine)
        {
        }

        /// <summary>Starts loading the entities the views stand for; the callback runs once they are in.</summary>
        public static IAsyncResult BeginPrefetch(IDatastoreProxy proxy, IEnumerable<IMapObjectView> views, AsyncCallback callback, object state)
        {
            List<PrefetchQueryData> queries = views.Where(v => v.MapObject != null).SelectMany(v => v.MapObject.Prefetch() ?? Enumerable.Empty<PrefetchQueryData>()).ToList();
            return Prefetch(proxy, queries, callback, state);
        }

        /// <summary>Starts loading what the views' items need beyond their entities (their linked entities).</summary>
        public static IAsyncResult BeginPrefetchExtended(IDatastoreProxy proxy, IEnumerable<IMapObjectView> views, AsyncCallback callback, object state)
        {
            List<PrefetchQueryData> queries = views.OfType<MapItem>().SelectMany(v => v.PrefetchExtended(proxy) ?? Enumerable.Empty<PrefetchQueryData>()).ToList();
            return Prefetch(proxy, queries, callback, state);
        }

        private static IAsyncResult Prefetch(IDatastoreProxy proxy, List<PrefetchQueryData> queries, AsyncCallback callback, object state)
        {
            var task = Task.Factory.StartNew(s =>
            {
                if (proxy != null && queries.Count > 0)
                {
                    PrefetchHelper.PrefetchEntitiesStandard(proxy, queries.Select(q => q.Entity).Distinct().ToList(), queries.Aggregate(ValidFlags.None, (flags, q) => flags | q.Flags));
                }
            }, state);
            if (callback != null)
            {
                task.ContinueWith(t => callback(t));
            }
            return task;
        }

        public static void EndPrefetch(IAsyncResult result)
        {
            ((Task)result).Wait();
        }

        /// <summary>The tree of the layers imported into a map: one node per imported map, its layers below.</summary>
        public static List<IMapTreeItem> BuildTreeViewFromConfiguration(List<ISpecificMapConfiguration> configurations)
        {
            var tree = new List<IMapTreeItem>();
            foreach (ISpecificMapConfiguration configuration in configurations ?? new List<ISpecificMapConfiguration>())
            {
                var mapNode = new MapTreeItem(configuration.Id) { Type = MapTreeItemType.Map, MapType = configuration.Type, Id = configuration.Id.ToString() };
                foreach (EsriLayer layer in configuration.Layers ?? new List<EsriLayer>())
                {
                    mapNode.Add(new MapTreeItem(configuration.Id, mapNode) { Type = MapTreeItemType.SpecificLayer, Id = layer.Id, Title = layer.Title, Path = layer.Url, IsChecked = layer.IsDisplayed, IsPartialChecked = layer.IsPartialChecked, Opacity = layer.Opacity, Priority = layer.ZIndex, VisibleLayers = layer.SubLayers });
                }
                tree.Add(mapNode);
            }
            return tree;
        }

        /// <summary>The control pixels of a map's corners (top-left, top-right, bottom-right, bottom-left), or null without an engine or map.</summary>
        public static MapItemBounds CalculateItemBounds(IMapEngine mapEngine, IBOMap map)
        {
            if (mapEngine == null || map == null)
            {
                return null;
            }
            LatLngRectangle area = mapEngine.GetLatLngBounds();
            var corners = new List<Coordinate> { area.TopLeft, new Coordinate(area.TopLeft.Latitude, area.BottomRight.Longitude), area.BottomRight, new Coordinate(area.BottomRight.Latitude, area.TopLeft.Longitude) };
            var pixels = corners.Select(c => mapEngine.CoordinateToPixel(c)).ToList();
            if (pixels.Any(p => !p.HasValue))
            {
                return null;
            }
            return new MapItemBounds { Bounds = pixels.Select(p => p.Value).ToList(), GeoBounds = corners, IsGeolocalized = map.GeoLocalized };
        }

        /// <summary>The size a view is drawn at, its transform applied.</summary>
        public static Size GetMapObjectViewRealSize(IMapObjectView view)
        {
            var element = view as FrameworkElement;
            if (element == null)
            {
                return new Size(view.ActualWidth, view.ActualHeight);
            }
            Rect bounds = element.RenderTransform != null ? element.RenderTransform.TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight)) : new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            return bounds.Size;
        }

        /// <summary>Places an item from the control pixels of its points: its coordinate is their centre's, its relative size their extent's.</summary>
        public static void SetPosition(MapItem item, PointCollection points, IMapEngine mapEngine)
        {
            if (item == null || points == null || points.Count == 0 || mapEngine == null)
            {
                return;
            }
            double minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
            Coordinate center = mapEngine.PixelToCoordinate(new Point((minX + maxX) / 2, (minY + maxY) / 2));
            item.MapObject.Latitude = center.Latitude;
            item.MapObject.Longitude = center.Longitude;
            Size size = mapEngine.GetMapControlSize();
            if (size.Width > 0 && size.Height > 0)
            {
                item.MapObject.RelativeWidth = (maxX - minX) / size.Width;
                item.MapObject.RelativeHeight = (maxY - minY) / size.Height;
            }
        }

        /// <summary>The map menu of an item at a point: creating an incident there, hiding the item's events, and going to its entity's map.</summary>
        public static IList<Control> BuildMenuItems(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IMapInstance mapInstance, IMapObjectView view, Guid entityId, Coordinate location)
        {
            var items = new List<Control> { new CreateIncidentMenuItem(workspace, location) };
            var mapHost = mapInstance as IMapHost;
            if (mapHost != null && entityId != Guid.Empty)
            {
                items.Add(new HideEventsMenuItem(mapHost, view, entityId));
                items.Add(new MapNavigateToLinkMenuItem(workspace, mapInstance, entityId));
            }
            return items;
        }
    }
}

// Stand-in for the map engine's host control (the engine is a renderer and is not here): holds the
// engine, its tile provider, its layers, the views placed on the map and the selection, and passes
// zoom, centre and view area to the engine. It draws nothing itself.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GMap.NET.MapProviders;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Layers;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Mapping
{
    /// <summary>
    /// Calls for zoom and centre go to MapEngine when one is set, and MapViewChanged is raised in
    /// either case, so listeners hear of the change even before an engine is attached.
    /// </summary>
    public class MapControl : UserControl, IDisposable
    {
        /// <summary>
        /// Add keeps this list free of nulls and duplicates, and Remove and RemoveAll also take
        /// views out of SelectedItems, so the selection holds only views that are on the map.
        /// </summary>
        private readonly List<IMapObjectView> m_items = new List<IMapObjectView>();
        /// <summary>
        /// Returned by ViewArea only while no engine is set or its map is not loaded.
        /// </summary>
        private LatLngRectangle m_viewArea;

        public MapControl()
        {
            LayersManager = new MapLayerManager();
            // Any change to the selection (add, remove, clear) raises SelectionChanged with empty
            // args, so listeners must read SelectedItems to learn what changed.
            SelectedItems.CollectionChanged += (sender, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised when the centre, zoom or view area changed.</summary>
        public event EventHandler MapViewChanged;

        public event EventHandler SelectionChanged;

        public IMapEngine MapEngine { get; set; }

        public GMapProvider Provider { get; private set; }

        public LayerManager LayersManager { get; private set; }

        public ObservableCollection<IMapObjectView> SelectedItems { get; } = new ObservableCollection<IMapObjectView>();

        /// <summary>The views placed on the map.</summary>
        public IList<IMapObjectView> Items => m_items;

        public Guid MapToolId { get; set; }

        public bool IsPanning => MapEngine != null && MapEngine.IsPanning;

        public LatLngRectangle ViewArea
        {
            // Once an engine's map is loaded, its live area wins; a value set earlier through this
            // property stays stored, but the getter no longer returns it.
            get { return MapEngine != null && MapEngine.IsMapLoaded ? MapEngine.GetViewArea() : m_viewArea; }
            set
            {
                m_viewArea = value;
                MapViewChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsInDesigner { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, bool isInDesigner)
        {
            IsInDesigner = isInDesigner;
        }

        public void SetProvider(GMapProvider provider)
        {
            Provider = provider;
        }

        /// <summary>Takes the registered tile provider of the id, none when it is not known.</summary>
        public void SetProvider(Guid providerId)
        {
            // FirstOrDefault yields null for an unknown id, so Provider is then cleared rather
            // than left as it was.
            SetProvider(GMapProviders.List.FirstOrDefault(p => p.Id == providerId));
        }

        /// <summary>Meters per pixel at the latitude.</summary>
        public double GetScale(double latitude)
        {
            // With no engine this returns 0 meters per pixel, so callers that divide by it must
            // check first.
            return MapEngine != null ? MapEngine.GetScale(latitude) : 0;
        }

        public void SetLayersManager(LayerManager layersManager)
        {
            LayersManager = layersManager;
        }

        public void ForceCenter(Coordinate center)
        {
            MapEngine?.SetCenter(center);
            MapViewChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetZoomLevel(double zoomLevel)
        {
            MapEngine?.SetZoomLevel(zoomLevel);
            MapViewChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ZoomIn()
        {
            if (MapEngine != null)
            {
                // The fractional part is kept: zoom 2.5 becomes 3.5, and any range limit is left
                // to the engine.
                SetZoomLevel(MapEngine.GetZoomLevel() + 1);
            }
        }

        public void ZoomOut()
        {
            if (MapEngine != null)
            {
                SetZoomLevel(MapEngine.GetZoomLevel() - 1);
            }
        }

        public void Add(IMapObjectView item)
        {
            // Views are matched by Equals, so an equal view already in the list is not added
            // again.
            if (item != null && !m_items.Contains(item))
            {
                m_items.Add(item);
            }
        }

        public void Add(IEnumerable<IMapObjectView> items)
        {
            foreach (IMapObjectView item in items)
            {
                Add(item);
            }
        }

        public void Remove(IMapObjectView item)
        {
            m_items.Remove(item);
            // ObservableCollection raises a change only if the view was selected, so
            // SelectionChanged fires just in that case.
            SelectedItems.Remove(item);
        }

        public void Remove(IEnumerable<IMapObjectView> items)
        {
            // Copying first lets a caller pass Items or SelectedItems itself without the list
            // changing under the loop.
            foreach (IMapObjectView item in items.ToList())
            {
                Remove(item);
            }
        }

        public void RemoveAll()
        {
            m_items.Clear();
            // Clear always raises a reset, so SelectionChanged fires even when nothing was
            // selected.
            SelectedItems.Clear();
        }

        /// <summary>The control as it is drawn now.</summary>
        public BitmapSource GetScreenshot()
        {
            // A zero size would fail before layout gives the control a size, so each side is at
            // least 1 pixel; at 96 DPI one pixel equals one device-independent unit.
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            return bitmap;
        }

        public void Dispose()
        {
            // Clearing the views and selection raises SelectionChanged to any listener still
            // attached.
            RemoveAll();
            MapEngine = null;
            Provider = null;
        }
    }
}

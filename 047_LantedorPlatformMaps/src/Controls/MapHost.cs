/*
 * Hosts a geographic map canvas in a WPF user control and keeps its items, selection, bubbles,
 * layers and monitoring in step with the current map entity. Changing MapId closes the old map,
 * loads the new one into m_geographicMapCanvas and rebuilds its layers. The canvas then raises its
 * engine-loaded event, which triggers LoadMapObjects. From there, view changes go through the
 * throttled InvalidateMapObjects into Query, whose asynchronous result is clustered, turned into
 * views and prefetched before the views are added to the canvas. Views are kept in m_views by map
 * object id, shared with the display optimizer and guarded by lock(m_views) in this class.
 * Selection is held both as views in m_currentlySelected and as ids in SelectedItems, kept in sync
 * through a reentrancy flag, and Initialize must run before the map is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Lantedor.Diagnostics;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Mapping.Controls;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Layers;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.ContextualActions;
using Lantedor.Platform.Maps.Controls.Menu;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Platform.Maps.Layers.Visuals;
using Lantedor.Platform.Maps.Logic.Cluster;
using Lantedor.Platform.Maps.Logic.SmartClick;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Platform.Maps.Monitoring;
using Lantedor.Platform.Windows.Controls.Maps;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Threading.Tasks;
using Lantedor.Workspace;
using Coordinate = Lantedor.Geometry.Coordinate;
using IMapLayer = Lantedor.Mapping.Interface.Layers.IMapLayer;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.Controls
{
	public partial class MapHost : UserControl, IMapHost, IMapInstance, IWorkspaceExtension, IDisposable, IEventLauncherSynchronize
	{
		/// <summary>
		/// Set by the first Dispose(true) so teardown runs only once; Initialize refuses to run
		/// after it.
		/// </summary>
		private bool m_disposed;

		/// <summary>
		/// Read-only from outside: RefreshDisplayedContent sets it to the single monitored tile
		/// content, or to null.
		/// </summary>
		private static readonly DependencyPropertyKey DisplayedContentPropertyKey = DependencyProperty.RegisterReadOnly("DisplayedContent", typeof(ITileContentGroup), typeof(MapHost), new PropertyMetadata(null, OnPropertyDisplayedContentChanged));

		/// <summary>
		/// Read-only loading flag; its change callback swaps the wait cursor and marks the engine
		/// as not loaded.
		/// </summary>
		private static readonly DependencyPropertyKey IsLoadingPropertyKey = DependencyProperty.RegisterReadOnly("IsLoading", typeof(bool), typeof(MapHost), new PropertyMetadata(false, OnIsLoadingPropertyChanged));

		/// <summary>
		/// New values pass through the coerce callback, which can keep the current map when
		/// navigation is disabled, and then reload the map in OnMapIdChanged.
		/// </summary>
		public static readonly DependencyProperty MapIdProperty = DependencyProperty.Register("MapId", typeof(Guid), typeof(MapHost), new PropertyMetadata(Guid.Empty, OnPropertyMapIdChanged, OnPropertyMapIdCoerceValue));

		/// <summary>
		/// Defaults to 10; OnMapIdChanged overwrites it with the loaded map's maximum zoom.
		/// </summary>
		public static readonly DependencyProperty MaxZoomFactorProperty = DependencyProperty.Register("MaxZoomFactor", typeof(double), typeof(MapHost), new PropertyMetadata(10.0));

		public static readonly DependencyProperty MinZoomFactorProperty = DependencyProperty.Register("MinZoomFactor", typeof(double), typeof(MapHost));

		/// <summary>
		/// Holds the selected unique ids; only assigning a new list raises the change callback,
		/// since adding to the existing list in place is not seen by the property system.
		/// </summary>
		public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(List<Guid>), typeof(MapHost), new PropertyMetadata(new List<Guid>(), OnPropertySelectedItemsChanged));

		/// <summary>
		/// Mirrors the visible rectangle; writes that originate from the canvas are wrapped in
		/// m_ignoreEvents so they are not pushed back into the map control.
		/// </summary>
		public static readonly DependencyProperty ViewAreaProperty = DependencyProperty.Register("ViewArea", typeof(LatLngRectangle), typeof(MapHost), new PropertyMetadata(default(LatLngRectangle), OnPropertyViewAreaChanged));

		/// <summary>
		/// Toggling it attaches this host to, or detaches it from, the map monitoring.
		/// </summary>
		public static readonly DependencyProperty IsMonitoringProperty = DependencyProperty.Register("IsMonitoring", typeof(bool), typeof(MapHost), new PropertyMetadata(false, OnPropertyIsMonitoringChanged));

		/// <summary>
		/// Set while an item query is pending; cleared when views are created or when the query
		/// completes without a monitoring change.
		/// </summary>
		public static readonly DependencyProperty IsCalculatingItemsProperty = DependencyProperty.Register("IsCalculatingItems", typeof(bool), typeof(MapHost), new PropertyMetadata(false));

		private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

		private IDatastoreProxy m_proxy;

		private BubbleManager m_bubbleManager;

		/// <summary>
		/// Default throttle window used by InvalidateMapObjects.
		/// </summary>
		private readonly TimeSpan m_invalidateDelay = TimeSpan.FromMilliseconds(500.0);

		/// <summary>
		/// Throttle window used after clusterable items are added; DelayClusteringOnAdd switches it
		/// between 15 seconds and zero.
		/// </summary>
		private TimeSpan m_invalidateClusteredItemsDelay = TimeSpan.FromSeconds(15.0);

		private readonly Stopwatch m_calculateItemTime = new Stopwatch();

		/// <summary>
		/// Time accumulated in the click timer, advanced by 50 ms per tick.
		/// </summary>
		private int m_milliseconds;

		/// <summary>
		/// Right-clicks counted during the current 200 ms click window.
		/// </summary>
		private int m_clickCount;

		/// <summary>
		/// 50 ms timer that tells single from double right-clicks; created in Initialize.
		/// </summary>
		private DispatcherTimer m_timer;

		/// <summary>
		/// Position of the last right-click; HandleSingleClick turns it into the clicked
		/// coordinate.
		/// </summary>
		private Point m_mouseDownPosition;

		/// <summary>
		/// Resolved id of the loaded map, which differs from MapId when MapId names an entity that
		/// supports a map.
		/// </summary>
		private Guid m_mapId;

		/// <summary>
		/// Copy of ViewArea taken in OnViewAreaChanged; used to filter objects to the visible area.
		/// </summary>
		private LatLngRectangle m_viewArea;

		/// <summary>
		/// Last zoom read from the engine; compared with m_maxZoomLevel to tell clustering whether
		/// the map is at its maximum zoom.
		/// </summary>
		private double m_zoomLevel;

		/// <summary>
		/// Tile contents shown in bubbles, keyed by view unique id; when it holds exactly one
		/// entry, that content becomes DisplayedContent.
		/// </summary>
		private readonly Dictionary<Guid, ITileContentGroup> m_currentlyMonitoring = new Dictionary<Guid, ITileContentGroup>();

		/// <summary>
		/// Layers created per layer builder id, reused on later map loads instead of being rebuilt.
		/// </summary>
		private readonly Dictionary<Guid, IList<IMapLayer>> m_layers = new Dictionary<Guid, IList<IMapLayer>>();

		private double m_maxZoomLevel;

		/// <summary>
		/// True once an engine exists; LoadMapObjects does nothing until then.
		/// </summary>
		private bool m_isReady;

		private IMapMonitoring m_mapMonitoring;

		private IMapService m_mapService;

		private IMapObjectBuilderService m_mapObjectBuilderService;

		/// <summary>
		/// Adds and clusterizes query results; it receives the same m_views and m_staticMapObjects
		/// instances as this host.
		/// </summary>
		private MapItemsDisplayOptimizer m_mapItemsDisplayOptimizer;

		/// <summary>
		/// Views by map object id; in this class it is only read or written under lock(m_views),
		/// since dispatcher callbacks and the optimizer both reach it.
		/// </summary>
		private readonly Dictionary<Guid, IMapObjectView> m_views = new Dictionary<Guid, IMapObjectView>();

		/// <summary>
		/// Selected views; SynchronizeSelection turns this list into the SelectedItems id list.
		/// </summary>
		private readonly List<IMapObjectView> m_currentlySelected = new List<IMapObjectView>();

		/// <summary>
		/// Views whose event bubbles the user has hidden, compared by UniqueId.
		/// </summary>
		private readonly List<IMapObjectView> m_hiddenEventsItems = new List<IMapObjectView>();

		/// <summary>
		/// Set while this host writes ViewArea itself, so OnViewAreaChanged does not push the value
		/// back into the map control.
		/// </summary>
		private bool m_ignoreEvents;

		/// <summary>
		/// Environment.TickCount of the last query or scheduled invalidation, used for throttling.
		/// </summary>
		private int m_lastInvalidateTick;

		/// <summary>
		/// Objects added through Add; Remove takes them out and CloseCurrentMap clears them.
		/// </summary>
		private readonly List<IMapObject> m_staticMapObjects = new List<IMapObject>();

		/// <summary>
		/// One-shot timer that runs Query once the throttle window has elapsed.
		/// </summary>
		private DispatcherTimer m_invalidateTimer;

		/// <summary>
		/// View kept across a map change made with Ctrl held, so the new map can open at the same
		/// place.
		/// </summary>
		private MapViewXml m_previousView;

		/// <summary>
		/// Map id before the last change; bubble detaching is scoped to it.
		/// </summary>
		private Guid m_previousMapId;

		/// <summary>
		/// View area requested before the platform map control exists; OnMapEngineLoaded applies
		/// it.
		/// </summary>
		private LatLngRectangle? m_pendingViewArea;

		/// <summary>
		/// True from an Alt mouse-down until the next mouse-up while the lasso rectangle is being
		/// drawn.
		/// </summary>
		private bool m_lassoMode;

		private Point m_lassoInitialPosition;

		/// <summary>
		/// Items showing temporary name labels while Ctrl+Alt is held; cleared on key up.
		/// </summary>
		private readonly List<IMapObjectView> m_currentlyDisplayingNameNotifications = new List<IMapObjectView>();

		/// <summary>
		/// Set while SynchronizeSelection writes SelectedItems, so OnSelectedItemsChanged ignores
		/// that write.
		/// </summary>
		private bool m_isApplyingSelection;

		/// <summary>
		/// The two most recent entity updates, newest first; a map refresh is suppressed while
		/// either of them is a map entity.
		/// </summary>
		private List<EventUpdateData> m_lastUpdates = new List<EventUpdateData>();

		/// <summary>
		/// Set in Initialize from a feature availability check; it gates smart click.
		/// </summary>
		private bool m_isStandardLicense;

		/// <summary>
		/// False while loading; layer display changes only schedule a query when it is true.
		/// </summary>
		private bool m_isMapEngineLoaded;

		/// <summary>
		/// 250 ms debounce timer for layer display changes.
		/// </summary>
		private DispatcherTimer m_layerIsDislayedChangedTimer;

		/// <summary>
		/// Set while the current map reloads because its configuration changed, so MapEngineReady
		/// is not raised for that reload.
		/// </summary>
		private bool m_refreshCurrentMap;

		/// <summary>
		/// Entity count limit for monitoring events under clusters; -1 leaves
		/// MonitorClusteredEntities untouched.
		/// </summary>
		private readonly int m_maxEntitiesForEventMonitoringUnderClusters = -1;

		/// <summary>
		/// Asks the next delayedTasks run to update the entity monitor filter.
		/// </summary>
		private bool RequestMonitoringUpdate { get; set; }

		/// <summary>
		/// When set, the right-click menu also offers incident creation.
		/// </summary>
		public static bool IsPlatformIncidentsEnabled { get; set; }

		public Coordinate Center
		{
			get
			{
				return m_geographicMapCanvas.CenterPoint;
			}
			set
			{
				m_geographicMapCanvas.CenterPoint = value;
			}
		}

		public ITileContentGroup DisplayedContent
		{
			get
			{
				return (ITileContentGroup)GetValue(DisplayedContentPropertyKey.DependencyProperty);
			}
			private set
			{
				SetValue(DisplayedContentPropertyKey, value);
			}
		}

		public List<Guid> SpecificProviders { get; set; }

		public bool EnableClustering { get; set; }

		public KeyValuePair<Guid, FieldsCollection> RequestedEntity { get; set; }

		public Coordinate RequestedMapCenter { get; set; }

		public bool RequestedNavigationFromMapItem { get; set; }

		public bool IsLocateMeMode { get; set; }

		public bool IsCalculatingItems
		{
			get
			{
				return (bool)GetValue(IsCalculatingItemsProperty);
			}
			private set
			{
				SetValue(IsCalculatingItemsProperty, value);
			}
		}

		public bool IsLoading
		{
			get
			{
				return (bool)GetValue(IsLoadingPropertyKey.DependencyProperty);
			}
			private set
			{
				SetValue(IsLoadingPropertyKey, value);
			}
		}

		public bool IsMonitoring
		{
			get
			{
				return (bool)GetValue(IsMonitoringProperty);
			}
			set
			{
				SetValue(IsMonitoringProperty, value);
			}
		}

		public bool IsNavigationEnabled { get; set; }

		/// <summary>
		/// A Double.Epsilon tolerance makes this effectively an exact equality between the engine
		/// zoom and the map's maximum zoom.
		/// </summary>
		private bool IsAtMaxZoomLevel
		{
			get
			{
				return Math.Abs(m_zoomLevel - m_maxZoomLevel) < Double.Epsilon;
			}
		}

		/// <summary>
		/// Null once Dispose has released the canvas.
		/// </summary>
		public LayerManager LayerManager
		{
			get
			{
				LayerManager result = null;

				if (m_geographicMapCanvas != null)
				{
					result = m_geographicMapCanvas.LayersManager;
				}
				return result;
			}
		}

		public Lantedor.Mapping.MapControl MapControl { get; private set; }

		public IMapControlContext MapControlContext { get; set; }

		/// <summary>
		/// The setter uses SetCurrentValue, so a binding on the property stays in place.
		/// </summary>
		public Guid MapId
		{
			get
			{
				return (Guid)GetValue(MapIdProperty);
			}
			set
			{
				SetCurrentValue(MapIdProperty, value);
			}
		}

		public IMapMonitoring Monitoring
		{
			get
			{
				return m_mapMonitoring;
			}
		}

		public IMapEngine MapEngine { get; private set; }

		public double MaxZoomFactor
		{
			get
			{
				return (double)GetValue(MaxZoomFactorProperty);
			}
			set
			{
				SetValue(MaxZoomFactorProperty, value);
			}
		}

		public double MinZoomFactor
		{
			get
			{
				return (double)GetValue(MinZoomFactorProperty);
			}
			set
			{
				SetValue(MinZoomFactorProperty, value);
			}
		}

		/// <summary>
		/// True means adding clusterable items delays re-clustering by 15 seconds; false gives a
		/// zero window, so the next invalidation queries at once.
		/// </summary>
		public bool DelayClusteringOnAdd
		{
			get
			{
				return m_invalidateClusteredItemsDelay > TimeSpan.Zero;
			}
			set
			{
				m_invalidateClusteredItemsDelay = value ? TimeSpan.FromSeconds(15.0) : TimeSpan.Zero;
			}
		}

		/// <summary>
		/// Scale at the current center latitude; NaN when there is no engine.
		/// </summary>
		public double ScaleFactor
		{
			get
			{
				return GetScaleFactor(Center.Latitude);
			}
		}

		public List<Guid> SelectedItems
		{
			get
			{
				return (List<Guid>)GetValue(SelectedItemsProperty);
			}
			set
			{
				SetValue(SelectedItemsProperty, value);
			}
		}

		public IList<string> Servers
		{
			get
			{
				return m_geographicMapCanvas.BaseUris;
			}
		}

		public string ServerUri
		{
			get
			{
				return m_geographicMapCanvas.BaseUri;
			}
		}

		public bool Synchronize
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// SetCurrentValue keeps any binding; the change callback forwards the area to the map
		/// control.
		/// </summary>
		public LatLngRectangle ViewArea
		{
			get
			{
				return (LatLngRectangle)GetValue(ViewAreaProperty);
			}
			set
			{
				SetCurrentValue(ViewAreaProperty, value);
			}
		}

		public double Zoom
		{
			get
			{
				return m_zoomLevel;
			}
		}

		public ILayerSelection LayerSelection
		{
			get
			{
				return m_geographicMapCanvas;
			}
		}

		public event CancelEventHandler BeginDrag;

		public event EventHandler EndDrag;

		public event EventHandler DisplayedContentChanged;

		public event EventHandler<bool> MapChanged;

		public event EventHandler MapEngineReady;

		public event EventHandler<GuidsEventArgs> SelectionChanged;

		public event EventHandler ViewChanged;

		public event EventHandler RefreshEntityFilter;

		public MapHost()
		{
			InitializeComponent();
			EnableClustering = true;
			SpecificProviders = new List<Guid>();
			RequestedEntity = new KeyValuePair<Guid, FieldsCollection>();
			RequestedMapCenter = Coordinate.Empty;
			IsNavigationEnabled = true;
			MemoryProfiler.AddInstance(this);
			// The optimizer is handed the same dictionary and list instances, so the views it
			// creates are the ones this host tracks.
			m_mapItemsDisplayOptimizer = new MapItemsDisplayOptimizer(m_geographicMapCanvas, m_views, m_staticMapObjects);
			// Without a UI application configuration, the event monitoring limit stays at -1.
			var uiAppConfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;

			if (uiAppConfig != null)
			{
				m_maxEntitiesForEventMonitoringUnderClusters = uiAppConfig.Maps.MaxEntitiesForEventMonitoringUnderClusters;
			}
		}

		/// <summary>
		/// Tears down in dependency order. Proxy events go first so no invalidation arrives
		/// mid-teardown, then the current map while the canvas still exists. Timers, bubbles,
		/// layers, monitoring and services follow, and the canvas comes last. Only disposing calls
		/// do anything, and only once.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && !m_disposed)
			{
				m_disposed = true;
				UnsubscribeProxy();
				CloseCurrentMap();

				if (m_invalidateTimer != null)
				{
					m_invalidateTimer.Tick -= OnTimerInvalidateTick;
					m_invalidateTimer = null;
				}

				if (m_layerIsDislayedChangedTimer != null)
				{
					m_layerIsDislayedChangedTimer.Tick -= OnLayerIsDisplayedChangedTimerTick;
					m_layerIsDislayedChangedTimer = null;
				}

				if (m_timer != null)
				{
					m_timer.Tick -= OnTimerTick;
					m_timer = null;
				}

				if (m_bubbleManager != null)
				{
					UnsubscribeBubbleManager();
					m_bubbleManager.Dispose();
					m_bubbleManager = null;
					m_viewboxContainer.Children.Clear();
				}

				UnsubscribeLayersManager();
				m_layers.Clear();

				if (m_mapMonitoring != null)
				{
					m_mapMonitoring.Dispose();
					m_mapMonitoring = null;
				}

				if (m_mapObjectBuilderService != null)
				{
					m_mapObjectBuilderService.Invalidated -= OnMapObjectBuilderServiceInvalidated;
					m_mapObjectBuilderService = null;
				}

				if (m_mapItemsDisplayOptimizer != null)
				{
					m_mapItemsDisplayOptimizer.Dispose();
					m_mapItemsDisplayOptimizer = null;
				}

				if (m_geographicMapCanvas != null)
				{
					UnsubscribeMapControl();
					m_geographicMapCanvas.Dispose();
					m_geographicMapCanvas = null;
				}

				m_diagnostic = null;
				m_mapService = null;
				m_proxy = null;
				m_workspace = null;
				MapControlContext = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Dispose(false) does nothing here because of the disposing check; the finalizer mainly
		/// unregisters from the memory profiler.
		/// </summary>
		~MapHost()
		{
			Dispose(false);
			MemoryProfiler.RemoveInstance(this);
		}

		private static void OnPropertyDisplayedContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mapHost = d as MapHost;

			if (mapHost != null)
			{
				mapHost.OnDisplayedContentChanged();
			}
		}

		private static void OnPropertyMapIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mapHost = d as MapHost;

			if (mapHost != null)
			{
				mapHost.OnMapIdChanged();
			}
		}

		private static object OnPropertyMapIdCoerceValue(DependencyObject d, object basevalue)
		{
			var mapHost = d as MapHost;

			if (mapHost != null)
			{
				return mapHost.OnMapIdCoerceValue((Guid)basevalue);
			}
			return Guid.Empty;
		}

		/// <summary>
		/// When navigation is disabled and a map is already shown, any new value is replaced by the
		/// current id, so the map cannot change. With navigation enabled, or no map yet, the value
		/// passes through.
		/// </summary>
		private Guid OnMapIdCoerceValue(Guid basevalue)
		{
			if (!IsNavigationEnabled && !MapId.Equals(Guid.Empty))
			{
				return MapId;
			}
			return basevalue;
		}

		private static void OnPropertySelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mapHost = d as MapHost;

			if (mapHost != null)
			{
				mapHost.OnSelectedItemsChanged();
			}
		}

		private static void OnPropertyViewAreaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mapHost = d as MapHost;

			if (mapHost != null)
			{
				mapHost.OnViewAreaChanged();
			}
		}

		private static void OnPropertyIsMonitoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mapHost = d as MapHost;

			if (mapHost != null)
			{
				mapHost.OnIsMonitoringChanged();
			}
		}

		/// <summary>
		/// Matches each entity update to the views that need it and queues UI work on the
		/// dispatcher. That work covers view updates, a field-of-view and bubble redraw when a core
		/// field update arrives, and a reload of the open map when a field configuration update in
		/// the batch names it.
		/// </summary>
		private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
		{
			IList<IMapObjectView> views = GetViews();

			var updates = new Dictionary<EventUpdateData, IList<IMapObjectView>>();
			bool entitiesDeleted = false;

			foreach (EventUpdateData update in e.Updates)
			{
				var updateViews = new List<IMapObjectView>();

				foreach (IMapObjectView view in views)
				{
					if (view.IsUpdateRequired(update))
					{
						updateViews.Add(view);
					}
				}

				if (updateViews.Count > 0)
				{
					updates.Add(update, updateViews);
				}

				// A core field update marks entities as deleted, which later redraws fields of
				// view and bubbles.
				if (update.EntityType == EntityType.Field && update.IsFlagSet(ValidFlags.Core))
				{
					entitiesDeleted = true;
				}
				else if (m_lastUpdates.All(u => u.EntityType != EntityType.Map) && e.Updates.Any(u => u.EntityType == EntityType.Field && u.IsFlagSet(ValidFlags.Configuration) && !u.IsFlagSet(ValidFlags.Core)))
				{
					// Reloads the open map by setting MapId to empty and back. Navigation is
					// enabled around this so the coerce callback does not pin the old id, and
					// m_refreshCurrentMap stops MapEngineReady for this reload.
					Action refreshCurrentMapAction = () =>
					{
						IBOMap currentlyOpenMap = GetMap();
						if (currentlyOpenMap != null)
						{
							Guid mapId = currentlyOpenMap.EntityGuid;

							if (e.Updates.Any(u => u.EntityGuid == mapId))
							{
								m_refreshCurrentMap = true;
								bool isNavigationEnabled = IsNavigationEnabled;
								IsNavigationEnabled = true;
								MapId = Guid.Empty;
								MapId = mapId;
								if (!isNavigationEnabled)
								{
									IsNavigationEnabled = false;
								}
							}
						}
					};
					Dispatcher.BeginInvoke(refreshCurrentMapAction);
				}

				// Keeps only two updates: after the newest is inserted at index 0, a third one
				// falls off the end.
				m_lastUpdates.Insert(0, update);
				if (m_lastUpdates.Count > 2)
				{
					m_lastUpdates.RemoveAt(m_lastUpdates.Count - 1);
				}
			}

			if (entitiesDeleted)
			{
				Action invalidateFieldOfViewAction = () =>
				{
					InvalidateFieldOfViews();
					RefreshBubbles();
				};

				// Queued at Loaded priority, below normal-priority dispatcher work.
				Dispatcher.BeginInvoke(invalidateFieldOfViewAction, System.Windows.Threading.DispatcherPriority.Loaded);
			}

			if (updates.Count > 0)
			{
				Action updateAction = () => UpdateViews(updates);
				Dispatcher.BeginInvoke(updateAction);
			}
		}

		/// <summary>
		/// Builds a context menu for the last right-click position and opens it at the pointer. It
		/// starts with contextual actions for the map and coordinate, then adds entries depending
		/// on incident support, page type, privileges and debug mode. Nothing opens when no entry
		/// was added or there is no engine.
		/// </summary>
		protected virtual void HandleSingleClick()
		{
			if (m_geographicMapCanvas.MapEngine == null)
			{
				return;
			}
			Point point = m_mouseDownPosition;
			Coordinate coordinate = PixelToCoordinate(point);
			IBOMap currentMap = GetMap();
			Guid mapId = currentMap != null ? currentMap.EntityGuid : Guid.Empty;
			Guid mapEngineIdentifier = MappingHelper.GetMappingIdentifier(MapEngine);
			var contextualActionsService = m_workspace.Services.Get<IContextualActionsService>();
			var context = new MapContextualActionContext(this, mapId, coordinate, ViewArea, Guid.Empty, false, mapEngineIdentifier);
			var contextMenu = new ContextMenu();
			IList<MenuItem> contextualMenuItems = contextualActionsService.BuildMenuItems(context);

			if (contextualMenuItems.Count > 0)
			{
				foreach (MenuItem menuItem in contextualMenuItems)
				{
					contextMenu.Items.Add(menuItem);
				}
			}

            if (IsPlatformIncidentsEnabled)
            {
                contextMenu.Items.Add(new CreateIncidentMenuItem(m_workspace, coordinate));
            }

			// A map page gets the multi-monitor entry unless locate-me mode is on; otherwise any
			// page gets layer selection if the user may edit layers.
			var page = m_workspace.ActiveMonitor.ActivePage as IPage;
			var mapPage = page as IMapPage;

			if (mapPage != null && !IsLocateMeMode)
			{
				contextMenu.Items.Add(new MultiMonitorMenuItem(mapPage));
			}
			else if (page != null && m_workspace.Privileges.HasPrivilege(Privilege.MapEditLayers))
			{
				contextMenu.Items.Add(new SelectLayersMenuItem(this));
			}

			if (m_geographicMapCanvas.DebugMode)
			{
				contextMenu.Items.Add(new AdvancedSettingsMenuItem(this));
			}

			if (contextMenu.Items.Count > 0)
			{
				contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
				contextMenu.IsOpen = true;
			}
		}

		protected virtual void HandleDoubleClick()
		{
		}

		/// <summary>
		/// Shift without left Ctrl starts a smart click, and Alt starts a lasso. A plain press
		/// toggles the canvas selection of the item under the pointer on each layer it hits.
		/// Keyboard focus is taken at the end so key shortcuts reach this control.
		/// </summary>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);
			Point position = Mouse.GetPosition(this);

			if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && !IsLocateMeMode && !Keyboard.IsKeyDown(Key.LeftCtrl))
			{
				// Smart click needs the licensed feature and a resolved map; the event is marked
				// handled only when it ran.
				if (m_isStandardLicense)
				{
					Coordinate coordinate = m_geographicMapCanvas.MapEngine.PixelToCoordinate(position);
					var smartClickPosition = new SmartClickPosition(coordinate.Latitude, coordinate.Longitude);
					IBOMap currentMap = GetMap(MapId);
					if (currentMap != null)
					{
						SmartClickHandler.OnSmartClick(m_workspace, GetViews(), smartClickPosition, currentMap, MapEngine);
						e.Handled = true;
					}
				}
			}
			else if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && !IsLocateMeMode)
			{
				e.Handled = true;
				m_lassoMode = true;
				m_lassoInitialPosition = e.GetPosition(this);
				// The lasso starts as a zero-size rectangle at the press point.
				LassoRectangle.Width = 0;
				LassoRectangle.Height = 0;
				Canvas.SetLeft(LassoRectangle, m_lassoInitialPosition.X);
				Canvas.SetTop(LassoRectangle, m_lassoInitialPosition.Y);
				LassoRectangle.Visibility = Visibility.Visible;
			}
			else
			{
				// Hit-tests each layer separately; a hit on a templated part is traced back to its
				// templated parent view.
				foreach (Lantedor.Mapping.Interface.Layers.IMapLayer maplayer in m_geographicMapCanvas.LayersManager.Layers)
				{
					HitTestResult hitTest = VisualTreeHelper.HitTest((Visual)maplayer, position);

					if (hitTest != null)
					{
						IMapObjectView view = null;
						DependencyObject visualHit = hitTest.VisualHit;
                        
						if (visualHit is IMapObjectView)
						{
							view = (IMapObjectView)visualHit;
						}
						else if (visualHit is FrameworkElement)
						{
							view = ((FrameworkElement)visualHit).TemplatedParent as IMapObjectView;
						}

						// Clicking a selected item removes it from the canvas selection. Otherwise
						// it is added and, for tile views, also selected with its tile shown.
						if (view is IMapVisualObject)
						{
							if (m_geographicMapCanvas.SelectedItems.Contains(view))
							{
								m_geographicMapCanvas.SelectedItems.Remove(view);
							}
							else
							{
								m_geographicMapCanvas.SelectedItems.Add(view);

								var tileContent = view as ITileMapObjectView;

								if (tileContent != null)
								{
									SelectItem(tileContent);
									ITileContentGroup content = tileContent.RetrieveContent();
									DisplayTile(tileContent, content);
								}
							}
						}
					}
				}
			}

			if (!IsKeyboardFocusWithin)
			{
				Focus();
			}
		}

		/// <summary>
		/// Keeps the lasso normalized: width and height are absolute values and the top-left corner
		/// uses the smaller coordinates, so dragging left or up works. Example: start (200,150) and
		/// pointer (120,180) give left 120, top 150 and size 80×30.
		/// </summary>
		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			base.OnPreviewMouseMove(e);
			if (m_lassoMode)
			{
				Point position = e.GetPosition(this);
				LassoRectangle.Width = Math.Abs(m_lassoInitialPosition.X - position.X);
				LassoRectangle.Height = Math.Abs(m_lassoInitialPosition.Y - position.Y);
				Canvas.SetTop(LassoRectangle, Math.Min(position.Y, m_lassoInitialPosition.Y));
				Canvas.SetLeft(LassoRectangle, Math.Min(position.X, m_lassoInitialPosition.X));
			}
		}

		/// <summary>
		/// Finalizes the lasso and hit-tests its rectangle geometry against the whole control. A
		/// cluster contributes all its linked entity ids, while an entity item counts only when its
		/// center lies inside the rectangle. Ids are kept unique, filtered to displayable entities
		/// and sent to the page.
		/// </summary>
		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseUp(e);
			if (m_lassoMode)
			{
				m_lassoMode = false;
				Point position = e.GetPosition(this);
				LassoRectangle.Width = Math.Abs(m_lassoInitialPosition.X - position.X);
				LassoRectangle.Height = Math.Abs(m_lassoInitialPosition.Y - position.Y);
				double lassoTop = Math.Min(position.Y, m_lassoInitialPosition.Y);
				double lassoLeft = Math.Min(position.X, m_lassoInitialPosition.X);
				Canvas.SetTop(LassoRectangle, lassoTop);
				Canvas.SetLeft(LassoRectangle, lassoLeft);
				var itemsHit = new List<Guid>();
				HitTestParameters hitTestParameters = new GeometryHitTestParameters(new RectangleGeometry(new Rect(new Point(lassoLeft, lassoTop), new Size(LassoRectangle.Width, LassoRectangle.Height))));

				VisualTreeHelper.HitTest(this, null, delegate (HitTestResult result)
				{
					var frameworkElement = result.VisualHit as FrameworkElement;

					if (frameworkElement != null)
					{
						MapItem mapItem = Lantedor.Windows.Controls.DependencyObjectHelper.FindAncestor<MapItem>(frameworkElement);

						if (mapItem != null && mapItem.IsVisible)
						{
							if (mapItem is Cluster)
							{
								var cluster = mapItem as Cluster;

								// Adds the cluster's linked entities that are not collected yet.
								itemsHit.AddRange(cluster.Items
									.OfType<MOEntity>()
									.Where(x => x.Link.HasValue && itemsHit.All(elem => elem != x.Link.Value))
									.Select(x => x.Link.Value));
							}
							else if (mapItem is EntityMapItem)
							{
								// Center of the item in canvas coordinates: half its actual size
								// added to its left and top.
								var itemPoint = new Point(Canvas.GetLeft(mapItem) + mapItem.ActualWidth / 2.0, Canvas.GetTop(mapItem) + mapItem.ActualHeight / 2.0);
								bool xInSelection = itemPoint.X >= Canvas.GetLeft(LassoRectangle) && itemPoint.X <= Canvas.GetLeft(LassoRectangle) + LassoRectangle.ActualWidth;
								bool yInSelection = itemPoint.Y >= Canvas.GetTop(LassoRectangle) && itemPoint.Y <= Canvas.GetTop(LassoRectangle) + LassoRectangle.ActualHeight;
								var entityMapItem = mapItem as EntityMapItem;

								if (itemsHit.All(x => x != entityMapItem.EntityId) && xInSelection && yInSelection)
								{
									itemsHit.Add(entityMapItem.EntityId);
								}
							}
						}
					}
					// Continue lets the walk visit every element under the rectangle.
					return HitTestResultBehavior.Continue;
				}, hitTestParameters);

				LassoRectangle.Visibility = Visibility.Collapsed;
				LassoRectangle.Height = 0;
				LassoRectangle.Width = 0;

				if (m_workspace != null && itemsHit.Count > 0)
				{
					List<Guid> onlyDisplayableEntities = FilterOnlyDisplayableEntities(itemsHit);
					DisplayEntities(onlyDisplayableEntities);
				}
			}
		}

		/// <summary>
		/// Counts right-clicks and arms the click timer so OnTimerTick can tell a single from a
		/// double click. The timer starts only when no map item reports IsMouseOverShape and it is
		/// not already running. The event is always marked handled.
		/// </summary>
		protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonUp(e);
			if (m_timer != null)
			{
				m_clickCount++;
				m_mouseDownPosition = e.GetPosition(this);

				if (!GetViews().OfType<MapItem>().Any(v => v.IsMouseOverShape) && !m_timer.IsEnabled)
				{
					m_timer.Start();
				}
			}
			e.Handled = true;
		}

		/// <summary>
		/// Completion of Query. The async state carries the map id from when the query started, so
		/// results are dropped if the map has changed since. Otherwise the monitoring limit is
		/// refreshed, entities are prefetched and items are clustered into views. Follow-up work is
		/// then queued on the dispatcher: pending zoom requests, bubble and alarm refresh,
		/// ViewChanged, and clearing IsCalculatingItems.
		/// </summary>
		private async void OnQueryCompleted(IAsyncResult ar)
		{
			var guid = ar.AsyncState as Guid?;
			if (guid != null && m_mapId != guid.Value)
			{
				return;
			}

			bool monitoringChanged = false;
			var service = m_workspace.Services.Get<IMapObjectBuilderService>();
			if (service != null)
			{
				IList<IMapObject> result = service.EndQuery(ar);

				UpdateMonitoring();

				if (result != null)
				{
					PrefetchAllMapEntities(result);

					try
					{
						// Clustering failures are swallowed so the queued follow-ups below still
						// run.
						monitoringChanged = await m_mapItemsDisplayOptimizer.AddAndClusterizeItems(result, CreateViews, Clusterize, ShowViews, EnableClustering, IsAtMaxZoomLevel, true);
					}
					catch
					{
					} //Do not prevent execution of following tasks

					Action delayedTasksAction = delayedTasks;
					TaskEx.FireAndForget(Dispatcher.BeginInvoke(delayedTasksAction).Task);
				}

				TaskEx.FireAndForget(Dispatcher.BeginInvoke(new Action(RefreshBubblesAndAlarms)).Task);

				Action setViewProperty = () =>
				{
					try
					{
						m_ignoreEvents = true;
						// ViewChanged is raised with m_ignoreEvents set, so view area writes made
						// by handlers are not sent back to the map control.
						ViewChanged?.Invoke(this, EventArgs.Empty);
					}
					finally
					{
						m_ignoreEvents = false;
					}
				};

				TaskEx.FireAndForget(Dispatcher.BeginInvoke(setViewProperty).Task);
				// When clustering reports a monitoring change, IsCalculatingItems is not cleared
				// here.
				if (!monitoringChanged)
				{
					Action finalizeQueryAction = () => IsCalculatingItems = false;
					TaskEx.FireAndForget(Dispatcher.BeginInvoke(finalizeQueryAction).Task);
				}
			}
		}

		/// <summary>
		/// Enables monitoring of clustered entities only when the map has at most the configured
		/// number of linked objects. Example: with a limit of 500, 300 linked objects turn it on
		/// and 600 turn it off. The default -1 skips the check.
		/// </summary>
		private void UpdateMonitoring()
		{
			IBOMap map = GetMap(m_mapId);
			if (map != null && m_maxEntitiesForEventMonitoringUnderClusters > -1)
			{
				int moEntityCount = map.MapObjects.Count(mo => mo.Link.HasValue);
				Monitoring.MonitorClusteredEntities = moEntityCount <= m_maxEntitiesForEventMonitoringUnderClusters;
			}
		}

		/// <summary>
		/// Debounces layer visibility changes: each change restarts a 250 ms timer, so the query
		/// runs once after the last change. While loading, the timer is stopped and not restarted.
		/// </summary>
		private void OnLayerIsDisplayedChanged(object sender, Lantedor.Mapping.Interface.Layers.IMapLayer e)
		{
			if (m_layerIsDislayedChangedTimer == null)
			{
				m_layerIsDislayedChangedTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Normal, OnLayerIsDisplayedChangedTimerTick, Dispatcher);
			}

			m_layerIsDislayedChangedTimer.Stop();

			if (m_isMapEngineLoaded)
			{
				m_layerIsDislayedChangedTimer.Start();
			}
		}

		private void OnLayerIsDisplayedChangedTimerTick(object sender, EventArgs e)
		{
			m_layerIsDislayedChangedTimer.Stop();
			Query();
		}

		/// <summary>
		/// Prefetches what the map objects ask for in two rounds. The first loads base data for
		/// each distinct id with no type given. The second requests the asked-for flags using the
		/// type of each entity the first round loaded. Ids that are still unknown are left out of
		/// the second round, and the HashSet drops duplicate requests.
		/// </summary>
		private void PrefetchAllMapEntities(IList<IMapObject> items)
		{
			if (items != null)
			{
				var prefetchQueryDataSet = new HashSet<PrefetchQueryData>();

				foreach (IMapObject mapObject in items)
				{
					IEnumerable<PrefetchQueryData> prefetch = mapObject.Prefetch();
					if (prefetch != null)
					{
						foreach (PrefetchQueryData prefetchQueryData in prefetch)
						{
							if (prefetchQueryData != null)
							{
								prefetchQueryDataSet.Add(prefetchQueryData);
							}
						}
					}
				}

				var entityQuery = new EntityGuidQuery();
				foreach (PrefetchQueryData data in prefetchQueryDataSet)
				{
					entityQuery.AddQuery(data.Guid, EntityType.None, ValidFlags.Base);
				}
				m_proxy.EntityManager.EntityQuery(entityQuery);
				entityQuery = new EntityGuidQuery();

				foreach (PrefetchQueryData data in prefetchQueryDataSet)
				{
					IBOEntity entity = m_proxy.EntityManager.GetEntity<IBOEntity>(data.Guid);

					if (entity != null)
					{
						entityQuery.AddQuery(data.Guid, entity.Type, data.Flags);
					}
				}

				m_proxy.EntityManager.EntityQuery(entityQuery);
			}
		}

		/// <summary>
		/// Optimizer callback for a view that joins a cluster: its tile and notifications are
		/// hidden, and if a cluster view is given it animates into that cluster.
		/// </summary>
		void Clusterize(IMapObjectView view, Cluster clusterView)
		{
			HideTile(view, true);
			view.HideAllNotification();
			if (clusterView != null)
			{
				ClusterizeAnimation(view, clusterView);
			}
		}

		/// <summary>
		/// Slides the view toward the cluster's center while fading it out over 600 ms, then
		/// collapses it and restores its original transform. Example: a cluster with MinWidth 40 at
		/// X 100 and a 20-wide view at X 60 give xToPlace 10 and translateX 100-60+10 = 50. Views
		/// that are not framework elements, or targets that are not clusters, are collapsed and
		/// repositioned without animation.
		/// </summary>
		private void ClusterizeAnimation(IMapObjectView toTranslate, IMapObjectView target)
		{
			var elementToTranslate = toTranslate as FrameworkElement;
			var bigCluster = target as Cluster;

			if (elementToTranslate != null && bigCluster != null)
			{
				if (toTranslate.Visibility == Visibility.Collapsed)
				{
					return;
				}

				// Skips a view whose opacity already carries the named fade.
				var baseValue = elementToTranslate.GetAnimationBaseValue(OpacityProperty) as DoubleAnimation;
				if (baseValue != null && baseValue.Name == "ClusterizeOpacityAnimation")
				{
					return;
				}

				// No animation unless both positions are known.
				if (bigCluster.DesiredPosition.IsEmpty || toTranslate.DesiredPosition.IsEmpty)
				{
					return;
				}

				double xToPlace = (bigCluster.MinWidth / 2d) - (toTranslate.ActualWidth / 2d);
				double yToPlace = (bigCluster.MinHeight / 2d) - (toTranslate.ActualHeight / 2d);

				var translateX = bigCluster.DesiredPosition.X - toTranslate.DesiredPosition.X + xToPlace;
				var translateY = bigCluster.DesiredPosition.Y - toTranslate.DesiredPosition.Y + yToPlace;
				// Clone of the current transform, so the Completed handler can restore it after
				// the temporary group is gone.
				var formerTransform = elementToTranslate.RenderTransform?.Clone();

				var translateXAnimation = new DoubleAnimation
				{
					From = 0,
					To = translateX,
					Duration = new Duration(TimeSpan.FromMilliseconds(600))
				};

				var translateYAnimation = new DoubleAnimation
				{
					From = 0,
					To = translateY,
					Duration = new Duration(TimeSpan.FromMilliseconds(600))
				};

				// FillBehavior.Stop drops the fade when it ends, returning opacity to its base
				// value while the Completed handler collapses the element.
				var elementFadeOutAnimation = new DoubleAnimation
				{
					Name = "ClusterizeOpacityAnimation",
					From = 1,
					To = 0,
					FillBehavior = FillBehavior.Stop,
					Duration = new Duration(TimeSpan.FromMilliseconds(600))
				};

				elementFadeOutAnimation.Completed += (sender, args) =>
				{
					elementToTranslate.Visibility = Visibility.Collapsed;
					elementToTranslate.RenderTransform = formerTransform;
				};

				// Wraps the existing transform together with a translate, so the animation adds to
				// it instead of replacing it.
				var transformGroup = new TransformGroup();

				if (elementToTranslate.RenderTransform != null)
				{
					transformGroup.Children.Add(elementToTranslate.RenderTransform);
				}

				var transform = new TranslateTransform();
				transformGroup.Children.Add(transform);

				elementToTranslate.RenderTransform = transformGroup;

				// Caps all three animations at 20 frames per second.
				Timeline.SetDesiredFrameRate(translateXAnimation, 20);
				Timeline.SetDesiredFrameRate(translateYAnimation, 20);
				Timeline.SetDesiredFrameRate(elementFadeOutAnimation, 20);

				elementToTranslate.BeginAnimation(OpacityProperty, elementFadeOutAnimation);
				transform.BeginAnimation(TranslateTransform.XProperty, translateXAnimation);
				transform.BeginAnimation(TranslateTransform.YProperty, translateYAnimation);
			}
			else
			{
				toTranslate.Visibility = Visibility.Collapsed;
				toTranslate.Reposition(MapEngine);
			}
		}

		/// <summary>
		/// First stage of the view prefetch chain started in CreateViews; it chains the extended
		/// prefetch and passes the same views as state.
		/// </summary>
		private void OnPrefetchCompleted(IAsyncResult ar)
		{
			MapsHelper.EndPrefetch(ar);

			var views = ar.AsyncState as IList<IMapObjectView>;
			if (views != null)
			{
				MapsHelper.BeginPrefetchExtended(m_proxy, views, OnPrefetchExtendedCompleted, views);
			}
		}

		/// <summary>
		/// Last stage of the chain. On the dispatcher, each view is initialized against this host
		/// and the batch is added to the canvas, unless the canvas was disposed in the meantime.
		/// </summary>
		private void OnPrefetchExtendedCompleted(IAsyncResult ar)
		{
			MapsHelper.EndPrefetch(ar);

			var views = ar.AsyncState as IList<IMapObjectView>;
			if (views != null)
			{
				Action createNewMapObjectAction = () =>
				{
					if (m_geographicMapCanvas != null)
					{
						foreach (IMapObjectView view in views)
						{
							view.Initialize(m_workspace, this);
						}

						m_geographicMapCanvas.Add(views);
					}
				};
				Dispatcher.BeginInvoke(createNewMapObjectAction);
			}
		}

		/// <summary>
		/// Keeps ids that resolve to an entity whose type is not application data, area or alarm;
		/// unknown ids are dropped.
		/// </summary>
		private List<Guid> FilterOnlyDisplayableEntities(List<Guid> entities)
		{
			var validEntities = new List<Guid>();
			foreach (Guid id in entities)
			{
				IBOEntity entity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(id);
				if (entity != null && entity.Type != EntityType.AppData && entity.Type != EntityType.Area && entity.Type != EntityType.Alarm)
				{
					validEntities.Add(id);
				}
			}

			return validEntities;
		}

		private void OnBubbleManagerTileClosed(object sender, IMapObjectView view)
		{
			if (view != null)
			{
				CloseItem(view);
			}
		}

		/// <summary>
		/// Loads the map named by MapId, which GetMap may resolve from an entity that supports a
		/// map. Holding Ctrl keeps the current view when both maps are geolocalized. The old map is
		/// closed and the new one loaded with its zoom limit, layers and monitoring. MapChanged is
		/// raised and IsLoading reset in finally, even if loading threw.
		/// </summary>
		private void OnMapIdChanged()
		{
			IBOMap previousMap = GetMap(m_mapId);
			IBOMap map = GetMap(MapId);
			Guid newMapId = (map == null) ? MapId : map.EntityGuid;
			m_previousMapId = m_mapId;

			// Parses as (newMapId == m_mapId) != (m_mapService != null); with a map service
			// present, the map reloads only for a new id.
			if (newMapId == m_mapId != (m_mapService != null))
			{
				m_mapId = newMapId;
				try
				{
					IsLoading = true;
					bool applyPreviousView = m_previousView != null && map != null && map.GeoLocalized;
					// Without Ctrl held, the saved view is discarded.
					if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == 0 && (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == 0)
					{
						applyPreviousView = false;
						m_previousView = null;
					}
					else if (previousMap != null && map != null)
					{
						// The view is captured here, before CloseCurrentMap clears the canvas, and
						// only when both maps are geolocalized.
						applyPreviousView = previousMap.GeoLocalized && map.GeoLocalized;
						m_previousView = applyPreviousView ? m_geographicMapCanvas.GetDefaultView() : null;
					}

					CloseCurrentMap();

					if (map != null)
					{
						m_geographicMapCanvas.Load(map);
						MapEngine = m_geographicMapCanvas.MapEngine;
						// The default map is capped at zoom 22; other maps use their own MaxZoom.
						int maxZoom = (map.EntityGuid == Lantedor.Synergis.Common.Guids.DefaultMapId) ? 22 : map.MaxZoom;
						MaxZoomFactor= maxZoom;
						m_maxZoomLevel = maxZoom;

						AddLayers(MapEngine);

						StartMonitoring();
						Focus();

						// A pending entity request moves the view itself, so the previous view is
						// applied only when no request is pending.
						if (RequestedEntity.Key == Guid.Empty)
						{
							if (applyPreviousView)
							{
								ApplyPreviousView(map);
							}
						}
					}
				}
				finally
				{
					if (MapChanged != null)
					{
						MapChanged(this, RequestedNavigationFromMapItem);
					}
					RequestedNavigationFromMapItem = false;
					IsLoading = false;
				}
			}
		}

		/// <summary>
		/// Reconciles the view selection with a newly assigned SelectedItems list. Views no longer
		/// listed lose their tile, selection and notifications. Newly listed ids that have a view
		/// are selected, and entity items also get their tile. Example: selected views A and B with
		/// the new list [B, C] deselect A, keep B and add C.
		/// </summary>
		private void OnSelectedItemsChanged()
		{
			if (m_isApplyingSelection || m_currentlySelected == null || m_workspace == null)
			{
				return;
			}
			var itemsToUpdate = new List<IMapObjectView>();
			// Starts from all ids; the ones already selected are removed in the loop, leaving
			// those still to add.
			var selectedItemsFromMap = new List<Guid>(SelectedItems);
			foreach (IMapObjectView item in m_currentlySelected)
			{
				Guid uniqueId = item.UniqueId;
				if (!SelectedItems.Contains(uniqueId))
				{
					itemsToUpdate.Add(item);
				}

				if (SelectedItems.Contains(uniqueId))
				{
					selectedItemsFromMap.Remove(uniqueId);
				}
			}

			foreach (IMapObjectView item in itemsToUpdate)
			{
				HideTile(item, true);
				item.IsSelected = false;
				if (m_geographicMapCanvas != null && m_geographicMapCanvas.SelectedItems != null)
				{
					m_geographicMapCanvas.SelectedItems.Remove(item);
				}

				m_currentlySelected.Remove(item);
			}

			if (m_bubbleManager != null)
			{
				m_bubbleManager.DetachNotification(itemsToUpdate);
			}

			RefreshDisplayedContent();
			var builderService = m_workspace.Services.Get<ITileContentBuilderService>();

			if (builderService != null)
			{
				lock (m_views)
				{
					foreach (Guid id in selectedItemsFromMap)
					{
						IMapObjectView value;
						if (!m_views.TryGetValue(id, out value))
						{
							continue;
						}

						m_currentlySelected.Add(value);
						m_geographicMapCanvas.SelectedItems.Add(value);

						var mapItem = value as EntityMapItem;

						if (mapItem != null && mapItem.EntityId != Guid.Empty)
						{
							ITileContentGroup tileContent = builderService.Build(mapItem.EntityId);

							if (tileContent != null)
							{
								DisplayTile(value, tileContent, true);
							}
						}
					}
				}
			}
		}

		private void OnIsMonitoringChanged()
		{
			if (IsMonitoring)
			{
				StartMonitoring();
				return;
			}
			StopMonitoring();
		}

		/// <summary>
		/// Refreshes only while monitoring; listeners of RefreshEntityFilter are told afterwards.
		/// </summary>
		public void UpdateEntityMonitorFilter()
		{
			if (IsMonitoring)
			{
				Monitoring.UpdateEntityMonitorFilter();

				if (RefreshEntityFilter != null)
				{
					RefreshEntityFilter(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Runs the deferred query once the throttle window has passed.
		/// </summary>
		private void OnTimerInvalidateTick(object sender, EventArgs eventArgs)
		{
			m_invalidateTimer.Stop();
			Query();
		}

		/// <summary>
		/// Runs every 50 ms after a right-click. At 200 ms, after four ticks, it stops and acts on
		/// the click count: 1 opens the context menu, 2 calls HandleDoubleClick, and any other
		/// count is dropped. Both counters then reset for the next window.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			m_milliseconds += 50;
			if (m_milliseconds >= 200)
			{
				if (m_timer != null)
				{
					m_timer.Stop();
				}
				if (m_clickCount == 1)
				{
					HandleSingleClick();
				}
				else if (m_clickCount == 2)
				{
					HandleDoubleClick();
				}
				m_clickCount = 0;
				m_milliseconds = 0;
			}
		}

		private void OnMapControlSelectionChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Reloads items when the map is loaded, then copies the canvas area into ViewArea with
		/// m_ignoreEvents set so it is not sent back to the map control. An empty area is not
		/// copied.
		/// </summary>
		private void OnMapControlViewChanged(object sender, EventArgs e)
		{
			if (MapEngine != null && MapEngine.IsMapLoaded) //Invalidate is usefull only when the map is loaded
			{
				LoadMapObjectsOnViewChanged();
			}

			try
			{
				m_ignoreEvents = true;

				LatLngRectangle viewArea = m_geographicMapCanvas.ViewArea;
				if (!viewArea.Equals(LatLngRectangle.Empty))
				{
					ViewArea = viewArea;
				}
			}
			finally
			{
				m_ignoreEvents = false;
			}
		}

		private void OnRefreshMapObjectsRequested(object sender, EventArgs e)
		{
			InvalidateMapObjects();
		}

		/// <summary>
		/// Keeps the objects inside m_viewArea. Single-point objects are compared in pixel space
		/// when the engine has a georeference, using min and max of the corners so the test holds
		/// whatever the axis direction; otherwise latitude and longitude are compared. Objects
		/// whose projection fails are dropped, and multi-point objects are kept when IsPartOfArea
		/// accepts the area.
		/// </summary>
		private List<IMapObject> GetMapObjectsInView(IList<IMapObject> mapObjects)
		{
			var filteredMapObjects = new List<IMapObject>();

			foreach (IMapObject mapObject in mapObjects)
			{
				var multiplePointsOwner = mapObject as IMultiplePoints;

				if (multiplePointsOwner == null)
				{
					if (MapEngine?.GeoReference != null)
					{
						Point? mapObjectPoint = MapEngine.CoordinateToPixel(new Coordinate(mapObject.Latitude, mapObject.Longitude));

						if (mapObjectPoint != null)
						{
							Point? viewTopLeft = MapEngine.CoordinateToPixel(m_viewArea.TopLeft);
							Point? viewBottomRight = MapEngine.CoordinateToPixel(m_viewArea.BottomRight);

							if (viewTopLeft != null && viewBottomRight != null)
							{
								if ((mapObjectPoint.Value.X >= Math.Min(viewTopLeft.Value.X, viewBottomRight.Value.X)) &&
									(mapObjectPoint.Value.X <= Math.Max(viewTopLeft.Value.X, viewBottomRight.Value.X)) &&
									(mapObjectPoint.Value.Y >= Math.Min(viewTopLeft.Value.Y, viewBottomRight.Value.Y)) &&
									(mapObjectPoint.Value.Y <= Math.Max(viewTopLeft.Value.Y, viewBottomRight.Value.Y)))
								{
									filteredMapObjects.Add(mapObject);
								}
							}
						}
					}
					else if (m_viewArea.Contains(mapObject.Latitude, mapObject.Longitude))
					{
						filteredMapObjects.Add(mapObject);
					}
				}
				else if (multiplePointsOwner.IsPartOfArea(m_viewArea))
				{
					filteredMapObjects.Add(mapObject);
				}
			}
			return filteredMapObjects;
		}

		/// <summary>
		/// Applies incremental builder changes when they affect the open map and come from no
		/// specific provider or one in SpecificProviders. Added items in view are clustered,
		/// removed items go on the dispatcher, and invalidated or updated items refresh their
		/// views. When clusterable items arrive or visible items leave, a re-query is scheduled
		/// after the clustering delay and a monitor filter update is requested.
		/// </summary>
		private async void OnMapObjectBuilderServiceInvalidated(object sender, InvalidatedEventArgs e)
		{
			bool applicable = (e.SpecificProvider == Guid.Empty || SpecificProviders.Contains(e.SpecificProvider));
			IBOMap map = GetMap(m_mapId);

			if (map != null && e.IsImpacted(map.EntityGuid) && applicable)
			{
				bool monitoringChanged = false;
				IList<IMapObject> addedItems = e.AddedItems;

				if (addedItems != null && addedItems.Count > 0)
				{
					List<IMapObject> itemsToAdd = GetMapObjectsInView(addedItems);
					// Clusterable additions change cluster contents, so they need a later
					// re-query.
					monitoringChanged = itemsToAdd.Exists(item => item.IsClusterable);

					try
					{
						await m_mapItemsDisplayOptimizer.AddAndClusterizeItems(itemsToAdd, CreateViews, Clusterize, ShowViews, false, IsAtMaxZoomLevel, false);
					}
					catch
					{ } //Do not prevent execution of following tasks

					if (!monitoringChanged)
					{
						m_mapMonitoring?.UpdateAlarmsNotifications();
					}
				}

				IList<IMapObject> removedItems = e.RemovedItems;

				if (removedItems != null && removedItems.Count > 0)
				{
					monitoringChanged |= GetMapObjectsInView(removedItems).Any();
					Action removeMapObjectAction = () => Remove(removedItems);
					TaskEx.FireAndForget(Dispatcher.BeginInvoke(removeMapObjectAction).Task);
				}

				IList<IMapObject> updatedItems = e.InvalidatedItems;
				if (updatedItems != null)
				{
					foreach (IMapObject item in updatedItems)
					{
						IMapObjectView view = GetView(item.Guid);
						view?.Invalidate(MapObjectValidFlags.All, true);
					}
				}

				IList<MapUpdate> updates = e.Updates;
				if (updates != null)
				{
					lock (m_views)
					{
						foreach (MapUpdate update in updates)
						{
							IMapObjectView view = GetView(update.Id);
							view?.Invalidate(update.Flags, update.IsLocalUpdate);
						}
					}
				}

				if (monitoringChanged)
				{
					Action uiUpdateAction = () =>
					{
						RequestMonitoringUpdate = true;
						InvalidateMapObjects(m_invalidateClusteredItemsDelay);
					};
					TaskEx.FireAndForget(Dispatcher.BeginInvoke(uiUpdateAction).Task);
				}
			}
		}

		/// <summary>
		/// Runs when the engine finishes loading. It applies a view area requested before the
		/// control existed and marks the host ready. It raises MapEngineReady except during an
		/// internal refresh reload, then queues the first item load.
		/// </summary>
		private void OnMapEngineLoaded(object sender, EventArgs e)
		{
			MapControl = m_geographicMapCanvas.m_mapCtl;
			if (m_pendingViewArea.HasValue)
			{
				m_geographicMapCanvas.ViewArea = m_pendingViewArea.GetValueOrDefault();
				ViewArea = m_pendingViewArea.GetValueOrDefault();
				m_pendingViewArea = null;
			}
			m_isReady = true;
			m_isMapEngineLoaded = true;

			if (!m_refreshCurrentMap && MapEngineReady != null)
			{
				MapEngineReady(this, EventArgs.Empty);
			}

			m_refreshCurrentMap = false;
			Dispatcher.BeginInvoke(new Action(LoadMapObjects));
		}

		private static void OnIsLoadingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var mapHost = d as MapHost;
			if (mapHost != null)
			{
				mapHost.OnIsLoadingChanged();
			}
		}

		/// <summary>
		/// Sets the wait cursor application-wide while loading and clears it afterwards; entering
		/// loading also marks the engine as not loaded until OnMapEngineLoaded.
		/// </summary>
		private void OnIsLoadingChanged()
		{
			Cursor cursor;
			if (!IsLoading)
			{
				cursor = null;
				Mouse.OverrideCursor = cursor;
			}
			else
			{
				cursor = Cursors.Wait;
				Mouse.OverrideCursor = cursor;
			}
			Cursor = cursor;

			if (IsLoading)
			{
				m_isMapEngineLoaded = false;
			}
		}

		/// <summary>
		/// Must be called once before use, and is ignored after Dispose. It wires proxy events,
		/// services, the click timer and builder invalidations, then initializes and subscribes to
		/// the canvas. Finally it creates the bubble manager and monitoring and adds the
		/// service-provided layers.
		/// </summary>
		public void Initialize(IWorkspace workspace)
		{
			if (m_disposed)
			{
				return;
			}

			m_workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
			m_proxy = m_workspace.Proxy;
			SubscribeProxy();

			m_isStandardLicense = FeatureAvailabilityManager.Instance.IsAvailable(new[] { "39889E92-6622-44E2-B08D-3D7C3FC50D03" });

			if (m_mapService == null)
			{
				m_mapService = m_workspace.Services.Get<IMapService>();
			}

			m_timer = new DispatcherTimer();
			m_timer.Tick += OnTimerTick;
			m_timer.Interval = TimeSpan.FromMilliseconds(50);

			m_mapObjectBuilderService = m_workspace.Services.Get<IMapObjectBuilderService>();

			if (m_mapObjectBuilderService != null)
			{
				m_mapObjectBuilderService.Invalidated += OnMapObjectBuilderServiceInvalidated;
			}

			m_geographicMapCanvas.Initialize(m_workspace);
			SubscribeMapControl();

			IMapEngine mapEngine = m_geographicMapCanvas.MapEngine;

			m_isReady = mapEngine != null;
			m_bubbleManager = new BubbleManager();
			m_bubbleManager.Initialize(m_workspace);
			SubscribeBubbleManager();
			m_mapMonitoring = new MapMonitoring();
			m_mapMonitoring.Initialize(workspace);
			StartMonitoring();
			AddLayers();
			SubscribeLayersManager();
		}

		public void ApplyDefaultView(MapViewXml defaultView)
		{
			m_geographicMapCanvas?.ApplyDefaultView(defaultView);
		}

		public void DisplayEntity(Guid entityId)
		{
			DisplayEntities(new List<Guid> { entityId });
		}

		/// <summary>
		/// Sends entities to the page service after prefetching them. A BeginDrag handler can
		/// cancel this, and the user needs the tile context privilege. EndDrag is raised through
		/// finally in every case, including the early returns.
		/// </summary>
		public void DisplayEntities(IList<Guid> entities)
		{
			if (entities == null || entities.Count == 0)
			{
				return;
			}

			try
			{
				if (OnBeginDrag())
				{
					return;
				}

				if (!m_workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
				{
					return;
				}

				var pageService = m_workspace.Services.Get<IPageService>();

				if (pageService != null)
				{
					PrefetchHelper.PrefetchEntitiesStandard(m_workspace.Proxy, entities);
					pageService.DisplayEntities(entities);
				}
			}
			finally
			{
				OnEndDrag();
			}
		}

		/// <summary>
		/// Paints this control into the context through a VisualBrush stretched to the requested
		/// size.
		/// </summary>
		public void DrawToImage(DrawingContext dc, Size size)
		{
			var actualSize = new Size(this.ActualWidth, this.ActualHeight);

			if (!actualSize.IsEmpty)
			{
				var brush = new VisualBrush(this);
				dc.DrawRectangle(brush, null, new Rect(new Point(0, 0), size));
			}
		}

		/// <summary>
		/// Computes resolution along with the scale using the specified latitude
		/// </summary>
		/// <param name="latitude">The latitude.</param>        
		public double GetScaleFactor(double latitude)
		{
			IMapEngine mapControl = MapEngine;
			if (mapControl != null)
			{
				return mapControl.GetScale(latitude);
			}

			return Double.NaN;
		}

		/// <summary>
		/// Leaves the map unchanged when no default system map is set.
		/// </summary>
		public void LoadDefaultSystemMap()
        {
            Guid map = MapsHelper.GetDefaultSystemMap(m_proxy);
            if (map != Guid.Empty)
                MapId = map;
		}

		/// <summary>
		/// The user's default may name an area, in which case its map is used; otherwise the id is
		/// taken as a map.
		/// </summary>
		public void LoadDefaultUserMap()
		{
			IBOUser user = m_proxy.EntityManager.CurrentUser;
			if (user != null)
			{
				IBOArea defaultMapArea = m_proxy.EntityManager.GetEntity<IBOArea>(user.DefaultMapId);
				IBOMap defaultMap = m_proxy.EntityManager.GetEntity<IBOMap>((defaultMapArea != null) ? defaultMapArea.Map : user.DefaultMapId);
				if (defaultMap != null)
				{
					MapId = defaultMap.EntityGuid;
				}
			}
		}

		public void InvalidateFieldOfViews()
		{
			LayerManager layerManager = LayerManager;
			if (layerManager != null)
			{
				var layer = layerManager.GetLayer(DefaultMapLayers.FovId) as FieldOfViewLayer;

				if (layer != null)
				{
					layer.InvalidateFieldOfViews();
				}
			}
		}

		/// <summary>
		/// Same pattern as DisplayEntities: a cancelled BeginDrag returns None, and EndDrag always
		/// follows.
		/// </summary>
		public DragDropEffects PerformDrag(DependencyObject dragSource, object data, DragDropEffects allowedEffects)
		{
			try
			{
				if (OnBeginDrag())
				{
					return DragDropEffects.None;
				}
				return DragDrop.DoDragDrop(dragSource, data, allowedEffects);
			}
			finally
			{
				OnEndDrag();
			}
		}

		/// <summary>
		/// Hides the plain notification unless it is an alarm or the item's links box is open, and
		/// records the view so later bubbles stay hidden.
		/// </summary>
		public void HideEvents(IMapObjectView view)
		{
			if (view != null)
			{
				var linksItem = view as ILinksItem;
				if (HasNotification(view) && !HasAlarmNotification(view))
				{
					if (linksItem == null || !linksItem.IsLinksBoxOpen)
					{
						HideNotification(view);
					}
				}

				if (m_hiddenEventsItems.All(i => i.UniqueId != view.UniqueId))
				{
					m_hiddenEventsItems.Add(view);
				}
			}
		}

		/// <summary>
		/// Forgets the hidden state and rebuilds bubbles and alarms so events show again.
		/// </summary>
		public void ShowEvents(IMapObjectView view)
		{
			if (view != null)
			{
				if (m_hiddenEventsItems.Any(i => i.UniqueId == view.UniqueId))
				{
					m_hiddenEventsItems.Remove(view);
				}
				RefreshBubblesAndAlarms();
			}
		}

		public bool AreEventsHidden(IMapObjectView view)
		{
			return view != null && m_hiddenEventsItems.Any(i => i.UniqueId == view.UniqueId);
		}

		public IBOMap GetMap()
		{
			return GetMap(m_mapId);
		}

		/// <summary>
		/// An entity that supports maps is resolved to its map id before lookup; returns null for
		/// an empty id or before Initialize.
		/// </summary>
		internal IBOMap GetMap(Guid apgOrMapId)
		{
			if (apgOrMapId == Guid.Empty || m_proxy == null)
			{
				return null;
			}
			var mapId = apgOrMapId;
			var support = m_proxy.EntityManager.GetEntity<IBOSupportMaps>(mapId);
			if (support != null)
			{
				mapId = support.Map;
			}

			return m_proxy.EntityManager.GetEntity<IBOMap>(mapId);
		}

		/// <summary>
		/// Closes the item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void CloseItem(IMapObjectView item)
		{
			CloseItem(new List<IMapObjectView> { item });
		}

		/// <summary>
		/// Closes the specified items.
		/// </summary>
		/// <param name="items">The items.</param>
		public void CloseItem(IList<IMapObjectView> items)
		{
			// Detaches the items' bubbles, drops their monitored tile content and removes them
			// from the selection; SelectionChanged is raised only if any of them were selected.
			m_bubbleManager.Detach(items);

			var pairs = m_currentlyMonitoring.ToList();
			List<Guid> ids = items.Select(v => v.UniqueId).ToList();

			foreach (KeyValuePair<Guid, ITileContentGroup> pair in pairs)
			{
				if (ids.Contains(pair.Key))
				{
					m_currentlyMonitoring.Remove(pair.Key);
				}
			}

			RefreshDisplayedContent();
			RemoveSelection(items);
		}

		/// <summary>
		/// Selects the item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void SelectItem(Lantedor.Platform.Interfaces.Maps.IMapObjectView item)
		{
			SelectItem(item, Keyboard.IsKeyDown(Key.LeftCtrl));
		}

		public void SelectItems(IList<Lantedor.Platform.Interfaces.Maps.IMapObjectView> items)
		{
			SelectItems(items, false);
		}

		/// <summary>
		/// Selects the item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void SelectItem(Lantedor.Platform.Interfaces.Maps.IMapObjectView item, bool keepOtherItems)
		{
			// Without keepOtherItems, the selection is cleared unless it already consists of
			// exactly this item; the work is then done by SelectItems.
			if (!keepOtherItems)
			{
				if (!(m_currentlySelected.Count == 1 && m_currentlySelected.Find(x => x.UniqueId == item.Id) != null))
				{
					ClearSelection();
				}
			}
			SelectItems(new List<Lantedor.Platform.Interfaces.Maps.IMapObjectView> { item }, keepOtherItems);
		}

		/// <summary>
		/// Drops cached fields on the view's map object, or on every object of a cluster.
		/// </summary>
		public void RemoveFields(IMapObjectView view)
		{
			if (view is Cluster)
			{
				foreach (IMapObject mapObject in (view as Cluster).Items)
				{
					mapObject.Fields = null;
				}
			}
			else
			{
				view.MapObject.Fields = null;
			}
		}

		/// <summary>
		/// Selects the specified items.
		/// </summary>
		/// <param name="items">The items.</param>
		public void SelectItems(IList<Lantedor.Platform.Interfaces.Maps.IMapObjectView> items, bool keepOtherItems)
		{
			// Toggles each item. Unselected items become selected, while already selected ones
			// (matched by UniqueId against item.Id) are deselected and lose their bubbles and
			// monitored content. Unless keepOtherItems is set, the prior selection is cleared
			// first. The result is pushed to SelectedItems and SelectionChanged is raised.
			if (!keepOtherItems && m_currentlySelected.Count > 0)
			{
				ClearSelection();
			}

			var oldSelection = new List<IMapObjectView>();

			foreach (Lantedor.Platform.Interfaces.Maps.IMapObjectView item in items)
			{
				if (m_currentlySelected.Find(x => x.UniqueId == item.Id) == null)
				{
					var validInterface = item as IMapObjectView;

					if (validInterface != null)
					{
						item.IsSelected = true;
						m_currentlySelected.Add(validInterface);
					}
				}
				else
				{
					item.IsSelected = false;
					m_currentlySelected.RemoveAll(x => x.UniqueId == item.Id);
					var validInterface = item as IMapObjectView;
					if (validInterface != null)
					{
						oldSelection.Add(validInterface);
					}
				}
			}

			if (oldSelection.Count > 0)
			{
				m_bubbleManager.Detach(oldSelection);
				var pairs = m_currentlyMonitoring.ToList();
				List<Guid> ids = oldSelection.Select(v => v.UniqueId).ToList();

				foreach (KeyValuePair<Guid, ITileContentGroup> pair in pairs)
				{
					if (ids.Contains(pair.Key))
					{
						m_currentlyMonitoring.Remove(pair.Key);
					}
				}
			}

			RefreshDisplayedContent();
			List<Guid> guidList = SynchronizeSelection();

			if (SelectionChanged != null)
			{
				SelectionChanged(this, new GuidsEventArgs
				{
					SelectedGuids = guidList
				});
			}
		}

		/// <summary>
		/// Smart click for a given coordinate, like shift-clicking there; requires the licensed
		/// feature and an open map.
		/// </summary>
		public void SmartClick(Coordinate coordinate)
		{
			if (m_isStandardLicense)
			{
				var smartClickPosition = new SmartClickPosition(coordinate.Latitude, coordinate.Longitude);
				IBOMap currentMap = GetMap(MapId);
				if (currentMap != null)
				{
					SmartClickHandler.OnSmartClick(m_workspace, GetViews(), smartClickPosition, currentMap, MapEngine);
				}
			}
		}

		public bool HasNotification(IMapObjectView view)
		{
			return m_bubbleManager.HasNotification(view);
		}

		public bool HasTile(IMapObjectView view)
		{
			return m_bubbleManager.HasTile(view);
		}

		public bool HasTopMostNotification(IMapObjectView view)
		{
			return m_bubbleManager.HasTopMostNotification(view);
		}

		public bool HasAlarmNotification(IMapObjectView view)
		{
			return m_bubbleManager.HasAlarmNotification(view);
		}

		public void DisplayTile(Lantedor.Platform.Interfaces.Maps.IMapObjectView item)
		{
			DisplayTile(item, null);
		}

		/// <summary>
		/// Displays the tile.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="content">The content.</param>
		/// <param name="force">The force.</param>
		public void DisplayTile(Lantedor.Platform.Interfaces.Maps.IMapObjectView item, ITileContentGroup content, bool force = false)
		{
			// Shows a tile bubble with content for a view. It is skipped for null inputs and,
			// unless force is set, for views already showing a tile or with hidden events. Map
			// items swap their notification for the tile; forcing an already monitored map item
			// reattaches the tile without a second entry. Every attaching path refreshes
			// DisplayedContent.
			var view = item as IMapObjectView;

			if (view == null || content == null || (m_currentlyMonitoring.ContainsKey(view.UniqueId) && !force) || m_hiddenEventsItems.Any(i => i.UniqueId == view.UniqueId) && !force)
			{
				return;
			}

			var uiItem = view as MapItem;

			if (uiItem != null)
			{
				if (!m_currentlyMonitoring.ContainsKey(view.UniqueId))
				{
					TileBubbleHost bubbleHost = m_bubbleManager.AssignTileBubble(uiItem, m_viewboxContainer);

					m_bubbleManager.DetachNotification(uiItem);
					bubbleHost.Attach(view, this, content);
					m_currentlyMonitoring.Add(view.UniqueId, content);
					RefreshDisplayedContent();
				}
				else if (force)
				{
					TileBubbleHost bubbleHost = m_bubbleManager.AssignTileBubble(uiItem, m_viewboxContainer);
					m_bubbleManager.DetachNotification(uiItem);
					bubbleHost.Attach(view, this, content);
					RefreshDisplayedContent();
				}
			}
			else
			{
				if (view is ITileMapObjectView && !m_currentlyMonitoring.ContainsKey(view.UniqueId))
				{
					var validForTiles = (ITileMapObjectView)view;

					m_bubbleManager.AssignTileBubble(view, m_viewboxContainer).Attach(validForTiles, this, content);

					m_currentlyMonitoring.Add(validForTiles.UniqueId, content);
					RefreshDisplayedContent();
				}
				else if (view != null)
				{
					m_bubbleManager.AssignTileBubble(view, m_viewboxContainer).Attach(view, this, content);

					m_currentlyMonitoring[view.UniqueId] = content;
					RefreshDisplayedContent();
				}
			}
		}

		/// <summary>
		/// Shows a notification bubble for an event id. Without force, it is skipped when the view
		/// already has a tile, a top-most notification or hidden events. A failed attach releases
		/// the bubble again.
		/// </summary>
		public void DisplayNotification(IMapObjectView view, Guid id, bool force = false)
		{
			if (view == null || id == Guid.Empty || (!force && (m_currentlyMonitoring.ContainsKey(view.UniqueId) || HasTopMostNotification(view) || m_hiddenEventsItems.Any(i => i.UniqueId == view.UniqueId))))
			{
				return;
			}
			NotificationBubbleHost notificationHost = m_bubbleManager.AssignNotificationBubble(view, m_viewboxContainer);

			if (notificationHost != null)
			{
				bool result = notificationHost.Attach(view, id, this);

				if (!result)
				{
					notificationHost.Detach();
					m_bubbleManager.DetachNotification(view);
				}
			}
		}

		/// <summary>
		/// Like DisplayNotification but with arbitrary content; the name labels from
		/// OnPreviewKeyDown use it.
		/// </summary>
		public void DisplayContent(IMapObjectView view, FrameworkElement content, bool force = false)
		{
			if (!force && (view == null || content == null || HasTopMostNotification(view)))
			{
				return;
			}

			if (!force && m_currentlyMonitoring.ContainsKey(view.UniqueId))
			{
				return;
			}

			if (!force && m_hiddenEventsItems.Any(i => i.UniqueId == view.UniqueId))
			{
				return;
			}

			NotificationBubbleHost notificationHost = m_bubbleManager.AssignNotificationBubble(view, m_viewboxContainer);
			if (notificationHost != null)
			{
				notificationHost.Attach(view, this, content);
			}
		}

		/// <summary>
		/// Displays the notification tile content.
		/// </summary>
		/// <param name="view">The view.</param>
		/// <param name="fields">The fields.</param>
		/// <param name="force">The force.</param>
		public void DisplayNotificationTileContent(IMapObjectView view, FieldsCollection fields, bool force = false)
		{
			// Shows a notification built from fields. If the view already has a tile, a top-most
			// or alarm notification, or hidden events, force drops its tile entry and continues;
			// without force nothing happens. Views on hidden layers hide their notification
			// instead. When the notification cannot take the fields, the view is added to the
			// selection and a tile built from the fields is shown.
			if (m_currentlyMonitoring.ContainsKey(view.UniqueId) || HasTopMostNotification(view) || HasAlarmNotification(view) || m_hiddenEventsItems.Any(i => i.UniqueId == view.UniqueId))
			{
				if (force)
				{
					m_currentlyMonitoring.Remove(view.UniqueId);
				}
				else
				{
					return;
				}
			}

			// Runs unless the view is selected and already has a notification or alarm.
			if (!m_currentlySelected.Contains(view) || (!HasNotification(view) && !HasAlarmNotification(view)))
			{
				if (LayerManager.GetLayer(view.LayerId) != null && LayerManager.GetLayer(view.LayerId).Visibility != Visibility.Visible)
				{
					view.HideNotification();
					return;
				}

				NotificationBubbleHost notificationHost = m_bubbleManager.AssignNotificationBubble(view, m_viewboxContainer);

				if (notificationHost != null)
				{
					bool result = notificationHost.Attach(view, fields, this);

					if (!result)
					{
						m_currentlySelected.Add(view);

						var builderService = m_workspace.Services.Get<ITileContentBuilderService>();

						if (builderService != null)
						{
							ITileContentGroup tileContent = builderService.Build(fields);

							if (tileContent != null)
							{
								DisplayTile(view, tileContent, force);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Detaches the tile (bubbles may stay open when asked), then deselects the view, drops its
		/// monitored content and updates the selection.
		/// </summary>
		public void HideTile(IMapObjectView view, bool shouldKeepBubblesOpen = false)
		{
			if (view != null)
			{
				m_bubbleManager.DetachTile(view, m_previousMapId, shouldKeepBubblesOpen);
				HideTileUpdateContent(view);
			}
		}

		public void HideNotification(IMapObjectView view)
		{
			if (view != null)
			{
				m_bubbleManager.DetachNotification(view);
			}
		}

		/// <summary>
		/// Detaches the bubbles of the current map and clears all monitored content.
		/// </summary>
		public void DetachAll()
		{
			if (m_bubbleManager != null)
			{
				m_bubbleManager.DetachAll(m_mapId);
			}
			m_currentlyMonitoring.Clear();
			DisplayedContent = null;
		}

		public void DetachAllAlarms()
		{
			foreach (IMapObjectView view in GetViews())
			{
				if (HasAlarmNotification(view))
				{
					HideNotification(view);
				}
			}
		}

		/// <summary>
		/// Clear the current selection of the map.
		/// </summary>
		public void ClearSelection()
		{
			// Assigning the new list raises OnSelectedItemsChanged while m_currentlySelected is
			// still filled, so those views are deselected and their tiles hidden before the list
			// is cleared.
			if (SelectedItems != null)
			{
				SelectedItems = new List<Guid>();
			}

			if (m_currentlySelected != null)
			{
				m_currentlySelected.Clear();
			}
		}

		public Point? CoordinateToPixel(Coordinate coor)
		{
			return m_geographicMapCanvas.MapEngine.CoordinateToPixel(coor);
		}

		public Coordinate PixelToCoordinate(Point pt)
		{
			return m_geographicMapCanvas.MapEngine.PixelToCoordinate(pt);
		}

		/// <summary>
		/// Resets all per-map state: it closes the canvas, disposes views and clears static
		/// objects, the selection and recent updates. It also detaches bubbles of the previous map
		/// and clears the monitor filter, monitored contents and hidden events. Both OnMapIdChanged
		/// and Dispose rely on it.
		/// </summary>
		public void CloseCurrentMap()
		{
			m_currentlyDisplayingNameNotifications.Clear();

			if (m_geographicMapCanvas != null)
			{
				m_geographicMapCanvas.Close();
			}

			lock (m_staticMapObjects)
			{
				m_staticMapObjects.Clear();
			}

			lock (m_views)
			{
				foreach (IMapObjectView view in m_views.Values)
				{
					if (view is IDisposable)
					{
						((IDisposable)view).Dispose();
					}
				}
				m_views.Clear();
			}

			lock (m_currentlySelected)
			{
				m_currentlySelected.Clear();
			}

			if (m_lastUpdates != null)
			{
				m_lastUpdates.Clear();
			}

			if (m_bubbleManager != null)
			{
				m_bubbleManager.DetachAll(m_previousMapId);
			}

			if (m_mapMonitoring != null)
			{
				m_mapMonitoring.ClearEntityMonitorFilter();
			}

			m_currentlyMonitoring.Clear();
			m_hiddenEventsItems.Clear();
			DisplayedContent = null;
		}

		/// <summary>
		/// Selects the item.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="selected">if set to <c>true</c> [selected].</param>
		public void SelectItem(Guid id, bool selected)
		{
			// Changes only the view's flag and the canvas selection; m_currentlySelected and
			// SelectedItems are not touched.
			lock (m_views)
			{
				IMapObjectView view;
				if (m_views.TryGetValue(id, out view))
				{
					if (selected)
					{
						view.IsSelected = true;
						m_geographicMapCanvas.SelectedItems.Add(view);
					}
					else
					{
						view.IsSelected = false;
						m_geographicMapCanvas.SelectedItems.Remove(view);
					}
				}
			}
		}

		public async Task Add(IMapObject mapObject)
		{
			await Add(new List<IMapObject> { mapObject });
		}

		/// <summary>
		/// Adds objects from outside query results and records them in m_staticMapObjects; those in
		/// view are clustered and shown. If any of them is clusterable, a re-query is scheduled
		/// after the clustering delay; otherwise alarm notifications are refreshed. A null list
		/// throws.
		/// </summary>
		public async Task Add(IList<IMapObject> mapObjects)
		{
			if (mapObjects == null)
			{
				throw new ArgumentNullException();
			}

			lock (m_staticMapObjects)
			{
				m_staticMapObjects.AddRange(mapObjects);
			}

			List<IMapObject> itemsToAdd = GetMapObjectsInView(mapObjects);
			bool monitoringChanged = itemsToAdd.Exists(item => item.IsClusterable);

			try
			{
				await m_mapItemsDisplayOptimizer.AddAndClusterizeItems(itemsToAdd, CreateViews, Clusterize, ShowViews, false, IsAtMaxZoomLevel, false);
			}
			catch
			{ } //Do not prevent execution of following tasks

			if (!monitoringChanged)
			{
				m_mapMonitoring?.UpdateAlarmsNotifications();
			}
			else
			{ 
				Action uiUpdateAction = () => InvalidateMapObjects(m_invalidateClusteredItemsDelay);
				TaskEx.FireAndForget(Dispatcher.BeginInvoke(uiUpdateAction).Task);
			}
		}

		/// <summary>
		/// Places a raw visual on a layer; ignored when the layer manager is not a MapLayerManager.
		/// </summary>
		public void Add(Visual visual, Guid layerId)
		{
			var layerManager = m_geographicMapCanvas.LayersManager as MapLayerManager;

			if (layerManager != null)
			{
				layerManager.AddObject(visual, layerId);
			}
		}

		public void Remove(IMapObject mapObject)
		{
			Remove(new List<IMapObject> { mapObject });
		}

		/// <summary>
		/// Removes the objects' views from the canvas and m_views, disposing them and detaching
		/// their bubbles, and forgets the objects as static. It locks m_staticMapObjects before
		/// m_views. With no clustering delay the map is invalidated at once. Afterwards, monitored
		/// contents of removed views are dropped, and removing identity items refreshes the monitor
		/// filter.
		/// </summary>
		public void Remove(IList<IMapObject> mapObjects)
		{
			var added = new List<IMapObjectView>();
			bool entityAdded = false;

			lock (m_staticMapObjects)
			{
				lock (m_views)
				{
					foreach (IMapObject mapObject in mapObjects)
					{
						Guid id = mapObject.Guid;

						// Any identity item removed changes the set of monitored entities.
						if (mapObject is IIdentityItem)
						{
							entityAdded = true;
						}

						IMapObjectView view;
						if (m_views.TryGetValue(id, out view))
						{
							if (m_bubbleManager != null && view != null)
							{
								m_bubbleManager.DetachTile(view, Guid.Empty, false);
								m_bubbleManager.DetachNotification(view);

								added.Add(view);
							}
							m_geographicMapCanvas.Remove(view);

							if (view is IDisposable)
							{
								((IDisposable)view).Dispose();
							}

							m_views.Remove(id);
						}

						m_staticMapObjects.Remove(mapObject);
					}

					if (!DelayClusteringOnAdd)
					{
						InvalidateMapObjects();
					}
				}
			}

			if (added.Count > 0)
			{
				var pairs = m_currentlyMonitoring.ToList();
				List<Guid> ids = added.Select(v => v.UniqueId).ToList();

				foreach (KeyValuePair<Guid, ITileContentGroup> pair in pairs)
				{
					if (ids.Contains(pair.Key))
					{
						m_currentlyMonitoring.Remove(pair.Key);
					}
				}
			}

			if (entityAdded)
			{
				UpdateEntityMonitorFilter();
			}
			RefreshDisplayedContent();
		}

		/// <summary>
		/// Removes every view from the canvas and the dictionary, detaches bubbles and clears
		/// monitored content; the views are not disposed here.
		/// </summary>
		public void RemoveAllViews()
		{
			lock (m_views)
			{
				var views = new List<Lantedor.Platform.Interfaces.Maps.IMapObjectView>(m_views.Values);
				m_geographicMapCanvas.Remove(views);
				m_views.Clear();
				m_bubbleManager.DetachAll(Guid.Empty);
				m_currentlyMonitoring.Clear();
				DisplayedContent = null;
			}
		}

		public void ShowAdvancedSettingsDialog()
		{
			m_geographicMapCanvas.ShowAdvancedSettingsDialog();
		}

		/// <summary>
		/// After the dialog closes, re-queries and hides notifications of views whose layer is no
		/// longer displayed.
		/// </summary>
		public void ShowSelectLayersDialog()
		{
			m_geographicMapCanvas.ShowSelectLayersDialog();
			Query();
			List<Guid> selectedLayerIds = GetActiveLayers();

			foreach (IMapObjectView view in GetViews())
			{
				if (!selectedLayerIds.Contains(view.LayerId))
				{
					if (HasNotification(view) || HasAlarmNotification(view))
					{
						HideNotification(view);
					}
				}
			}

			RefreshBubblesAndAlarms();
		}

		/// <summary>
		/// Optimizer callback: a view whose object carries fields gets a notification built from
		/// them.
		/// </summary>
		private void ShowViews(IMapObjectView view, IMapObject mapObject)
		{
			FieldsCollection fields = mapObject.Fields;

			if (fields != null)
			{
				DisplayNotificationTileContent(view, fields);
			}
		}

		public List<Guid> GetActiveLayers()
		{
			if (m_geographicMapCanvas != null)
			{
				return m_geographicMapCanvas.LayersManager.Layers.OfType<MapVisualsLayer>().Where(l => l.IsDisplayed).Select(l => l.Id).ToList();
			}
			return new List<Guid>();
		}

		/// <summary>
		/// An empty list restores the canvas layers. Otherwise every visual layer is hidden and
		/// only the listed ids are shown; unknown ids are ignored.
		/// </summary>
		public void SetActiveLayers(List<Guid> activeLayers)
		{
			if (m_geographicMapCanvas != null)
			{
				if (activeLayers.Any())
				{
					m_geographicMapCanvas.LayersManager.Layers.OfType<MapVisualsLayer>().ForEach(l => l.IsDisplayed = false);

					foreach (Guid layerId in activeLayers)
					{
						Lantedor.Mapping.Interface.Layers.IMapLayer layer = m_geographicMapCanvas.LayersManager.GetLayer(layerId);

						if (layer != null)
						{
							var mapVisualLayer = layer as MapVisualsLayer;

							if (mapVisualLayer != null)
							{
								mapVisualLayer.IsDisplayed = true;
							}
						}
					}
				}
				else
				{
					m_geographicMapCanvas.RestoreLayers();
				}
			}
		}

		/// <summary>
		/// Zooms the on the specified entity.
		/// </summary>
		/// <param name="entityId"></param>
		/// <param name="fields"></param>
		public void ZoomOnEntity(Guid entityId, FieldsCollection fields)
		{
			// Zooms to the map object linked to the entity on the open map. If no view exists yet,
			// the request is stored in RequestedEntity and the view area moves to the object's
			// point, so a query creates the view and delayedTasks repeats this call. With a view,
			// its layer is shown, the entity id is added to SelectedItems and ZoomOnView does the
			// rest.
			if (entityId != Guid.Empty)
			{
				IBOMap map = GetMap(m_mapId);

				if (map != null)
				{
					var mapObject = map.MapObjects.FirstOrDefault(f => f.Link == entityId);
					if (mapObject != null)
					{
						IMapObjectView view = GetViews().FirstOrDefault(v => v.MapObject != null && v.MapObject.Link == entityId);

						if (view == null)
						{
							RequestedEntity = new KeyValuePair<Guid, FieldsCollection>(entityId, fields);
							Action zoomOnLatLongAction = () =>
							{
								var latLngRectangle = new LatLngRectangle(mapObject.Latitude, mapObject.Longitude, mapObject.Latitude, mapObject.Longitude);

								ViewArea = latLngRectangle;
							};
							Dispatcher.BeginInvoke(zoomOnLatLongAction);
						}

						if (view != null)
						{
							Action selectItemAction = () => SelectedItems.Add(entityId);
							Dispatcher.BeginInvoke(selectItemAction);

							Guid layerId = view.LayerId;
							if (layerId != Guid.Empty && LayerManager != null)
							{
								LayerManager.ShowLayer(layerId);
								var layer = LayerManager.GetLayer(layerId) as MapVisualsLayer;
								if (layer != null)
								{
									layer.IsDisplayed = true;
								}
							}

							ZoomOnView(view, fields);
						}
					}
				}
			}
		}

		/// <summary>
		/// Zooms the on the specified view.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="fields"></param>
		public void ZoomOnView(IMapObjectView view, FieldsCollection fields)
		{
			ZoomOnView(view, fields, true);
		}

		/// <summary>
		/// Zooms the on the specified view.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="fields"></param>
		/// <param name="displayTile"></param>
		public void ZoomOnView(IMapObjectView view, FieldsCollection fields, bool displayTile)
		{
			// Runs later on the dispatcher. Map items get a view area around their bounds, padded
			// by 20% per side; other views are centered at a zoom chosen from the map provider.
			// The view is then selected and, when displayTile is set, a tile is shown from
			// qualifying event fields or, for identity items, from the entity or through alarm
			// handling. A pending RequestedEntity is cleared once a view was handled.
			Action zoomOnViewAction = delegate
			{
				IBOMap map = GetMap(MapId);

				if (map != null)
				{
					// For a pending entity request, the selection is replaced by this view, which
					// is initialized first if it has no engine yet.
					if (RequestedEntity.Key != Guid.Empty)
					{
						ClearSelection();
						if (view != null)
						{
							view.IsSelected = true;
							m_currentlySelected.Add(view);

							if (view.MapEngine == null)
							{
								view.Initialize(m_workspace, this);
							}

							var macro = view as Macro;

							if (macro != null)
							{
								macro.ShowContent();
							}
						}
					}
					if (view is MapItem)
					{
						var item = view as MapItem;
						double latitudeMax = item.Latitude;
						double latitudeMin = item.Latitude;
						double longitudeMin = item.Longitude;
						double longitudeMax = item.Longitude;

						// Shapes use the bounding box of their points, with Y as latitude and X as
						// longitude.
						if (view is ShapeItem || view is ShapedEntityItem)
						{
							List<Point> points;

							if (view is ShapeItem)
							{
								points = (view as ShapeItem).Points;
							}
							else
							{
								points = (view as ShapedEntityItem).Points;
							}

							if (points != null && points.Any())
							{
								latitudeMax = points.Select(p => p.Y).Max();
								latitudeMin = points.Select(p => p.Y).Min();
								longitudeMin = points.Select(p => p.X).Min();
								longitudeMax = points.Select(p => p.X).Max();
							}
						}
						else
						{
							// Other items span their relative size centered on their location; NaN
							// keeps that axis a single point.
							double relativeHeight = item.RelativeHeight;
							if (!double.IsNaN(relativeHeight))
							{
								latitudeMax = item.Latitude + relativeHeight / 2;
								latitudeMin = item.Latitude - relativeHeight / 2;
							}

							double relativeWidth = item.RelativeWidth;
							if (!double.IsNaN(relativeWidth))
							{
								longitudeMin = item.Longitude - relativeWidth / 2;
								longitudeMax = item.Longitude + relativeWidth / 2;
							}
						}

						// Pads 20% of the span on each side. Example: latitude 45.0 with relative
						// height 0.01 gives 44.995 to 45.005, a span of 0.01, padded to 44.993 to
						// 45.007.
						double longitudeToAdd = longitudeMax - longitudeMin;
						double latitudeToAdd = latitudeMax - latitudeMin;
						longitudeMin -= longitudeToAdd * 0.2;
						longitudeMax += longitudeToAdd * 0.2;
						latitudeMax += latitudeToAdd * 0.2;
						latitudeMin -= latitudeToAdd * 0.2;

						var latLngRectangle = new LatLngRectangle(latitudeMax, longitudeMin, latitudeMin, longitudeMax);

						if (m_geographicMapCanvas != null)
						{
							m_geographicMapCanvas.ViewArea = latLngRectangle;
						}
					}
					else
					{
						// One provider id gets a fixed zoom level. Other provider maps zoom to
						// five levels below MaxZoom, and maps without a provider zoom to MaxZoom.
						if (map.ProviderId == Guid.Parse("{aef66392-87a1-4f8b-a281-ab12691fb8ee}"))
						{
							m_geographicMapCanvas.ZoomLevel = 1.4280498027801514;
						}
						else
						{
							m_geographicMapCanvas.ZoomLevel = (map.ProviderId != Guid.Empty) ? map.MaxZoom - 5 : map.MaxZoom;
						}
						Center = new Coordinate(view.Location.Latitude, view.Location.Longitude);
					}

					var eventService = m_workspace.Services.Get<IEventService>();

					if (fields != null && eventService != null && view != null)
					{
						var eventType = fields.GetValueOrDefault<EventType>("EventType");
						var eventSubType = fields.GetValueOrDefault<int>("EventSubType");
						// A tile is shown for alarm fields, or for event types the event service
						// allows in tiles.
						if (fields.GetValueOrDefault<Guid>("AlarmGuid") != Guid.Empty || eventService.CanBeDisplayedInTile(new EventTypeData(eventType, eventSubType)))
						{
							if (m_currentlySelected.Find(x => x.UniqueId == view.Id) == null)
							{
								SelectItem(view);
							}

							if (displayTile)
							{
								var builderService = m_workspace.Services.Get<ITileContentBuilderService>();

								if (builderService != null)
								{
									ITileContentGroup tileContent = builderService.Build(fields);

									if (tileContent != null)
									{
										DisplayTile(view, tileContent, true);
									}
								}
							}
						}
					}
					else if (view != null)
					{
						if (m_currentlySelected.Find(x => x.UniqueId == view.Id) == null)
						{
							SelectItem(view);

							if (view is Macro)
							{
								((Macro)view).ShowContent();
							}
						}

						if (view is IIdentityItem && displayTile)
						{
							// Alarms and alarm shapes go through alarm click handling instead of a
							// tile.
							if (view is Alarm || view is ShapeItem && ((ShapeItem)view).IsAlarmShape)
							{
								AlarmSupportHelper.HandleAlarmSingleClick(view as MapItem, m_workspace, (view as IIdentityItem).EntityId, (view as IAlarmSupport).AlarmState);
							}
							else
							{
								var builderService = m_workspace.Services.Get<ITileContentBuilderService>();

								if (builderService != null)
								{
									ITileContentGroup tileContent = builderService.Build((view as IIdentityItem).EntityId);

									if (tileContent != null)
									{
										DisplayTile(view, tileContent, true);
									}
								}
							}
						}
					}

					if (view != null)
					{
						RequestedEntity = new KeyValuePair<Guid, FieldsCollection>(Guid.Empty, null);
					}
				}
			};
			Dispatcher.BeginInvoke(zoomOnViewAction);
		}

		/// <summary>
		/// Zooms in the map
		/// </summary>
		public void ZoomIn()
		{
			m_geographicMapCanvas.ZoomIn();
		}

		/// <summary>
		/// Zooms out the map
		/// </summary>
		public void ZoomOut()
		{
			m_geographicMapCanvas.ZoomOut();
		}

		/// <summary>
		/// Alarms are handed to FindAndZoomOnAlarm. Other entities on the open map are zoomed on
		/// directly. Otherwise a map is chosen through SelectAreaFromEntity, or as the first area
		/// when changing automatically. The request is then stored and the zoom happens now or
		/// after the new map loads.
		/// </summary>
		public void FindAndZoomOnEntity(Guid entityId, FieldsCollection fields, bool changeMapAutomatically)
		{

			if (m_proxy != null && m_proxy.EntityManager != null && m_mapService != null)
			{
				IBOEntity entity = m_proxy.EntityManager.GetEntity<IBOEntity>(entityId);
				if (entity != null)
				{
					if (entity is IBOAlarm)
					{
						FindAndZoomOnAlarm(entity as IBOAlarm, fields, changeMapAutomatically);
					}
					else
					{
						IBOMap map = GetMap(MapId);
						if (map != null && map.MapObjects.FirstOrDefault(f => f.Link == entityId) != null)
						{
							ZoomOnEntity(entityId, fields);
						}
						else
						{
							IBOEntity selectedMap;
							if (!changeMapAutomatically)
							{
								selectedMap = m_mapService.SelectAreaFromEntity(entityId);
							}
							else
							{
								selectedMap = m_mapService.GetAreasFromEntity(entityId).FirstOrDefault();
							}
							if (selectedMap != null)
							{
								RequestedEntity = new KeyValuePair<Guid, FieldsCollection>(entityId, fields);
								if (MapId == selectedMap.EntityGuid)
								{
									ZoomOnEntity(entityId, fields);
								}
								else
								{
									MapId = selectedMap.EntityGuid;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the bubbles and alarms.
		/// </summary>
		public void RefreshBubblesAndAlarms()
		{
			// Order: regular bubbles first, then alarm notifications, then remembered tiles are
			// reopened.
			RefreshBubbles();
			if (m_mapMonitoring != null)
			{
				m_mapMonitoring.UpdateAlarmsNotifications();
			}
			RefreshTileBubbles();
		}

		/// <summary>
		/// Refreshes the bubbles.
		/// </summary>
		public void RefreshBubbles()
		{
			if (m_bubbleManager != null)
			{
				m_bubbleManager.RefreshBubbles();
			}
		}

		/// <summary>
		/// What to do on a right click
		/// </summary>
		/// <param name="e"></param>
		public void OnMouseRightClick(MouseButtonEventArgs e)
		{
			// Counts the click as a real right-button release and then opens the menu directly
			// through HandleSingleClick.
			OnMouseRightButtonUp(e);
			HandleSingleClick();
			e.Handled = true;
		}

		public IMapObjectView GetView(Guid id)
		{
			IMapObjectView result;

			lock (m_views)
			{
				m_views.TryGetValue(id, out result);
			}
			return result;
		}

		/// <summary>
		/// Gets the current views.
		/// </summary>
		/// <returns></returns>
		public IList<IMapObjectView> GetViews()
		{
			// Returns a snapshot copy taken under the lock, so callers can iterate while views
			// change.
			lock (m_views)
			{
				return new List<IMapObjectView>(m_views.Values);
			}
		}

		/// <summary>
		/// Throttles queries. If the last query or scheduled invalidation falls within the timeout,
		/// a timer runs Query after a full timeout unless one is already pending; otherwise Query
		/// runs now. Example with 500 ms after a query at 800: a call at 1000 arms the timer, and a
		/// call at 1200 is absorbed. Ignored without an engine or while panning.
		/// </summary>
		protected void InvalidateMapObjects(TimeSpan? invalidateDelay = null)
		{
			if (MapEngine == null || MapEngine.IsPanning)
			{
				return;
			}

			int currentTime = Environment.TickCount;

			TimeSpan timeout = invalidateDelay ?? m_invalidateDelay;

			if (currentTime - m_lastInvalidateTick < timeout.TotalMilliseconds)
			{
				if (m_invalidateTimer != null && m_invalidateTimer.IsEnabled)
				{
					return;
				}
				if (m_invalidateTimer == null)
				{
					m_invalidateTimer = new DispatcherTimer(timeout, DispatcherPriority.Normal, OnTimerInvalidateTick, Dispatcher.CurrentDispatcher);
				}
				else
				{
					m_invalidateTimer.Interval = timeout;
				}
				m_invalidateTimer.Stop();
				m_invalidateTimer.Start();
				m_lastInvalidateTick = currentTime;
			}
			else
			{
				IsCalculatingItems = true;
				Query();
			}
		}

		/// <summary>
		/// Left Ctrl plus left Alt shows name labels over visible entity, shape and image items
		/// that have no top-most notification; with more than 100 items none are shown.
		/// Ctrl+Shift+A opens the diagnostic panel, and plus or minus zooms.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			var modifiers = e.KeyboardDevice.Modifiers;
			if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) && e.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
			{
				// Labels are built once per press, so key repeats do not rebuild them.
				if (m_currentlyDisplayingNameNotifications.Count == 0)
				{
					var views = GetViews().OfType<MapItem>().ToList();

					if (views.Count() <= 100)
					{
						m_currentlyDisplayingNameNotifications.Clear();

						foreach (var mapItem in views)
						{
							if (mapItem.IsVisible)
							{
								Guid entityId = ((mapItem is EntityMapItem) ? ((EntityMapItem)mapItem).EntityId : ((mapItem is ShapeItem) ? ((ShapeItem)mapItem).EntityId : ((mapItem is ImageItem) ? ((ImageItem)mapItem).EntityId : Guid.Empty)));
								if (entityId != Guid.Empty)
								{
									IBOEntity entity = m_proxy.EntityManager.GetEntity<IBOEntity>(entityId);
									if (entity != null && !HasTopMostNotification(mapItem))
									{
										var content = new TextBlock
										{
											Text = entity.Name,
											Foreground = Brushes.White,
											Margin = new Thickness(4.0)
										};
										DisplayContent(mapItem, content);
										m_currentlyDisplayingNameNotifications.Add(mapItem);
									}
								}
							}
						}
					}
					e.Handled = true;
				}
			}
			else if (modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.A && m_diagnostic.Visibility != Visibility.Visible)
			{
				m_diagnostic.Initialize(m_workspace, this);
				m_diagnostic.Visibility = Visibility.Visible;
				e.Handled = true;
			}
			else if (e.Key == Key.OemPlus || e.Key == Key.Add)
			{
				ZoomIn();
			}
			else if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
			{
				ZoomOut();
			}
		}

		/// <summary>
		/// Any key release hides the diagnostic panel and removes the name labels.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			m_diagnostic.Visibility = Visibility.Collapsed;
			if (m_currentlyDisplayingNameNotifications.Count > 0)
			{
				foreach (IMapObjectView view in m_currentlyDisplayingNameNotifications)
				{
					HideNotification(view);
				}
				m_currentlyDisplayingNameNotifications.Clear();
			}
			base.OnKeyUp(e);
		}

		protected void OnDesignerSurfacePreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Removes items from the selection and always resynchronizes SelectedItems;
		/// SelectionChanged fires only if something was actually removed.
		/// </summary>
		private void RemoveSelection(IList<IMapObjectView> items)
		{
			bool selectionChanged = false;

			items.ForEach(item =>
			{
				if (m_currentlySelected.Contains(item))
				{
					m_currentlySelected.Remove(item);
					selectionChanged = true;
				}
			});

			List<Guid> guidList = SynchronizeSelection();

			if (selectionChanged)
			{
				SelectionChanged?.Invoke(this, new GuidsEventArgs
				{
					SelectedGuids = guidList
				});
			}
		}

		/// <summary>
		/// Provider maps zoom to ten levels below MaxZoom and other maps to MaxZoom, then the map
		/// centers on the location.
		/// </summary>
		private void ZoomOnLocation(Coordinate location)
		{
			IBOMap map = GetMap(MapId);
			if (map != null)
			{
				m_geographicMapCanvas.ZoomLevel = (map.ProviderId != Guid.Empty) ? map.MaxZoom - 10 : map.MaxZoom;
				Center = location;
			}
		}

		/// <summary>
		/// Needs a ready host and engine. It repositions views (only visible ones while panning)
		/// and asks for a throttled refresh.
		/// </summary>
		private void LoadMapObjects()
		{
			if (m_isReady && m_geographicMapCanvas != null && MapEngine != null)
			{
				RepositionViews(MapEngine.IsPanning);
				InvalidateMapObjects();
			}
		}

		private void LoadMapObjectsOnViewChanged()
		{
			LoadMapObjects();
		}

		/// <summary>
		/// Reopens the tiles the bubble manager remembered for the current map. For each remembered
		/// view that again has a view with the same id, content is rebuilt: alarm content for
		/// alarms, the view's own content for tile views, or builder content for shapes. The tile
		/// is then forced open, and the new bubble takes over the old bubble's size, moved position
		/// and pinning. Handled entries are removed; unmatched ones stay remembered.
		/// </summary>
		private void RefreshTileBubbles()
		{
			IList<IMapObjectView> viewsInDataBase = GetViews();

			if (m_bubbleManager?.BubbleKeeper != null && m_bubbleManager.BubbleKeeper.Count > 0)
			{
				foreach (BubbleKeeper keeper in m_bubbleManager.BubbleKeeper.ToList())
				{
					if (keeper.MapId != m_mapId)
					{
						continue;
					}

					var builderService = m_workspace.Services.Get<ITileContentBuilderService>();

					foreach (IMapObjectView view in keeper.PreviousBubbles.Keys.ToList())
					{
						if (viewsInDataBase == null || viewsInDataBase.Count <= 0)
						{
							continue;
						}

						IMapObjectView currentView = viewsInDataBase.FirstOrDefault(x => x.Id == view.Id);

						if (currentView == null)
						{
							continue;
						}

						ITileContentGroup tileContent;

						if (view is ITileMapObjectView validInterface)
						{
							if (view is Alarm)
							{
								tileContent = AlarmSupportHelper.GetTileAlarmContent(m_workspace, ((Alarm)view).EntityId);
							}
							else
							{
								tileContent = validInterface.RetrieveContent();
							}
						}
						else
						{
							var shapeItem = view as ShapeItem;
							if (shapeItem == null)
							{
								continue;
							}

							if (shapeItem.GetEntityType() == EntityType.Alarm)
							{
								tileContent = AlarmSupportHelper.GetTileAlarmContent(m_workspace, shapeItem.EntityId);
							}
							else
							{
								tileContent = builderService.Build(shapeItem.EntityId);
							}
						}

						DisplayTile(currentView, tileContent, true);
						MapBubbleControl previousBubbleControl = keeper.PreviousBubbles[view];
						m_bubbleManager.TileBubbles.TryGetValue(currentView, out TileBubbleHost availableBubble);
						if (availableBubble != null)
						{
							RebuildBubble(availableBubble, currentView, tileContent, previousBubbleControl);
						}

						keeper.PreviousBubbles.Remove(view);
					}
				}
			}
		}

		/// <summary>
		/// Copies the old bubble's size, moved position and pin state onto the new one, selects the
		/// view and adjusts its tile box's camera ellipse.
		/// </summary>
		private void RebuildBubble(TileBubbleHost availableBubble, IMapObjectView currentView, ITileContentGroup tileContent, MapBubbleControl previousBubbleControl)
		{
			availableBubble.TileBox.AssociateView(currentView);
			availableBubble.Attach(currentView, this, tileContent);

			availableBubble.TileBox.Tile.Height = previousBubbleControl.ActualHeight;
			availableBubble.TileBox.Tile.Width = previousBubbleControl.ActualWidth;

			availableBubble.Bubble.IsMoved = true;
			availableBubble.Bubble.MovedCoordinateLocation = previousBubbleControl.MovedCoordinateLocation;
			availableBubble.Bubble.MovedOffset = previousBubbleControl.MovedPixelLocation;
			availableBubble.TileBox.IsPinned = !previousBubbleControl.IsPinned;
			availableBubble.Bubble.IsPinned = previousBubbleControl.IsPinned;
			SelectItem(currentView);

			m_bubbleManager.AdjustCameraEllipse(availableBubble.TileBox);
		}

		/// <summary>
		/// Adds the map service's layers; MapEngine may still be null here, since no map is loaded
		/// yet during Initialize.
		/// </summary>
		private void AddLayers()
		{
			LayerManager mapLayerManager = m_geographicMapCanvas.LayersManager;

			var mapService = m_workspace.Services.Get<IMapService>();

			if (mapService != null)
			{
				foreach (ILayerDescriptor descriptor in mapService.GetLayers())
				{
					Lantedor.Mapping.Interface.Layers.IMapLayer layerFromDescriptor = descriptor.CreateLayer();
					if (layerFromDescriptor != null)
					{
						layerFromDescriptor.Initialize(MapEngine);
						mapLayerManager.AddLayer(layerFromDescriptor);
					}
				}
			}
		}

		/// <summary>
		/// Builds map-specific layers from the registered builders in ascending priority. A
		/// supported builder creates its layers once and keeps them in m_layers; later loads re-add
		/// any missing ones and update them with the new map context. Layers of builders that do
		/// not support the map are removed from the manager but kept for reuse.
		/// </summary>
		private void AddLayers(IMapEngine mapEngine)
		{
			LayerManager mapLayerManager = m_geographicMapCanvas.LayersManager;
			IBOMap map = GetMap(m_mapId);

			if (map != null)
			{
				Guid mappingIdentifier = MappingHelper.GetMappingIdentifier(mapEngine);
				var mapContext = new MapContext(map.EntityGuid, false, mappingIdentifier);
				var mapLayerBuilders = new List<IMapLayerBuilder>(m_workspace.Components.Get<IMapLayerBuilder>(Components.MapLayerBuilder));
				mapLayerBuilders.Sort((first, second) => first.Priority.CompareTo(second.Priority));

				foreach (IMapLayerBuilder builder in mapLayerBuilders)
				{
					Guid id = builder.UniqueId;

					if (builder.IsSupported(mapContext))
					{
						IList<IMapLayer> layersCreated;

						if (!m_layers.TryGetValue(id, out layersCreated))
						{
							layersCreated = builder.CreateLayers(mapContext);

							if (layersCreated != null)
							{
								m_layers.Add(id, layersCreated);
								foreach (IMapLayer mapLayer in layersCreated)
								{
									mapLayer.Initialize(mapEngine);
									mapLayerManager.AddLayer(mapLayer);
									mapLayerManager.SetLayerIndex(mapLayer.Id, mapLayer.Priority);
								}
							}
						}
						else
						{
							foreach (IMapLayer mapLayer in layersCreated)
							{
								if (!mapLayerManager.ContainsLayer(mapLayer.Id))
								{
									mapLayer.Initialize(mapEngine);
									mapLayerManager.AddLayer(mapLayer);
								}

								mapLayer.Update(mapContext);
							}
						}
					}
					else
					{
						IList<IMapLayer> layersCreated;

						if (m_layers.TryGetValue(id, out layersCreated))
						{
							foreach (IMapLayer mapLayer in layersCreated)
							{
								mapLayerManager.RemoveLayer(mapLayer.Id);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the saved view only if its center lies inside the map's extent, found by mapping
		/// logical (0,0) and (1,1) to pixels. Maps without a valid georeference use the view
		/// unchecked.
		/// </summary>
		private void ApplyPreviousView(IBOMap map)
		{
			bool useView = true;

			if (map.GeoReference != null && map.GeoReference.IsValid && MapEngine != null)
			{
				Point? centerPixel = MapEngine.CoordinateToPixel(m_previousView.Center);

				if (centerPixel != null)
				{
					Point centerPoint = centerPixel.Value;
					Point topLeft = MapEngine.LogicalToPixel(new Point(0, 0));
					Point bottomRight = MapEngine.LogicalToPixel(new Point(1, 1));

					bool invalidView = (centerPoint.Y < topLeft.Y || centerPoint.Y > bottomRight.Y
										|| centerPoint.X < topLeft.X || centerPoint.X > bottomRight.X);

					useView = !invalidView;
				}
				else
				{
					useView = false;
				}
			}

			if (useView)
			{
				ApplyDefaultView(m_previousView);
			}
		}

		/// <summary>
		/// Optimizer callback. Under the views lock, objects without a view are turned into views
		/// by the map service and stored, and identity items refresh the monitor filter. Clusters
		/// mark their items' layers as having content, take the cluster monitoring setting and,
		/// without an alarm notification, show a field notification. New views then enter the
		/// two-stage prefetch that adds them to the canvas, and a new shape redraws fields of view.
		/// IsCalculatingItems is cleared in every case.
		/// </summary>
		private void CreateViews(IEnumerable<IMapObject> items)
		{
			if (m_geographicMapCanvas != null && m_mapService != null)
			{
				IBOMap map = GetMap();
				IMapEngine mapEngine = m_geographicMapCanvas.MapEngine;
				if (map != null && mapEngine != null)
				{
					Guid mapId = map.EntityGuid;
					var added = new List<IMapObjectView>();
					var mapItems = new List<IMapObject>();
					bool shapeAdded = false;
					lock (m_views)
					{
						bool entityAdded = false;
						foreach (IMapObject mapObject in items)
						{
							Guid id = mapObject.Guid;
							if (!m_views.ContainsKey(id))
							{
								mapItems.Add(mapObject);
								if (mapObject is MOShape)
								{
									shapeAdded = true;
								}
							}
						}

						if (mapItems.Count > 0)
						{
							Guid mappingIdentifier = MappingHelper.GetMappingIdentifier(mapEngine);
							var mapContext = new MapContext(mapId, false, mappingIdentifier);
							IList<IMapObjectView> mapObjectViews = m_mapService.CreateViews(mapItems, mapContext);
							if (mapObjectViews != null)
							{
								foreach (IMapObjectView view in mapObjectViews)
								{
									Guid mapObjectId = view.Id;
									if (!m_views.ContainsKey(mapObjectId))
									{
										added.Add(view);
										m_views.Add(mapObjectId, view);

										if (view is IIdentityItem)
										{
											entityAdded = true;
										}
									}

									var cluster = view as Cluster;
									var layerManager = LayerManager as MapLayerManager;
									if (cluster != null && layerManager != null)
									{
										cluster.Items.ForEach(item => layerManager.IndicateHasContent(item.LayerId));
									}
								}
							}
						}

						if (entityAdded)
						{
							UpdateEntityMonitorFilter();
						}

						foreach (IMapObject item in mapItems)
						{
							if (m_views.TryGetValue(item.Guid, out IMapObjectView value) && value is Cluster)
							{
								var bigCluster = value as Cluster;
								bigCluster.MonitorEvents = this.Monitoring.MonitorClusteredEntities;

								if (!bigCluster.HasAlarmNotification() && bigCluster.Fields != null)
								{
									DisplayNotificationTileContent(value, bigCluster.Fields);
								}
							}
						}
					}

					if (added.Count > 0)
					{
						MapsHelper.BeginPrefetch(m_proxy, added, OnPrefetchCompleted, added);
					}

					if (shapeAdded)
					{
						InvalidateFieldOfViews();
					}
				}
			}

			if (m_calculateItemTime.IsRunning)
			{
				m_calculateItemTime.Stop();
				m_LastUpdateTime.Text = "Time to refresh items: " + m_calculateItemTime.Elapsed;
			}
			IsCalculatingItems = false;
		}

		/// <summary>
		/// Collects candidate ids: the alarm itself, plus its source and attached entities when the
		/// alarm is active. The first candidate found on the open map is zoomed on. Otherwise a map
		/// is chosen for the candidates, the first candidate that belongs to that map becomes the
		/// request, and the zoom happens now or after the queued map change.
		/// </summary>
		private void FindAndZoomOnAlarm(IBOAlarm alarm, FieldsCollection fields, bool changeMapAutomatically)
		{
			if (alarm != null)
			{
				bool result = false;
				IBOMap currentMap = GetMap(MapId);
				var guids = new List<Guid>
				{
					alarm.EntityGuid
				};

				if (m_mapMonitoring != null && m_mapMonitoring.ActiveAlarms.Any(x => x.UniqueId.Equals(alarm.EntityGuid)))
				{
					if (fields != null)
					{
						var sourceGuid = fields.GetValueOrDefault<Guid>("AlarmSourceGuid");
						if (sourceGuid != Guid.Empty)
						{
							guids.Add(sourceGuid);
						}
					}
					guids.AddRange(alarm.AttachedEntities);
				}

				if (currentMap != null)
				{
					foreach (Guid attachedEntity in guids)
					{
						if (currentMap.MapObjects.FirstOrDefault(f => f.Link == attachedEntity) != null)
						{
							ZoomOnEntity(attachedEntity, fields);
							result = true;
							break;
						}
					}
				}

				if (!result)
				{
					IBOEntity selectedMap;
					if (!changeMapAutomatically)
					{
						selectedMap = m_mapService.SelectAreaFromEntities(guids);
					}
					else
					{
						selectedMap = m_mapService.GetAreasFromEntities(guids).FirstOrDefault();
					}

					if (selectedMap != null)
					{
						Guid selectedEntity = Guid.Empty;

						foreach (Guid id in guids)
						{
							IList<IBOEntity> areas = m_mapService.GetAreasFromEntity(id);

							if (areas.Any())
							{
								if (areas.FirstOrDefault(a => a.EntityGuid.Equals(selectedMap.EntityGuid)) != null)
								{
									selectedEntity = id;
									break;
								}
							}
						}

						// If no candidate belongs to the chosen map, the request key is Guid.Empty
						// and ZoomOnEntity does nothing.
						RequestedEntity = new KeyValuePair<Guid, FieldsCollection>(selectedEntity, fields);
						if (MapId == selectedMap.EntityGuid)
						{
							ZoomOnEntity(selectedEntity, fields);
						}
						else
						{
							Dispatcher.BeginInvoke((Action)(() => MapId = selectedMap.EntityGuid));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true when a BeginDrag handler cancelled.
		/// </summary>
		private bool OnBeginDrag()
		{
			bool result = false;
			if (BeginDrag != null)
			{
				var e = new CancelEventArgs();
				BeginDrag(this, e);
				result = e.Cancel;
			}

			return result;
		}

		private void OnEndDrag()
		{
			if (EndDrag != null)
			{
				EndDrag(this, EventArgs.Empty);
			}
		}

		private void OnDisplayedContentChanged()
		{
			if (DisplayedContentChanged != null)
			{
				DisplayedContentChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Follow-up after each query: it applies a requested monitor filter update, then, once the
		/// map is loaded, retries a pending entity zoom or applies a one-shot requested center.
		/// </summary>
		private void delayedTasks()
		{
			if (RequestMonitoringUpdate)
			{
				RequestMonitoringUpdate = false;
				UpdateEntityMonitorFilter();
			}
			if (MapEngine != null && MapEngine.IsMapLoaded)
			{
				if (RequestedEntity.Key != Guid.Empty)
				{
					ZoomOnEntity(RequestedEntity.Key, RequestedEntity.Value);
				}
				else if (RequestedMapCenter != Coordinate.Empty)
				{
					ZoomOnLocation(RequestedMapCenter);
					RequestedMapCenter = Coordinate.Empty;
				}
			}
		}

		/// <summary>
		/// Stores the area, tracks engine zoom changes and updates bubble bounds. Unless this host
		/// made the change itself, the area goes to the platform map control, or waits in
		/// m_pendingViewArea until the engine has loaded.
		/// </summary>
		private void OnViewAreaChanged()
		{
			m_viewArea = ViewArea;

			if (MapEngine != null)
			{
				double zoomLevel = MapEngine.GetZoomLevel();

				if (zoomLevel != m_zoomLevel)
				{
					m_zoomLevel = zoomLevel;
					OnZoomChanged();
				}
			}

			m_bubbleManager?.UpdateBubbleBounds();

			if (m_ignoreEvents)
			{
				return;
			}

			var mapControl = MapControl as Lantedor.Platform.Windows.Controls.Maps.MapControl;
			if (mapControl != null)
			{
				mapControl.ViewArea = ViewArea;
			}
			else
			{
				m_pendingViewArea = ViewArea;
			}
		}

		private void OnZoomChanged()
		{
		}

		/// <summary>
		/// Starts an asynchronous item query for the current view and resets the throttle clock.
		/// ViewArea is first refreshed from the canvas without echoing back. The query targets the
		/// map resolved from MapId and passes m_mapId as state, so OnQueryCompleted can drop
		/// results for a map that has changed.
		/// </summary>
		private void Query()
		{
			var service = m_workspace.Services.Get<IMapObjectBuilderService>();
			if (service != null && m_geographicMapCanvas != null)
			{
				m_lastInvalidateTick = Environment.TickCount;
				try
				{
					m_ignoreEvents = true;
					ViewArea = m_geographicMapCanvas.ViewArea;
				}
				finally
				{
					m_ignoreEvents = false;
				}

				var support = m_proxy.EntityManager.GetEntity<IBOSupportMaps>(MapId);
				Guid apgOrMapId = MapId;
				if (support != null)
				{
					apgOrMapId = support.Map;
				}

				var context = new MapObjectBuilderContext(apgOrMapId, ViewArea, MapControlContext?.Page, MapControlContext?.TileState, SpecificProviders, false);
				service.BeginQuery(context, OnQueryCompleted, m_mapId);
			}
		}

		/// <summary>
		/// DisplayedContent is set only when exactly one tile is monitored; zero or several give
		/// null.
		/// </summary>
		private void RefreshDisplayedContent()
		{
			ITileContentGroup displayedContent = null;

			if (m_currentlyMonitoring.Count == 1)
			{
				displayedContent = m_currentlyMonitoring.FirstOrDefault().Value;
			}

			DisplayedContent = displayedContent;
		}

		private void RepositionViews(IEnumerable<IMapObject> items)
		{
			if (MapEngine != null)
			{
				var list = new List<IMapObjectView>(items.Count());
				foreach (IMapObject mapObject in items)
				{
					IMapObjectView view = GetView(mapObject.Guid);
					if (view != null)
					{
						list.Add(view);
					}
				}
				m_geographicMapCanvas.Reposition(list, false);
			}
		}

		private void RepositionViews(bool onlyVisibleViews)
		{
			if (MapEngine != null)
			{
				IList<IMapObjectView> views = GetViews();
				if (views != null)
				{
					m_geographicMapCanvas.Reposition(views, onlyVisibleViews);
				}
			}
		}

		/// <summary>
		/// Attaching this host to monitoring follows IsMonitoring; when it is false, the host is
		/// detached.
		/// </summary>
		private void StartMonitoring()
		{
			if (m_mapMonitoring != null)
			{
				if (IsMonitoring)
				{
					m_mapMonitoring.Host = this;
				}
				else
				{
					m_mapMonitoring.Host = null;
				}
			}
		}

		private void StopMonitoring()
		{
			if (m_mapMonitoring != null)
			{
				m_mapMonitoring.Host = null;
			}
		}

		private void SubscribeMapControl()
		{
			if (m_geographicMapCanvas != null)
			{
				m_geographicMapCanvas.MapEngineLoaded += OnMapEngineLoaded;
				m_geographicMapCanvas.SelectionChanged += OnMapControlSelectionChanged;
				m_geographicMapCanvas.ViewChanged += OnMapControlViewChanged;
				m_geographicMapCanvas.RefreshMapObjectsRequested += OnRefreshMapObjectsRequested;
			}
		}

		private void UnsubscribeMapControl()
		{
			if (m_geographicMapCanvas != null)
			{
				m_geographicMapCanvas.MapEngineLoaded -= OnMapEngineLoaded;
				m_geographicMapCanvas.SelectionChanged -= OnMapControlSelectionChanged;
				m_geographicMapCanvas.ViewChanged -= OnMapControlViewChanged;
				m_geographicMapCanvas.RefreshMapObjectsRequested -= OnRefreshMapObjectsRequested;
			}
		}

		private void SubscribeProxy()
		{
			if (m_proxy != null)
			{
				m_proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
			}
		}

		private void UnsubscribeProxy()
		{
			if (m_proxy != null)
			{
				m_proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
			}
		}

		private void SubscribeBubbleManager()
		{
			if (m_bubbleManager != null)
			{
				m_bubbleManager.TileClosed += OnBubbleManagerTileClosed;
			}
		}

		private void UnsubscribeBubbleManager()
		{
			if (m_bubbleManager != null)
			{
				m_bubbleManager.TileClosed -= OnBubbleManagerTileClosed;
			}
		}

		private void SubscribeLayersManager()
		{
			if (LayerManager != null)
			{
				LayerManager.LayerIsDisplayedChanged += OnLayerIsDisplayedChanged;
			}
		}

		private void UnsubscribeLayersManager()
		{
			if (LayerManager != null)
			{
				LayerManager.LayerIsDisplayedChanged -= OnLayerIsDisplayedChanged;
			}
		}

		/// <summary>
		/// Builds the id list from m_currentlySelected, skipping null entries, and assigns it to
		/// SelectedItems under m_isApplyingSelection so OnSelectedItemsChanged does not run again.
		/// Alarm notifications are refreshed afterwards.
		/// </summary>
		private List<Guid> SynchronizeSelection()
		{
			var selectedItemsList = new List<Guid>();

			foreach (IMapObjectView item in m_currentlySelected)
			{
				if (item != null)
				{
					selectedItemsList.Add(item.UniqueId);
				}
			}

			try
			{
				m_isApplyingSelection = true;
				SelectedItems = selectedItemsList;
			}
			finally
			{
				m_isApplyingSelection = false;
			}
			if (m_mapMonitoring != null)
			{
				m_mapMonitoring.UpdateAlarmsNotifications();
			}
			return selectedItemsList;
		}

		/// <summary>
		/// Runs on the dispatcher with the update-to-views map built in OnProxyEntityInvalidated.
		/// </summary>
		private void UpdateViews(IDictionary<EventUpdateData, IList<IMapObjectView>> updates)
		{
			foreach (KeyValuePair<EventUpdateData, IList<IMapObjectView>> pair in updates)
			{
				EventUpdateData key = pair.Key;
				IList<IMapObjectView> value = pair.Value;
				if (key != null && value != null)
				{
					foreach (IMapObjectView view in value)
					{
						view.Update(key);
					}
				}
			}
		}

		/// <summary>
		/// Used by HideTile: it clears the selected flag, removes the view's monitored content and
		/// drops it from the selection.
		/// </summary>
		private void HideTileUpdateContent(IMapObjectView view)
		{
			view.IsSelected = false;
			if (m_currentlyMonitoring.ContainsKey(view.UniqueId))
			{
				m_currentlyMonitoring.Remove(view.UniqueId);
				RefreshDisplayedContent();
			}
			RemoveSelection(new List<IMapObjectView>
			{
				view
			});
		}
	}
}

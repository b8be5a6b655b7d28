using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Device.Location;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Drawing;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Mapping;
using Lantedor.Mapping.Controls;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Mapping.Layers;
using Lantedor.Platform.BusinessObjects;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Layers.Controls;
using Lantedor.Platform.Maps.Layers.Visual;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Platform.Windows.Controls.Maps;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Mapping;
using Lantedor.Synergis.Common.XmlBusinessObjects;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Configuration.Sections;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Threading.Tasks;
using Lantedor.Timing;
using Lantedor.Workspace;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Lantedor.Sentinel.Resources;
using Lantedor.Workspace.Interfaces;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Maps.Controls
{
    /// <summary>
    /// Displays a Geographic Map Canvas
    /// </summary>
    public partial class GeographicMapCanvas : Grid, ITilesMapServerProvider, ILayerSelection, IDisposable
    {
        #region Sub-types

        /// <summary>
        /// Map information class.
        /// </summary>
        internal sealed class MapInformation : IMapInformation
        {
            #region Properties

            /// <summary>
            /// Gets the identifier.
            /// </summary>
            /// <value>
            /// The identifier.
            /// </value>
            public Guid Id { get; private set; }

            /// <summary>
            /// Gets the name.
            /// </summary>
            /// <value>
            /// The name.
            /// </value>
            public string Name { get; private set; }

            #endregion

            #region Ctor

            /// <summary>
            /// Initializes a new instance of the <see cref="MapInformation"/> class.
            /// </summary>
            /// <param name="id">The identifier.</param>
            /// <param name="name">The name.</param>
            public MapInformation(Guid id, string name)
            {
                Id = id;
                Name = name;
            }

            #endregion
        }

        #endregion

        #region Constants

        /// <summary>
        /// The debug mode property
        /// </summary>
        internal static readonly DependencyProperty DebugModeProperty = DependencyProperty.Register(
            "DebugMode",
            typeof(bool),
            typeof(GeographicMapCanvas),
            new PropertyMetadata(OnPropertyDebugModeChanged));

        /// <summary>
        /// The is map engine loaded property
        /// </summary>
        public static readonly DependencyProperty IsMapEngineLoadedProperty = DependencyProperty.Register(
            "IsMapEngineLoaded",
            typeof(bool),
            typeof(GeographicMapCanvas),
            new PropertyMetadata(false));
        #endregion Constants
        #region Members

        /// <summary>
        /// The automation peer for this map
        /// </summary>
        private readonly GeographicMapCanvasAutomationPeer m_peer;

        private IWorkspace m_workspace;

        private IMapEngine m_mapEngine;

        /// <summary>
        /// Set only by Load(IBOMap). The other Load overloads keep the previous id.
        /// </summary>
        private Guid m_mapId;

        private MappingType m_mapType;

        /// <summary>
        /// Guid.Empty means no map is loaded.
        /// </summary>
        private Guid m_providerId;

        /// <summary>
        /// Tiles provider that is internal to Sentinel.
        /// </summary>
        private TilesMapProvider m_provider;

        /// <summary>
        /// Flag to control safe access to mouse move event when diagnostic is needed.
        /// </summary>
        private bool m_enableMouseMoveDiag;

        /// <summary>
        /// Debug when loading this map
        /// </summary>
        private bool m_debugMode;

        /// <summary>
        /// Holds the current instance to the advanced settings dialog. Should not created when a map is not loaded. Hold a null value when not used or disposed.
        /// </summary>
        private AdvancedMapSettingsDlg m_advancedMapSettingsDlg;

        private bool m_isInitialized;

        /// <summary>
        /// mouse over adapter
        /// </summary>
        private IMapObjectViewAdapter m_mouseOverAdapter;

        /// <summary>
        /// Reset to null whenever the engine or provider is disposed.
        /// </summary>
        private List<ISpecificMapConfiguration> m_customLayers;

        private bool m_deferApplyZoom = false;

        private List<string> m_serverUris = new List<string>();
        #endregion Members

        #region Properties

        /// <summary>
        /// Gets the base uris used to by this map to retrieve internet content
        /// </summary>
        public List<string> BaseUris
        {
            get { return m_serverUris; }
            // The comparison is by reference, so a new list with the same URIs still raises
            // MapServerChanged.
            private set
            {
                if (value != m_serverUris)
                {
                    m_serverUris = value;
                    RaiseMapServerChanged();
                }
            }
        }

        /// <summary>
        /// Gets a string that represents base URI.
        /// </summary>
        public string BaseUri
        {
            // Null unless a tiles provider is active.
            get { return m_provider != null ? m_provider.CurrentBaseUri : null; }
        }

        /// <summary>
        /// Gets or sets the center point of the map
        /// </summary>
        public Coordinate CenterPoint
        {
            get
            {
                // Null until an engine exists.
                if (m_mapEngine == null)
                    return null;

                return m_mapEngine.GetCenter();
            }
            set
            {
                m_mapCtl.ForceCenter(value);
            }
        }

        /// <summary>
        /// Gets or sets a boolean indicating debug mode is enabled
        /// </summary>
        public bool DebugMode
        {
            get
            {
                // This returns the field cached by the property-changed callback, not the
                // dependency property itself.
                return m_debugMode;
            }
            set
            {
                SetValue(DebugModeProperty, value);
            }
        }

        /// <summary>
        /// Returns true if the loaded map is geo localized
        /// </summary>
        public bool IsGeoLocalized
        {
            get;
            private set;
        }

        /// <summary>
        /// Return true when it's a online map (like bing map)
        /// </summary>
        public bool IsOnlineMap
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a flag indicating whether or not the map is in the designer
        /// </summary>
        public bool IsInDesigner
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a bool indicating if the underlying engine notified us it was loaded.
        /// </summary>
        public bool IsMapEngineLoaded
        {
            get { return (bool)GetValue(IsMapEngineLoadedProperty); }
            set { SetValue(IsMapEngineLoadedProperty, value); }
        }

        /// <summary>
        /// Returns the layers manager for this map
        /// </summary>
        public LayerManager LayersManager
        {
            get { return m_mapCtl.LayersManager; }
        }

        /// <summary>
        /// Gets the map object.
        /// </summary>
        public IMapEngine MapEngine
        {
            get { return m_mapEngine; }
        }

        /// <summary>
        /// Gets the provider identifier.
        /// </summary>
        public Guid ProviderId
        {
            get { return m_providerId; }
        }

        /// <summary>
        /// Gets or sets the current datastore proxy.
        /// </summary>
        /// <value>
        /// The proxy.
        /// </value>
        public IDatastoreProxy Proxy
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the identifier of the currently loaded map if any.
        /// </summary>
        public Guid CurrentMap
        {
            get { return m_mapId; }
        }

        /// <summary>
        /// Gets the list of selected map objects.
        /// </summary>
        /// <value>
        /// The selected items.
        /// </value>
        public ObservableCollection<Lantedor.Platform.Interfaces.Maps.IMapObjectView> SelectedItems
        {
            get { return m_mapCtl.SelectedItems; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether optimizations should be used to make the performance better.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use optimizations]; otherwise, <c>false</c>.
        /// </value>
        private bool UseOptimizations { get; set; }

        /// <summary>
        /// Gets or sets the lat lng rectangle delimiting the part of the world rendered by the map.
        /// </summary>
        public LatLngRectangle ViewArea
        {
            get { return m_mapCtl.ViewArea; }
            set { m_mapCtl.ViewArea = value; }
        }

        /// <summary>
        /// Gets a boolean indicating whether the map is currently being draged by a panning operation
        /// </summary>
        public bool IsPanning
        {
            get { return m_mapCtl.IsPanning; }
        }

        /// <summary>
        /// Gets or sets the zoom level.
        /// </summary>
        /// <value>
        /// The zoom level.
        /// </value>
        public double ZoomLevel
        {
            get
            {
                if (m_mapEngine != null)
                {
                    return m_mapEngine.GetZoomLevel();
                }
                // Without an engine, reads return 1 and writes are ignored.
                return 1;
            }
            set
            {
                if (m_mapEngine != null)
                {
                    m_mapEngine.SetZoomLevel(value);
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a new map engine was loaded
        /// </summary>
        public event EventHandler MapEngineLoaded;

        /// <summary>
        /// Raised when map server changed
        /// </summary>
        public event EventHandler MapServerChanged;

        /// <summary>
        /// Raised when map selection has changed
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Raised when map view has changed
        /// </summary>
        public event EventHandler ViewChanged;

        /// <summary>
        /// Raised when the underlying engine is loaded correctly and we need to refresh map objects. 
        /// </summary>
        public event EventHandler RefreshMapObjectsRequested;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="GeographicMapCanvas"/> class.
        /// </summary>
        public GeographicMapCanvas()
        {
            // Subscribing needs m_mapCtl, which InitializeComponent creates from the XAML.
            InitializeComponent();
            SubscribeMapControl();
            m_peer = new GeographicMapCanvasAutomationPeer(this);

            // Without a UI application configuration, DebugMode and UseOptimizations stay false.
            var uiApplicationConfiguration = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;

            if (uiApplicationConfiguration != null)
            {
                MapsSection mapCanvasSection = uiApplicationConfiguration.Maps;
                DebugMode = mapCanvasSection.DebugMode;
                UseOptimizations = mapCanvasSection.UseOptimizations;
            }
        }

        #endregion Constructor

        #region Destructor

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="GeographicMapCanvas"/> is reclaimed by garbage collection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="GeographicMapCanvas"/> is reclaimed by garbage collection.
        /// </summary>
        ~GeographicMapCanvas()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the GeographicMapCanvas is reclaimed by garbage collection.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> dispose of the managed object.</param>
        private void Dispose(bool disposing)
        {
            // The finalizer passes false, so it touches none of the managed members, which may
            // already have been finalised.
            if (disposing)
            {
                // Dispose internal objects.
                if (m_advancedMapSettingsDlg != null)
                {
                    m_advancedMapSettingsDlg.Apply -= OnAdvancedMapSettingsDlgApply;
                    m_advancedMapSettingsDlg.Dispose();
                    m_advancedMapSettingsDlg = null;
                }
                if (m_mapCtl != null)
                {
                    // Events are unsubscribed before the control is disposed, so no view or
                    // selection change is forwarded during teardown.
                    UnsubscribeMapControl();
                    m_mapCtl.Dispose();
                    Children.Clear();
                    // Public members test m_mapCtl against null and return, which keeps them
                    // usable after disposal.
                    m_mapCtl = null;
                }

                // Dispose tile provider.
                if (m_provider != null)
                {
                    m_provider.Dispose();
                    m_provider = null;
                }

                m_mouseOverAdapter = null;
                // m_provider is already null here, so the provider disposal below only clears the
                // custom layers.
                DisposeMapEngine();
                DisposeMapProvider();
                if (Proxy != null)
                {
                    // Only the handler added by Initialize is removed. When Proxy was never set,
                    // there is nothing to remove.
                    Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                }
            }
        }

        #endregion Destructor

        #region Event handlers

        /// <summary>
        /// Called when property DebugMode changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">[in,out] The DependencyPropertyChangedEventArgs</param>
        private static void OnPropertyDebugModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = d as GeographicMapCanvas;
            canvas?.OnDebugModeChanged();
        }

        /// <summary>
        /// Called when [advanced map settings DLG apply].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnAdvancedMapSettingsDlgApply(object sender, EventArgs e)
        {
            var dlg = sender as AdvancedMapSettingsDlg;
            if (dlg != null)
            {
                if (m_provider != null)
                {
                    m_provider.SetScale(dlg.ScaleFactor);
                }

                if (ViewChanged != null)
                {
                    ViewChanged.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Called when the canvas size has changed. Propagate width / height to map control.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Event data.</param>
        private void OnCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A non-empty size is copied to the map control, so it always fills the canvas.
            if (!e.NewSize.IsEmpty)
            {
                m_mapCtl.Width = e.NewSize.Width;
                m_mapCtl.Height = e.NewSize.Height;
            }
        }

        /// <summary>
        /// Called when [map control view changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMapControlViewChanged(object sender, EventArgs e)
        {
            if (ViewChanged != null)
            {
                ViewChanged.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when [map control selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMapControlSelectionChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when [map engine loaded].
        /// </summary>
        private void OnMapEngineLoaded()
        {
            // Layers are initialised before they are restored. KML layers created here can then
            // receive their saved visibility, opacity and order.
            InitializeLayers();
            RestoreLayers();
            RefreshErrorMessageVisibility();
            MapEngineLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when a global entity cache invalidation occured.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Event data</param>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Changes made by this client are ignored. Only remote updates to the loaded map are
            // handled.
            if (e.IsLocalUpdate)
                return;

            foreach (EventUpdateData update in e.Updates)
            {
                // Standard, federated and public map entities all share the current map id.
                if ((update.EntityType == EntityType.IBOMap || update.EntityType == EntityType.IBOFederatedMap || update.EntityType == EntityType.IBOPublicMap) && update.EntityGuid == m_mapId)
                {
                    var map = Proxy.EntityManager.GetEntity<IBOMap>(m_mapId);
                    if (map != null)
                    {
                        // A name change reloads the server URIs and raises MapServerChanged when
                        // the list instance differs. A synchronising change only refreshes the
                        // warnings.
                        if (update.IsFlagSet(ValidFlags.NameFlag))
                        {
                            BaseUris = map.ServerUris;
                            UpdateWarnings(map);
                        }
                        else if (update.IsFlagSet(ValidFlags.IsSynchronizingFlag))
                        {
                            UpdateWarnings(map);
                        }
                    }
                }
            }
        }

        #endregion Event handlers

        #region MapEngine loaded Events Handlers

        /// <summary>
        /// Called when map engine loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMapEngineLoaded(object sender, EventArgs e)
        {
            // The deferred zoom is applied at most once per request, after the layers are ready.
            OnMapEngineLoaded();
            if (m_deferApplyZoom)
            {
                AdapterZoomToSize();
                m_deferApplyZoom = false;
            }
        }
        #endregion MapEngine loaded Events Handlers

        #region Public Methods

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="workspace">a workspace</param>
        public void Initialize(IWorkspace workspace)
        {
            // Only the first call takes effect. Later calls with another workspace are ignored and
            // do not move the invalidation subscription.
            if (!m_isInitialized)
            {
                Guard.ArgumentNotNull(workspace, nameof(workspace));
                m_workspace = workspace;
                Proxy = workspace.Proxy;
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                m_mapCtl.Initialize(workspace, false);
                m_isInitialized = true;
            }
        }

        /// <summary>
        /// Loads the specified provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="map">Specific map to display. </param>
        public void Load(XmlMapProviderConfiguration provider, IBOMap map)
        {
            // Closing clears all map objects and the tiles provider, even when the provider
            // argument is null and nothing new is loaded.
            Close();

            if (provider != null)
            {
                Guid id = provider.ProviderId;
                NetworkCredential credentials = null;

                if (provider.UseAuthentication)
                {
                    credentials = new NetworkCredential(provider.Username, provider.Password);
                }

                if (provider.IsCustom)
                {
                    DisposeMapProvider();
                    MappingType customMapping = MappingType.Custom;
                    // This follows the same engine reuse rule as the other Load overload. The
                    // engine is rebuilt unless optimisations are on and the previous map was also
                    // custom.
                    if (!UseOptimizations || m_mapType != customMapping)
                    {
                        DisposeMapEngine();
                        m_mapEngine = CreateMapEngine(id);
                        MappingHelper.ConfigureMapEngine(Proxy, m_mapEngine);
                        m_mapCtl.MapEngine = m_mapEngine;
                        m_mapType = customMapping;

                        if (m_mapEngine != null)
                        {
                            if (IsInDesigner == false)
                            { // We do this test to have access to the engine for the layer tab / verify methode. 
                                // Here map is dereferenced without a null check, unlike in the
                                // other overload.
                                if ((map.Layers == null || map.Layers.Count == 0))
                                    RecreateLayers();
                            }
                            m_mapEngine.MapLoaded += OnMapEngineLoaded;
                        }
                    }
                    else
                    {
                        if (m_mapEngine != null)
                        {
                            m_mapEngine.SetZoomLevel(3);
                            m_mapEngine.SetCenter(Coordinate.Empty);
                        }
                    }
                    // Max zoom defaults to 17 unless a configured provider has the same name,
                    // compared without regard to case.
                    int maxZoomLevel = 17;
                    var config =
                        MapCanvasSection.Config.MapProviderConfigurations.FirstOrDefault(
                            item => item.Name.EqualsIgnoreCase(provider.Name));
                    if (config != null)
                    {
                        maxZoomLevel = config.MaxZoomLevel;
                    }
                    var customProvider = new CustomMapProvider(provider.UrlAddress);
                    customProvider.MaxZoom = maxZoomLevel;

                    if (credentials != null)
                    {
                        customProvider.SetCredentials(credentials);
                    }

                    if (!string.IsNullOrEmpty(provider.LicenseKey))
                    {
                        customProvider.SetLicenseKey(provider.LicenseKey);
                    }

                    m_mapCtl.SetProvider(customProvider);
                    // The zoom is set on the control after the provider, so it applies to the new
                    // tile source.
                    m_mapCtl.SetZoomLevel(2);

                    m_providerId = customProvider.Id;

                    RefreshErrorMessageVisibility();

                    IsGeoLocalized = true;
                    IsOnlineMap = true;
                }
                else
                {
                    // Non-custom providers go through the shared path with scale 0 and max zoom
                    // 15, whatever the map entity specifies.
                    Load(map, id, true, 0, 15, provider.LicenseKey, credentials);
                }
            }
        }
        /// <summary>
        /// Loads the specified map.
        /// </summary>
        /// <param name="map">The map.</param>
        /// <param name="providerId">The provider identifier.</param>
        /// <param name="geoLocalized">The geo localized.</param>
        /// <param name="scaleFactor">The scale factor.</param>
        /// <param name="maxZoom">The maximum zoom.</param>
        public void Load(IBOMap map, Guid providerId, bool geoLocalized, double scaleFactor, int maxZoom)
        {
            Load(map, providerId, geoLocalized, scaleFactor, maxZoom, null, null);
        }
        /// <summary>
        /// Loads the specified map.
        /// </summary>
        /// <param name="map">The map.</param>
        /// <param name="providerId">The provider identifier.</param>
        /// <param name="geoLocalized">The geo localized.</param>
        /// <param name="scaleFactor">The scale factor.</param>
        /// <param name="maxZoom">The maximum zoom.</param>
        /// <param name="licenseKey">The license key.</param>
        /// <param name="credentials">The credentials.</param>
        public void Load(IBOMap map, Guid providerId, bool geoLocalized, double scaleFactor, int maxZoom, string licenseKey, ICredentials credentials)
        {
            // After Dispose the control is null and loading does nothing.
            if (m_mapCtl == null)
            {
                return;
            }
            // Guid.Empty means nothing is loaded. Close resets it, so an earlier Close is not
            // repeated.
            if (m_providerId != Guid.Empty)
            {
                // Close previous map.
                Close();
            }


            m_providerId = providerId;

            // The result is null for ids not registered with GMap.NET. Custom tile maps rely on
            // that to take the tiles path.
            GMapProvider tileProvider = GMapProviders.List.FirstOrDefault(x => x.Id == providerId);

            bool isPublic = true;
            DisposeMapProvider();

            // Perform a check on the license.
            MappingType mappingType = MappingHelper.Instance.FindMappingType(providerId);

            // GIS for now, do not support federated maps. We verify here if it's the case and no layer is tied to the current map. 
            // This verification is done to announce the user that we can't have layers in federated maps.
            var isFederated = mappingType == MappingType.GIS && map != null && map.IsFederated;

            // A map is refused when its mapping type is unlicensed, when it is a federated map on
            // the GIS type, or when it is not an image map and no usable provider of its type is
            // configured. Image maps skip only the provider check.
            if (!MappingHelper.Instance.IsLicenseAvailable(mappingType) || isFederated || (map != null && !map.IsMapImage && !IsMapProviderAvailable(mappingType)))
            {
                DisposeMapEngine();
                m_mapCtl.MapEngine = null;
                // Marking the refused map as online keeps UpdateWarnings from showing
                // synchronisation or missing-server warnings on top of the error text.
                IsOnlineMap = true;
                IsMapEngineLoaded = false;
                m_errorMessage.Visibility = Visibility.Visible;

                if (isFederated)
                {
                    m_errorMessage.Text = TLanguage.GetString(13621);
                }
                else
                {
                    m_errorMessage.Text = mappingType == MappingType.GIS ? TLanguage.GetString(13573) : TLanguage.GetString(10170);
                }
                
                // Make sure that main viewport is blocked.
                MapEngineLoaded?.Invoke(this, EventArgs.Empty);
                // No engine is created on this path, so MapLoaded never fires and the layers are
                // not initialised for this map.
                return;
            }

            // The engine is rebuilt unless optimisations are on and the mapping type is unchanged.
            // A reused engine is only reset to zoom 3 at an empty centre, and keeps its MapLoaded
            // subscription.
            if (!UseOptimizations || m_mapType != mappingType)
            {
                DisposeMapEngine();
                m_mapEngine = CreateMapEngine(providerId);
                if (m_mapCtl != null)
                {
                    m_mapCtl.MapEngine = m_mapEngine;
                }

                m_mapType = mappingType;
                if (m_mapEngine != null)
                {
                    // Layers are recreated from the map service only when the map has no saved
                    // layers. This happens before MapLoaded is hooked, so a recreation never runs
                    // inside the load handler.
                    if ((IsInDesigner == false && map != null))
                    { // We do this test to have access to the engine for the layer tab / verify methode. 
                        if ((map.Layers == null || map.Layers.Count == 0))
                            RecreateLayers();
                    }
                    m_mapEngine.MapLoaded += OnMapEngineLoaded;
                }
            }
            else
            {
                if (m_mapEngine != null)
                {
                    m_mapEngine.SetZoomLevel(3);
                    m_mapEngine.SetCenter(Coordinate.Empty);
                }
            }

            if (m_mapCtl != null)
            {
                // Each load resets the active tool to rectangle selection.
                m_mapCtl.MapToolId = MapToolIds.MapRectangleTool;
            }

            if (mappingType == MappingType.Custom)
            {
                // A custom mapping type is served either by a registered GMap provider with this
                // id, or by a tiles provider built from the map entity whose id is the provider
                // id.
                if (tileProvider != null)
                {
                    if (credentials != null)
                    {
                        tileProvider.SetCredentials(credentials);
                    }

                    if (!string.IsNullOrEmpty(licenseKey))
                    {
                        tileProvider.SetLicenseKey(licenseKey);
                    }

                    m_mapCtl?.SetProvider(providerId);
                }
                else
                {
                    if (Proxy != null)
                    {
                        Proxy.EntityManager.GetEntity<IBORole>(Proxy.EntityManager.SystemConfiguration.MapManagerId);
                        var mapId = providerId;
                        var customMap = Proxy.EntityManager.GetEntity<IBOMap>(mapId);
                        if (customMap != null)
                        {
                            // The tiles provider is created only when the map entity exists.
                            // Otherwise m_provider stays null and null is handed to SetProvider.
                            m_provider = new TilesMapProvider(this, "Maps", customMap, geoLocalized, scaleFactor, maxZoom);
                        }
                    }

                    m_mapCtl?.SetProvider(m_provider);
                    m_mapCtl?.SetZoomLevel(2);

                    isPublic = false; // Path for custom tiles map is truly private as you have to set the URI to every client that need access.
                }
            }

            // Additional layers load in the background and are not awaited. Their completion is
            // not tracked here and they cannot be cancelled.
            if (MapEngine is IMapEngineAdditionalLayersSupport supportEngine && map != null)
            {
                if (map.SpecificMaps.Any())
                {
                    List<IMapTreeItem> tree = MapsHelper.BuildTreeViewFromConfiguration(map.SpecificMaps);
                    TaskEx.FireAndForget(supportEngine.LoadMapsAsync(tree, CancellationToken.None));
                }
            }

            RefreshErrorMessageVisibility();
            // These flags are set last, so the layer and warning code run later by Load(IBOMap)
            // sees the values for the new map.
            IsGeoLocalized = geoLocalized;
            IsOnlineMap = isPublic;
        }

        /// <summary>
        /// Loads the specified map.
        /// </summary>
        /// <param name="map">The map.</param>
        public void Load(IBOMap map)
        {
            // m_mapId must be set before any other step. InitializeLayers, ApplyDefaultView,
            // UpdateWarnings and the invalidation handler all look the map up by this id.
            m_mapId = map.EntityGuid;

            var providerId = map.ProviderId;
            var geoLocalized = map.GeoLocalized;
            var scaleFactor = map.ScaleFactor;
            var maxZoom = map.MaxZoom;
            // The default map ignores its own provider settings and uses the system default
            // provider, geo-localised, with scale 0 and max zoom 22.
            if (m_mapId == Guids.DefaultMapId)
            {
                // defaultMap always use what's configured in MapProviderSetting
                providerId = MapsHelper.GetDefaultMapProvider(Proxy);
                geoLocalized = true;
                scaleFactor = 0;
                maxZoom = 22;
            }

            // An empty provider id means the map provides its own tiles. The map id is then used
            // as the provider id, and the tiles path looks the map entity up by it.
            if (providerId == Guid.Empty)
            {
                providerId = m_mapId;
            }

            // The field is assigned directly, so loading a map does not raise MapServerChanged.
            // Only later renames seen through BaseUris do.
            m_serverUris = map.ServerUris;

            // The provider configuration is searched only when the licence is available. Otherwise
            // the longer Load overload runs and shows the licence error.
            bool isMapIsAvailableAndSupported = MappingHelper.Instance.IsLicenseAvailable(providerId);

            XmlMapProviderConfiguration xmlProvider = null;
            var systemConfig = Proxy.EntityManager.SystemConfiguration;
            if (systemConfig != null && isMapIsAvailableAndSupported)
            {
                XmlMapManagement xmlMapManagement = XmlMapManagement.Deserialize(systemConfig.GetSystemConfigElement(SystemConfigurationType.MapProviders, Guids.SystemConfiguration));
                foreach (var provider in xmlMapManagement.MapProviders)
                {
                    if (provider.ProviderId == providerId)
                    {
                        xmlProvider = provider;
                        break;
                    }
                }
            }

            // A matching configured provider takes the provider path, which ignores the map's
            // scale factor and max zoom.
            if (xmlProvider != null)
            {
                Load(xmlProvider, map);
            }
            else
            {
                Load(map, providerId, geoLocalized, scaleFactor, maxZoom);
            }
            
            // Background, map information and geo-reference are applied only when an engine
            // exists. A refused or unlicensed map leaves the previous values untouched.
            if (m_mapEngine != null)
            {
                var color = ColorExtensions.FromArgb((int)map.BackgroundColor);
                m_mapEngine.SetBackgroundColor(color);

                var information = new MapInformation(m_mapId, map.Name);
                m_mapEngine.SetMapInformation(information);

                var geoReferencing = map.GeoReference;
                if (geoReferencing != null && geoReferencing.IsValid)
                {
                    m_mapEngine.GeoReference = geoReferencing;
                }
            }

            // This runs again when the engine raises MapLoaded. It is repeatable because only
            // missing active KML layers are added.
            InitializeLayers();
            SetMaxZoomLevel(maxZoom);

            var defaultView = map.DefaultView;
            if (defaultView != null)
            {
                ApplyDefaultView(defaultView);
            }

            // This runs after IsOnlineMap has been set by the load, since it decides whether
            // warnings are shown.
            UpdateWarnings(map);
        }

        /// <summary>
        /// Gets the screenshot of the map with all the object in view
        /// </summary>
        /// <returns>Screenshot of the map with all the object in view</returns>
        public BitmapSource GetScreenshot()
        {
            return m_mapCtl.GetScreenshot();
        }
        /// <summary>
        /// Applies the default view.
        /// </summary>
        /// <param name="defaultView">The default view.</param>
        public void ApplyDefaultView(MapViewXml defaultView)
        {
            if (defaultView == null || m_mapEngine == null)
            {
                return;
            }

            if (defaultView.ViewArea != LatLngRectangle.Empty)
            {
                // Fix for tile maps (15% on each side): applied here to make sure any existing MapView will keep the same (computed) view area.
                // The problem was introduced by the fix for annotations being truncated when adding a map to the MapView of a report in the designer.
                // We might investigate tilemap map viewporting instead to avoid this situation
                LatLngRectangle viewArea = defaultView.ViewArea;
                IBOMap map = Proxy.EntityManager.GetEntity<IBOMap>(m_mapId);
                // The map is looked up by m_mapId, so the inset depends on the map loaded last
                // through Load(IBOMap), not on the view being applied.
                if (map != null && map.ProviderId != MappingHelper.BeNomadProviderId && map.ProviderId != MappingHelper.EsriProviderId)
                {
                    // The view area is shrunk inward by 15% of its width and height on each side.
                    // For example, with TopLeft (lat 50, lon 0) and BottomRight (lat 40, lon 10),
                    // both deltas are 10. The result is TopLeft (48.5, 1.5) and BottomRight (41.5,
                    // 8.5), which keeps 70% of each span. Maps whose provider is BeNomad or Esri
                    // are applied unchanged.
                    double scaleViewArea = 0.15;
                    double deltaX = Math.Abs(viewArea.TopLeft.Longitude - viewArea.BottomRight.Longitude);
                    double deltaY = Math.Abs(viewArea.TopLeft.Latitude - viewArea.BottomRight.Latitude);

                    double x1 = viewArea.TopLeft.Longitude + scaleViewArea * deltaX;
                    double y1 = viewArea.TopLeft.Latitude - scaleViewArea * deltaY;

                    double x2 = viewArea.BottomRight.Longitude - scaleViewArea * deltaX;
                    double y2 = viewArea.BottomRight.Latitude + scaleViewArea * deltaY;

                    // Latitude is passed first. y1 and y2 come from the latitudes and x1 and x2
                    // from the longitudes, so swapping them would move the view.
                    viewArea.TopLeft = new Coordinate(y1, x1);
                    viewArea.BottomRight = new Coordinate(y2, x2);
                }
                // End of scale view fix.

                ViewArea = viewArea;
            }
            if (defaultView.Center != Coordinate.Empty)
            {
                CenterPoint = defaultView.Center;
            }

        }

        /// <summary>
        /// Gets the default view.
        /// </summary>
        public MapViewXml GetDefaultView()
        {
            MapViewXml view = null;
            if (MapEngine != null)
            {
                // The scale is taken at the centre latitude. Without an engine, the method returns
                // null.
                double scale = MapEngine.GetScale(CenterPoint.Latitude);
                view = new MapViewXml(CenterPoint, scale, ViewArea);
            }

            return view;
        }

        /// <summary>
        /// Closes the currently loaded map.
        /// </summary>
        public void Close()
        {
            if (m_mapCtl != null)
            {
                if (m_advancedMapSettingsDlg != null)
                {
                    m_advancedMapSettingsDlg.Hide();
                }
                // Resetting the provider id tells Load not to close again. The settings dialog is
                // only hidden here, because Dispose releases it.
                m_providerId = Guid.Empty;
                m_mapCtl.RemoveAll();

                DisposeMapProvider();
                // The control's provider is cleared after the tiles provider is disposed. Either
                // way the control is left without a source.
                m_mapCtl.SetProvider(null);
            }
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(IMapObjectView item)
        {
            if (m_mapCtl != null)
            {
                m_mapCtl.Add(item);
            }
        }

        /// <summary>
        /// Adds the specified items.
        /// </summary>
        /// <param name="items">The items.</param>
        public void Add(IList<IMapObjectView> items)
        {
            var layerManager = LayersManager;
            var mapObjects = new List<Lantedor.Platform.Interfaces.Maps.IMapObjectView>(items.Count);
            foreach (var mapObject in items)
            {
                var defaultMapObject = mapObject as KmlVisual;
                if (defaultMapObject != null)
                {
                    // A KML layer is created on demand for a visual with a non-empty layer id and
                    // name whose layer is missing. Its other visuals then join that same layer.
                    if (!defaultMapObject.LayerId.Equals(Guid.Empty) && !string.IsNullOrEmpty(defaultMapObject.LayerName)
                        && layerManager.GetLayer(defaultMapObject.LayerId) == null)
                    {
                        KmlLayer newLayer = new KmlLayer();
                        newLayer.Initialize(m_mapEngine);
                        layerManager.AddLayer(newLayer, defaultMapObject.LayerId, defaultMapObject.LayerName);
                    }
                }
                mapObjects.Add(mapObject);
            }
            // All objects are added in one call before repositioning, as the comment below
            // requires.
            m_mapCtl.Add(mapObjects);

            // Repositioning is done after we add he map objects. Was a long standing bug.
            Reposition(items);
        }

        /// <summary>
        /// Repositions the specified items.
        /// </summary>
        /// <param name="views">The items.</param>
        /// <param name="onlyVisibleViews">If true, the repositioning will be done only for visuals with visibility set as Visible</param>
        public void Reposition(IEnumerable<IMapObjectView> views, bool onlyVisibleViews = false)
        {
            var layerManager = LayersManager;
            if (views != null)
            {
                // Views are grouped by layer id. Views whose layer is not registered are skipped.
                var visualsByLayer = (onlyVisibleViews ? views.Where(view => view.Visibility == Visibility.Visible) : views).GroupBy(x => x.LayerId);
                foreach (var group in visualsByLayer)
                {
                    Guid layerId = group.Key;
                    IMapLayer layer = layerManager.GetLayer(layerId);
                    if (layer != null)
                    {
                        // Force measuring objects only when layer is visible
                        if (layer.Visibility == Visibility.Visible)
                        {
                            layer.MeasurePosition(@group);
                        }
                        // Positions are measured only on visible layers, but every layer is
                        // repositioned.
                        layer.Reposition(@group);
                    }
                }
            }
        }

        /// <summary>
        /// Only visual layers are handled. Other layer kinds, or an unknown id, are ignored.
        /// </summary>
        public void RepositionLayer(Guid layerId)
        {
            if (LayersManager.GetLayer(layerId) is MapVisualsLayer mapVisualLayer)
            {
                var iMapObjects = mapVisualLayer.Children.OfType<IMapObjectView>().Select(mapObject => mapObject);
                Reposition(iMapObjects);
            }
        }
        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Remove(IMapObjectView item)
        {
            // A null item is ignored here, while the list overload throws on null.
            if (m_mapCtl != null && item != null)
            {
                m_mapCtl.Remove(item);
            }
        }

        /// <summary>
        /// Removes the specified items.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <exception cref="ArgumentNullException">items</exception>
        public void Remove(IList<Lantedor.Platform.Interfaces.Maps.IMapObjectView> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (m_mapCtl != null)
            {
                m_mapCtl.Remove(items);
            }
        }

        /// <summary>
        /// Sets the layers manager.
        /// </summary>
        /// <param name="layersManager">The layers manager.</param>
        public void SetLayersManager(MapLayerManager layersManager)
        {
            if (m_mapCtl != null)
            {
                m_mapCtl.SetLayersManager(layersManager);
            }
        }

        /// <summary>
        /// Sets the maximum zoom level.
        /// </summary>
        /// <param name="maxZoom">The maximum zoom.</param>
        public void SetMaxZoomLevel(int maxZoom)
        {
            if (m_mapEngine != null)
                m_mapEngine.SetMaxZoomLevel(maxZoom);
        }

        /// <summary>
        /// Shows the advanced settings dialog.
        /// </summary>
        public void ShowAdvancedSettingsDialog()
        {
            // A single dialog instance is reused, so Apply is subscribed only once. Dispose
            // unsubscribes it.
            if (m_advancedMapSettingsDlg == null)
            {
                m_advancedMapSettingsDlg = new AdvancedMapSettingsDlg();
                m_advancedMapSettingsDlg.Apply += OnAdvancedMapSettingsDlgApply;
            }
            // The dialog is reinitialised on every show, so it always targets the currently loaded
            // map.
            m_advancedMapSettingsDlg.Initialize(m_workspace, m_mapId);
            m_advancedMapSettingsDlg.Show();
        }

        /// <summary>
        /// Shows the select layers dialog.
        /// </summary>
        public void ShowSelectLayersDialog()
        {
            if (m_mapCtl != null)
            {
                var supportEngine = MapEngine as IMapEngineAdditionalLayersSupport;
                // A snapshot is taken only for engines with additional-layer support. Other
                // engines have nothing to roll back.
                if (supportEngine != null)
                {
                    // Take snapshot of current layer management before opening the configuration dialog. This allow us to do a rollback in case the user cancel the dialog. 
                    supportEngine.TakeSnapshot();
                }
                // The dialog is modal and is disposed when it closes.
                using (var customConfigurationDialog = new SelectLayersDlg(m_workspace, this, MapEngine,
                    m_workspace.ActiveMonitor.Window, m_mapCtl.LayersManager, !IsInDesigner,
                    m_customLayers))
                {
                    customConfigurationDialog.Initialize(m_workspace);
                    bool? dialogResult = customConfigurationDialog.ShowDialog();
                    // Closing the dialog without a true result counts as cancel. The rollback only
                    // happens when custom layers were changed and the engine supports snapshots.
                    if (!(dialogResult.HasValue && dialogResult.Value))
                    {
                        if (customConfigurationDialog.IsCustomLayerDirty())
                            supportEngine?.RollbackSnapshot();
                    }
                    else if (IsInDesigner == false)
                    {
                        // In the designer this is problematic because canceling is saving the map. Bad.
                        var customLayers = customConfigurationDialog.GetCustomLayers();
                        if (m_customLayers != null)
                        {
                            foreach (ISpecificMapConfiguration configurationForMap in customLayers)
                            {
                                foreach (EsriLayer layerWithStates in configurationForMap.Layers)
                                {
                                    if (layerWithStates.IsPartialChecked)
                                    {
                                        if (layerWithStates.SubLayers == null || layerWithStates.SubLayers.Count == 0)
                                        {
                                            // Sub-layers are carried over only from the previously
                                            // accepted selection. When m_customLayers is null,
                                            // nothing is inherited.
                                            layerWithStates.SubLayers = this.FindSubLayersForLayer(layerWithStates, m_customLayers); // Keep the same state on the partial checked layer (if they have a substate, we want to save it).
                                        }
                                    }
                                }
                            }
                        }

                        // An accepted selection is kept in memory only. SaveLayers has to be
                        // called for it to reach the map entity.
                        m_customLayers = customLayers;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the layers.
        /// </summary>
        public void InitializeLayers()
        {
            bool layersAdded = false;
            XmlMapManagement mapManagement = null;
            // Proxy must be set by Initialize before this runs.
            var systemConfig = Proxy.EntityManager.SystemConfiguration;
            if (systemConfig != null)
            {
                mapManagement = XmlMapManagement.Deserialize(systemConfig.GetSystemConfigElement(SystemConfigurationType.MapProviders, Guids.SystemConfiguration));
            }

            var layerManager = LayersManager;
            if (mapManagement != null && layerManager != null)
            { // Update the layer line.
                // KML layers that are missing from the configuration or inactive are removed.
                // Layers still present are renamed when their configured name changed.
                foreach (var mapLayer in LayersManager.Layers)
                {
                    if (mapLayer is KmlLayer)
                    {
                        XmlMapLayerConfiguration configLayer =
                            mapManagement.MapLayers.FirstOrDefault(l => l.Id.Equals(mapLayer.Id));
                        if (configLayer == null || configLayer.IsActive == false)
                            layerManager.RemoveLayer(mapLayer.Id);
                        else if (configLayer.Name.Equals(mapLayer.Title) == false)
                        {
                            var mvLayer = mapLayer as MapVisualsLayer;
                            mvLayer.DisplayName = mvLayer.Title = configLayer.Name;
                        }
                    }
                }

                // Process the map (refresh or not)
                if (IsGeoLocalized == true)
                {
                    // Active KML layers are created only for geo-localised maps. A
                    // non-geo-localised map drops all of them, because KML coordinates have no
                    // meaning on it.
                    foreach (XmlMapLayerConfiguration layer in mapManagement.MapLayers)
                    {
                        if (layerManager.GetLayer(layer.Id) == null && layer.IsActive == true)
                        {
                            KmlLayer newLayer = new KmlLayer();
                            newLayer.Initialize(m_mapEngine);
                            layerManager.AddLayer(newLayer, layer.Id, layer.Name);
                            layersAdded = true;
                        }
                    }
                }
                else
                {
                    foreach (var mapLayer in LayersManager.Layers)
                    {
                        if (mapLayer is KmlLayer)
                        {
                            layerManager.RemoveLayer(mapLayer.Id);
                        }
                    }
                }

                // The layer manager is told the current map id even when no layer changed.
                layerManager.SetMapId(m_mapId);
            }

            // Esri engines always request a refresh of map objects. Other engines request one only
            // when KML layers were added.
            if (layersAdded || MapEngine is IEsriEngine)
            {
                RefreshMapObjectsRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Saves the layers.
        /// </summary>
        /// <param name="customLayers"></param>
        public void SaveLayers(List<ISpecificMapConfiguration> customLayers = null)
        {
            if (Proxy != null)
            {
                var map = Proxy.EntityManager.GetEntity<IBOMap>(m_mapId);
                if (map != null)
                {
                    var visibleLayerList = new List<IVisibleLayer>();
                    foreach (IMapLayer layer in LayersManager.Layers)
                    {
                        var mvLayer = layer as MapVisualsLayer;
                        if (mvLayer != null)
                        {
                            // The current Z index of each layer is saved, so RestoreLayers can
                            // reapply the order.
                            var visibleLayer = new Lantedor.Directory.Proxy.BO.VisibleLayer(mvLayer.Id, mvLayer.IsDisplayed, Panel.GetZIndex(mvLayer));
                            // Opacity is stored as an integer percentage with truncation. For
                            // example, 0.357 is stored as 35, and RestoreLayers reads it back as
                            // 0.35.
                            visibleLayer.Opacity = (int)(mvLayer.Opacity * 100);
                            visibleLayerList.Add(visibleLayer);
                        }
                    }

                    if (customLayers != null)
                    {
                        if (map.SpecificMaps != null && map.SpecificMaps.Any())
                        {
                            foreach (ISpecificMapConfiguration configurationForMap in customLayers)
                            {
                                foreach (EsriLayer layerWithStates in configurationForMap.Layers)
                                {
                                    if (layerWithStates.IsPartialChecked)
                                    {
                                        if (layerWithStates.SubLayers == null || layerWithStates.SubLayers.Count == 0)
                                        {
                                            // A partially checked layer arriving without
                                            // sub-layers takes them from the same layer in the
                                            // saved configuration. Without this, its saved
                                            // sub-state would be lost.
                                            layerWithStates.SubLayers = this.FindSubLayersForLayer(layerWithStates, map.SpecificMaps); // Keep the same state on the partial checked layer (if they have a substate, we want to save it).
                                        }
                                    }
                                }
                            }
                        }
                        // A null customLayers leaves the saved specific maps unchanged. Only the
                        // visible-layer list is always overwritten.
                        map.SpecificMaps = customLayers;
                    }

                    map.Layers = visibleLayerList;
                    // The change is written through the shared entity manager. Other clients then
                    // receive it as a non-local invalidation.
                    Proxy.EntityManager.UpdateDS();
                }
            }
        }

        /// <summary>
        /// Sets the hide empty layers.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetHideEmptyLayers(bool value)
        {
            if (Proxy != null)
            {
                IBOMap map = Proxy.EntityManager.GetEntity<IBOMap>(m_mapId);
                if (map != null)
                {
                    map.HideEmptyLayers = value;
                    Proxy.EntityManager.UpdateDS();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [hide empty layers].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide empty layers]; otherwise, <c>false</c>.
        /// </value>
        public bool GetHideEmptyLayers()
        {
            if (Proxy != null)
            {
                IBOMap map = Proxy.EntityManager.GetEntity<IBOMap>(m_mapId);
                if (map != null)
                {
                    return map.HideEmptyLayers;
                }
            }

            // With no proxy or map, empty layers count as hidden.
            return true;
        }

        /// <summary>
        /// Returns the map's saved specific maps, or an empty list when there are none, and never
        /// null.
        /// </summary>
        public List<ISpecificMapConfiguration> RestoreCustomLayers()
        {
            List<ISpecificMapConfiguration> customLayers = new List<ISpecificMapConfiguration>();
            if (Proxy != null)
            {
                IBOMap map = Proxy.EntityManager.GetEntity<IBOMap>(m_mapId);
                if (map != null)
                {
                    List<ISpecificMapConfiguration> list = map.SpecificMaps;
                    if (list != null && list.Any())
                    {
                        customLayers = list;
                    }
                }
            }

            return customLayers;
        }
        /// <summary>
        /// Restores the layers.
        /// </summary>
        public void RestoreLayers()
        {
            if (Proxy != null)
            {
                var map = Proxy.EntityManager.GetEntity<IBOMap>(m_mapId);
                if (map != null)
                {
                    var layers = map.Layers;
                    if (layers != null && layers.Any())
                    {
                        foreach (var l in map.Layers)
                        {
                            // Entries with an empty id are skipped. Layers missing from the saved
                            // list keep whatever state they already had.
                            if (l.Id != Guid.Empty)
                            {
                                var mapLayer = LayersManager.GetLayer(l.Id);
                                if (mapLayer != null)
                                {
                                    var mvLayer = mapLayer as MapVisualsLayer;
                                    if (mvLayer != null)
                                    {
                                        mvLayer.IsDisplayed = l.IsDisplayed;
                                        // This reverses the percentage used by SaveLayers. For
                                        // example, 35 becomes 0.35.
                                        mvLayer.Opacity = l.Opacity / 100.0;
                                        LayersManager.SetLayerIndex(l.Id, l.ZIndex);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Default data: display every layer.
                        foreach (IMapLayer layer in LayersManager.Layers)
                        {
                            MapVisualsLayer mvLayer = layer as MapVisualsLayer;
                            if (mvLayer != null)
                            {
                                // With no saved layer list, every visual layer is shown.
                                mvLayer.IsDisplayed = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Performs the zoom in action.
        /// </summary>
        public void ZoomIn()
        {
            m_mapCtl.ZoomIn();
        }

        /// <summary>
        /// Performs the zoom out action.
        /// </summary>
        public void ZoomOut()
        {
            m_mapCtl.ZoomOut();
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Call when the content of this control is arrange. Propagate the metirc of control to the map control.
        /// </summary>
        /// <param name="arrangeBounds">Geometry of the arrangement</param>
        /// <returns>Bound of the arrangement</returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (m_mapCtl != null)
            {
                m_mapCtl.Arrange(new Rect(0, 0, arrangeBounds.Width, arrangeBounds.Height));
            }
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Call when this control is measured. Propagate the measure to the map control.
        /// </summary>
        /// <param name="constraint">Measure constraint</param>
        /// <returns>Measured size</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            if (m_mapCtl != null)
            {
                m_mapCtl.Measure(constraint);
            }
            return base.MeasureOverride(constraint);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Determines whether [is map provider available] [the specified map type].
        /// </summary>
        /// <param name="mapType">Type of the map.</param>
        /// <returns></returns>
        private bool IsMapProviderAvailable(MappingType mapType)
        {
            // List of excluded providers.
            List<Guid> excluded = MappingHelper.RetrieveExcludedProviders();
            IDatastoreProxy proxy = Proxy;
            var systemConfig = proxy?.EntityManager.SystemConfiguration;

            // Without a system configuration, no provider counts as available.
            if (systemConfig == null)
            {
                return false;
            }

            XmlMapManagement mapManagement = XmlMapManagement.Deserialize(systemConfig.GetSystemConfigElement(SystemConfigurationType.MapProviders, Guids.SystemConfiguration));

            // A mapping type is available when at least one configured, non-excluded provider of
            // that type is licensed.
            foreach (var provider in mapManagement.MapProviders)
            {
                if (excluded.Contains(provider.ProviderId) == false)
                {
                    var isAvailable = MappingHelper.Instance.IsLicenseAvailable(provider.MappingType);
                    if (isAvailable && provider.MappingType == mapType)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Recreates all layers.
        /// </summary>
        private void RecreateLayers()
        {
            // All registered layers are unregistered and removed before being recreated from the
            // service descriptors. Descriptors that return null are skipped.
            IMapService mapService = m_workspace.Services.Get<IMapService>();
            if (mapService != null)
            {
                mapService.UnregisterLayers();
                LayersManager.RemoveAllLayers();

                foreach (var layerDescriptor in mapService.GetLayers())
                {
                    var newLayer = layerDescriptor.CreateLayer();
                    if (newLayer != null)
                    {
                        newLayer.Initialize(MapEngine);
                        LayersManager.AddLayer(newLayer);
                    }
                }
            }
        }

        private List<VisibleLayer> FindSubLayersForLayer(EsriLayer layer, List<ISpecificMapConfiguration> maps)
        {
            List<VisibleLayer> subLayers = null;
            foreach (ISpecificMapConfiguration map in maps)
            {
                foreach (EsriLayer layerWithSub in map.Layers)
                {
                    if (layerWithSub.Id == layer.Id)
                    {
                        // The first configuration holding a layer with the same id wins. The
                        // result is null when none matches.
                        return layerWithSub.SubLayers;
                    }
                }
            }
            return subLayers;
        }

        /// <summary>
        /// Creates the map engine based on specified provider.
        /// </summary>
        /// <param name="providerId">The provider identifier.</param>
        /// <returns></returns>
        private IMapEngine CreateMapEngine(Guid providerId)
        {
            // m_workspace must have been set by Initialize.
            IMapEngine engine = MappingHelper.Instance.Create(m_workspace, providerId);
            MapsHelper.ConfigureMapEngine(m_workspace.Proxy, engine);
            return engine;
        }
        /// <summary>
        /// Adapter the Zoom of the map engine to the current width and heights of Geographiccanvas.
        /// </summary>
        private void AdapterZoomToSize()
        {
            // The smaller dimension decides the zoom. For example, 600x900 gives zoom 1 and
            // 800x1000 gives zoom 2.
            if (Math.Min(this.ActualHeight, this.ActualWidth) < 700) // Non default size of map control (default size is 600x600).
            {
                this.ZoomLevel = 1;
            }
            else
            {
                this.ZoomLevel = 2;
            }
        }

        /// <summary>
        /// Disposes the current map engine.
        /// </summary>
        private void DisposeMapEngine()
        {
            if (m_mapEngine != null)
            {
                // The handler is removed before disposal, so a disposed engine cannot call back
                // into this canvas.
                m_mapEngine.MapLoaded -= OnMapEngineLoaded;
                m_mapEngine.Dispose();
            }

            // Any engine change discards the custom layer selection held in memory. The provider
            // disposal below does the same.
            m_customLayers = null;
            m_mapEngine = null;
        }
        /// <summary>
        /// Disposes the current provider.
        /// </summary>
        private void DisposeMapProvider()
        {
            if (m_provider != null)
            {
                m_provider.Dispose();
                m_provider = null;
            }
            m_customLayers = null;
        }

        /// <summary>
        /// Overridden to setup our proper automation peer
        /// </summary>
        /// <returns></returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The same peer instance is returned on every request.
            return m_peer;
        }
        /// <summary>
        /// Called when property DebugMode changed.
        /// </summary>
        private void OnDebugModeChanged()
        {
            m_debugMode = GetDebugModeValue();
        }

        /// <summary>
        /// Gets the debug mode value.
        /// </summary>
        private bool GetDebugModeValue()
        {
            return (bool)GetValue(DebugModeProperty);
        }

        /// <summary>
        /// Raises the MouseDown event.
        /// </summary>
        /// <param name="e">The MouseButtonEventArgs that contains the event data.</param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            var layerManager = LayersManager;
            if (layerManager != null)
            {
                // Every hit-test-enabled layer receives the event, whether or not it contains the
                // hit object. The hit adapter is notified after all layers.
                foreach (var mapLayer in layerManager.Layers)
                {
                    var hitTestLayer = mapLayer as IHitTestMapLayer;
                    if (hitTestLayer != null && hitTestLayer.EnableHitTest)
                    {
                        hitTestLayer.RaisePreviewMouseDown(e);
                    }
                }
            }

            var adapter = PerformHitTest(e);
            if (adapter != null)
            {
                adapter.RaisePreviewMouseDown(e);
            }
        }

        /// <summary>
        /// Raises the MouseDown event.
        /// </summary>
        /// <param name="e">The MouseButtonEventArgs that contains the event data.</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            var layerManager = LayersManager;
            if (layerManager != null)
            {
                foreach (var mapLayer in layerManager.Layers)
                {
                    var hitTestLayer = mapLayer as IHitTestMapLayer;
                    if (hitTestLayer != null && hitTestLayer.EnableHitTest)
                    {
                        hitTestLayer.RaiseMouseDown(e);
                    }
                }
            }

            var adapter = PerformHitTest(e);
            if (adapter != null)
            {
                adapter.RaiseMouseDown(e);
            }
        }

        /// <summary>
        /// Raises the MouseMove event.
        /// </summary>
        /// <param name="e">The MouseEventArgs that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The debug label is only ever updated here and is never cleared, so it keeps the last
            // position after debug mode is switched off.
            if (m_enableMouseMoveDiag || m_debugMode)
            {
                if (m_mapEngine != null)
                {
                    var pos = e.GetPosition(m_mapCtl);
                    var coord = m_mapEngine.PixelToCoordinate(pos);
                    var value = $"{coord.Latitude},{coord.Longitude} ({pos})";
                    m_lblDebug.Text = value;
                }
            }

            var adapter = PerformHitTest(e);
            // Leave and enter are raised only when the adapter under the mouse changes by
            // reference. Leave always comes before enter.
            if (!ReferenceEquals(m_mouseOverAdapter, adapter))
            {
                if (m_mouseOverAdapter != null)
                {
                    m_mouseOverAdapter.RaiseMouseLeave(e);
                }

                m_mouseOverAdapter = adapter;
                if (adapter != null)
                {
                    adapter.RaiseMouseEnter(e);
                }
            }
            if (adapter != null)
            {
                adapter.RaiseMouseMove(e);
            }
        }

        /// <summary>
        /// The first hit-test-enabled layer in manager order that returns an adapter wins.
        /// Reordering the layers changes which object receives mouse events.
        /// </summary>
        private IMapObjectViewAdapter PerformHitTest(MouseEventArgs mouseEventArgs)
        {
            var layerManager = LayersManager;
            if (layerManager != null)
            {
                var mousePos = mouseEventArgs.GetPosition(this);
                foreach (var mapLayer in layerManager.Layers)
                {
                    var hitTestLayer = mapLayer as IHitTestMapLayer;
                    if (hitTestLayer != null && hitTestLayer.EnableHitTest)
                    {
                        var adapter = hitTestLayer.HitTest(mousePos) as IMapObjectViewAdapter;
                        if (adapter != null)
                        {
                            return adapter;
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Raises the MapServerChanged event.
        /// </summary>
        private void RaiseMapServerChanged()
        {
            EventHandler handler = MapServerChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Controls error message visibility. 
        /// </summary>
        private void RefreshErrorMessageVisibility()
        {
            // Engines with additional-layer support count as ready once their provider is
            // initialised. Other engines count as ready once their map is loaded. With no engine,
            // the map is not ready.
            bool ready;
            bool isProviderError = false;
            var supportEngine = m_mapEngine as IMapEngineAdditionalLayersSupport;
            if (supportEngine != null)
            {
                ready = supportEngine.IsProviderInitialized;
                // Esri engines get message 13573 and all others get 10170. This matches the GIS
                // and non-GIS texts used when a load is refused.
                isProviderError = m_mapEngine is IEsriEngine;
            }
            else
            {
                ready = m_mapEngine != null && m_mapEngine.IsMapLoaded;
            }

            m_errorMessage.Visibility = ready ? Visibility.Collapsed : Visibility.Visible;

            if (!ready)
            {
                m_errorMessage.Text = isProviderError ? TLanguage.GetString(13573) : TLanguage.GetString(10170);
            }
        }

        /// <summary>
        /// Subscribes to map control events.
        /// </summary>
        private void SubscribeMapControl()
        {
            if (m_mapCtl != null)
            {
                m_mapCtl.MapViewChanged += OnMapControlViewChanged;
                m_mapCtl.SelectionChanged += OnMapControlSelectionChanged;
            }
        }

        /// <summary>
        /// Unsubscribes from map control events.
        /// </summary>
        private void UnsubscribeMapControl()
        {
            if (m_mapCtl != null)
            {
                m_mapCtl.MapViewChanged -= OnMapControlViewChanged;
                m_mapCtl.SelectionChanged -= OnMapControlSelectionChanged;
            }
        }

        /// <summary>
        /// Updates the warnings.
        /// </summary>
        /// <param name="map">A map</param>
        private void UpdateWarnings(IBOMap map)
        {
            // Do not flash the warning if a different map than the one we are synchronizing (from DS) is loaded.
            // Typical case is when you are switching from an offline map to an online map
            string warning = string.Empty;
            Visibility visibility = Visibility.Collapsed;
            // Warnings apply only to offline maps. Synchronising takes priority over an empty
            // server list.
            if (map != null && IsOnlineMap == false)
            {
                var serverUris = map.ServerUris;
                if (map.IsSynchronizing)
                {
                    warning = TLanguage.GetString(12465);
                    visibility = Visibility.Visible;
                }
                else if (serverUris == null || serverUris.Count == 0)
                {
                    warning = TLanguage.GetString(12466);
                    visibility = Visibility.Visible;
                }
            }

            var updateContentAction = new Action(() =>
            {
                m_lblWarnings.Content = warning;
                m_lblWarnings.Visibility = visibility;
            });

            // Invalidation events can arrive off the UI thread, so the label is updated through
            // the dispatcher. On the UI thread the update is immediate.
            if (Dispatcher.CheckAccess())
            {
                // Synchronously update
                updateContentAction();
            }
            else
            {
                // Ensure we still update th UI if this event is triggered from a background thread
                Dispatcher.BeginInvoke(updateContentAction);
            }
        }
        #endregion
    }
}

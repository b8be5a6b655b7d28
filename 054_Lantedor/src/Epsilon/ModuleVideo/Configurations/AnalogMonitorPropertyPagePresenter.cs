/*
 * Backs a WPF property page for an analog monitor entity and keeps its view-bound values in step
 * with that entity and its attached device. RefreshData loads the device from the entity cache and
 * calls UpdateDependencyProperties. That method rebuilds the option lists from the device's
 * capability and connection flags, then copies the stored settings into dependency properties
 * while m_isRefreshing is set. Later edits to most of those properties go through
 * OnConfigurationChanged, which calls UpdateEntityConfig to write every value back and then raises
 * the configuration-changed notification. OnEntityGuidChanged decides whether the tab is visible
 * and prefetches the device into the cache.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Configurations;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// Configuration page for Analog Monitors
    /// </summary>
    [EntityConfigurationSubPage(EntityType.AnalogMonitor)]
    public sealed class AnalogMonitorPropertyPagePresenter : Lantedor.Platform.Windows.Controls.Configurations.ConfigurationSubPagePresenter
    {
        #region Dependency Properties

        /// <summary>
        /// Whether the camera name is displayed on the monitor.
        /// </summary>
        public static readonly DependencyProperty DisplayCameraNameProperty =
            DependencyProperty.Register("DisplayCameraName", typeof(bool), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(false, OnConfigurationChanged));
        /// <summary>
        /// Enumerate the video signal rates
        /// </summary>
        public static readonly DependencyProperty SupportedVideoSignalRatesProperty =
            DependencyProperty.Register("SupportedVideoSignalRates", typeof(ObservableCollection<VideoSignalRate>), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(null));
        /// <summary>
        /// Identifies the Selected video signal rate.
        /// </summary>
        public static readonly DependencyProperty SelectedVideoSignalRateProperty =
            DependencyProperty.Register("SelectedVideoSignalRate", typeof(VideoSignalRate), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(VideoSignalRate.Ntsc, OnConfigurationChanged));
        /// <summary>
        /// Identifies the UdpPort.
        /// </summary>
        public static readonly DependencyProperty UdpPortProperty =
            DependencyProperty.Register("UdpPort", typeof(int), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(0));
        /// <summary>
        /// Identifies the SelectedStreamConnectionType
        /// </summary>
        public static readonly DependencyProperty SelectedStreamConnectionTypeProperty =
            DependencyProperty.Register("SelectedStreamConnectionType", typeof(ConnectionTypeItem), typeof(AnalogMonitorPropertyPagePresenter),
            new UIPropertyMetadata(new ConnectionTypeItem(StreamConnectionType.Default, TLanguage.GetString(StreamConnectionType.Default.GetEnumerationAttribute().ResourceId), StreamConnectionType.Default.GetEnumerationAttribute().Priority), OnConfigurationChanged));
        /// <summary>
        /// Identifies the SupportedConnectionTypes
        /// </summary>
        public static readonly DependencyProperty SupportedConnectionTypesProperty =
            DependencyProperty.Register("SupportedConnectionTypes", typeof(ObservableCollection<ConnectionTypeItem>), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(null));
        /// <summary>
        /// Identifies the StreamUsages
        /// </summary>
        public static readonly DependencyProperty StreamUsagesProperty =
            DependencyProperty.Register("StreamUsages", typeof(ObservableCollection<StreamUsage>), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(null));
        /// <summary>
        /// Identifies the StarveModes
        /// </summary>
        public static readonly DependencyProperty StarveModesProperty =
            DependencyProperty.Register("StarveModes", typeof(ObservableCollection<AnalogMonitorStarveMode>), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(null));
        /// <summary>
        /// Identifies the StarveMode
        /// </summary>
        public static readonly DependencyProperty StarveModeProperty =
            DependencyProperty.Register("StarveMode", typeof(AnalogMonitorStarveMode), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(AnalogMonitorStarveMode.None, OnConfigurationChanged));
        /// <summary>
        /// Identifies the Speaker
        /// </summary>
        public static readonly DependencyProperty SpeakerProperty =
            DependencyProperty.Register("Speaker", typeof(Guid), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(Guid.Empty, OnConfigurationChanged));
        /// <summary>
        /// Identifies the Microphone
        /// </summary>
        public static readonly DependencyProperty MicrophoneProperty =
            DependencyProperty.Register("Microphone", typeof(Guid), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(Guid.Empty, OnConfigurationChanged));
        /// <summary>
        /// Identifies the SelectedStreamUsage
        /// </summary>
        public static readonly DependencyProperty SelectedStreamUsageProperty =
            DependencyProperty.Register("SelectedStreamUsage", typeof(StreamUsage), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(StreamUsage.Live, OnConfigurationChanged));
        /// <summary>
        /// Identifies the SupportAnalogFormatChange
        /// </summary>
        public static readonly DependencyProperty SupportAnalogFormatChangeProperty =
            DependencyProperty.Register("SupportAnalogFormatChange", typeof(bool), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(false));
        /// <summary>
        /// Identifies the IsAnalogFormatVisible
        /// </summary>
        public static readonly DependencyProperty IsAnalogFormatVisibleProperty =
            DependencyProperty.Register("IsAnalogFormatVisible", typeof(bool), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(false));
        /// <summary>
        /// Identifies the CanDisplayName
        /// </summary>
        public static readonly DependencyProperty CanDisplayNameProperty =
            DependencyProperty.Register("CanDisplayName", typeof(bool), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(false));
        /// <summary>
        /// Identifies the IsStarveModeSupported
        /// </summary>
        public static readonly DependencyProperty IsStarveModeSupportedProperty =
            DependencyProperty.Register("IsStarveModeSupported", typeof(bool), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(false));
        /// <summary>
        /// Identifies the IsVgaAnalogFormatSupported
        /// </summary>
        public static readonly DependencyProperty IsVgaAnalogFormatSupportedProperty =
            DependencyProperty.Register("IsVgaAnalogFormatSupported", typeof(bool), typeof(AnalogMonitorPropertyPagePresenter), new UIPropertyMetadata(false));

        #endregion

        #region Fields

        /// <summary>
        /// Set for the whole of UpdateDependencyProperties. Values copied from the entity then
        /// raise property-changed callbacks, and this flag stops those callbacks from writing the
        /// values back or reporting a user change. It must be cleared at the end, or later edits
        /// would never be saved.
        /// </summary>
        private bool m_isRefreshing;

        /// <summary>
        /// The device behind AnalogMonitor.Device, fetched from the entity cache in RefreshData.
        /// While it is null, UpdateDependencyProperties leaves every property unchanged and
        /// UpdateEntityConfig writes nothing.
        /// </summary>
        private IBOAnalogMonitorDevice m_analogMonitorDevice;

        #endregion

        #region Properties

        /// <summary>
        /// Whether the camera name is displayed on the monitor.
        /// </summary>
        public bool DisplayCameraName
        {
            get
            {
                return (bool)GetValue(DisplayCameraNameProperty);
            }
            set
            {
                SetValue(DisplayCameraNameProperty, value);
            }
        }

        /// <summary>
        /// Enumerate the video signal rates
        /// </summary>
        public ObservableCollection<VideoSignalRate> SupportedVideoSignalRates
        {
            get
            {
                return (ObservableCollection<VideoSignalRate>)GetValue(SupportedVideoSignalRatesProperty);
            }
            set
            {
                SetValue(SupportedVideoSignalRatesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Selected video signal rate.
        /// </summary>
        public VideoSignalRate SelectedVideoSignalRate
        {
            get
            {
                return (VideoSignalRate)GetValue(SelectedVideoSignalRateProperty);
            }
            set
            {
                SetValue(SelectedVideoSignalRateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the UdpPort.
        /// </summary>
        public int UdpPort
        {
            get
            {
                return (int)GetValue(UdpPortProperty);
            }
            // UdpPort is registered without a change callback, so setting it does not call
            // UpdateEntityConfig by itself. Its value reaches the device only when one of the
            // properties that has a callback changes afterwards.
            set
            {
                SetValue(UdpPortProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected stream connection type
        /// </summary>
        public ConnectionTypeItem SelectedStreamConnectionType
        {
            get
            {
                return (ConnectionTypeItem)GetValue(SelectedStreamConnectionTypeProperty);
            }
            set
            {
                SetValue(SelectedStreamConnectionTypeProperty, value);
            }
        }

        /// <summary>
        /// Enumerate the supported connection types
        /// </summary>
        public ObservableCollection<ConnectionTypeItem> SupportedConnectionTypes
        {
            get
            {
                return (ObservableCollection<ConnectionTypeItem>)GetValue(SupportedConnectionTypesProperty);
            }
            set
            {
                SetValue(SupportedConnectionTypesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the StreamUsages
        /// </summary>
        public ObservableCollection<StreamUsage> StreamUsages
        {
            get
            {
                return (ObservableCollection<StreamUsage>)GetValue(StreamUsagesProperty);
            }
            set
            {
                SetValue(StreamUsagesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the StarveModes
        /// </summary>
        public ObservableCollection<AnalogMonitorStarveMode> StarveModes
        {
            get
            {
                return (ObservableCollection<AnalogMonitorStarveMode>)GetValue(StarveModesProperty);
            }
            set
            {
                SetValue(StarveModesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the SelectedStarveMode
        /// </summary>
        public AnalogMonitorStarveMode StarveMode
        {
            get
            {
                return (AnalogMonitorStarveMode)GetValue(StarveModeProperty);
            }
            set
            {
                SetValue(StarveModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Speaker
        /// </summary>
        public Guid Speaker
        {
            get
            {
                return (Guid)GetValue(SpeakerProperty);
            }
            set
            {
                SetValue(SpeakerProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Microphone
        /// </summary>
        public Guid Microphone
        {
            get
            {
                return (Guid)GetValue(MicrophoneProperty);
            }
            set
            {
                SetValue(MicrophoneProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the SelectedStreamUsage
        /// </summary>
        public StreamUsage SelectedStreamUsage
        {
            get
            {
                return (StreamUsage)GetValue(SelectedStreamUsageProperty);
            }
            set
            {
                SetValue(SelectedStreamUsageProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the SupportAnalogFormatChange
        /// </summary>
        public bool SupportAnalogFormatChange
        {
            get
            {
                return (bool)GetValue(SupportAnalogFormatChangeProperty);
            }
            set { SetValue(SupportAnalogFormatChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the IsAnalogFormatVisible
        /// </summary>
        public bool IsAnalogFormatVisible
        {
            get
            {
                return (bool)GetValue(IsAnalogFormatVisibleProperty);
            }
            set
            {
                SetValue(IsAnalogFormatVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the CanDisplayName property
        /// </summary>
        public bool CanDisplayName
        {
            get
            {
                return (bool)GetValue(CanDisplayNameProperty);
            }
            set
            {
                SetValue(CanDisplayNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the IsStarveModeSupported
        /// </summary>
        public bool IsStarveModeSupported
        {
            get
            {
                return (bool)GetValue(IsStarveModeSupportedProperty);
            }
            set 
            {
                SetValue(IsStarveModeSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the IsVgaAnalogFormatSupported
        /// </summary>
        public bool IsVgaAnalogFormatSupported
        {
            get
            {
                return (bool)GetValue(IsVgaAnalogFormatSupportedProperty);
            }
            set
            {
                SetValue(IsVgaAnalogFormatSupportedProperty, value);
            }
        }

        /// <summary>
        /// AnalogMonitor associated with this presenter
        /// </summary>
        public IBOAnalogMonitor AnalogMonitor => Entity as IBOAnalogMonitor;

        /// <summary>
        /// Gets the priority of this page.
        /// </summary>
        public override int Priority => 100;

        /// <summary>
        /// Gets the valid flags monitored by this page.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags => ValidFlags.Shares;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogMonitorPropertyPagePresenter"/> class.
        /// </summary>
        public AnalogMonitorPropertyPagePresenter()
        {
            // Each collection is created once here. UpdateDependencyProperties clears and refills
            // these same instances, so bindings to them keep working across refreshes and are
            // never handed null.
            Name = TLanguage.GetString(1492);
            Icon = Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.AnalogMonitor);
            SupportedConnectionTypes = new ObservableCollection<ConnectionTypeItem>();
            SupportedVideoSignalRates = new ObservableCollection<VideoSignalRate>();
            StreamUsages = new ObservableCollection<StreamUsage>();
            StarveModes = new ObservableCollection<AnalogMonitorStarveMode>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the specific view for this presenter
        /// </summary>
        /// <returns><see cref="AnalogMonitorPropertyPage"/></returns>
        public override Lantedor.Platform.Windows.Controls.Configurations.IConfigurationSubPageView CreateView()
        {
            return new AnalogMonitorPropertyPage();
        }

        /// <summary>
        /// Refreshes the dependency property values.
        /// </summary>
        public override void RefreshData()
        {
            // Loading is reported before any work and Loaded only after all properties are filled.
            // The device must be fetched before UpdateDependencyProperties, because that method
            // reads it and skips everything when it is missing.
            State = ModelState.Loading;

            m_analogMonitorDevice = Proxy.EntityManager.GetEntity<IBOAnalogMonitorDevice>(AnalogMonitor.Device);

            UpdateDependencyProperties();

            State = ModelState.Loaded;
        }

        /// <summary>
        /// Make sure cache is refreshed when bringing the sub tab to nornal state.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            // The base call returns whether the page was really reset. Data is reloaded only in
            // that case, so the properties reflect the cache again after edits are dropped.
            var result = base.ResetState(removeFromCache);
            if (result)
            {
                RefreshData();
            }
            return result;
        }

        private void PrefetchAttachedEntitites()
        {
            // Two queries are needed. The first fetches the device with only Model data under a
            // default type. The entity that is then cached gives the real type that the second
            // query needs to request Device, State and Physical data.
            if (AnalogMonitor is null) return;

            var query = new EntityGuidQuery();
            query.AddQuery(AnalogMonitor.Device, default(EntityType), ValidFlags.Model);
            Proxy.EntityManager.EntityQuery(query);
            query = new EntityGuidQuery();
            // The variable reads the device entity, not the monitor. If the cache has no such
            // entity, the second query goes out with no entries added.
            var analogMonitor = Proxy.EntityManager.GetEntity<IBOEntity>(AnalogMonitor.Device);
            if (analogMonitor != null)
            {
                query.AddQuery(AnalogMonitor.Device, analogMonitor.Type, ValidFlags.Device | ValidFlags.State | ValidFlags.Physical);
            }
            Proxy.EntityManager.EntityQuery(query);
        }

        private void UpdateDependencyProperties()
        {
            // The order inside matters. Selections are reset first, then capability flags are
            // read, then the option lists are rebuilt, and only then are the stored values
            // assigned, so each bound selector already holds the value it is about to show.
            m_isRefreshing = true;
            if (m_analogMonitorDevice is not null)
            {
                if (AnalogMonitor is not null)
                {
                    // These resets give fallbacks. If the loop below matches no configured
                    // connection, or no exact match is found later, the selection stays at the
                    // None item rather than at a value left over from an earlier entity.
                    SelectedVideoSignalRate = default(VideoSignalRate);
                    var connectionType = StreamConnectionType.None.GetEnumerationAttribute();
                    if (connectionType != null)
                    {
                        SelectedStreamConnectionType = new ConnectionTypeItem(StreamConnectionType.None, TLanguage.GetString(connectionType.ResourceId), connectionType.Priority);
                    }
                    StarveMode = AnalogMonitorStarveMode.None;
                    // Capabilities is a bit mask. Each flag below is true only when every bit of
                    // the capability is set. For example, a mask holding SupportFormatChange and
                    // VgaFormatSupport makes those two true and leaves AnalogFormatSupport,
                    // SupportDisplayName and StarveModeSupport false.
                    var analogMonCaps = (AnalogMonitorCapabilities)m_analogMonitorDevice.Capabilities;
                    SupportAnalogFormatChange = (analogMonCaps & AnalogMonitorCapabilities.SupportFormatChange) == AnalogMonitorCapabilities.SupportFormatChange;
                    IsAnalogFormatVisible = (analogMonCaps & AnalogMonitorCapabilities.AnalogFormatSupport) == AnalogMonitorCapabilities.AnalogFormatSupport;
                    CanDisplayName = (analogMonCaps & AnalogMonitorCapabilities.SupportDisplayName) == AnalogMonitorCapabilities.SupportDisplayName;
                    IsStarveModeSupported = (analogMonCaps & AnalogMonitorCapabilities.StarveModeSupport) == AnalogMonitorCapabilities.StarveModeSupport;
                    IsVgaAnalogFormatSupported = (analogMonCaps & AnalogMonitorCapabilities.VgaFormatSupport) == AnalogMonitorCapabilities.VgaFormatSupport;
                    SupportedConnectionTypes.Clear();
                    // The Default entry is always added first, whatever the device supports. It is
                    // never removed by the Auto pruning below.
                    SupportedConnectionTypes.Add(new ConnectionTypeItem(StreamConnectionType.Default, TLanguage.GetString(StreamConnectionType.Default.GetEnumerationAttribute().ResourceId), StreamConnectionType.Default.GetEnumerationAttribute().Priority));
                    // Each enumeration value except None is kept when all of its bits are present
                    // in the device's SupportedConnection mask. The name is localised from the
                    // value's attribute resource, and values without an attribute are skipped.
                    foreach (StreamConnectionType item in Enum.GetValues(typeof(StreamConnectionType)))
                    {
                        if (item != StreamConnectionType.None && (m_analogMonitorDevice.SupportedConnection & item) == item)
                        {
                            connectionType = item.GetEnumerationAttribute();
                            if (connectionType != null)
                            {
                                var connection = new ConnectionTypeItem(item, TLanguage.GetString(connectionType.ResourceId), connectionType.Priority);
                                if (!SupportedConnectionTypes.Contains(connection))
                                {
                                    SupportedConnectionTypes.Add(connection);
                                }

                                // An exact match with ConfiguredConnection selects the entry. The
                                // Encapsulate entry is also chosen when the configured value only
                                // contains the Encapsulate flag among others. Example: for a
                                // configured value made of Encapsulate plus another flag, no entry
                                // equals it exactly, so the Encapsulate entry is selected here.
                                if (m_analogMonitorDevice.ConfiguredConnection == item || (item == StreamConnectionType.Encapsulate && m_analogMonitorDevice.ConfiguredConnection.HasFlag(StreamConnectionType.Encapsulate)))
                                {
                                    SelectedStreamConnectionType = connection;
                                }
                            }
                        }
                    }

                    //Removing Auto stream connection type if other connection types are available
                    if (SupportedConnectionTypes.Any(x => (x.Value != StreamConnectionType.Auto && x.Value != StreamConnectionType.Default)))
                    {
                        // Example: the list Default, Auto and one further type loses Auto, while
                        // Default and Auto alone are left unchanged. If Auto was never added,
                        // FirstOrDefault yields null, Remove returns false, and the result is
                        // discarded.
                        ConnectionTypeItem auto = SupportedConnectionTypes.FirstOrDefault(x => x.Value == StreamConnectionType.Auto);
                        _ = SupportedConnectionTypes.Remove(auto);
                    }

                    // The stream usages and starve modes are fixed lists in a set order that the
                    // selectors show. They do not depend on the device's capabilities.
                    StreamUsages.Clear();
                    StreamUsages.Add(StreamUsage.Live);
                    StreamUsages.Add(StreamUsage.Playback);
                    StreamUsages.Add(StreamUsage.DefaultPlayback);
                    StreamUsages.Add(StreamUsage.Recording);
                    StreamUsages.Add(StreamUsage.Control);
                    StarveModes.Clear();
                    StarveModes.Add(AnalogMonitorStarveMode.BlackSecond);
                    StarveModes.Add(AnalogMonitorStarveMode.BlackFirst);
                    StarveModes.Add(AnalogMonitorStarveMode.LastImageSecond);
                    StarveModes.Add(AnalogMonitorStarveMode.LastImageFirst);
                    // NTSC and PAL are always offered, and VGA only when the VgaFormatSupport
                    // capability was found above. This is why IsVgaAnalogFormatSupported must be
                    // assigned before this point.
                    SupportedVideoSignalRates.Clear();
                    SupportedVideoSignalRates.Add(VideoSignalRate.Ntsc);
                    SupportedVideoSignalRates.Add(VideoSignalRate.Pal);
                    if (IsVgaAnalogFormatSupported)
                        SupportedVideoSignalRates.Add(VideoSignalRate.Vga);
                    // This reaches the view created by CreateView through SpecificPage. It fills
                    // the speaker and microphone browsers with the entity's current audio stream
                    // ids before Speaker and Microphone are assigned below.
                    var page = SpecificPage as AnalogMonitorPropertyPage;
                    page.FillSpeakerComboEntityBrowser(AnalogMonitor.AudioStreamOut, Guid.Empty);
                    page.FillMicrophoneComboEntityBrowser(AnalogMonitor.AudioStreamIn, Guid.Empty);

                    // Each of these three assignments fires the change callback, but
                    // m_isRefreshing suppresses any write-back. Only the last one, the entity's
                    // stored StreamUsageConnection, is the value that remains.
                    SelectedStreamUsage = StreamUsage.Recording;
                    SelectedStreamUsage = StreamUsage.Control;
                    SelectedStreamUsage = AnalogMonitor.StreamUsageConnection;
                    SelectedVideoSignalRate = m_analogMonitorDevice.VideoSignalRate;
                    // The device keeps the starve mode as an unsigned number. The cast back to the
                    // enumeration mirrors the uint cast in UpdateEntityConfig.
                    StarveMode = (AnalogMonitorStarveMode)m_analogMonitorDevice.StarveMode;
                    DisplayCameraName = m_analogMonitorDevice.DisplayCameraName;
                    UdpPort = m_analogMonitorDevice.UdpPort;
                    // This replaces the selection made in the loop above when an entry matches
                    // ConfiguredConnection exactly; otherwise the loop's selection is kept, so
                    // UpdateEntityConfig never dereferences a null
                    // SelectedStreamConnectionType.Value.
                    SelectedStreamConnectionType = SupportedConnectionTypes.FirstOrDefault(conn => conn.Value == m_analogMonitorDevice.ConfiguredConnection) ?? SelectedStreamConnectionType;
                    Speaker = AnalogMonitor.AudioStreamOut;
                    Microphone = AnalogMonitor.AudioStreamIn;
                }
            }
            // Cleared even when the device or monitor was missing and nothing was assigned, so
            // later user edits are saved again.
            m_isRefreshing = false;
        }

        private void UpdateEntityConfig()
        {
            // Every setting is written back together, whatever property actually changed. Nothing
            // is written while a refresh is copying values in, or when the monitor entity or its
            // device is not available.
            if (!m_isRefreshing && AnalogMonitor is not null && m_analogMonitorDevice is not null)
            {
                AnalogMonitor.StreamUsageConnection = SelectedStreamUsage;
                m_analogMonitorDevice.VideoSignalRate = SelectedVideoSignalRate;
                // The enumeration is stored on the device as a uint. UpdateDependencyProperties
                // converts it back with the opposite cast.
                m_analogMonitorDevice.StarveMode = (uint)StarveMode;
                m_analogMonitorDevice.DisplayCameraName = DisplayCameraName;
                m_analogMonitorDevice.UdpPort = UdpPort;
                // This relies on a selected connection type object being present. The property's
                // default and the fallback in UpdateDependencyProperties both supply one.
                m_analogMonitorDevice.ConfiguredConnection = SelectedStreamConnectionType.Value;
                AnalogMonitor.AudioStreamOut = Speaker;
                AnalogMonitor.AudioStreamIn = Microphone;
            }
        }

        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();
            // The tab is shown only when the monitor is found in the entity cache and its
            // Synchronised flag is false. The attached device is prefetched as well, so a later
            // RefreshData can read it from the cache.
            var analogMonitorManaged = Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(EntityGuid);
            IsTabVisible = analogMonitorManaged != null && !analogMonitorManaged.Synchronised;
            PrefetchAttachedEntitites();
        }

        /// <summary>
        /// This is the shared change callback registered for DisplayCameraName,
        /// SelectedVideoSignalRate, SelectedStreamConnectionType, StarveMode, Speaker, Microphone
        /// and SelectedStreamUsage. It passes the change on to the instance that owns the property.
        /// </summary>
        private static void OnConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AnalogMonitorPropertyPagePresenter).OnConfigurationChanged(e);
        }

        /// <summary>
        /// The entity and device are updated first and the change notification is raised second, so
        /// listeners see the new values already applied. During a refresh both steps are skipped,
        /// so loading stored values is not reported as a user change.
        /// </summary>
        private void OnConfigurationChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!m_isRefreshing)
            {
                // update the entity with new config
                UpdateEntityConfig();
                FireConfigurationChanged();
            }
        }
        #endregion

        #region ConnectionTypeItem Class

        /// <summary>
        /// This is the union of the StreamConnectionType enumeration and it's associated priority attribute
        /// </summary>
        public class ConnectionTypeItem
        {
            /// <summary>
            /// Gets or sets the ConnectionTypeName
            /// </summary>
            public string ConnectionTypeName { get; set; }

            /// <summary>
            /// Gets or sets the Priority
            /// </summary>
            public int Priority { get; set; }

            /// <summary>
            /// Gets or sets the Value
            /// </summary>
            public StreamConnectionType Value { get; set; }

            /// <summary>
            /// Creates a new Priority+Value pair
            /// </summary>
            /// <param name="value">StreamConnectionType enum value</param>
            /// <param name="name">Human readable name of the enumeration item</param>
            /// <param name="priority">Priority numerical value</param>
            public ConnectionTypeItem(StreamConnectionType value, string name, int priority)
            {
                // Name and priority come from the enumeration value's attribute at each call site.
                // The presenter compares these items by their Value when it chooses the selection
                // and when it prunes Auto.
                Value = value;
                ConnectionTypeName = name;
                Priority = priority;
            }
        }
        #endregion
    }
}

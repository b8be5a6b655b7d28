namespace Lantedor.VideoSurveillance.Module.Options.Peripherals
{
    using System.Windows.Controls;
    using System.Windows;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.VideoSurveillance.Interfaces.Cctv;
    using Lantedor.Workspace.Options;
    using System.Windows.Data;
    using Lantedor.VideoSurveillance.Interfaces.Services;
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

    /// <summary>
    /// CCTV keyboard options page.
    /// </summary>
    internal partial class CctvKeyboardOptionsPage : UserControl, IOptionsPage, IDisposable
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CctvKeyboardOptionsPage"/> class.
        /// </summary>
        public CctvKeyboardOptionsPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether autoconnect is enabled.
        /// </summary>
        public bool AutoConnect
        {
            get
            {
                return (bool)this.GetValue(AutoConnectProperty);
            }
            set
            {
                this.SetValue(AutoConnectProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        public bool IsConnected
        {
            get { return (bool)GetValue(IsConnectedProperty); }
            set { SetValue(IsConnectedProperty, value); }
        }

        /// <summary>
        /// Gets the keyboards protocol list.
        /// </summary>
        public ReadOnlyObservableCollection<IKeyboardProtocol> KeyboardProtocols
        {
            // A new read-only wrapper is made on every get. It still reflects later additions,
            // sorting and clearing of the underlying collection.
            get { return new ReadOnlyObservableCollection<IKeyboardProtocol>(m_keyboardProtocols); }
        }

        /// <summary>
        /// Gets or sets the selected keyboard protocol.
        /// </summary>
        public IKeyboardProtocol SelectedKeyboardProtocol
        {
            get
            {
                return (IKeyboardProtocol)GetValue(SelectedKeyboardProtocolProperty);
            }
            set
            {
                SetValue(SelectedKeyboardProtocolProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Gets the name of this option page.
        /// </summary>
        public string Title
        {
            get { return Lantedor.Sentinel.Resources.TLanguage.GetString(4975); }
        }

        /// <summary>
        /// Gets the user interface element.
        /// </summary>
        public UIElement View
        {
            get { return this; }
        }

        /// <summary>
        /// Gets or sets Modified event.
        /// </summary>
        public event System.EventHandler<Lantedor.Workspace.Options.ModifiedEventsArgs> Modified;

        #region Routed Events

        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

        private readonly Lantedor.Windows.Controls.SortableObservableCollection<IKeyboardProtocol> m_keyboardProtocols = new Lantedor.Windows.Controls.SortableObservableCollection<IKeyboardProtocol>();

        /// <summary>
        /// Occurs when the Auto Connect property is changed.
        /// </summary>
        public static readonly DependencyProperty AutoConnectProperty = DependencyProperty.Register("AutoConnect", typeof(bool), typeof(CctvKeyboardOptionsPage), new PropertyMetadata(false));
        /// <summary>
        /// Occurs when the IsConnected property is changed.
        /// </summary>
        public static readonly DependencyProperty IsConnectedProperty = DependencyProperty.Register("IsConnected", typeof(bool), typeof(CctvKeyboardOptionsPage), new PropertyMetadata(false));
        /// <summary>
        /// Occurs when the Selected keyboard control is changed.
        /// </summary>
        public static readonly DependencyProperty SelectedKeyboardProtocolProperty = DependencyProperty.Register("SelectedKeyboardProtocol", typeof(IKeyboardProtocol), typeof(CctvKeyboardOptionsPage), new PropertyMetadata(null, OnPropertySelectedKeyboardProtocolChanged));

        private static void OnPropertySelectedKeyboardProtocolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = d as CctvKeyboardOptionsPage;
            if (page != null)
            {
                page.OnSelectedKeyboardChanged(e);
            }
        }

        /// <summary>
        /// Called when [modified].
        /// </summary>
        internal void OnModified()
        {
            // Modified is suppressed until the page is loaded. Selection and AutoConnect changes
            // made by Initialize or Load before display then don't mark the options as changed.
            if (IsLoaded && Modified != null)
                Modified(this, new ModifiedEventsArgs());
        }
        #endregion

        #region Session Events
        /// <summary>
        /// Handles the Click event for buttonConnection.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A System.Windows.RoutedEventArgs that contains the event data.</param>
        private void OnButtonConnectionClick(object sender, RoutedEventArgs e)
        {
            // The button toggles: disconnect when connected, otherwise connect with the selected
            // protocol.
            if (IsConnected)
            {
                DisconnectKeyboard();
                return;
            }
            ConnecKeyboard();
        }

        /// <summary>
        /// Handles the Loaded event for this control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            //Bind the IsConnected property to the service
            var service = m_workspace.Services.Get<ICctvKeyboardService>();
            // IsConnected follows the service, which drives the Connect/Disconnect caption and the
            // branch in OnButtonConnectionClick. This dereferences m_workspace, so Initialize must
            // run before the page is loaded.
            var binding = new Binding("IsConnected")
            {
                Source = service
            };
            SetBinding(IsConnectedProperty, binding);
            // Loaded can fire again each time the page re-enters the visual tree. Every time, the
            // selection and AutoConnect are reset to the stored options.
            Load();
        }

        /// <summary>
        /// Called when the Keyboard protocol selection changed.
        /// </summary>
        /// <param name="sender">The control sender</param>
        /// <param name="e">
        /// The <see cref="SelectionChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void OnProtocolSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnModified();
        }

        /// <summary>
        /// Called when [selected keyboard changed].
        /// </summary>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnSelectedKeyboardChanged(DependencyPropertyChangedEventArgs e)
        {
            // Remove this handler from every protocol's view before adding it to the new one.
            // Reselecting a protocol then leaves exactly one subscription. Removal matches on the
            // delegate's target and method, so a new delegate instance works.
            UnsubscribeAllSettingsView();
            if (SelectedKeyboardProtocol != null && SelectedKeyboardProtocol.SettingsView != null)
            {
                var options = m_workspace.Options.Get<CctvKeyboardOptionsExtension>();
                if (options != null)
                {
                    // Stored settings are applied only when an entry exists for this identifier.
                    // Otherwise the protocol keeps whatever settings it already holds.
                    if (options.Settings.ContainsKey(SelectedKeyboardProtocol.Identifier))
                    {
                        SelectedKeyboardProtocol.LoadSettings(options.Settings[SelectedKeyboardProtocol.Identifier]);
                    }
                }
                SelectedKeyboardProtocol.SettingsView.Modified += new System.EventHandler<EventArgs>(OnSelectedKeyboardProtocolConfigurationViewChanged);
            }
            IKeyboardProtocol oldKeyboard = e.OldValue as IKeyboardProtocol;
            // Switching between two real protocols drops the live connection. A change to or from
            // null never disconnects, so Cancel, which goes old to null to saved, keeps the
            // connection open.
            if (oldKeyboard != null && SelectedKeyboardProtocol != null && oldKeyboard.Identifier != SelectedKeyboardProtocol.Identifier)
            {
                var service = m_workspace.Services.Get<ICctvKeyboardService>();
                // Disconnect only a connected service.
                if (service != null && service.IsConnected)
                {
                    service.DisconnectKeyboard();
                }
            }
        }

        /// <summary>
        /// Called when [selected keyboard protocol configuration view changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSelectedKeyboardProtocolConfigurationViewChanged(object sender, EventArgs e)
        {
            OnModified();
        }

        /// <summary>
        /// Handles ValueChange events for child controls.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            OnModified();
        }

        /// <summary>
        /// Called when [workspace modules loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnWorkspaceModulesLoaded(object sender, EventArgs eventArgs)
        {
            var service = m_workspace.Services.Get<ICctvKeyboardService>();
            if (service != null)
            {
                foreach (var firmware in service.KeyboardProtocols)
                {
                    m_keyboardProtocols.Add(firmware);
                }
            }
            // Protocols are shown sorted by Name, ascending. The sort and Load still run when the
            // service is absent, leaving an empty list.
            m_keyboardProtocols.Sort(c => c.Name, ListSortDirection.Ascending);
            Load();
        }

        /// <summary>
        /// Called when dataStore is logged off.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="LoggedOffEventArgs"/> instance containing the event data.</param>
        void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            // Logging off empties the protocol list. Only a later modules Loaded event fills it
            // again.
            m_keyboardProtocols.Clear();
        }

        #endregion

        #region Method

        /// <summary>
        /// Cancel changes since last Save operation.
        /// </summary>
        public void Cancel()
        {
            // The dependency property callback fires only when the value changes. Going through
            // null makes Load's reselection of the same protocol run OnSelectedKeyboardChanged
            // again, which reloads the stored settings.
            SelectedKeyboardProtocol = null;
            Load();
        }

        /// <summary>
        /// Initializes options view.
        /// </summary>
        /// <param name="workspace">Active workspace.</param>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");

            //we initialize the converters
            foreach (DictionaryEntry item in Resources)
            {
                var converter = item.Value as Lantedor.Synergis.Windows.Data.Converters.WorkspaceConverter;
                if (converter != null) converter.Initialize(workspace);
            }

            m_workspace = workspace;
            SubscribeProxy();
            // If modules are already loaded, fill the protocol list now. Otherwise wait for the
            // Loaded event, which does the same work.
            if (m_workspace.Modules.IsLoaded)
            {
                OnWorkspaceModulesLoaded(this, EventArgs.Empty);
            }
            else
            {
                SubscribeModule();
            }
        }

        /// <summary>
        /// Load options from workspace.
        /// </summary>
        public void Load()
        {
            if (m_workspace != null)
            {
                var cctvKeyboardOptionsExtension = m_workspace.Options.Get<CctvKeyboardOptionsExtension>();
                if (cctvKeyboardOptionsExtension != null)
                {
                    foreach (var keyboardProtocol in m_keyboardProtocols)
                    {
                        // Protocols are matched by Identifier against the saved selection. If none
                        // matches, SelectedKeyboardProtocol keeps its current value, which is null
                        // after Cancel.
                        if (keyboardProtocol.Identifier == cctvKeyboardOptionsExtension.SelectedKeyboard)
                        {
                            SelectedKeyboardProtocol = keyboardProtocol;
                            SelectedKeyboardProtocol.ReloadSettingsView();
                            break;
                        }
                    }
                    // AutoConnect is restored even when no saved protocol was found.
                    AutoConnect = cctvKeyboardOptionsExtension.AutoConnect;
                }
            }
        }

        /// <summary>
        /// Save options to workspace.
        /// </summary>
        public void Save()
        {
            if (m_workspace != null)
            {
                var cctvKeyboardOptionsExtension = m_workspace.Options.Get<CctvKeyboardOptionsExtension>();
                if (cctvKeyboardOptionsExtension != null)
                {
                    // With no protocol selected, the stored selection and settings are kept as
                    // they were. Only AutoConnect is written.
                    if (SelectedKeyboardProtocol != null)
                    {
                        cctvKeyboardOptionsExtension.SelectedKeyboard = SelectedKeyboardProtocol.Identifier;
                        var configuration = SelectedKeyboardProtocol.GetSettings();
                        // A null configuration leaves any earlier stored entry for this protocol
                        // in place. Otherwise the entry is replaced or added.
                        if (configuration != null)
                        {
                            if (cctvKeyboardOptionsExtension.Settings.ContainsKey(SelectedKeyboardProtocol.Identifier))
                            {
                                cctvKeyboardOptionsExtension.Settings[SelectedKeyboardProtocol.Identifier] = configuration;
                            }
                            else
                            {
                                cctvKeyboardOptionsExtension.Settings.Add(SelectedKeyboardProtocol.Identifier, configuration);
                            }
                        }
                        // Assigning null and then the same dictionary gives the setter a value
                        // that differs from its current one each time. Assigning the same
                        // reference straight back would not, so a setter that skips equal values
                        // would never see the edit.
                        var settings = cctvKeyboardOptionsExtension.Settings;
                        cctvKeyboardOptionsExtension.Settings = null;
                        cctvKeyboardOptionsExtension.Settings = settings;
                    }
                    cctvKeyboardOptionsExtension.AutoConnect = AutoConnect;
                    // If autoconnect is set, we should restart the connection.
                    if (AutoConnect || IsConnected)
                    {
                        DisconnectKeyboard();
                        ConnecKeyboard();
                    }
                }
            }
        }

        /// <summary>
        /// Connect the keyboard.
        /// </summary>
        private void ConnecKeyboard()
        {
            if (m_workspace != null)
            {
                var keyboardService = m_workspace.Services.Get<ICctvKeyboardService>();
                // Without a service or a selected protocol the click does nothing.
                if (keyboardService != null && SelectedKeyboardProtocol != null)
                {
                    SelectedKeyboardProtocol.GetSettings();
                    keyboardService.ConnectKeyboard(SelectedKeyboardProtocol.Identifier);
                }
            }
        }

        /// <summary>
        /// Disconnect the keyboard.
        /// </summary>
        private void DisconnectKeyboard()
        {
            if (m_workspace != null)
            {
                var keyboardService = m_workspace.Services.Get<ICctvKeyboardService>();
                if (keyboardService != null)
                {
                    keyboardService.DisconnectKeyboard();
                }
            }
        }

        /// <summary>
        /// Validate values of the custom options control or validation errors occurred.
        /// </summary>
        /// <returns>True if validation was successful, false otherwise.</returns>
        public bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Subscribes to Module events.
        /// </summary>
        private void SubscribeModule()
        {
            if (m_workspace != null)
            {
                m_workspace.Modules.Loaded += OnWorkspaceModulesLoaded;
            }
        }

        /// <summary>
        /// Subscribes to Proxy events.
        /// </summary>
        void SubscribeProxy()
        {
            m_workspace.Proxy.LoggedOff += OnProxyLoggedOff;
        }

        /// <summary>
        /// Unsubscribes to proxy.
        /// </summary>
        void UnsubscribeProxy()
        {
            m_workspace.Proxy.LoggedOff -= OnProxyLoggedOff;
        }

        void UnsubscribeAllSettingsView()
        {
            foreach (var keyboardProtocol in m_keyboardProtocols)
            {
                if (keyboardProtocol.SettingsView != null)
                {
                    keyboardProtocol.SettingsView.Modified -= new System.EventHandler<EventArgs>(OnSelectedKeyboardProtocolConfigurationViewChanged);
                }
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the resource used by this module.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeAllSettingsView();
            // UnsubscribeProxy dereferences m_workspace without a check. It must run before the
            // field is cleared, and only after Initialize.
            UnsubscribeProxy();
            if (m_workspace != null)
            {
                // This removal is harmless if the page never subscribed because the modules were
                // already loaded.
                m_workspace.Modules.Loaded -= OnWorkspaceModulesLoaded;
                m_workspace = null;
            }
        }

        #endregion
    }
}

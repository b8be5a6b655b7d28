/*
 * Backs the hardware tab of a video unit's configuration page. It copies the unit's network, port,
 * host name, login and secure-communication settings into dependency properties for the view, and
 * writes them back when saved. OnEntityGuidChanged keeps the unit object in m_boVideoUnit and
 * fetches the extension's unit-specific configuration through UpdateSpecificControl. RefreshData
 * then loads the capability flags and values, and SaveState copies the edited values back onto the
 * same object. Value properties registered with OnPropertyValueChanged, the password setter and
 * the extension control's Modified event all call FireConfigurationChanged; the capability and
 * display flags do not.
 */
namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
   using System;
   using System.Net;
   using System.Net.Sockets;
   using System.Security;
   using System.Windows;
   using System.Windows.Media;

   using Lantedor.Sentinel.Resources;
   using Lantedor.Sentinel.Common.Enumerations;
   using Lantedor.Platform;
   using Lantedor.Platform.Object;
   using Lantedor.Platform.Windows.Controls.Configurations;
   using Lantedor.Synergis.Common.Enumerations;
   using Lantedor.Synergis.Windows.Data.Configurations;
   using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
   using Lantedor.Synergis.Common.Interfaces.Services;
   using Lantedor.Synergis.Common.Interfaces.Unit;
   using Lantedor.Sentinel.Common.Config.Enumerations;

   /// <summary>This class implements the presenter of the hardware configuration page of a video unit.</summary>
   [EntityConfigurationSubPage(new[] { EntityType.VideoUnit })]
   public sealed class VideoUnitPropertyPagePresenter : ConfigurationSubPagePresenter
   {
      #region IP note 4.5.7
      #region CommandPort
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty CommandPortProperty =
         DependencyProperty.Register(
            "CommandPort",
            typeof(int),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(6677, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public Int32 CommandPort
      {
         // Holds 6677 until RefreshData loads the unit's port. Because the property is registered
         // with OnPropertyValueChanged, WPF calls that handler only when the stored value actually
         // differs, so setting the same port again does not call FireConfigurationChanged.
         get => (Int32)GetValue(CommandPortProperty);
         set => SetValue(CommandPortProperty, value);
      }
      #endregion

      #region DiscoveryPort
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty DiscoveryPortProperty =
         DependencyProperty.Register(
            "DiscoveryPort",
            typeof(int),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(1800, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public Int32 DiscoveryPort
      {
         // Holds 1800 until RefreshData copies m_boVideoUnit.DiscoveryPort; SaveState writes it
         // back whether or not IsDiscoveryPortSupported or IsChangeDiscoveryPortSupported is set.
         get => (Int32)GetValue(DiscoveryPortProperty);
         set => SetValue(DiscoveryPortProperty, value);
      }
      #endregion

      #region Gateway
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty GatewayProperty =
         DependencyProperty.Register("Gateway",
            typeof(IPAddress),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(IPAddress.Any, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public IPAddress Gateway
      {
         // Starts as IPAddress.Any and is replaced by m_boVideoUnit.Gateway on refresh; it is
         // saved unchanged regardless of DisplayGateway.
         get => (IPAddress)GetValue(GatewayProperty);
         set => SetValue(GatewayProperty, value);
      }

      #endregion

      #region DisplayGateway
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty DisplayGatewayProperty =
         DependencyProperty.Register("DisplayGateway", typeof(bool), typeof(VideoUnitPropertyPagePresenter), new UIPropertyMetadata(true));

      /// <summary>Provides direct access to the actual property.</summary>
      public bool DisplayGateway
      {
         // Registered without a change callback, so toggling it only affects what the view shows
         // and never calls FireConfigurationChanged; RefreshData sets it from the VuCapGateway
         // capability bit.
         get => (bool)GetValue(DisplayGatewayProperty);
         set => SetValue(DisplayGatewayProperty, value);
      }
      #endregion

      #region IsChangeDiscoveryPortSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsChangeDiscoveryPortSupportedProperty =
         DependencyProperty.Register(
            "IsChangeDiscoveryPortSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(true));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsChangeDiscoveryPortSupported
      {
         // Capability flag with no change callback; RefreshData derives it from
         // VuCapChangeDiscoveryPort each time the unit is reloaded.
         get => (Boolean)GetValue(IsChangeDiscoveryPortSupportedProperty);
         set => SetValue(IsChangeDiscoveryPortSupportedProperty, value);
      }
      #endregion

      #region IsCommandPortChangeSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsCommandPortChangeSupportedProperty =
         DependencyProperty.Register(
            "IsCommandPortChangeSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(true));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsCommandPortChangeSupported
      {
         // Mirrors the VuCapChangeCommandPort bit and, like the other capability flags, defaults
         // to a value that RefreshData always overwrites once a unit is loaded.
         get => (Boolean)GetValue(IsCommandPortChangeSupportedProperty);
         set => SetValue(IsCommandPortChangeSupportedProperty, value);
      }
      #endregion

      #region IsCommandPortSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsCommandPortSupportedProperty =
         DependencyProperty.Register(
            "IsCommandPortSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsCommandPortSupported
      {
         // Defaults to false, so the command port is reported as unsupported until RefreshData
         // finds VuCapCommandPort in the unit's capabilities.
         get => (Boolean)GetValue(IsCommandPortSupportedProperty);
         set => SetValue(IsCommandPortSupportedProperty, value);
      }
      #endregion

      #region IsDhcpSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsDHCPSupportedProperty =
         DependencyProperty.Register(
            "IsDhcpSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(true));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsDhcpSupported
      {
         // The backing field is named IsDHCPSupportedProperty while the registered name is
         // "IsDhcpSupported"; bindings resolve through the registered name. RefreshData only sets
         // true when both the DHCP bit and IP change support are present.
         get => (Boolean)GetValue(IsDHCPSupportedProperty);
         set => SetValue(IsDHCPSupportedProperty, value);
      }
      #endregion

      #region IsDiscoveryPortSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsDiscoveryPortSupportedProperty =
         DependencyProperty.Register(
            "IsDiscoveryPortSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsDiscoveryPortSupported
      {
         // Set from the VuCapDiscoveryPort bit on every refresh.
         get => (Boolean)GetValue(IsDiscoveryPortSupportedProperty);
         set => SetValue(IsDiscoveryPortSupportedProperty, value);
      }
      #endregion

      #region IsIpChangeSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsIpChangeSupportedProperty =
         DependencyProperty.Register(
            "IsIpChangeSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(true));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsIpChangeSupported
      {
         // RefreshData sets this first among the capability flags because IsDhcpSupported is
         // computed from it.
         get => (Boolean)GetValue(IsIpChangeSupportedProperty);
         set => SetValue(IsIpChangeSupportedProperty, value);
      }
      #endregion

      #region IsIpSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsIpSupportedProperty =
         DependencyProperty.Register(
            "IsIpSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsIpSupported
      {
         // Registered with a default of false and never assigned by this class, so it keeps that
         // value unless something outside the presenter sets it.
         get => (Boolean)GetValue(IsIpSupportedProperty);
         set => SetValue(IsIpSupportedProperty, value);
      }
      #endregion

      #region NeedRebootOnIpSettingsChange
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty NeedRebootOnIpSettingsChangeProperty =
         DependencyProperty.Register("NeedRebootOnIpSettingsChange",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean NeedRebootOnIpSettingsChange
      {
         // Filled from the unit's extension through GetNeedRebootOnIpSettingsChange, which gives
         // false when no service or extension is found.
         get => (Boolean)GetValue(NeedRebootOnIpSettingsChangeProperty);
         set => SetValue(NeedRebootOnIpSettingsChangeProperty, value);
      }

      #endregion

      #region NeedRebootOnCommandPortSettingsChange
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty NeedRebootOnCommandPortSettingsChangeProperty =
         DependencyProperty.Register("NeedRebootOnCommandPortSettingsChange",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean NeedRebootOnCommandPortSettingsChange
      {
         // Filled through GetNeedRebootOnCommandPortSettingsChange, which also gives false when
         // the extension cannot be resolved.
         get => (Boolean)GetValue(NeedRebootOnCommandPortSettingsChangeProperty);
         set => SetValue(NeedRebootOnCommandPortSettingsChangeProperty, value);
      }

      #endregion

      #region IsLoginSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsLoginSupportedProperty =
         DependencyProperty.Register(
            "IsLoginSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsLoginSupported
      {
         // Computed as IsUsernameSupported OR IsPasswordSupported; it gates whether RefreshData
         // loads and SaveState writes the password and UseDefaultLogin.
         get => (Boolean)GetValue(IsLoginSupportedProperty);
         set => SetValue(IsLoginSupportedProperty, value);
      }
      #endregion

      #region LocalIp
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty LocalIpProperty =
         DependencyProperty.Register("LocalIp",
            typeof(IPAddress),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(IPAddress.Any, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public IPAddress LocalIp
      {
         // Defaults to IPAddress.Any, but RefreshData can leave it null when the unit's address
         // string does not parse; SaveState then keeps the unit's existing address text.
         get => (IPAddress)GetValue(LocalIpProperty);
         set => SetValue(LocalIpProperty, value);
      }
      #endregion

      #region ServerResponseTime
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty ServerResponseTimeProperty =
         DependencyProperty.Register(
            "ServerResponseTime",
            typeof(int),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(100, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public Int32 ServerResponseTime
      {
         // Defaults to 100 and raises configuration changes, but RefreshData and SaveState never
         // read or write it.
         get => (Int32)GetValue(ServerResponseTimeProperty);
         set => SetValue(ServerResponseTimeProperty, value);
      }
      #endregion

      #region SubnetMask
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty SubnetMaskProperty =
         DependencyProperty.Register(
            "SubnetMask",
            typeof(IPAddress),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(IPAddress.Any, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public IPAddress SubnetMask
      {
         // For IPv6 units, the last byte of this mask carries the prefix length rather than a real
         // mask (see RefreshData and SaveState).
         get => (IPAddress)GetValue(SubnetMaskProperty);
         set => SetValue(SubnetMaskProperty, value);
      }
      #endregion

      #region DisplaySubnetMask
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty DisplaySubnetMaskProperty =
         DependencyProperty.Register("DisplaySubnetMask", typeof(bool), typeof(VideoUnitPropertyPagePresenter), new UIPropertyMetadata(true));

      /// <summary>Provides direct access to the actual property.</summary>
      public bool DisplaySubnetMask
      {
         // Display-only flag set from VuCapSubnetMask; it has no change callback.
         get => (Boolean)GetValue(DisplaySubnetMaskProperty);
         set => SetValue(DisplaySubnetMaskProperty, value);
      }
      #endregion

      #region IsUsernameSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsUsernameSupportedProperty =
         DependencyProperty.Register(
            "IsUsernameSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(true));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsUsernameSupported
      {
         // Defaults to true, matching GetIsUsernameSupported's fallback when the extension is
         // unknown.
         get => (Boolean)GetValue(IsUsernameSupportedProperty);
         set => SetValue(IsUsernameSupportedProperty, value);
      }
      #endregion

      #region IsPasswordSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsPasswordSupportedProperty =
         DependencyProperty.Register(
            "IsPasswordSupported",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(true));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsPasswordSupported
      {
         // Defaults to true, matching GetIsPasswordSupported's fallback.
         get => (Boolean)GetValue(IsPasswordSupportedProperty);
         set => SetValue(IsPasswordSupportedProperty, value);
      }
      #endregion

      #region IsLinkedDeviceIdSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsLinkedDeviceIdSupportedProperty =
         DependencyProperty.Register(
            "IsLinkedDeviceIdSupported",
            typeof(Boolean),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(false));
      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean IsLinkedDeviceIdSupported
      {
         // Registered with a default of false and not assigned anywhere in this class.
         get => (Boolean)GetValue(IsLinkedDeviceIdSupportedProperty);
         set => SetValue(IsLinkedDeviceIdSupportedProperty, value);
      }
      #endregion

      #region NeedRebootOnPasswordChange
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty NeedRebootOnPasswordChangeProperty =
         DependencyProperty.Register(
            "NeedRebootOnPasswordChange",
            typeof(Boolean),
            typeof(VideoUnitPropertyPagePresenter),
            new UIPropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public Boolean NeedRebootOnPasswordChange
      {
         // Resolved through GetNeedRebootOnPasswordChange, whose fallback is true, unlike the IP
         // and command port reboot flags whose fallback is false.
         get => (Boolean)GetValue(NeedRebootOnPasswordChangeProperty);
         set => SetValue(NeedRebootOnPasswordChangeProperty, value);
      }
      #endregion
      #endregion IP

      #region 4.5.9 enhancements

      #region DisplayHostName
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty DisplayHostNameProperty =
         DependencyProperty.Register("DisplayHostName", typeof(bool), typeof(VideoUnitPropertyPagePresenter), new PropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public bool DisplayHostName
      {
         // Set from VuCapHostnameVisible; no change callback, so it only drives visibility.
         get => (bool)GetValue(DisplayHostNameProperty);
         set => SetValue(DisplayHostNameProperty, value);
      }
      #endregion

      #region ChangeHostnameSupported
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty ChangeHostnameSupportedProperty =
         DependencyProperty.Register("ChangeHostnameSupported", typeof(bool), typeof(VideoUnitPropertyPagePresenter), new PropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public bool ChangeHostnameSupported
      {
         // Set from VuCapHostnameChangeSupported on refresh; HostName itself is saved regardless
         // of this flag.
         get => (bool)GetValue(ChangeHostnameSupportedProperty);
         set => SetValue(ChangeHostnameSupportedProperty, value);
      }
      #endregion

      #region HostName
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty HostNameProperty =
         DependencyProperty.Register("HostName", typeof(string), typeof(VideoUnitPropertyPagePresenter), new PropertyMetadata(string.Empty, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public string HostName
      {
         // Starts empty and is copied from and to m_boVideoUnit.HostName; changes call
         // FireConfigurationChanged.
         get { return (string)GetValue(HostNameProperty); }
         set { SetValue(HostNameProperty, value); }
      }
      #endregion
      #endregion 4.5.9

      #region 4.7 enhancements

      #region UnitSpecificConfiguration
      /// <summary>The property key for the read-only UnitSpecificConfiguration property</summary>
      public static readonly DependencyPropertyKey UnitSpecificConfigurationPropertyKey =
            DependencyProperty.RegisterReadOnly("UnitSpecificConfiguration", typeof(IUnitSpecificConfiguration), typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(null));

      /// <summary>Returns the unit specific configuration.</summary>
      public IUnitSpecificConfiguration UnitSpecificConfiguration
      {
         // Read-only to outside code: only this class can set it, through the private setter and
         // the registration key. It holds the extension's configuration object chosen by
         // UpdateSpecificControl, or null when no video unit extension was found.
         get { return (IUnitSpecificConfiguration)GetValue(UnitSpecificConfigurationPropertyKey.DependencyProperty); }
         private set { SetValue(UnitSpecificConfigurationPropertyKey, value); }
      }
      #endregion

      #region UseDefaultLogin
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty UseDefaultLoginProperty =
         DependencyProperty.Register(
            "UseDefaultLogin",
            typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(false, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public bool UseDefaultLogin
      {
         // Only loaded and saved when IsLoginSupported is true; otherwise the unit's
         // UseDefaultCredentials is left untouched by SaveState.
         get { return (bool)GetValue(UseDefaultLoginProperty); }
         set { SetValue(UseDefaultLoginProperty, value); }
      }
      #endregion

      #region UseDhcp
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty UseDhcpProperty =
         DependencyProperty.Register("UseDhcp", typeof(bool), typeof(VideoUnitPropertyPagePresenter), new PropertyMetadata(false, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public bool UseDhcp
      {
         // Loaded from m_boVideoUnit.Dhcp and saved back as-is, independently of IsDhcpSupported.
         get { return (bool)GetValue(UseDhcpProperty); }
         set { SetValue(UseDhcpProperty, value); }
      }
      #endregion

      #region Username
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty UsernameProperty =
         DependencyProperty.Register("Username", typeof(string), typeof(VideoUnitPropertyPagePresenter), new PropertyMetadata(string.Empty, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public string Username
      {
         // Copied from and saved to m_boVideoUnit.Username on every refresh and save, even when
         // IsUsernameSupported is false.
         get { return (string)GetValue(UsernameProperty); }
         set { SetValue(UsernameProperty, value); }
      }
      #endregion

      #region SupportsSecureCommunications
      /// <summary>The property key for the read-only SupportsSecureCommunications property</summary>
      public static readonly DependencyPropertyKey SupportsSecureCommunicationsPropertyKey =
               DependencyProperty.RegisterReadOnly("SupportsSecureCommunications", typeof(bool), typeof(VideoUnitPropertyPagePresenter), new PropertyMetadata(false));

      /// <summary>Provides direct access to the actual property.</summary>
      public bool SupportsSecureCommunications
      {
         // Read-only outside this class; it mirrors m_boVideoUnit.SupportsSSL and limits
         // UseSecureCommunications during refresh.
         get { return (bool)GetValue(SupportsSecureCommunicationsPropertyKey.DependencyProperty); }
         private set { SetValue(SupportsSecureCommunicationsPropertyKey, value); }
      }
      #endregion

      #region UseSecureCommunications
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty UseSecureCommunicationsProperty =
         DependencyProperty.Register(
            "UseSecureCommunications", typeof(bool),
            typeof(VideoUnitPropertyPagePresenter),
            new UIPropertyMetadata(false, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public bool UseSecureCommunications
      {
         // RefreshData only sets this true when the unit both supports SSL and has
         // SecureConnection set, so an unsupported unit always loads as false.
         get { return (bool)GetValue(UseSecureCommunicationsProperty); }
         set { SetValue(UseSecureCommunicationsProperty, value); }
      }
      #endregion

      #region SecureCommandPort
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty SecureCommandPortProperty =
         DependencyProperty.Register(
            "SecureCommandPort", typeof(int),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(443, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public int SecureCommandPort
      {
         // Defaults to 443 and round-trips m_boVideoUnit.SecureCommandPort; it has a change
         // callback like the other editable ports.
         get { return (int)GetValue(SecureCommandPortProperty); }
         set { SetValue(SecureCommandPortProperty, value); }
      }
      #endregion

      #region IsIPv4
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty IsIPv4Property =
         DependencyProperty.Register(
            "IsIPv4",
            typeof(bool), typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(true));

      /// <summary>Provides direct access to the actual property.</summary>
      public bool IsIPv4
      {
         // No change callback, so toggling it alone does not call FireConfigurationChanged; it
         // selects which of SubnetMask or PrefixLength SaveState writes.
         get { return (bool)GetValue(IsIPv4Property); }
         set { SetValue(IsIPv4Property, value); }
      }
      #endregion

      #region PrefixLength
      /// <summary>Provides direct access to the actual control.</summary>
      public static readonly DependencyProperty PrefixLengthProperty =
         DependencyProperty.Register(
           "PrefixLength", typeof(int),
            typeof(VideoUnitPropertyPagePresenter),
            new PropertyMetadata(64, OnPropertyValueChanged));

      /// <summary>Provides direct access to the actual property.</summary>
      public int PrefixLength
      {
         // Defaults to 64 and is only written to the unit for non-IPv4 addresses, encoded as the
         // last byte of a 0.0.0.x mask; the parse that builds that mask throws for values above
         // 255.
         get { return (int)GetValue(PrefixLengthProperty); }
         set { SetValue(PrefixLengthProperty, value); }
      }
      #endregion


      #endregion

      #region Fields
      // The entity being edited, cast from Entity; it is null when the entity is not a video unit,
      // which makes RefreshData and the change handlers return early.
      IBOVideoUnit m_boVideoUnit;
      // Holds the password between the view and the unit; it is set through AuthenticationPassword
      // so every assignment also calls FireConfigurationChanged.
      SecureString m_password;
      #endregion

      #region Constructor
      /// <summary>Initializes a new instance of the VideoUnitPropertyPagePresenter.</summary>
      public VideoUnitPropertyPagePresenter()
      {
         // The tab title is taken from the localized string table rather than from a literal.
         Name = TLanguage.GetString(TID.Hardware);
      }
      #endregion

      #region IDisposable
      /// <inheritdoc/>
      protected override void Dispose(bool disposing)
      {
         // Only on explicit disposal: the handler is detached from the extension configuration's
         // Modified event before the reference is dropped, so that object no longer calls back
         // into this presenter.
         if (disposing && UnitSpecificConfiguration != null)
         {
            UnsubscribeUnitConfiguration(UnitSpecificConfiguration);
            UnitSpecificConfiguration = null;
         }

         // Base disposal runs last, after this class has released its own subscription.
         base.Dispose(disposing);
      }
      #endregion

      #region Methods

      /// <summary>Occurs whenever a property path value changes.</summary>
      private static void OnPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         // The handler is static and shared by all registered properties, so it casts the sender
         // back to the presenter; any other DependencyObject is ignored.
         var ctrl = d as VideoUnitPropertyPagePresenter;
         ctrl?.FireConfigurationChanged();
      }

      /// <summary>Override to customize behavior when shown.</summary>
      protected override void OnEntityGuidChanged()
      {
         base.OnEntityGuidChanged();

         // The as-cast yields null for non-video-unit entities, in which case
         // UpdateSpecificControl below clears the unit-specific configuration.
         m_boVideoUnit = Entity as IBOVideoUnit;

         // Runs after the base handler so that Entity already refers to the new entity when the
         // extension configuration is chosen.
         UpdateSpecificControl();
      }

      private void OnExtensionConfigurationControlModified(object sender, EventArgs e)
      {
         // Modifications reported by the extension control are ignored while no video unit is
         // loaded.
         if (m_boVideoUnit == null)
            return;

         FireConfigurationChanged();
      }

      private void OnUnitConfigurationChanged()
      {
         // Needs both a loaded unit and an extension configuration; otherwise there is nothing to
         // push.
         if (m_boVideoUnit == null || UnitSpecificConfiguration == null)
            return;

         // Order matters: the unit id is assigned and Initialize is called with the workspace
         // before the capabilities XML, and the capabilities XML is set before the configuration
         // XML.
         UnitSpecificConfiguration.UnitGuid = m_boVideoUnit.EntityGuid;
         UnitSpecificConfiguration.Initialize(Workspace);
         UnitSpecificConfiguration.SpecificCapabilitiesXml = m_boVideoUnit.XmlCapabilities;
         UnitSpecificConfiguration.SpecificXml = m_boVideoUnit.XmlConfig;
      }

      /// <summary>Creates the view to use for this presenter.</summary>
      /// <returns>Returns the view to use for this presenter.</returns>
      public override IConfigurationSubPageView CreateView()
      {
         // Each call builds a new VideoUnitPropertyPage; RefreshData later casts SpecificPage back
         // to this type to reset the password box.
         return new VideoUnitPropertyPage();
      }

      /// <summary>Action to do when refreshing data.</summary>
      public override void RefreshData()
      {
         try
         {
            // With no unit loaded this returns early, but the finally block still runs and sets
            // State to Normal unless it was already Faulted.
            if (m_boVideoUnit == null)
               return;

            // The page is marked Loading while the values below are copied; the finally block
            // moves it to Normal or leaves it Faulted.
            State = ModelState.Loading;

            // Each capability bit below is read independently with HasFlag; for example a unit
            // with VuCapDhcp but without VuCapIpChange ends with IsDhcpSupported false.
            VideoUnitCapabilities bits = m_boVideoUnit.VideoUnitCapabilities;

            IsIpChangeSupported = bits.HasFlag(VideoUnitCapabilities.VuCapIpChange);
            IsDhcpSupported = bits.HasFlag(VideoUnitCapabilities.VuCapDhcp) && IsIpChangeSupported;
            IsCommandPortSupported = bits.HasFlag(VideoUnitCapabilities.VuCapCommandPort);
            IsCommandPortChangeSupported = bits.HasFlag(VideoUnitCapabilities.VuCapChangeCommandPort);
            IsDiscoveryPortSupported = bits.HasFlag(VideoUnitCapabilities.VuCapDiscoveryPort);
            IsChangeDiscoveryPortSupported = bits.HasFlag(VideoUnitCapabilities.VuCapChangeDiscoveryPort);
            DisplayGateway = bits.HasFlag(VideoUnitCapabilities.VuCapGateway);
            DisplaySubnetMask = bits.HasFlag(VideoUnitCapabilities.VuCapSubnetMask);
            DisplayHostName = bits.HasFlag(VideoUnitCapabilities.VuCapHostnameVisible);
            ChangeHostnameSupported = bits.HasFlag(VideoUnitCapabilities.VuCapHostnameChangeSupported);

            // Assignments to properties registered with OnPropertyValueChanged, such as these,
            // call FireConfigurationChanged whenever the loaded value differs from the current
            // one.
            Username = m_boVideoUnit.Username;

            DiscoveryPort = m_boVideoUnit.DiscoveryPort;
            CommandPort = m_boVideoUnit.CommandPort;
            SubnetMask = m_boVideoUnit.SubnetMask;
            Gateway = m_boVideoUnit.Gateway;
            HostName = m_boVideoUnit.HostName;

            // On a parse failure the out variable is null, so LocalIp becomes null rather than
            // keeping its previous value.
            IPAddress.TryParse(m_boVideoUnit.IPAddress, out var address);
            LocalIp = address;

            UseDhcp = m_boVideoUnit.Dhcp;

            // Both login checks ask the unit's extension with its capabilities XML; each falls
            // back to true when the service or extension is missing.
            IsUsernameSupported = GetIsUsernameSupported(m_boVideoUnit.ExtensionId, m_boVideoUnit.XmlCapabilities);
            IsPasswordSupported = GetIsPasswordSupported(m_boVideoUnit.ExtensionId, m_boVideoUnit.XmlCapabilities);
            NeedRebootOnPasswordChange = GetNeedRebootOnPasswordChange(m_boVideoUnit.ExtensionId);
            // Either capability is enough to show login fields; e.g. username false and password
            // true still gives IsLoginSupported true.
            IsLoginSupported = IsUsernameSupported || IsPasswordSupported;

            // These reboot flags come from the extension, not from the capability bits read above.
            NeedRebootOnIpSettingsChange = GetNeedRebootOnIpSettingsChange(m_boVideoUnit.ExtensionId);
            NeedRebootOnCommandPortSettingsChange = GetNeedRebootOnCommandPortSettingsChange(m_boVideoUnit.ExtensionId);

            SupportsSecureCommunications = m_boVideoUnit.SupportsSSL;
            // SupportsSecureCommunications is set first because this line reads it.
            UseSecureCommunications = SupportsSecureCommunications && m_boVideoUnit.SecureConnection;
            SecureCommandPort = m_boVideoUnit.SecureCommandPort;

            // A null LocalIp (unparsed address) counts as IPv4, so SaveState then writes
            // SubnetMask as-is.
            IsIPv4 = LocalIp == null || LocalIp.AddressFamily.Equals(AddressFamily.InterNetwork);

            if (SubnetMask.GetAddressBytes().Length >= 3)
            {
               PrefixLength = SubnetMask.GetAddressBytes()[3];
            }

            // Password and default-credential settings are only loaded when the unit accepts a
            // username or password.
            if (IsLoginSupported)
            {
               UseDefaultLogin = m_boVideoUnit.UseDefaultCredentials;
               // Assigning the password also calls FireConfigurationChanged through the setter.
               // The following cast and reset of the view's password box run inside the try, so
               // any exception there is logged and leaves State Faulted.
               AuthenticationPassword = m_boVideoUnit.Password;
               ((VideoUnitPropertyPage)SpecificPage).ResetPasswordBox(AuthenticationPassword);
            }

            // A refresh copies the unit's id and XML again but does not repeat Initialize, which
            // OnUnitConfigurationChanged already called when the configuration was attached.
            if (UnitSpecificConfiguration != null)
            {
               UnitSpecificConfiguration.UnitGuid = m_boVideoUnit.EntityGuid;
               UnitSpecificConfiguration.SpecificCapabilitiesXml = m_boVideoUnit.XmlCapabilities;
               UnitSpecificConfiguration.SpecificXml = m_boVideoUnit.XmlConfig;
            }
         }
         catch (Exception e)
         {
            // Any exception during loading is logged as a warning instead of propagating; the page
            // is then left in the Faulted state.
            Logger.TraceWarning(e);
            State = ModelState.Faulted;
         }
         finally
         {
            // Leaves Faulted in place so a failed load stays visible; every other outcome,
            // including the early return, ends in Normal.
            if (State != ModelState.Faulted)
               State = ModelState.Normal;
         }
      }

      /// <summary>Resets the state of the presenter.</summary>
      protected override bool ResetState(bool removeFromCache)
      {
         // Base reset runs first, then the page reloads everything from the unit so the displayed
         // values match the entity again.
         bool returnValue = base.ResetState(removeFromCache);

         RefreshData();

         return returnValue;
      }

      /// <summary>Saves the changes to the specific entity.</summary>
      protected override bool SaveState(bool beforeUnloading)
      {
         // Every editable value is copied back on each save, whether or not the matching
         // capability flag allowed editing it; m_boVideoUnit is used without a null check here.
         m_boVideoUnit.Username = Username;
         m_boVideoUnit.DiscoveryPort = DiscoveryPort;
         m_boVideoUnit.CommandPort = CommandPort;
         m_boVideoUnit.SubnetMask = IsIPv4 ? SubnetMask : IPAddress.Parse($"0.0.0.{PrefixLength}");
         m_boVideoUnit.Gateway = Gateway;
         // When LocalIp is null (an unparsed address) the unit's existing address string is
         // written back unchanged.
         m_boVideoUnit.IPAddress = LocalIp?.ToString() ?? m_boVideoUnit.IPAddress;
         m_boVideoUnit.Dhcp = UseDhcp;
         m_boVideoUnit.SecureConnection = UseSecureCommunications;
         m_boVideoUnit.SecureCommandPort = SecureCommandPort;
         m_boVideoUnit.HostName = HostName;

         // The extension's edited XML replaces the unit's configuration XML only when an extension
         // configuration is attached.
         if (UnitSpecificConfiguration != null)
         {
            m_boVideoUnit.XmlConfig = UnitSpecificConfiguration.SpecificXml;
         }

         // Password and default-credential settings are only written when login is supported, so
         // units without login keep their stored values.
         if (IsLoginSupported)
         {
            m_boVideoUnit.Password = AuthenticationPassword;
            m_boVideoUnit.UseDefaultCredentials = UseDefaultLogin;
         }

         // The base save runs after the unit object has been updated, and its result is returned.
         return base.SaveState(beforeUnloading);
      }

      // Null is accepted so callers can pass UnitSpecificConfiguration without checking it first.
      private void SubscribeUnitConfiguration(IUnitExtensionConfiguration extCtl)
      {
         if (extCtl != null)
         {
            extCtl.Modified += OnExtensionConfigurationControlModified;
         }
      }

      // Null-tolerant counterpart used before replacing or disposing the configuration.
      private void UnsubscribeUnitConfiguration(IUnitExtensionConfiguration extCtl)
      {
         if (extCtl != null)
         {
            extCtl.Modified -= OnExtensionConfigurationControlModified;
         }
      }

       // Resolves the extension configuration for the current unit, falling back to null when
       // there is no unit, no unit extension service, or the extension is not a video unit
       // extension.
       private void UpdateSpecificControl()
      {
         IUnitSpecificConfiguration specificConfiguration = null;

         if (m_boVideoUnit != null)
         {
            IUnitExtensionService unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();
            if (unitExtensionService != null)
            {
               var videoUnitExtension = unitExtensionService.GetExtension(m_boVideoUnit.ExtensionId) as IVideoUnitExtension;
               if (videoUnitExtension != null)
               {
                  specificConfiguration = videoUnitExtension.UnitSpecificConfiguration;
               }
            }
         }

         // The handler is detached from the old configuration before the property is replaced, so
         // a configuration no longer in use stops calling OnExtensionConfigurationControlModified.
         UnsubscribeUnitConfiguration(UnitSpecificConfiguration);
         UnitSpecificConfiguration = specificConfiguration;
         // The new configuration receives the unit's id and XML before it is subscribed, so
         // Modified raised during that setup is not handled here.
         OnUnitConfigurationChanged();
         SubscribeUnitConfiguration(UnitSpecificConfiguration);
      }

      // Asks the unit's extension whether it uses a username for these capabilities; returns true
      // when the service or extension cannot be found.
      private bool GetIsUsernameSupported(Guid extensionId, string unitXmlCaps)
      {
         var returnValue = true;

         IUnitExtensionService unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();
         if (unitExtensionService != null)
         {
            var videoUnitExtension = unitExtensionService.GetExtension(extensionId) as IVideoUnitExtension;
            if (videoUnitExtension != null)
            {
               returnValue = videoUnitExtension.IsUsernameSupported(unitXmlCaps);
            }
         }

         return returnValue;
      }

      // Same lookup as GetIsUsernameSupported, but asks about the password; the fallback is also
      // true.
      private bool GetIsPasswordSupported(Guid extensionId, string unitXmlCaps)
      {
         var returnValue = true;

         IUnitExtensionService unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();
         if (unitExtensionService != null)
         {
            var videoUnitExtension = unitExtensionService.GetExtension(extensionId) as IVideoUnitExtension;
            if (videoUnitExtension != null)
            {
               returnValue = videoUnitExtension.IsPasswordSupported(unitXmlCaps);
            }
         }

         return returnValue;
      }

      // Looks up the extension's password-reboot flag; the fallback is true when the extension
      // cannot be resolved.
      private bool GetNeedRebootOnPasswordChange(Guid extensionId)
      {
         var returnValue = true;

         IUnitExtensionService unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();
         if (unitExtensionService != null)
         {
            var videoUnitExtension = unitExtensionService.GetExtension(extensionId) as IVideoUnitExtension;
            if (videoUnitExtension != null)
            {
               returnValue = videoUnitExtension.NeedRebootOnPasswordChange;
            }
         }

         return returnValue;
      }

      // Looks up the extension's IP-reboot flag; the fallback is false.
      private bool GetNeedRebootOnIpSettingsChange(Guid extensionId)
      {
         var returnValue = false;

         IUnitExtensionService unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();
         if (unitExtensionService != null)
         {
            var videoUnitExtension = unitExtensionService.GetExtension(extensionId) as IVideoUnitExtension;
            if (videoUnitExtension != null)
            {
               returnValue = videoUnitExtension.NeedRebootOnIpSettingsChange;
            }
         }

         return returnValue;
      }

      // Looks up the extension's command-port reboot flag; the fallback is false.
      private bool GetNeedRebootOnCommandPortSettingsChange(Guid extensionId)
      {
         var returnValue = false;

         IUnitExtensionService unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();
         if (unitExtensionService != null)
         {
            var videoUnitExtension = unitExtensionService.GetExtension(extensionId) as IVideoUnitExtension;
            if (videoUnitExtension != null)
            {
               returnValue = videoUnitExtension.NeedRebootOnCommandPortSettingsChange;
            }
         }

         return returnValue;
      }
      #endregion

      #region Internal Methods

      /// <summary>Sets the password to display on the page.</summary>
      internal SecureString AuthenticationPassword
      {
         // Only this class reads the password back, while the setter is internal so the view can
         // pass in edits; each set calls FireConfigurationChanged even if the same instance is
         // assigned again.
         private get { return m_password; }
         set
         {
            m_password = value;
            FireConfigurationChanged();
         }
      }

      #endregion

      #region Overrides
      protected override ValidFlags MonitoredValidFlags => ValidFlags.Session;

      /// <summary>Returns the image shown on the tab.</summary>
      public override ImageSource TabImage => ImageProvider.GetImageSource(Images.SmallImage.VideoUnit);

      /// <summary>Returns a value indicating how important this tab is in the list of tabs to show in configuration.</summary>
      public override int Priority => 100;

      #endregion
   }
}

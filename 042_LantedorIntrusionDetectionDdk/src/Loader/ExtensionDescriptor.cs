using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.IntrusionDetection.Ddk.Attributes;
using Lantedor.IntrusionDetection.Ddk.Controls;
using Lantedor.IntrusionDetection.Ddk.Interfaces;
using Lantedor.IntrusionDetection.Interfaces;

using Lantedor.Sentinel.Resources;

namespace Lantedor.IntrusionDetection.Ddk.Loader
{
    /// <summary>
    /// Describes a Unit driver library.
    /// </summary>
    public class ExtensionDescriptor
    {
        /// <summary>
        /// Stays null when the attribute has no usable icon, because decoding failures are
        /// swallowed in the constructor.
        /// </summary>
        private ImageSource m_icon;
        /// <summary>
        /// Stays null for failed-load descriptors and when no AlarmPanelControl is declared.
        /// UnitConfigurationControl then throws NullReferenceException.
        /// </summary>
        private readonly Lazy<UserControl> m_propertyPageCtl;

        /// <summary>
        /// Gets or sets the unit driver type to use for this unit
        /// </summary>
        public AlarmPanelExtensionAttribute AlarmPanelAttribute { get; private set; }

        /// <summary>
        /// Gets or sets the class to use as the control to configure unit specific information
        /// </summary>
        public Type AlarmPanelControl { get => AlarmPanelAttribute.AlarmPanelControl; set => AlarmPanelAttribute.AlarmPanelControl = value; }

        /// <summary>
        /// Gets or sets the unit driver type
        /// </summary>
        public Type AlarmPanelType => AlarmPanelAttribute.AlarmPanelType;

        /// <summary>
        /// Gets the collection of declared <see cref="CustomEventAttribute"/> attributes decorating the extension.
        /// </summary>
        public ReadOnlyCollection<CustomEventAttribute> CustomEvents { get; private set; }

        /// <summary>
        /// Gets or sets an optional class to use for Discovery
        /// </summary>
        public Type DiscoveryObject { get => AlarmPanelAttribute.DiscoveryObject; set => AlarmPanelAttribute.DiscoveryObject = value; }

        /// <summary>
        /// Gets or the extension control for extra control such as custom actions
        /// </summary>
        public Type ExtensionControl { get => AlarmPanelAttribute.ExtensionControl; set => AlarmPanelAttribute.ExtensionControl = value; }

        /// <summary>
        /// Gets unit driver's guid
        /// </summary>
        public Guid ExtensionId => AlarmPanelAttribute?.ExtensionId ?? default(Guid);

        /// <summary>
        /// Gets the filename (w/ extension) of the unit driver.
        /// </summary>
        public string FileName => new FileInfo(FilePath).Name; 

        /// <summary>
        /// Gets the file path where the unit driver assembly is located
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has discovery capabilities.
        /// </summary>
        public bool HasDiscoveryCapabilities => AlarmPanelAttribute?.HasDiscoveryCapabilities ?? false;

        /// <summary>
        /// Gets the unit driver icon
        /// </summary>
        public ImageSource Icon => m_icon;

        /// <summary>
        /// Gets or sets the class the intrusion panel input control
        /// </summary>
        public Type InputControl { get => AlarmPanelAttribute.InputControl; set => AlarmPanelAttribute.InputControl = value; }

        /// <summary>
        /// Gets or sets the class the intrusion panel intrusion area wizard control
        /// </summary>
        public Type IntrusionAreaWizardControl {  get => AlarmPanelAttribute.IntrusionAreaWizardControl; set => AlarmPanelAttribute.IntrusionAreaWizardControl = value; }

        /// <summary>
        /// Gets a value indicating whether the extension was loaded.
        /// </summary>
        public bool Loaded => LoadingException == null;

        /// <summary>
        /// I problem while loading the extension, there is an exception here. Otherwise, it is null.
        /// </summary>
        public Exception LoadingException { get; private set; }

        /// <summary>
        /// Gets the unit driver's name
        /// </summary>
        public string Name => (AlarmPanelAttribute != null) ? AlarmPanelAttribute.Name : null;

        /// <summary>
        /// Gets or sets the class the intrusion panel output control
        /// </summary>
        public Type OutputControl {  get => AlarmPanelAttribute.OutputControl; set => AlarmPanelAttribute.OutputControl = value; }

        /// <summary>
        /// Gets or sets the unit driver output type
        /// </summary>
        public Type OutputType => AlarmPanelAttribute.OutputType;

        /// <summary>
        /// Gets the settings parser<see cref="ISettingsParser"/> member. Null if the unit driver has no <see cref="ISettingsParser"/> defined.
        /// </summary>
        public ISettingsParser SettingsParser { get; private set; }

        /// <summary>
        /// Gets or sets a type that implement ICustomProperty page
        /// </summary>
        public Type WizardControl { get => AlarmPanelAttribute.WizardControl; set => AlarmPanelAttribute.WizardControl = value; }

        /// <summary>
        /// Gets the unit driver control
        /// </summary>
        public UserControl UnitConfigurationControl => m_propertyPageCtl.Value;
        
        /// <summary>
        /// <see cref="ExtensionDescriptor"/> constructor (Unit driver descriptor)
        /// </summary>
        /// <param name="filePath">File path where the unit driver assembly is located</param>
        /// <param name="alarmPanelExtensionAttribute">Unit driver attribute</param>
        /// <param name="settingsParser">A <see cref="ISettingsParser"/> used to create the <see cref="IIntrusionPanelConnection"/>.</param>
        /// <param name="customEventAttributes">Custom user-defined events that the extension may generate.</param>
        public ExtensionDescriptor(string filePath, AlarmPanelExtensionAttribute alarmPanelExtensionAttribute, ISettingsParser settingsParser, params CustomEventAttribute[] customEventAttributes)
        {
            // For a successful load both the path and the attribute are required; the exception
            // constructor handles failed loads.
            if (filePath == null)
                throw new ArgumentNullException(nameof(filePath), "File path cannot be null.");

            if (alarmPanelExtensionAttribute == null)
                throw new ArgumentNullException(nameof(alarmPanelExtensionAttribute), "Cannot be null.");

            // An icon URI that is missing or broken must not fail the whole descriptor, so any
            // exception here only leaves the icon empty.
            try
            {
                m_icon = new BitmapImage(alarmPanelExtensionAttribute.Icon);
            }
            catch (Exception) { }

            FilePath = filePath;
            AlarmPanelAttribute = alarmPanelExtensionAttribute;
            SettingsParser = settingsParser;

            // Wraps the array passed in rather than a copy, so later changes to that array show
            // through the collection. A null array throws here.
            CustomEvents = new ReadOnlyCollection<CustomEventAttribute>(customEventAttributes);

            // The control is created on first access and cached. It is passed the current culture,
            // so its constructor must take that argument. An instance that is not an
            // IntrusionUnitControl yields null.
            if (AlarmPanelControl != null)
                m_propertyPageCtl = new Lazy<UserControl>(() => Activator.CreateInstance(AlarmPanelControl, TLanguage.CurrentCulture) as IntrusionUnitControl);
        }

        /// <summary>
        /// <see cref="ExtensionDescriptor"/> constructor (Unit driver descriptor)
        /// </summary>
        /// <param name="filePath">File path where the unit driver assembly is located</param>
        /// <param name="alarmPanelExtensionAttribute">Intrusion panel extension attribute</param>
        /// <param name="customEventAttributes">Custom user-defined events that the extension may generate.</param>
        public ExtensionDescriptor(string filePath, AlarmPanelExtensionAttribute alarmPanelExtensionAttribute, params CustomEventAttribute[] customEventAttributes) : this(filePath, alarmPanelExtensionAttribute, null, customEventAttributes)
        {

        }
        
        /// <summary>
        /// <see cref="ExtensionDescriptor"/> exceptional constructor.
        /// </summary>
        /// <param name="filePath">The file path where the assembly is located.</param>
        /// <param name="loadException">The load exception.</param>
        /// <exception cref="System.ArgumentNullException">Only when an argument is null</exception>
        public ExtensionDescriptor(string filePath, Exception loadException)
        {
            if (filePath == null)
                throw new ArgumentNullException(nameof(filePath), "File path cannot be null.");

            if (loadException == null)
                throw new ArgumentNullException(nameof(loadException), "Exception cannot be null.");

            FilePath = filePath;
            LoadingException = loadException;
            // An empty list rather than null, so callers can always enumerate CustomEvents.
            // AlarmPanelAttribute stays null, so the type and control properties throw for this
            // descriptor.
            CustomEvents = new ReadOnlyCollection<CustomEventAttribute>(new List<CustomEventAttribute>());

            SettingsParser = null;
        }

        /// <summary>
        /// Builds unit driver's instance from descriptor
        /// </summary>
        /// <returns>Unit driver's instance</returns>
        public AlarmPanel BuildAlarmPanelDdkObject()
        {
            // Returns null when no panel type is declared, or when the created object is not an
            // AlarmPanel.
            return (AlarmPanelType != null) ? Activator.CreateInstance(AlarmPanelType) as AlarmPanel : null;
        }

        /// <summary>
        /// Builds unit driver's discovery instance from descriptor
        /// </summary>
        /// <returns>Unit driver's discovery instance</returns>
        public WizardControl BuildAlarmPanelWizardControl(CultureInfo culture)
        {
            // This and the builders below delegate to the attribute, so on a failed-load
            // descriptor they throw NullReferenceException.
            return AlarmPanelAttribute.BuildAlarmPanelWizardControl(culture);
        }

        /// <summary>
        /// Builds unit driver's extension control from descriptor
        /// </summary>
        /// <returns>Unit driver's as a IXSettingsControl instance</returns>
        public IXSettingsControl BuildExtensionControl(CultureInfo culture)
        {
            return AlarmPanelAttribute.BuildExtensionControl(culture);
        }

        /// <summary>
        /// Builds the input control.
        /// </summary>
        /// <param name="culture">The culture. cannot be <see cref="CultureInfo.InvariantCulture"/></param>
        /// <returns>IONotifierControl.</returns>
        public InputControl BuildInputControl(CultureInfo culture)
        {
            return AlarmPanelAttribute.BuildInputControl(culture);
        }

        /// <summary>
        /// Builds the intrusion are wizard control from settings.
        /// </summary>
        /// <param name="culture">The culture. cannot be <see cref="CultureInfo.InvariantCulture"/></param>
        /// <returns>IONotifierControl.</returns>
        public IXSettingsControl BuildIntrusionAreaWizardControl(CultureInfo culture)
        {
            return AlarmPanelAttribute.BuildIntrusionAreaWizardControl(culture);
        }

        
        /// <summary>
        /// Builds the output control.
        /// </summary>
        /// <param name="culture">The culture. cannot be <see cref="CultureInfo.InvariantCulture"/></param>
        /// <returns>IONotifierControl.</returns>
        public OutputControl BuildOutputControl(CultureInfo culture)
        {
            return AlarmPanelAttribute.BuildOutputControl(culture);
        }

        /// <summary>
        /// Generates a unit name from the extension name and the connection described by the settings.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public string GenerateUnitName(string settings)
        {
            // Returns an empty string rather than null when there is no parser or it yields no
            // connection.
            if (SettingsParser != null)
            {
                var connection = SettingsParser.GetConnection(settings);
                if (connection != null)
                {
                    string extensionName = AlarmPanelAttribute.Name;
                    // The connection's ToString gives the suffix; for example, a panel named "X"
                    // gives "X-" followed by that text.
                    return $"{extensionName}-{connection}";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the intrusion panel connection using this extension type, 
        /// given its persisted unit settings, by asking the <see cref="SettingsParser"/>.
        /// </summary>
        /// <param name="settings">The settings of the unit to help build the connection object.</param>
        /// <returns>A <see cref="IIntrusionPanelConnection"/> based on the panel connection type.</returns>
        public IIntrusionPanelConnection GetPanelConnection(string settings)
        {
            // Null when the extension has no settings parser.
            if (SettingsParser != null)
            {
                return SettingsParser.GetConnection(settings);
            }

            return null;
        }
    }
}

/*
 * Edits Mercury-specific input settings, the contact type and the debounce, stored as serialized
 * XML in the input descriptor's SpecificXmlInfo, and shows the four resistance limits of the
 * interface module. The constructor takes the interface module and proxy from the presenter, then
 * copies the resistance limits from the module's Mercury bus XML or, failing that, from its parent
 * module's. RefreshData deserializes the stored XML, except that on two Sargent interface types
 * the contact type is derived from the input's Href. SaveData serializes a fresh XML object back,
 * and a change to contact type or debounce notifies the presenter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Directory.Proxy.BO;
using Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury;

namespace Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificInputSettings
{
    public partial class MercuryInputSettings : UserControl, ISpecificSettings
    {
        /// <summary>
        /// Compared in RefreshData against the ninth '/'-separated segment of the input's Href, as
        /// returned by GetInputName.
        /// </summary>
        private const string DoorMonitorInput = "Door-Monitor";
        private const string InteriorRexInput = "Interior-Handle-Rex";

        public static readonly DependencyProperty ActiveHighProperty = DependencyProperty.Register("ActiveHigh", typeof(int), typeof(MercuryInputSettings));

        public static readonly DependencyProperty ActiveLowProperty = DependencyProperty.Register("ActiveLow", typeof(int), typeof(MercuryInputSettings));

        public static readonly DependencyProperty NormalHighProperty = DependencyProperty.Register("NormalHigh", typeof(int), typeof(MercuryInputSettings));

        public static readonly DependencyProperty NormalLowProperty = DependencyProperty.Register("NormalLow", typeof(int), typeof(MercuryInputSettings));
        
        /// <summary>
        /// Only contact type and debounce notify the presenter on change. Debounce defaults to 2
        /// until RefreshData loads a stored value.
        /// </summary>
        public static readonly DependencyProperty MercuryContactTypeProperty = DependencyProperty.Register("MercuryContactType", typeof(MercuryContactType), typeof(MercuryInputSettings), new PropertyMetadata(MercuryContactType.Normal, InputPropertyChangedCallback));

        public static readonly DependencyProperty DebounceProperty = DependencyProperty.Register("Debounce", typeof(int), typeof(MercuryInputSettings), new PropertyMetadata(2, InputPropertyChangedCallback));

        /// <summary>
        /// Set in the constructor only when the presenter's module is a TBOInterfaceModule;
        /// otherwise it keeps the enum's default.
        /// </summary>
        public static readonly DependencyProperty InterfaceTypeProperty = DependencyProperty.Register("InterfaceType", typeof(AccessControlInterfaceType), typeof(MercuryInputSettings));
        
        private readonly ISMCInputDescriptor m_inputDescriptor;
        /// <summary>
        /// Null when the presenter's module is not a TBOInterfaceModule. RefreshData then takes the
        /// contact type from stored XML, and no resistance lookup is made.
        /// </summary>
        private readonly TBOInterfaceModule m_interfaceModule;
        private readonly IDatastoreProxy m_proxy;
        private readonly SMCInputEditorPresenter m_presenter;
        
        public AccessControlInterfaceType InterfaceType
        {
            get { return (AccessControlInterfaceType)GetValue(InterfaceTypeProperty); }
            set { SetValue(InterfaceTypeProperty, value); }
        }

        public int ActiveHigh
        {
            get { return (int)GetValue(ActiveHighProperty); }
            set { SetValue(ActiveHighProperty, value); }
        }

        public int ActiveLow
        {
            get { return (int)GetValue(ActiveLowProperty); }
            set { SetValue(ActiveLowProperty, value); }
        }

        public int NormalHigh
        {
            get { return (int)GetValue(NormalHighProperty); }
            set { SetValue(NormalHighProperty, value); }
        }

        public int NormalLow
        {
            get { return (int)GetValue(NormalLowProperty); }
            set { SetValue(NormalLowProperty, value); }
        }

        public MercuryContactType MercuryContactType
        {
            get { return (MercuryContactType)GetValue(MercuryContactTypeProperty); }
            set { SetValue(MercuryContactTypeProperty, value); }
        }

        public int Debounce
        {
            get { return (int)GetValue(DebounceProperty); }
            set { SetValue(DebounceProperty, value); }
        }

        public MercuryInputSettings(ISMCInputDescriptor inputDescriptor, SMCInputEditorPresenter inputPresenter)
        {
            InitializeComponent();
            m_inputDescriptor = inputDescriptor;
            m_presenter = inputPresenter;
            m_proxy = inputPresenter.Proxy;
            // The order matters: SetResistanceValues reads m_interfaceModule and m_proxy, so both
            // are assigned before it runs.
            m_interfaceModule = inputPresenter.InterfaceModule as TBOInterfaceModule;
            if(m_interfaceModule != null)
                InterfaceType = m_interfaceModule.InterfaceType;
            SetResistanceValues();
        }

        /// <summary>
        /// Leaves descriptor, presenter, proxy and module null, so RefreshData and the change
        /// callback need the other constructor.
        /// </summary>
        public MercuryInputSettings()
        {
            InitializeComponent();
        }

        private static void InputPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs eventArgs)
        {
            var mercuryInputSettings = d as MercuryInputSettings;
            mercuryInputSettings?.m_presenter.OnPropertyChanged();
        }

        public void RefreshData()
        {
            // If the stored XML deserializes to null, neither contact type nor debounce changes.
            var mercuryInputSpecificXml =
                MercuryInputSpecificXml.Deserialize(m_inputDescriptor.SpecificXmlInfo);

            if (mercuryInputSpecificXml != null)
            {
                // On these two interface types the contact type comes from the input's position in
                // its Href, not from stored XML. Any other input name leaves the current contact
                // type unchanged. Without an interface module the contact type comes from stored XML.
                if (m_interfaceModule?.InterfaceType == AccessControlInterfaceType.SargentWifi || 
                     m_interfaceModule?.InterfaceType == AccessControlInterfaceType.SargentSe)
                {
                    switch (GetInputName(m_inputDescriptor))
                    {
                        case DoorMonitorInput:
                            MercuryContactType = MercuryContactType.Invert_NO;
                            break;
                        case InteriorRexInput:
                            MercuryContactType = MercuryContactType.Normal;
                            break;
                    }
                }
                else 
                    MercuryContactType = mercuryInputSpecificXml.MercuryContactType;

                // Debounce comes from the stored XML whenever it deserializes, on the Sargent
                // interfaces too.
                Debounce = mercuryInputSpecificXml.Debounce;
            }
        }

        public bool SaveData(IDeviceExtensionDescriptor deviceExtensionDescriptor, IBODevice device)
        {
            // The callback builds a new XML object instead of editing the old one, so only contact
            // type and debounce end up in SpecificXmlInfo. A descriptor that is null or has a null
            // SpecificXmlInfo is left as is. On Sargent interfaces the Href-derived contact type
            // is what gets saved. The method returns true on every path.
            SMCInputEditorPresenter.AlterInputDescriptor(deviceExtensionDescriptor, device, descriptor =>
            {
                if (descriptor?.SpecificXmlInfo != null)
                {
                    var mercuryInputSpecificXml = new MercuryInputSpecificXml();
                    mercuryInputSpecificXml.MercuryContactType = MercuryContactType;
                    mercuryInputSpecificXml.Debounce = Debounce;
                    descriptor.SpecificXmlInfo = mercuryInputSpecificXml.Serialize();
                }
            });

            return true;
        }

        /// <summary>
        /// Returns the ninth segment of the first Href element's text split on '/', or an empty
        /// string when there is no Href or fewer than nine segments. For example,
        /// "/a/b/c/d/e/f/g/Door-Monitor" splits into an empty first segment, seven letters and
        /// "Door-Monitor" at index 8. Longer paths still yield index 8, not the last segment.
        /// </summary>
        private static string GetInputName(ISMCInputDescriptor inputDescriptor)
        {
            var xdoc = new System.Xml.XmlDocument();
            // XmlData must be well-formed XML, since LoadXml throws otherwise.
            xdoc.LoadXml(inputDescriptor.XmlData);

            var hrefList = xdoc.GetElementsByTagName("Href");
            if (hrefList.Count == 0)
            {
                return string.Empty;
            }

            var href = hrefList[0];
            if (href == null)
            {
                return string.Empty;
            }

            var parameters = href.InnerText.Split('/');

            if (parameters.Count() <= 8)
            {
                return string.Empty;
            }

            return parameters[8];
        }


        /// <summary>
        /// Looks only one level up: the module's own specific XML is used first, then the parent's.
        /// If neither is a MercuryBusBaseXml, the four limits stay 0. Setting them does not notify
        /// the presenter, because they have no change callback.
        /// </summary>
        private void SetResistanceValues()
        {
            if (m_interfaceModule != null)
            {
                if (GetAndSetResistanceFromParent(m_interfaceModule.SpecificXmlObject))
                {
                    return;
                }
                // Guid.Empty means the module has no parent, so no entity lookup is made.
                if (m_interfaceModule.ParentInterfaceModule != Guid.Empty)
                {
                    var parent = m_proxy.EntityManager.GetEntity<TBOInterfaceModule>(m_interfaceModule.ParentInterfaceModule);
                    if (parent != null)
                    {
                        GetAndSetResistanceFromParent(parent.SpecificXmlObject);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the four limits only when the object is a MercuryBusBaseXml. A null object or any
        /// other type returns false and changes nothing. It is used for the module's own XML as
        /// well as the parent's.
        /// </summary>
        private bool GetAndSetResistanceFromParent(IInterfaceModuleSpecificXml xmlObject)
        {
            if (xmlObject != null)
            {
                var mercuryBusBaseXml = xmlObject as MercuryBusBaseXml;
                if (mercuryBusBaseXml != null)
                {
                    ActiveLow = mercuryBusBaseXml.ActiveLow;
                    ActiveHigh = mercuryBusBaseXml.ActiveHigh;
                    NormalLow = mercuryBusBaseXml.NormalLow;
                    NormalHigh = mercuryBusBaseXml.NormalHigh;
                    return true; // We return true if values are initialized
                }
            }
            return false;
        }
    }
}

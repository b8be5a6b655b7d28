/*
 * Holds the bindable state of one unit staged for creation: its names, manufacturer and product,
 * end-point settings and the XML for enrollment and staging. The constructor looks up the
 * product's extension to seed communication capabilities and settle the communication type.
 * GetSpecificControls asks the same extension for its enrollment and staging controls and hands
 * them the stored XML. Changing Manufacturer resets Product to that manufacturer's first product.
 */
using Lantedor.IntrusionDetection.Interfaces;
using Lantedor.IntrusionDetection.Module.Dialogs;
using Lantedor.IntrusionDetection.Module.Staging.Data;
using Lantedor.IntrusionDetection.Module.Staging.Utilities;
using Lantedor.IntrusionDetection.UnitExtensions;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Lantedor.IntrusionDetection.Module.Staging.ViewModels
{
    class StagedUnitViewModel : BindableBase
    {
        private bool m_defaultPanelName;
        private UnitEndPointSettings m_unitEndPointSettings;
        private ExtensionProduct m_product;
        private ManufacturerItem m_manufacturer;
        private string m_stagingName;
        private string m_unitName;
        private XElement m_enrollmentSettings;
        private XElement m_stagingSettings;

        public bool CreateUnconnected { get; set; }

        public bool DefaultPanelName
        {
            get { return m_defaultPanelName; }
            set { SetProperty(ref m_defaultPanelName, value); }
        }

        public UnitEndPointSettings UnitEndPointSettings
        {
            get { return m_unitEndPointSettings; }
            set { SetProperty(ref m_unitEndPointSettings, value); }
        }

        public ExtensionProduct Product
        {
            get { return m_product; }
            set { SetProperty(ref m_product  , value); }
        }

        public XElement EnrollmentSettings
        {
            get { return m_enrollmentSettings; }
            set { SetProperty(ref m_enrollmentSettings, value); }
        }

        public XElement StagingSettings
        {
            get { return m_stagingSettings; }
            set { SetProperty(ref m_stagingSettings, value); }
        }

        public ManufacturerItem Manufacturer
        {
            get { return m_manufacturer; }
            set { SetProperty(ref m_manufacturer, value); }
        }

        public string StagingName
        {
            get { return m_stagingName; }
            set { SetProperty(ref m_stagingName, value); }
        }

        public string UnitName
        {
            get { return m_unitName; }
            set { SetProperty(ref m_unitName, value); }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Choosing another manufacturer replaces the product with its first one, or null if it
            // has none.
            if (e.PropertyName == nameof(Manufacturer))
            {
                Product = Manufacturer.Products.FirstOrDefault();
            }
        }

        public StagedUnitViewModel(string stagingName, ManufacturerItem manufacturer, ExtensionProduct product)
        {
            StagingName = stagingName;
            Manufacturer = manufacturer;
            // Set after Manufacturer so the given product replaces the first-product default that
            // the Manufacturer change applies.
            Product = product;

            // The extension is found by the product's extension identifier, and capabilities are
            // read by manufacturer and product name.
            var extensionItem = IntrusionExtensionLoader.FindExtension(product.Extension);

            UnitEndPointSettings = new UnitEndPointSettings
            {
                CommunicationCapabilities = extensionItem.GetCommunicationCapabilities(Manufacturer.Name, Product.ProductName),
            };
            // Settles the type at once, so a unit supporting only IP or only serial starts on that
            // type.
            UnitEndPointSettings.FixComTypeBasedOnCapabilities();
        }

        public void GetSpecificControls(out IXSettingsControl enrollment, out IXSettingsControl staging)
        {
            var extension = IntrusionExtensionLoader.FindExtension(Product.Extension);
            // Either control may be null when the extension is not found or offers no control; the
            // as-cast also gives null for a control that is not an IXSettingsControl.
            enrollment = extension?.GetManualAddUnitUserControl(Manufacturer.Name, Product.ProductName) as IXSettingsControl;
            staging = extension?.GetStagingControl(Manufacturer.Name, Product.ProductName);

            if (enrollment != null)
            {
                // Pushes the stored XML into the control; this method does not copy edits back
                // into EnrollmentSettings or StagingSettings.
                enrollment.Settings = EnrollmentSettings;
            }
            if (staging != null)
            {
                staging.Settings = StagingSettings;
            }
        }
    }
}

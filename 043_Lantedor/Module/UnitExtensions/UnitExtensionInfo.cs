// Written from its callers in 043 (the unit property page, the area wizard, staging and enrolment read the plug-in of a
// unit's extension id for its icon and controls).
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.IntrusionDetection.Ddk.Loader;
using Lantedor.IntrusionDetection.Interfaces;
using Lantedor.Sentinel.Resources;

namespace Lantedor.IntrusionDetection.UnitExtensions
{
    /// <summary>The client side of an installed panel plug-in of the intrusion kit (042), whose controls 043 wraps.</summary>
    public class UnitExtensionInfo : IntrusionExtension
    {
        public UnitExtensionInfo(ExtensionDescriptor descriptor) : base(descriptor)
        {
        }

        /// <summary>The kit's plug-ins are the older kind (043 wraps their controls).</summary>
        public bool IsLegacyExtension
        {
            get { return true; }
        }

        /// <summary>A kit plug-in reaches its panels over IP or a serial port (its settings parser tells which).</summary>
        public CommunicationCapabilities GetCommunicationCapabilities(string manufacturer, string product)
        {
            return CommunicationCapabilities.Ip | CommunicationCapabilities.Serial;
        }

        /// <summary>The plug-in's control of a unit added by hand, or null when it has none.</summary>
        public object GetManualAddUnitUserControl(string manufacturer, string product)
        {
            return Descriptor.BuildAlarmPanelWizardControl(TLanguage.CurrentCulture);
        }

        /// <summary>The plug-in's control of a unit's own settings, or null when it has none.</summary>
        public IXSettingsControl GetStagingControl(string manufacturer, string product)
        {
            return Descriptor.BuildExtensionControl(TLanguage.CurrentCulture);
        }

        /// <summary>The plug-in's control of a new area of the unit, or null when it has none.</summary>
        public IXSettingsControl GetIntrusionAreaWizardControl(string manufacturer, string model)
        {
            return Descriptor.BuildIntrusionAreaWizardControl(TLanguage.CurrentCulture);
        }
    }
}

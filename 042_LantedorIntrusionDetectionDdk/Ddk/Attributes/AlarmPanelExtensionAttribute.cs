using System;
using System.Globalization;
using Lantedor.IntrusionDetection.Ddk.Controls;
using Lantedor.IntrusionDetection.Interfaces;

namespace Lantedor.IntrusionDetection.Ddk.Attributes
{
    /// <summary>
    /// Marks a plug-in assembly (a DLL whose name holds "ddk") as one panel extension: its id and name, its
    /// panel class, and the controls the config tool shows for it. The loader takes exactly one per assembly.
    /// Each control type is created with the culture to show.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AlarmPanelExtensionAttribute : Attribute
    {
        public AlarmPanelExtensionAttribute(string name, string extensionId, Type alarmPanelType)
        {
            Name = name;
            ExtensionId = new Guid(extensionId);
            AlarmPanelType = alarmPanelType;
        }

        public string Name { get; private set; }
        public Guid ExtensionId { get; private set; }
        public Type AlarmPanelType { get; private set; }
        public Type OutputType { get; set; }
        public Type AlarmPanelControl { get; set; }
        public Type DiscoveryObject { get; set; }
        public Type ExtensionControl { get; set; }
        public Type InputControl { get; set; }
        public Type IntrusionAreaWizardControl { get; set; }
        public Type OutputControl { get; set; }
        public Type WizardControl { get; set; }

        /// <summary>A pack URI of the extension's icon; none when unset.</summary>
        public Uri Icon => string.IsNullOrEmpty(IconUri) ? null : new Uri(IconUri);
        public string IconUri { get; set; }

        public bool HasDiscoveryCapabilities => DiscoveryObject != null;

        public WizardControl BuildAlarmPanelWizardControl(CultureInfo culture) => Build(WizardControl, culture) as WizardControl;
        public IXSettingsControl BuildExtensionControl(CultureInfo culture) => Build(ExtensionControl, culture) as IXSettingsControl;
        public InputControl BuildInputControl(CultureInfo culture) => Build(InputControl, culture) as InputControl;
        public IXSettingsControl BuildIntrusionAreaWizardControl(CultureInfo culture) => Build(IntrusionAreaWizardControl, culture) as IXSettingsControl;
        public OutputControl BuildOutputControl(CultureInfo culture) => Build(OutputControl, culture) as OutputControl;

        private static object Build(Type controlType, CultureInfo culture)
        {
            return controlType == null ? null : Activator.CreateInstance(controlType, culture);
        }
    }
}

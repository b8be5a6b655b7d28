// Written from its callers in 043 (the staging page lists the manufacturers of the intrusion extensions; the input
// and output dialogs ask a unit's extension for its device controls). Each panel plug-in implements it; the client's
// extension service hands them in.
using Lantedor.IntrusionDetection.Interfaces;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Unit;

namespace Lantedor.IntrusionDetection.UnitExtensions
{
    /// <summary>The client side of an intrusion panel plug-in.</summary>
    public interface IIntrusionUnitExtension : IUnitExtension
    {
        /// <summary>True for a plug-in of the older kit, whose controls 043 wraps.</summary>
        bool IsLegacyExtension { get; }

        IManufacturer Manufacturer { get; }

        /// <summary>The control that edits the settings of the inputs of a unit of this model; null when it has none.</summary>
        IXMultiSettingsControl GetInputControl(string manufacturer, string model);

        IXMultiSettingsControl GetOutputControl(string manufacturer, string model);
    }
}

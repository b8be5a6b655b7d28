// Written from its callers in 039 (the manual unit enrolment dialog and wizard page): the device extensions this
// client knows, by unit type (their descriptors through IUnitDescriptorDeserializer), with the control each offers to
// enrol a unit by hand.
namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public interface IDeviceExtensionManager : IUnitDescriptorDeserializer
    {
        /// <summary>The control that takes what a unit of the descriptor's type needs to be enrolled by hand; null when none.</summary>
        IManualEnrollmentControl GetManualEnrollmentControl(IDeviceExtensionDescriptor descriptor);
    }
}

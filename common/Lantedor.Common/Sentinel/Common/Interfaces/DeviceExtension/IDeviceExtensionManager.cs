// Written from its callers in 039 (the manual unit enrolment dialog and wizard page): the device extensions this
// client knows, by unit type, with the control each offers to enrol a unit by hand.
namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public interface IDeviceExtensionManager
    {
        /// <summary>The descriptor of the unit type given; null when no extension of this client drives it.</summary>
        IDeviceExtensionDescriptor GetUnitDescriptor(byte unitType);

        /// <summary>The control that takes what a unit of the descriptor's type needs to be enrolled by hand; null when none.</summary>
        IManualEnrollmentControl GetManualEnrollmentControl(IDeviceExtensionDescriptor descriptor);
    }
}

// Written from its implementers in 037 (the Access Manager's strategies, which its unit management consults).
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.UnitManagement.UnitConnection.Scheduler
{
    /// <summary>Whether a discovered unit is enrolled without an operator asking for it.</summary>
    public interface IAutoEnrollmentStrategy
    {
        bool DoAutoEnroll(IDeviceExtensionDescriptor descriptor);
    }
}

// Written from its implementers in 037 (the Access Manager's strategies, which its unit management consults).
using System.Threading.Tasks;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.UnitManagement.UnitConnection
{
    /// <summary>Whether a unit that connects for the first time is taken on.</summary>
    public interface INewConnectionAcceptStrategy
    {
        Task<ConnectionAcceptResult> IsAcceptedAsync(IDeviceExtensionDescriptor descriptor);
    }
}

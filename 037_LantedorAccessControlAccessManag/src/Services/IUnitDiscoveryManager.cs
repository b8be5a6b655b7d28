using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.AccessManager.Services
{
	/// <summary>
	/// The role's unit discovery: whether a unit's extension can be discovered (and why not), the
	/// discovery configuration it runs with, and a discovery on demand.
	/// </summary>
	public interface IUnitDiscoveryManager
	{
		bool CanDiscover(IDeviceExtensionDescriptor descriptor, out string details);

		void ProcessDiscoveryConfiguration(DiscoveryConfiguration config);

		void TriggerDiscovery();
	}
}

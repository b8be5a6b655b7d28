using EntityConfiguration = Lantedor.Sentinel.Common.Interfaces.DeviceExtension.IDeviceExtensionDescriptor;
using Lantedor.AccessControl.Infrastructure.Interfaces;
using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.AccessControl.AccessManager.Tools;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// Extract unit initial settings from configuration
    /// </summary>
    public class UnitInitialSettingsFromConfiguration : IUnitInitialSettingsStrategy
    {
        /// <summary>
        /// Gets unit offline synchronization mode on unit creation
        /// </summary>
        /// <param name="descriptor">Device extension descriptor</param>
        /// <returns>The unit synchronization mode on creation</returns>
        public OfflineSynchronizationMode GetSynchronizationMode(EntityConfiguration descriptor)
        {
            // The descriptor is not used. Every new unit gets the same mode, read from the cached
            // general access control configuration at the moment of the call.
            var config = CachedConfig<AccessControlGeneralConfig>.Instance.Value;
            return config.OfflineSynchronizationModeOnUnitCreation;
        }
    }
}

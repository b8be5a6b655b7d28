using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.AccessControl.AccessManager.Tools;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.Strategies;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// This strategy add the remove extension type in configuration to the devices to remove
    /// </summary>
    public class NotReportedDeviceCleanupFromConfigStrategy : IDeviceCleanupStrategy
    {
       
        /// <summary>
        /// Check model
        /// </summary>
        /// <param name="unitConfiguration">Device to check</param>
        /// <returns>If we need to show it</returns>
        public bool DoCleanup(UnitConfiguration unitConfiguration)
        {
            var extensionType = unitConfiguration.ExtensionType;
            // Type 8 matches only when the configuration flag is set; otherwise it falls through
            // to return false. Types 9 and 10 are always cleaned up.
            switch (extensionType)
            {
                // The configuration is read on every call, so a change to the cached value takes
                // effect without rebuilding the strategy.
                case 8 when CachedConfig<AccessControlGeneralConfig>.Instance.Value.CleanupRemovedSMCDevices: // Is this a configured SMC type
                case 9:
                case 10:
                    return true;
            }

            return false;
        }
    }
}

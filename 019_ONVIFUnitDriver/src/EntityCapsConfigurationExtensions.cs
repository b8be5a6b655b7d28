using System.Linq;
using ONVIFUnitDriver.MediaClient;
using UnitDriverCommon;

namespace ONVIFUnitDriver
{
    /// <summary>
    /// Merges what the unit's services report into its capabilities configuration.
    /// </summary>
    internal static class EntityCapsConfigurationExtensions
    {
        public static void MergeMediaCapabilities(this EntityCapsConfiguration configuration, RetrievedMediaCapabilities mediaCapabilities)
        {
            foreach (var capability in mediaCapabilities)
                configuration.Capabilities.UpdateOrAdd(capability.Key, capability.Value);
        }

        /// <summary>A capability the configuration turns off stays off whatever the unit reports.</summary>
        public static void UpdateNegativeSupportCheck(this EntityCapsConfiguration configuration, ParameterType parameter, RetrievedMediaCapabilities mediaCapabilities)
        {
            bool supports;
            if (mediaCapabilities.TryGetValue(parameter, out supports))
                configuration.UpdateNegativeSupportCheck(parameter, ref supports);
        }

        public static int GetSubEntitiesCount(this EntityCapsConfiguration configuration, EntityType type)
        {
            return configuration.SubEntitiesCapsConfiguration.Count(item => item.Type == type);
        }
    }
}

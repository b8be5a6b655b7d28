/*
 * Exposes one configuration instance, loaded once by the static constructor from the
 * GeneralSettings section. Its ShowMachineInfo flag defaults to true.
 */
using Lantedor.Configuration;

namespace Lantedor.StreamManagement.Configuration
{
    [ConfigurationClass(DefaultName = "statusConfiguration")]
    public class StatusConfiguration
    {
        public static StatusConfiguration Instance { get; private set; }
        static StatusConfiguration()
        {
            Instance = GlobalConfigurationManager.GetConfigurationSection<StatusConfiguration>("GeneralSettings");
        }
        [ConfigurationProperty(DefaultValue = true)]
        public bool ShowMachineInfo { get; set; }
    }
}

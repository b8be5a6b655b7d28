using Lantedor.Configuration;
using System.Reflection;

namespace Lantedor.VideoSurveillance.PtzManagement
{
    /// <summary>
    /// This class provides some helpers to reads the values from the PLUGIN config (named 'GeneralSettings') 
    ///   which are stored in the VideoSDK config file and the Global Config File (gconfig)
    /// </summary>
    [ConfigurationClass(DefaultName = "ptzConfiguration")]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PtzConfigurationSection
    {
        /// <summary>
        /// When the setting is absent, the value is 0.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 0)]
        public int ImplicitLockTimeoutSeconds { get; set; }

        public static PtzConfigurationSection Default { get; private set; }
        static PtzConfigurationSection()
        {
            // This runs once, on first use of the type. Later changes to GeneralSettings are not
            // seen by Default.
            Default = GlobalConfigurationManager.GetConfigurationSection<PtzConfigurationSection>("GeneralSettings");
        }
    }
}

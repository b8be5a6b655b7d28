// Written from its callers in 048 (TileLayout) and 054: the running application's configuration.
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    /// <summary>The configuration of the running application; null until the host sets it.</summary>
    public abstract class ApplicationConfigurationBase
    {
        private static ApplicationConfigurationBase s_current;

        public static ApplicationConfigurationBase GetCurrentConfiguration()
        {
            return s_current;
        }

        /// <summary>Makes the configuration the running application's (the host does, once it has read it).</summary>
        public static void SetCurrentConfiguration(ApplicationConfigurationBase configuration)
        {
            s_current = configuration;
        }
    }
}

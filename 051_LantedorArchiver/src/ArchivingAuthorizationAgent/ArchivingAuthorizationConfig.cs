using Lantedor.Configuration;

namespace Lantedor.Archiver.ArchivingAuthorizationAgent
{
    /// <summary>
    /// Configuration settings of the archiving authorization module.
    /// The name attribute is the link between this class and its configuration settings in the XML file.
    /// The configuration framework uses the attribute to find the configuration settings in the XML file.
    /// </summary>
    [ConfigurationClass(DefaultName = "archivingAuthorizationModule")]
    public class ArchivingAuthorizationConfig
    {
        /// <summary>
        /// Gets or sets the instance of the configuration parameters.
        /// </summary>
        /// <value>The default configuration parameters.</value>
        public static ArchivingAuthorizationConfig Default
        {
            // Set only by the static constructor.
            get;
            private set;
        }
        static ArchivingAuthorizationConfig()
        {
            // Read once, when the type is first used; later changes in the configuration file are
            // not picked up by Default.
            Default = GlobalConfigurationManager.GetConfigurationSection<ArchivingAuthorizationConfig>("Archiver");
        }

        /// <summary>Milliseconds between two attempts of an agent to reach the authorization agent (the agent's proxy reads it).</summary>
        [ConfigurationProperty(DefaultValue = 5000, IsRequired = true)]
        public int ConnectToArchivingAuthorizationAgentFrequency { get; set; }
    }
}

// The archiver's settings of the collections it records (missing from the first commit; written
// from its callers: the encrypted archive generation and the agent's settings file command).
using Lantedor.Configuration;

namespace Lantedor.Archiver.Entities.Entities.ArchiverCollection
{
    [ConfigurationClass(DefaultName = "ArchiverCollection")]
    public class ArchiverCollectionStaticConfiguration
    {
        public static ArchiverCollectionStaticConfiguration Instance
        {
            get { return GlobalConfigurationManager.GetConfigurationSection<ArchiverCollectionStaticConfiguration>("Archiver"); }
        }

        /// <summary>How often, in seconds, an encrypted collection's key changes.</summary>
        [ConfigurationProperty(Name = "EncryptionKeyChangeFrequency", DefaultValue = 3600)]
        public int EncryptionKeyChangeFrequency { get; set; }
    }
}

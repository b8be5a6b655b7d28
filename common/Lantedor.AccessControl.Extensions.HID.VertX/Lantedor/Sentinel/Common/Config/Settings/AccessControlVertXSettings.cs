using Lantedor.Configuration;

namespace Lantedor.Sentinel.Common.Config.Settings
{
    /// <summary>The Access Manager's settings for its VertX units.</summary>
    [ConfigurationClass(DefaultName = "VertX")]
    public class AccessControlVertXSettings
    {
        /// <summary>The server domain whose encryption service keeps the units' keys.</summary>
        [ConfigurationProperty(DefaultValue = "")]
        public string EncryptionDomain { get; set; }
    }
}

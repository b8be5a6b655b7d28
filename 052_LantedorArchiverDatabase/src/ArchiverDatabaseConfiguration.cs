using Lantedor.Configuration;

namespace Lantedor.Archiver.Database
{
    /// <summary>
    /// Archiver database specific configurations.
    /// </summary>
    [ConfigurationClass(DefaultName = "ArchiverDatabase")]
    public class ArchiverDatabaseConfiguration
    {
        /// <summary>
        /// Gets the default instance of the archiver database configuration.
        /// </summary>
        public static ArchiverDatabaseConfiguration Default { get; private set; } =
            GlobalConfigurationManager.GetConfigurationSection<ArchiverDatabaseConfiguration>("GeneralSettings");

        #region Properties

        /// <summary>
        /// Should read connections be pooled?
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool PoolReadConnections { get; set; }

        /// <summary>
        /// Should write connections be pooled?
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool PoolWriteConnections { get; set; }

        /// <summary>
        /// Gets or sets the check timespan in milliseconds.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 5000)]
        public int ConnectionTestTimespan { get; set; }

        /// <summary>
        /// Gets or sets the reconnection timespan in milliseconds.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 2000)]
        public int ReconnectionTimespan { get; set; }

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        [ConfigurationProperty(DefaultValue = "ArchiverDatabase")]
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the timeout for regular read queries.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 40000)]
        public int ReadQueryTimeout { get; set; }

        /// <summary>
        /// Gets or sets the indicator for whether or not connections should use MARS.
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool UseMarsConnections { get; set; }

        #endregion
    }
}

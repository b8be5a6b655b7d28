using Lantedor.Configuration;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// The configuration of stream for automatic resolution
    /// </summary>
    [ConfigurationClass(DefaultName = "automaticResolutionSettings")]
    public sealed class AutomaticResolutionConfiguration
    {
        #region Constants

        /// <summary>
        /// Built-in defaults used when the application settings leave a threshold unset; columns
        /// are the X values and lines the Y values.
        /// </summary>
        private const int ThresholdHighResolutionColumns = 480;
        private const int ThresholdHighResolutionLines = 320;
        private const int ThresholdLowResolutionColumns = 240;
        private const int ThresholdLowResolutionLines = 160;

        #endregion

        /// <summary>
        /// Gets the default automatic setting configuration.
        /// </summary>
        public static AutomaticResolutionConfiguration Default { get; private set; }

        #region Properties

        /// <summary>
        /// Gets the configuration written in the application setting
        /// </summary>
        [ConfigurationProperty(Name = "highResolutionX", DefaultValue = ThresholdHighResolutionColumns)]
        public int HighResolutionX { get; set; }

        /// <summary>
        /// Gets the configuration written in the application setting
        /// </summary>
        [ConfigurationProperty(Name = "highResolutionY", DefaultValue = ThresholdHighResolutionLines)]
        public int HighResolutionY { get; set; }

        /// <summary>
        /// Gets the configuration written in the application setting
        /// </summary>
        [ConfigurationProperty(Name = "lowResolutionX", DefaultValue = ThresholdLowResolutionColumns)]
        public int LowResolutionX { get; set; }

        /// <summary>
        /// Gets the configuration written in the application setting
        /// </summary>
        [ConfigurationProperty(Name = "lowResolutionY", DefaultValue = ThresholdLowResolutionLines)]
        public int LowResolutionY { get; set; }
        #endregion

        #region Constructors

        static AutomaticResolutionConfiguration()
        {
            // Runs on first use of the type, so configuration is read only once per process and
            // later edits to the file take effect only after restart.
            Default = Lantedor.Configuration.GlobalConfigurationManager.GetExeConfigurationSection<AutomaticResolutionConfiguration>();
        }

        #endregion
    }
}

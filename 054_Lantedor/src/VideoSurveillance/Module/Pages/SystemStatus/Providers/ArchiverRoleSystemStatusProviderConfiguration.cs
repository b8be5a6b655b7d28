using System;
using Lantedor.Configuration;
using Lantedor.Configuration.Core;

namespace Lantedor.VideoSurveillance.Module.Pages.SystemStatus.Providers
{
    /// <summary>
    /// Archiver Role System Status provider configuration class
    /// </summary>
    [ConfigurationClass(DefaultName = "archiverRoleSystemStatus")]
    public class ArchiverRoleSystemStatusProviderConfiguration
    {
        #region Static Fields

        /// <summary>
        /// Loaded once per process by the static constructor and shared by all providers.
        /// </summary>
        private static SectionContainer<ArchiverRoleSystemStatusProviderConfiguration> m_sectionContainer;

        #endregion

        #region Constructors

        /// <summary>
        /// Loads the configuration section container
        /// </summary>
        static ArchiverRoleSystemStatusProviderConfiguration()
        {
            m_sectionContainer = GlobalConfigurationManager.Instance.GetSectionContainer<ArchiverRoleSystemStatusProviderConfiguration>("GeneralSettings");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ArchiverRoleSystemStatusProviderConfiguration()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the default configuration.
        /// </summary>
        public static ArchiverRoleSystemStatusProviderConfiguration Default
        {
            get
            {
                // Returns the current section from the container each time, so later configuration
                // changes are picked up.
                return m_sectionContainer.Section;
            }
        }

        /// <summary>
        /// Gets or sets the refresh delay
        /// </summary>
        [ConfigurationProperty(DefaultValue = "00:30:00")]
        public TimeSpan RefreshDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets if the FastRefresh option is chosen
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool AlwaysFastRefresh
        {
            get;
            set;
        }

        #endregion
    }
}

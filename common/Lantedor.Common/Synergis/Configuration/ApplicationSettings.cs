// The client applications' settings, written from their callers in 049 (entity browser menu, licence expiration notice).
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    using Lantedor.Synergis.Configuration.Sections;

    /// <summary>
    /// The settings of the client applications, one group per application. The groups hold their defaults until
    /// the host replaces the sections it has read from its configuration.
    /// </summary>
    public static class ApplicationSettings
    {
        private static readonly ConfigToolApplicationSettings s_configTool = new ConfigToolApplicationSettings();
        private static readonly SecuritySuiteApplicationSettings s_securitySuite = new SecuritySuiteApplicationSettings();

        /// <summary>Gets the Config Tool's settings.</summary>
        public static ConfigToolApplicationSettings ConfigTool
        {
            get { return s_configTool; }
        }

        /// <summary>Gets the settings shared by the Security Suite applications.</summary>
        public static SecuritySuiteApplicationSettings SecuritySuite
        {
            get { return s_securitySuite; }
        }
    }

    /// <summary>The Config Tool's settings group.</summary>
    public sealed class ConfigToolApplicationSettings
    {
        private readonly ConfigToolSettings m_settings = new ConfigToolSettings();

        /// <summary>Gets the sections of the group.</summary>
        public ConfigToolSettings Settings
        {
            get { return m_settings; }
        }
    }

    /// <summary>The sections of the Config Tool's settings.</summary>
    public sealed class ConfigToolSettings
    {
        public ConfigToolSettings()
        {
            Licensing = new LicensingSection();
        }

        /// <summary>Gets or sets the licence notification section; null when the configuration has none.</summary>
        public LicensingSection Licensing { get; set; }
    }

    /// <summary>The Security Suite's settings group.</summary>
    public sealed class SecuritySuiteApplicationSettings
    {
        private readonly SecuritySuiteSettings m_settings = new SecuritySuiteSettings();

        /// <summary>Gets the sections of the group.</summary>
        public SecuritySuiteSettings Settings
        {
            get { return m_settings; }
        }
    }

    /// <summary>The sections of the Security Suite's settings.</summary>
    public sealed class SecuritySuiteSettings
    {
        public SecuritySuiteSettings()
        {
            Presentation = new PresentationSection();
        }

        /// <summary>Gets or sets the presentation section.</summary>
        public PresentationSection Presentation { get; set; }
    }
}

namespace Lantedor.Synergis.Configuration.Sections
{
    /// <summary>When the licence and maintenance (SMA) expiration notices are shown.</summary>
    public class LicensingSection
    {
        public LicensingSection()
        {
            LicenseExpirationThreshold = 30;
            SmaExpirationThreshold = 30;
            ShowNotifications = true;
        }

        /// <summary>Gets or sets how many days before the licence expires the notice starts.</summary>
        public int LicenseExpirationThreshold { get; set; }

        /// <summary>Gets or sets how many days before the maintenance agreement expires the notice starts.</summary>
        public int SmaExpirationThreshold { get; set; }

        /// <summary>Gets or sets how many days after its expiration the maintenance agreement is no longer noticed (0: always).</summary>
        public int IgnoreSmaExpirationThreshold { get; set; }

        /// <summary>Gets or sets whether the maintenance notice falls back on the licence expiration.</summary>
        public bool SmaFallbackOnLicense { get; set; }

        /// <summary>Gets or sets whether the notices are shown at all.</summary>
        public bool ShowNotifications { get; set; }
    }

    /// <summary>How the client applications present themselves.</summary>
    public class PresentationSection
    {
        /// <summary>Gets or sets whether the menus and controls are laid out for touch screens.</summary>
        public bool UseTouchOptimization { get; set; }

        /// <summary>Gets or sets whether tiles are drawn without borders.</summary>
        public bool BorderlessMode { get; set; }

        /// <summary>Gets or sets whether the camera widget shows its automatic seek control (off, as the widget's own default).</summary>
        public bool DisplayAutoSeek { get; set; }
    }
}

// Written from its callers in 048 (Tile): the Security Suite settings under the short name the tile engine uses.
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    /// <summary>The Security Suite's settings (ApplicationSettings.SecuritySuite).</summary>
    public static class SecuritySuite
    {
        public static SecuritySuiteSettings Settings
        {
            get { return ApplicationSettings.SecuritySuite.Settings; }
        }
    }
}

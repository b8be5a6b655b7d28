// Written from its callers in 037 (the Access Manager role registers its settings when it loads).
namespace Lantedor.AccessControl.Interfaces.AccessManager
{
    /// <summary>The role's general settings its services read (from the role's general configuration).</summary>
    public class AccessControlGeneralSettings : IPingDiagnosticsConfig
    {
        public bool PingDiagnosticsEnabled { get; set; }
    }
}

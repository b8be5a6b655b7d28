// Written from its callers in 037 (the Access Manager's periodic unit ping check reads it).
namespace Lantedor.AccessControl.Interfaces.AccessManager
{
    /// <summary>Whether the role pings its units and reports those that do not answer.</summary>
    public interface IPingDiagnosticsConfig
    {
        bool PingDiagnosticsEnabled { get; }
    }
}

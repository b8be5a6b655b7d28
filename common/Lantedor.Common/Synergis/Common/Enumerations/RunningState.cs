// Written from its callers in 049 (EntityBrowserLoggedOnUsersView).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>
    /// Whether an application, role or unit is running.
    /// </summary>
    public enum RunningState
    {
        NotRunning = 0,
        Running,
        /// <summary>The entity has no running state (043's status pages show it blank).</summary>
        NotApplicable,
    }
}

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
        // Named by 037 (the role's state as its health makes it).
        Started,
        Stopped,
        Success,
        Warning,
        RunningWithIssues,
        /// <summary>The entity has no running state (043's status pages show it blank).</summary>
        NotApplicable,
        // Named by 039.
        Disabled,
        Down,
        Failover,
        Idle,
        None,
        NotActivated,
        // Named by 039's door content: a door that is off is not running.
        Off = NotRunning,
    }
}

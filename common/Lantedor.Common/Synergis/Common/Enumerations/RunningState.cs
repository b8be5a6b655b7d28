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
        // Named by 054.
        Warning = 1000,
    }
}

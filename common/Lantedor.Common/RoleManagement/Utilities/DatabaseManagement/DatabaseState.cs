namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>The state of a database layer as its role sees it.</summary>
    public enum DatabaseState
    {
        Stopped,
        Starting,
        DatabaseUnavailable,
        DatabaseReady,
    }
}

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>The kind of server-side database a state machine drives.</summary>
    public enum SqlServerDatabaseType
    {
        Other,
        Archiver,
        AuxArchiver,
    }
}

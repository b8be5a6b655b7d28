namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The kind of role database, as its version table names it.</summary>
    public enum DatabaseTypes
    {
        None = 0,
        RoleDB,
        Archiver,
        Auxiliary,
        ArchiveDatabase,
        Locator,
        AccessManager,
        IdentitySource,
    }
}

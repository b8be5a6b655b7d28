namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The kinds of databases roles keep; the version table records it.</summary>
    public enum DatabaseTypes
    {
        RoleDB,
        Locator,
        Archiver,
        Auxiliary,
        ArchiveDatabase,
        AccessManager,
        IdentitySource,
        // No type: the version table holds no row.
        None,
    }
}

namespace Lantedor.Synergis.Common.Enumerations
{
<<<<<<< HEAD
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
=======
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
>>>>>>> main
    }
}

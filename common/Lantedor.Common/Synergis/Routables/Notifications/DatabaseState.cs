namespace Lantedor.Synergis.Routables.Notifications
{
    /// <summary>Where a role's database stands.</summary>
    public enum DatabaseState
    {
        Stopped,
        Disconnected,
        Creating,
        WaitingForUpgrade,
        Upgrading,
        Connected,
        // The archiver database layer also tells of a database created or upgraded.
        Created,
        Migrated,
    }
}

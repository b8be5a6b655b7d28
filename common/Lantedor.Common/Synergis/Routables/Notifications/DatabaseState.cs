namespace Lantedor.Synergis.Routables.Notifications
{
    /// <summary>The state a role database goes through, as its state machine reports it.</summary>
    public enum DatabaseState
    {
        Stopped,
        Disconnected,
        Creating,
        Created,
        WaitingForUpgrade,
        Upgrading,
        Migrated,
        Connected,
    }
}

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
        Connected
    }
}

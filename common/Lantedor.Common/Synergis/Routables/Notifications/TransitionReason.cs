namespace Lantedor.Synergis.Routables.Notifications
{
    /// <summary>Why a role database changed state.</summary>
    public enum TransitionReason
    {
        None,
        Startup,
        Shutdown,
        ConnectionFailed,
        DatabaseNotFound,
        WrongDatabaseType,
        VersionTooRecent,
        UpgradeFailed,
        CreatingNewDatabase,
        CreationFailed,
        OwnedByOtherArchiver,
    }
}

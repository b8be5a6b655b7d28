namespace Lantedor.Synergis.Routables.Notifications
{
    /// <summary>Why a role's database changed state.</summary>
    public enum TransitionReason
    {
        None,
        Shutdown,
        ConnectionFailed,
        CreatingNewDatabase,
        DatabaseCreated,
        UpgradeRequired,
        UpgradeFailed,
        VersionNewerThanExpected,
        // Reasons the archiver database state machine gives.
        Startup,
        DatabaseNotFound,
        WrongDatabaseType,
        CreationFailed,
        OwnedByOtherArchiver,
    }
}

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Whether a cardholder or a credential grants access.</summary>
    public enum AccessStatus
    {
        Active,
        Inactive,
        Disabled,
        Expired,
        Lost,
        Stolen,
        Requested,
        // Named by 040: a cardholder's state in the status filters, a rule member's access, a credential's download
        // to its units.
        Enabled = Active,
        // Numbered on from Requested: after the alias above they took Inactive's numbers on and collided with them.
        Void = Requested + 1,
        Deleted,
        Granted,
        Denied,
        GrantedAnyway,
        Unreferenced,
        PendingActivation,
        InactiveCardholder,
        InactiveCredential,
        Synchronized,
        NotSynchronized,
        PendingDownload,
        Downloading,
        FailedToDownload,
        Trace,
        // Named by 040 (the report tasks).
        AccessDenied = Denied,
        AccessGranted = Granted,
        Always,
        Blocked,
        NotActivated,
        NotYetActivated,
        Overridden,
        RoleOverridden,
        // Named by 039.
        Allowed,
        Block,
        ExtendedUnlock,
        Grant,
        None,
        RequestToCard,
        Valid,
        // Named by 039's cardholder browser item: a cardholder in the normal state is active.
        Normal = Active,
        // Named by 039's credential service for the credentials whose card request is pending, pointed at that status.
        Pending = Requested,
    }
}

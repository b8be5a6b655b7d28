namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>
    /// When a unit's offline card database is synchronised. Written from its callers in 037 (the
    /// Access Manager's setting for new units, its automatic sync schedule) and 039 (the unit
    /// synchronisation page).
    /// </summary>
    public enum OfflineSynchronizationMode
    {
        /// <summary>No mode set.</summary>
        None,
        /// <summary>Never synchronised.</summary>
        Off,
        /// <summary>Synchronised whenever the data changes.</summary>
        Automatic,
        /// <summary>Synchronised on a schedule.</summary>
        Schedule,
        /// <summary>Synchronised when the unit connects again.</summary>
        ProvisionOnReconnect,
    }
}

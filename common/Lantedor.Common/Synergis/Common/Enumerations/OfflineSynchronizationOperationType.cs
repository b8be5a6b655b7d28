namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>What a unit's offline synchronization is asked for.</summary>
    public enum OfflineSynchronizationOperationType
    {
        All,
        Lockdown,
        Anticipated,
    }
}

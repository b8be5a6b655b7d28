// Written from its callers in 048 (TileLayout).
namespace Lantedor.Synergis.Common.Interfaces.Remoting
{
    /// <summary>Where a command that ran is repeated: on this workstation only, or on those that follow it too.</summary>
    public enum RemotingScope
    {
        SelfOnly = 0,
        All,
        // Named by 054.
        CurrentAndSynchronizedSessions = 1000,
        Linked,
        SelectedTile,
    }
}

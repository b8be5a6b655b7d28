namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    /// <summary>Whether a door's lock is locked (written from 039's system status).</summary>
    public enum DoorLockState
    {
        None,
        Locked,
        Unlocked,
    }
}

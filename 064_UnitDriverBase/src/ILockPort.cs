namespace UnitDriverBase
{
    /// <summary>
    /// The port behind a CcrLock; made by CcrLock.BuildLockPort and shared by everyone who takes
    /// that lock.
    /// </summary>
    public interface ILockPort
    {
    }
}

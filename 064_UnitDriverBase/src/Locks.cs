using System.Threading;

namespace UnitDriverBase
{
    /// <summary>
    /// Makes the reader/writer locks the thread-safe collections share.
    /// </summary>
    public static class Locks
    {
        public static ReaderWriterLockSlim GetLockInstance(LockRecursionPolicy recursionPolicy)
        {
            return new ReaderWriterLockSlim(recursionPolicy);
        }
    }

    /// <summary>
    /// Holds a shared read lock until disposed.
    /// </summary>
    public class ReadOnlyLock : BaseLock
    {
        public ReadOnlyLock(ReaderWriterLockSlim locks) : base(locks)
        {
            _Locks.EnterReadLock();
        }

        public override void Dispose()
        {
            _Locks.ExitReadLock();
        }
    }

    /// <summary>
    /// Holds an upgradeable read lock until disposed, so that a WriteLock may be taken inside it.
    /// </summary>
    public class ReadLock : BaseLock
    {
        public ReadLock(ReaderWriterLockSlim locks) : base(locks)
        {
            _Locks.EnterUpgradeableReadLock();
        }

        public override void Dispose()
        {
            _Locks.ExitUpgradeableReadLock();
        }
    }

    /// <summary>
    /// Holds the write lock until disposed.
    /// </summary>
    public class WriteLock : BaseLock
    {
        public WriteLock(ReaderWriterLockSlim locks) : base(locks)
        {
            _Locks.EnterWriteLock();
        }

        public override void Dispose()
        {
            _Locks.ExitWriteLock();
        }
    }
}

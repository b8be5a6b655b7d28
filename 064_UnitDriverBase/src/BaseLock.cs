/*
 * Holds a caller-supplied ReaderWriterLockSlim for derived disposable lock types, each of which
 * decides in Dispose how that lock is released.
 */
using System;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

namespace UnitDriverBase
{
    public abstract class BaseLock : IDisposable
    {
        protected ReaderWriterLockSlim _Locks;

        public abstract void Dispose();

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Null argument exception is already thrown in EnterLock which is called in derived classes.")]
        public BaseLock(ReaderWriterLockSlim locks)
        {
            // Stores the reference as given, with no null check here.
            _Locks = locks;
        }
    }
}

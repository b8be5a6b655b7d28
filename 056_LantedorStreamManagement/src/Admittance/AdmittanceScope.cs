using System;
using System.Threading;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Allows a thread-safe admittance operation (thread gets blocked while other concurrent threads are using the same application of the same type).
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class AdmittanceScope : IDisposable
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is in use.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in use; otherwise, <c>false</c>.
        /// </value>
        public bool IsInUse { get; private set; }

        /// <summary>
        /// Requests the use of the instance.
        /// </summary>
        internal void Use()
        {
            //tries to acquire the same lock (blocks)
            Monitor.Enter(this);

            // Monitor.Enter is reentrant, so the same thread can take this scope again without
            // blocking; each Use needs a matching Dispose.
            IsInUse = true;
        }

        /// <summary>
        /// Permits use of this instance by another thread.
        /// </summary>
        void IDisposable.Dispose()
        {
            IsInUse = false;

            // Must be called on the thread that called Use, or Monitor.Exit throws
            // SynchronizationLockException.
            Monitor.Exit(this);
        }
    }
}

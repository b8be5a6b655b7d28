using System.Threading;

namespace Lantedor
{
    /// <summary>
    /// Reference counting for shared data: it starts with the creator's reference, and
    /// <see cref="OnFinalRelease"/> runs once the count falls to zero.
    /// </summary>
    public abstract class ReferenceCountedBase : Lantedor.Memory.IReferencableData
    {
        private int m_count = 1;

        /// <summary>Who holds the data last, for traces.</summary>
        public string DebugOwner { get; set; }

        public int ReferenceCount => Volatile.Read(ref m_count);

        public void AddRef()
        {
            Interlocked.Increment(ref m_count);
        }

        public void Release()
        {
            if (Interlocked.Decrement(ref m_count) == 0)
                OnFinalRelease();
        }

        protected abstract void OnFinalRelease();
    }
}

/*
 * Boolean flag held as 0 or 1 so Interlocked can swap it atomically.
 */
using System.Threading;

namespace Lantedor.AccessControl.Utils
{
    public class AtomicBoolean
    {
        private volatile int m_value;

        public bool Value => m_value == 1;

        /// <summary>
        /// Sets newValue only if the flag equals comparand, and returns whether it did.
        /// </summary>
        public bool CompareAndSwap(bool newValue, bool comparand)
        {
            var c = comparand ? 1 : 0;
            var n = newValue ? 1 : 0;
            return Interlocked.CompareExchange(ref m_value, n, c) == c;
        }

        public void Set(bool value)
        {
            m_value = value ? 1 : 0;
        }
    }
}

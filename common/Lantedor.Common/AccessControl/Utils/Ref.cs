// Moved from 041 (which wrote it for its callers) so that 039's card format editor uses the same type.
using System;
using System.Threading;

namespace Lantedor.AccessControl.Utils
{
    /// <summary>A shared reference to an immutable value, replaced atomically.</summary>
    public interface IRef<T> where T : class
    {
        T Value { get; }

        /// <summary>Replaces the value by <paramref name="update"/> of it, retrying while others
        /// swap in between, and returns the value it replaced.</summary>
        T Swap(Func<T, T> update);
    }

    public class Ref<T> : IRef<T> where T : class
    {
        private T m_value;

        public Ref(T value)
        {
            m_value = value;
        }

        public T Value => Volatile.Read(ref m_value);

        public T Swap(Func<T, T> update)
        {
            while (true)
            {
                var old = Value;
                if (Interlocked.CompareExchange(ref m_value, update(old), old) == old)
                    return old;
            }
        }

        /// <summary>The value now (the same as <see cref="Value"/>).</summary>
        public T deref() => Value;

        /// <summary>
        /// Replaces the value by the first item of what <paramref name="update"/> makes of it,
        /// retrying while others swap in between, and returns what the successful attempt made.
        /// </summary>
        public Tuple<T, TResult> Swap2<TResult>(Func<T, Tuple<T, TResult>> update)
        {
            while (true)
            {
                var old = Value;
                var result = update(old);
                if (Interlocked.CompareExchange(ref m_value, result.Item1, old) == old)
                    return result;
            }
        }
    }
}

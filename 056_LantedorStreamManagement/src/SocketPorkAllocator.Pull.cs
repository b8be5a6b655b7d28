namespace Lantedor.StreamManagement
{
    using System.Threading;

    /// <summary>
    /// The pull half of the allocator: the shared map holds the last port handed out, and every
    /// process using the same map name moves it forward with a compare-and-swap.
    /// </summary>
    public partial class SocketPorkAllocator
    {
        /// <summary>
        /// Moves the shared cursor to the next port of [MinPort, MaxPort], wrapping to MinPort
        /// after MaxPort (or when the cursor lies outside the range), and returns that port. A
        /// swap lost to another process is retried after <paramref name="spin"/> has spun once more.
        /// </summary>
        private unsafe ushort InternalPull(SpinWait spin, int attempt)
        {
            var cursor = (int*)m_mapPtr;
            while (true)
            {
                int current = Volatile.Read(ref *cursor);
                int next = current + 1;
                if (next < MinPort || next > MaxPort)
                {
                    next = MinPort;
                }

                if (Interlocked.CompareExchange(ref *cursor, next, current) == current)
                {
                    if (attempt > 0)
                    {
                        s_logger.Debug?.Trace("{0} took {1} attempts to pull port {2}", m_mapName, attempt + 1, next);
                    }
                    return (ushort)next;
                }

                spin.SpinOnce();
                attempt++;
            }
        }
    }
}

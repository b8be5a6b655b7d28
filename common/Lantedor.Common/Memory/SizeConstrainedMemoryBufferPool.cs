// Written from its callers in 051 (the stream connections): a buffer pool that keeps at most a
// given number of released buffers for lending again.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Lantedor.Memory
{
    public class SizeConstrainedMemoryBufferPool : IBufferPool
    {
        /// <summary>
        /// Released arrays waiting to be lent again; m_kept counts them so Return can enforce the
        /// cap without counting the bag.
        /// </summary>
        private readonly ConcurrentBag<byte[]> m_free = new ConcurrentBag<byte[]>();
        private readonly int m_maximumKept;
        private int m_kept;
        private volatile bool m_disposed;

        /// <param name="name">Names the pool in traces.</param>
        /// <param name="maximumKept">How many released buffers are kept at most.</param>
        /// <param name="clearOnRelease">Whether a released buffer is zeroed before it is lent again.</param>
        public SizeConstrainedMemoryBufferPool(string name, int maximumKept, bool clearOnRelease)
        {
            Name = name;
            m_maximumKept = maximumKept;
            ClearOnRelease = clearOnRelease;
        }

        public string Name { get; private set; }
        public bool ClearOnRelease { get; private set; }

        /// <summary>
        /// Takes any kept array and reuses it when it is long enough, else allocates exactly size
        /// bytes; a kept array that is too short is dropped. E.g. a kept 4096-byte array serves a
        /// request for 1000 as DataSize 1000 with AllocatedSize 4096, while a request for 8192
        /// discards it.
        /// </summary>
        public IBuffer GetBuffer(int size, string owner)
        {
            byte[] data;
            if (m_free.TryTake(out data))
            {
                Interlocked.Decrement(ref m_kept);
                if (data.Length < size)
                    data = new byte[size];
            }
            else
            {
                data = new byte[size];
            }
            return new PooledBuffer(this, data, size);
        }

        public void Dispose()
        {
            m_disposed = true;
            byte[] ignored;
            while (m_free.TryTake(out ignored)) { }
        }

        private void Return(byte[] data)
        {
            // Reserving the slot by incrementing before the add keeps concurrent returns from
            // pushing the bag past the cap; a return that overshoots undoes its increment and lets
            // the array go, so with maximumKept 0 nothing is ever kept.
            if (m_disposed || Interlocked.Increment(ref m_kept) > m_maximumKept)
            {
                if (!m_disposed)
                    Interlocked.Decrement(ref m_kept);
                return;
            }
            // The whole array is zeroed, not just its first DataSize bytes.
            if (ClearOnRelease)
                Array.Clear(data, 0, data.Length);
            m_free.Add(data);
        }

        private sealed class PooledBuffer : IBuffer
        {
            private SizeConstrainedMemoryBufferPool m_pool;

            public PooledBuffer(SizeConstrainedMemoryBufferPool pool, byte[] data, int size)
            {
                m_pool = pool;
                Data = data;
                DataSize = size;
            }

            public byte[] Data { get; private set; }
            public int DataOffset { get { return 0; } }
            public int DataSize { get; set; }
            public int AllocatedSize { get { return Data.Length - DataOffset; } }
            public DateTime FrameTime { get; set; }

            public void Release()
            {
                // Swapping in null makes Release act once, so one array never enters the bag
                // twice; Data must not be used afterwards, since it may already be lent again.
                var pool = Interlocked.Exchange(ref m_pool, null);
                if (pool != null)
                    pool.Return(Data);
            }
        }
    }
}

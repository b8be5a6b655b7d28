using System;
using System.Collections.Concurrent;

namespace Lantedor.Memory
{
    /// <summary>
    /// A block of memory lent by a pool; Release hands it back.
    /// </summary>
    public interface IBuffer
    {
        byte[] Data { get; }
        int DataOffset { get; }
        /// <summary>
        /// The bytes in use, from DataOffset on.
        /// </summary>
        int DataSize { get; set; }
        /// <summary>
        /// The room from DataOffset to the end of Data, which a read may fill.
        /// </summary>
        int AllocatedSize { get; }
        /// <summary>
        /// The time of the frame the bytes belong to, set by whoever fills the buffer.
        /// </summary>
        DateTime FrameTime { get; set; }
        void Release();
    }

    public interface IBufferPool : IDisposable
    {
        /// <summary>
        /// A buffer of at least size bytes, its DataSize set to size; owner names the user.
        /// </summary>
        IBuffer GetBuffer(int size, string owner);
    }

    /// <summary>
    /// Keeps released arrays and lends them again to requests they are large enough for.
    /// </summary>
    public class MemoryBufferPool : IBufferPool
    {
        private readonly ConcurrentBag<byte[]> m_free = new ConcurrentBag<byte[]>();
        private volatile bool m_disposed;

        public MemoryBufferPool(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IBuffer GetBuffer(int size, string owner)
        {
            byte[] data;
            if (!m_free.TryTake(out data) || data.Length < size)
            {
                // A kept array too small for this request is dropped; the new one replaces it.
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
            if (!m_disposed)
            {
                m_free.Add(data);
            }
        }

        private sealed class PooledBuffer : IBuffer
        {
            private MemoryBufferPool m_pool;

            public PooledBuffer(MemoryBufferPool pool, byte[] data, int size)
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
                // Only the first Release returns the array, so a double release cannot lend it twice.
                var pool = System.Threading.Interlocked.Exchange(ref m_pool, null);
                if (pool != null)
                {
                    pool.Return(Data);
                }
            }
        }
    }
}

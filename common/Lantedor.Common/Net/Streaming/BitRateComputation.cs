using System;
using System.Diagnostics;
using System.Threading;
using Lantedor.Network;

namespace Lantedor.Net.Streaming
{
    /// <summary>Measures the rate of the bytes counted since <see cref="Start"/>; <see cref="Compute"/> refreshes <see cref="BitRate"/>.</summary>
    public class BitRateComputation
    {
        private readonly Stopwatch m_stopwatch = new Stopwatch();
        private long m_bytes;

        public BitRate BitRate { get; private set; } = BitRate.Zero;

        public void Start()
        {
            Interlocked.Exchange(ref m_bytes, 0);
            m_stopwatch.Restart();
        }

        /// <summary>Starts again from no bytes and no rate.</summary>
        public void Reset()
        {
            Start();
            BitRate = BitRate.Zero;
        }

        public void AddBytes(uint count)
        {
            Interlocked.Add(ref m_bytes, count);
        }

        public void Compute()
        {
            BitRate = BitRate.FromBytes(Interlocked.Read(ref m_bytes), m_stopwatch.Elapsed);
        }
    }
}

/*
 * Copies each block of bytes into a pooled buffer and sends it unchanged to one forwarder,
 * dropping data while no forwarder is set.
 */
using System;
using Lantedor.Memory;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace UniversalUnitDriver
{
    public class PassthroughPacketizer : IPacketizer, IDisposable
    {
        IBufferPool m_bufferPool = new MemoryBufferPool("PassthroughPacketizerBufferPool");
        IStreamForwarder m_target;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases the pool; the finalizer passes false and releases
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((IDisposable)m_bufferPool).Dispose();
            }
        }

        ~PassthroughPacketizer()
        {
            Dispose(false);
        }

        public void Packetize(byte[] bytes, int size)
        {
            if (m_target != null)
            {
                IBuffer buffer = m_bufferPool.GetBuffer(size, "PassthroughPacketizerBufferPool");
                // Copies the first size bytes of the input into the buffer, starting at the
                // buffer's data offset.
                Buffer.BlockCopy(bytes, 0, buffer.Data, buffer.DataOffset, size);
                m_target.Send(buffer);
            }
        }

        /// <summary>
        /// Passing null stops forwarding.
        /// </summary>
        public void SetForwarder(IStreamForwarder target)
        {
            m_target = target;
        }
    }
}

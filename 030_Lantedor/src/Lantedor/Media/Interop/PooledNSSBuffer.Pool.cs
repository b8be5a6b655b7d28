// New file (not of the first commit): the half of the partial class PooledNSSBuffer that the first
// commit lacks, written from its callers (PooledNSSBuffer.cs and AsfFileWriter.cs).
namespace Lantedor.Media.Interop
{
    public unsafe partial class PooledNSSBuffer
    {
        /// <summary>
        /// The pool holds one reference to the sample; the writer holds another while the sample
        /// is queued for writing. A count above one after AddRef/Release means it is still in use.
        /// </summary>
        public bool IsInUse()
        {
            if (m_pBuffer == null)
                return false;
            INSSBuffer.AddRef(m_pBuffer);
            return INSSBuffer.Release(m_pBuffer) > 1;
        }

        /// <summary>The capacity of the sample buffer in bytes (INSSBuffer::GetMaxLength).</summary>
        public uint Length()
        {
            uint tMaxLength = 0;
            if (m_pBuffer != null)
                INSSBuffer.GetMaxLength(m_pBuffer, &tMaxLength);
            return tMaxLength;
        }

        /// <summary>Drops the pool's reference to the native sample, once.</summary>
        private void ReleaseBuffer()
        {
            INSSBuffer* tBuffer = m_pBuffer;
            m_pBuffer = null;
            if (tBuffer != null)
                INSSBuffer.Release(tBuffer);
        }
    }
}

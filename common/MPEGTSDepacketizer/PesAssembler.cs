using System;

namespace MPEGTSDepacketizer
{
    /// <summary>
    /// Collects the TS payloads of one PES packet, from the packet that starts it to the next
    /// start (or to its declared length), and finds its elementary stream bytes and PTS.
    /// </summary>
    internal class PesAssembler
    {
        private byte[] m_data = new byte[64 * 1024];
        private int m_size;
        private bool m_started;
        private int m_continuity;

        public byte[] Data { get { return m_data; } }

        /// <summary>
        /// The PES declared its length and all of it has arrived.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                if (!m_started || m_size < 6)
                {
                    return false;
                }
                int declared = (m_data[4] << 8) | m_data[5];
                return declared != 0 && m_size >= 6 + declared;
            }
        }

        public void Start()
        {
            m_started = true;
            m_size = 0;
        }

        public bool IsStarted { get { return m_started; } }

        /// <summary>
        /// The continuity counter of the last TS packet added.
        /// </summary>
        public int Continuity { get { return m_continuity; } }

        public void Add(byte[] buffer, int offset, int count, int continuity)
        {
            m_continuity = continuity;
            if (m_size + count > m_data.Length)
            {
                Array.Resize(ref m_data, Math.Max(m_data.Length * 2, m_size + count));
            }
            Buffer.BlockCopy(buffer, offset, m_data, m_size, count);
            m_size += count;
        }

        public void Reset()
        {
            m_started = false;
            m_size = 0;
        }

        /// <summary>
        /// pts is the 33-bit PTS, or -1 when the PES has none.
        /// </summary>
        public bool TryGetElementaryStream(out int offset, out int size, out long pts)
        {
            offset = 0;
            size = 0;
            pts = -1;
            if (!m_started || m_size < 9 || m_data[0] != 0 || m_data[1] != 0 || m_data[2] != 1)
            {
                return false;
            }
            int headerDataLength = m_data[8];
            offset = 9 + headerDataLength;
            int end = m_size;
            int declared = (m_data[4] << 8) | m_data[5];
            if (declared != 0)
            {
                end = Math.Min(end, 6 + declared);
            }
            if (offset > end)
            {
                return false;
            }
            if ((m_data[7] & 0x80) != 0 && headerDataLength >= 5)
            {
                pts = ((long)(m_data[9] & 0x0E) << 29) | ((long)m_data[10] << 22) | ((long)(m_data[11] & 0xFE) << 14)
                      | ((long)m_data[12] << 7) | ((long)m_data[13] >> 1);
            }
            size = end - offset;
            return true;
        }
    }
}

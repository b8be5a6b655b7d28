using System;
using System.Diagnostics;

namespace PacketForwarder
{
    /// <summary>
    /// Writes the fixed 12-byte RTP header (RFC 3550) of one outgoing stream: version 2, no
    /// padding, extension or CSRC, one random SSRC, and a sequence number that starts at random
    /// and grows by one for each packet written.
    /// </summary>
    public class RtpPacketWriter
    {
        public const int HeaderSize = 12;
        /// <summary>
        /// The largest payload put in one packet, so that header and payload fit an Ethernet MTU
        /// with IP and UDP headers.
        /// </summary>
        public const int MaxPayloadSize = 1400;
        /// <summary>
        /// The clock rate of every video payload format used here.
        /// </summary>
        public const int VideoClockRate = 90000;

        private static readonly Random s_random = new Random();
        private readonly byte m_payloadType;
        private readonly uint m_ssrc;
        private ushort m_sequenceNumber;

        public RtpPacketWriter(byte payloadType)
        {
            m_payloadType = (byte)(payloadType & 0x7F);
            lock (s_random)
            {
                m_ssrc = (uint)s_random.Next() ^ ((uint)s_random.Next() << 1);
                m_sequenceNumber = (ushort)s_random.Next(ushort.MaxValue + 1);
            }
        }

        /// <summary>
        /// Writes the header at packet[offset] and moves to the next sequence number; returns the
        /// header size.
        /// </summary>
        public int WriteHeader(byte[] packet, int offset, uint timestamp, bool marker)
        {
            packet[offset] = 0x80;
            packet[offset + 1] = (byte)((marker ? 0x80 : 0x00) | m_payloadType);
            packet[offset + 2] = (byte)(m_sequenceNumber >> 8);
            packet[offset + 3] = (byte)m_sequenceNumber;
            WriteUInt32(packet, offset + 4, timestamp);
            WriteUInt32(packet, offset + 8, m_ssrc);
            m_sequenceNumber++;
            return HeaderSize;
        }

        /// <summary>
        /// This machine's monotonic clock in 90 kHz units, for streams whose frames carry no time
        /// of their own.
        /// </summary>
        public static uint ClockTimestamp()
        {
            long ticks = Stopwatch.GetTimestamp();
            return (uint)(ticks / Stopwatch.Frequency * VideoClockRate
                          + ticks % Stopwatch.Frequency * VideoClockRate / Stopwatch.Frequency);
        }

        private static void WriteUInt32(byte[] packet, int offset, uint value)
        {
            packet[offset] = (byte)(value >> 24);
            packet[offset + 1] = (byte)(value >> 16);
            packet[offset + 2] = (byte)(value >> 8);
            packet[offset + 3] = (byte)value;
        }
    }
}

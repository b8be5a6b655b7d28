// Written from its callers in 051: an RTP packet held in a pooled buffer (RFC 3550 fixed header).
using System;
using Lantedor.Memory;

namespace Lantedor.Net.Streaming.Rtp
{
    /// <summary>
    /// Reads the RTP fixed header straight from the pooled buffer's bytes, so every property
    /// reflects the buffer's current contents. The packet owns the buffer and releases it on
    /// Dispose.
    /// </summary>
    public class RtpPacket : IDisposable
    {
        public const int HeaderSize = 12;

        public RtpPacket(IBuffer buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException(nameof(buffer));
            // Requiring the 12 header bytes keeps every header getter within the data.
            if (buffer.DataSize < HeaderSize)
                throw new ArgumentException("An RTP packet holds at least its 12-byte header.", nameof(buffer));
            Buffer = buffer;
        }

        public IBuffer Buffer { get; }

        /// <summary>
        /// Indexes from DataOffset, so index 0 is the first header byte and not the start of the
        /// array.
        /// </summary>
        private byte this[int index] { get { return Buffer.Data[Buffer.DataOffset + index]; } }

        public bool Marker { get { return (this[1] & 0x80) != 0; } }
        public int PayloadType { get { return this[1] & 0x7F; } }
        public ushort SequenceNumber { get { return (ushort)(this[2] << 8 | this[3]); } }
        public uint Timestamp { get { return (uint)(this[4] << 24 | this[5] << 16 | this[6] << 8 | this[7]); } }
        public uint Ssrc
        {
            get { return (uint)(this[8] << 24 | this[9] << 16 | this[10] << 8 | this[11]); }
            set
            {
                // Writes big-endian in place: 0x11223344 puts 0x11 at byte 8 and 0x44 at byte 11.
                for (int i = 0; i < 4; i++)
                    Buffer.Data[Buffer.DataOffset + 8 + i] = (byte)(value >> (24 - 8 * i));
            }
        }
        /// <summary>
        /// Skips the 12-byte header plus 4 bytes per CSRC, counted in the low four bits of byte 0.
        /// A first byte of 0x82 puts the payload 20 bytes past DataOffset.
        /// </summary>
        public int PayloadOffset { get { return Buffer.DataOffset + HeaderSize + 4 * (this[0] & 0x0F); } }
        /// <summary>
        /// Counts everything from the payload offset to the end of the data.
        /// </summary>
        public int PayloadSize { get { return Buffer.DataOffset + Buffer.DataSize - PayloadOffset; } }

        /// <summary>Writes a fixed header (version 2, no CSRC) and the payload into a buffer of the pool.</summary>
        public static RtpPacket Create(IBufferPool pool, int payloadType, bool marker, ushort sequenceNumber, uint timestamp, uint ssrc, byte[] payload, int offset, int count, DateTime frameTime)
        {
            var buffer = pool.GetBuffer(HeaderSize + count, "RtpPacket");
            var data = buffer.Data;
            var o = buffer.DataOffset;
            // 0x80 sets version 2 with no padding, no extension and a CSRC count of 0, so the
            // payload starts right after the 12 header bytes.
            data[o] = 0x80;
            data[o + 1] = (byte)((marker ? 0x80 : 0) | (payloadType & 0x7F));
            data[o + 2] = (byte)(sequenceNumber >> 8);
            data[o + 3] = (byte)sequenceNumber;
            for (int i = 0; i < 4; i++)
            {
                data[o + 4 + i] = (byte)(timestamp >> (24 - 8 * i));
                data[o + 8 + i] = (byte)(ssrc >> (24 - 8 * i));
            }
            Array.Copy(payload, offset, data, o + HeaderSize, count);
            buffer.DataSize = HeaderSize + count;
            buffer.FrameTime = frameTime;
            return new RtpPacket(buffer);
        }

        public void Dispose()
        {
            Buffer.Release();
        }
    }
}

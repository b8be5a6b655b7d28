/*
 * Create maps a PMT stream type to a payloader: MPEG-1/2 video gets the static RTP type 32, while
 * MPEG-4 visual (plain chunking) and H.264 (NAL packetizing) share dynamic type 96. Other types
 * give null, and IsSupported accepts exactly the four that Create handles. Each subclass's Send
 * splits the unit and calls the shared BuildPacket, which takes a pooled buffer and writes the RTP
 * header, an optional payload header and the data. Packets reach the forwarder in order as they
 * are built, all with the call's timestamp. The header arrays are per-instance fields reused for
 * every packet, so one instance must not run Send on two threads at once.
 */
using System;
using Lantedor.Memory;
using PacketForwarder;
using UnitDriverBase;

namespace MPEGTSDepacketizer
{
    /// <summary>
    /// Cuts one access unit of a video elementary stream into RTP packets of its payload format,
    /// the marker bit on the last.
    /// </summary>
    internal abstract class ElementaryStreamPayloader
    {
        private const byte Mpeg1VideoStreamType = 0x01;
        private const byte Mpeg2VideoStreamType = 0x02;
        private const byte Mpeg4VisualStreamType = 0x10;
        private const byte H264StreamType = 0x1B;
        /// <summary>
        /// 96 is the first value of RTP's dynamic payload type range, used because MPEG-4 visual
        /// and H.264 have no static type.
        /// </summary>
        private const byte DynamicPayloadType = 96;

        private readonly IBufferPool m_bufferPool;
        protected readonly RtpPacketWriter m_writer;

        protected ElementaryStreamPayloader(IBufferPool bufferPool, byte payloadType)
        {
            m_bufferPool = bufferPool;
            m_writer = new RtpPacketWriter(payloadType);
        }

        public static bool IsSupported(byte streamType)
        {
            return streamType == Mpeg1VideoStreamType || streamType == Mpeg2VideoStreamType ||
                   streamType == Mpeg4VisualStreamType || streamType == H264StreamType;
        }

        /// <summary>
        /// Returns null for any type IsSupported rejects; the depacketizer only reaches this after
        /// IsSupported accepted the type.
        /// </summary>
        public static ElementaryStreamPayloader Create(byte streamType, IBufferPool bufferPool)
        {
            switch (streamType)
            {
                case Mpeg1VideoStreamType:
                case Mpeg2VideoStreamType:
                    return new MpegVideoPayloader(bufferPool);
                case Mpeg4VisualStreamType:
                    return new ChunkPayloader(bufferPool, DynamicPayloadType);
                case H264StreamType:
                    return new H264Payloader(bufferPool);
                default:
                    return null;
            }
        }

        /// <summary>
        /// data[offset, offset + size) holds one whole access unit, and every packet built from it
        /// carries timestamp.
        /// </summary>
        public abstract void Send(IStreamForwarder forwarder, byte[] data, int offset, int size, uint timestamp);

        /// <summary>
        /// A pooled buffer holding the RTP header, then header.Length bytes of payload header,
        /// then count bytes of data from offset.
        /// </summary>
        protected IBuffer BuildPacket(uint timestamp, bool marker, byte[] payloadHeader, int payloadHeaderSize, byte[] data, int offset, int count)
        {
            // The buffer is sized exactly for header + payload header + data. Every subclass keeps
            // payloadHeaderSize + count within MaxPayloadSize, so no packet exceeds HeaderSize +
            // MaxPayloadSize.
            var buffer = m_bufferPool.GetBuffer(RtpPacketWriter.HeaderSize + payloadHeaderSize + count, "MpegTsDepacketizer");
            // Writing starts at the buffer's DataOffset, not at 0, and DataSize is later counted
            // from that offset.
            int p = buffer.DataOffset;
            // WriteHeader returns the number of bytes it wrote, and p moves past them.
            p += m_writer.WriteHeader(buffer.Data, p, timestamp, marker);
            // The guard lets payloadless callers pass a null header with size 0.
            if (payloadHeaderSize > 0)
            {
                Buffer.BlockCopy(payloadHeader, 0, buffer.Data, p, payloadHeaderSize);
                p += payloadHeaderSize;
            }
            Buffer.BlockCopy(data, offset, buffer.Data, p, count);
            // DataSize ends up as the RTP header length + payloadHeaderSize + count, because the
            // starting DataOffset is subtracted.
            buffer.DataSize = p + count - buffer.DataOffset;
            return buffer;
        }

        /// <summary>
        /// RFC 6416 (MPEG-4 visual): the stream's bytes as they come, cut to the packet size.
        /// </summary>
        private class ChunkPayloader : ElementaryStreamPayloader
        {
            public ChunkPayloader(IBufferPool bufferPool, byte payloadType) : base(bufferPool, payloadType)
            {
            }

            public override void Send(IStreamForwarder forwarder, byte[] data, int offset, int size, uint timestamp)
            {
                // A size of 0 sends nothing. A unit of 2.5 × MaxPayloadSize gives three packets,
                // and only the half-full last one has the marker set.
                for (int sent = 0; sent < size;)
                {
                    int chunk = Math.Min(size - sent, RtpPacketWriter.MaxPayloadSize);
                    forwarder.Send(BuildPacket(timestamp, sent + chunk == size, null, 0, data, offset + sent, chunk));
                    sent += chunk;
                }
            }
        }

        /// <summary>
        /// RFC 2250 section 3 (MPEG-1/2 video, payload type 32): a 4-byte video-specific header
        /// with the picture's temporal reference and type, S when the packet holds a sequence
        /// header, B on the first packet and E on the last.
        /// </summary>
        private class MpegVideoPayloader : ElementaryStreamPayloader
        {
            private const byte MpvPayloadType = 32;
            /// <summary>
            /// Rewritten before each BuildPacket, which copies it into the packet, so reusing one
            /// array across packets is fine within a single call.
            /// </summary>
            private readonly byte[] m_header = new byte[4];

            public MpegVideoPayloader(IBufferPool bufferPool) : base(bufferPool, MpvPayloadType)
            {
            }

            public override void Send(IStreamForwarder forwarder, byte[] data, int offset, int size, uint timestamp)
            {
                // These stay 0 when the unit has no complete picture header, so the packets then
                // carry temporal reference 0 and picture type 0.
                int temporalReference = 0;
                int pictureType = 0;
                int motionBits = 0;
                // 00 00 01 00 is the picture start code, and the first one in the unit is used.
                int picture = FindStartCode(data, offset, offset + size, 0x00);
                // Needs the 4 start-code bytes plus the 5 header bytes read below, all inside the
                // unit.
                if (picture >= 0 && picture + 9 <= offset + size)
                {
                    // After the start code: temporal_reference(10) picture_coding_type(3)
                    // vbv_delay(16), then for P and B pictures full_pel_forward_vector(1)
                    // forward_f_code(3), and for B pictures the backward pair.
                    ulong bits = 0;
                    // Packs the 5 bytes into a 40-bit value. Bits 39–30 are temporal_reference,
                    // 29–27 coding type, 26–11 vbv_delay, 10–7 the forward full-pel bit and
                    // f_code, and 6–3 the backward pair.
                    for (int i = 4; i < 9; i++)
                    {
                        bits = (bits << 8) | data[picture + i];
                    }
                    temporalReference = (int)(bits >> 30) & 0x3FF;
                    pictureType = (int)(bits >> 27) & 0x07;
                    int forward = (int)(bits >> 7) & 0x0F;
                    int backward = (int)(bits >> 3) & 0x0F;
                    if (pictureType == 2)
                    {
                        motionBits = forward;
                    }
                    else if (pictureType == 3)
                    {
                        motionBits = (backward << 4) | forward;
                    }
                }
                for (int sent = 0; sent < size;)
                {
                    // The 4-byte header counts against MaxPayloadSize, so each chunk is 4 bytes
                    // shorter than with ChunkPayloader.
                    int chunk = Math.Min(size - sent, RtpPacketWriter.MaxPayloadSize - m_header.Length);
                    bool first = sent == 0;
                    bool last = sent + chunk == size;
                    // S is decided per packet, and only a 00 00 01 B3 whose four bytes all lie
                    // inside this chunk is found.
                    bool sequenceHeader = FindStartCode(data, offset + sent, offset + sent + chunk, 0xB3) >= 0;
                    // Byte 0 keeps the zero MBZ and T bits and takes the top 2 bits of the 10-bit
                    // temporal reference; byte 1 takes the low 8.
                    m_header[0] = (byte)(temporalReference >> 8);
                    m_header[1] = (byte)temporalReference;
                    m_header[2] = (byte)((sequenceHeader ? 0x20 : 0) | (first ? 0x10 : 0) | (last ? 0x08 : 0) | pictureType);
                    m_header[3] = (byte)motionBits;
                    forwarder.Send(BuildPacket(timestamp, last, m_header, m_header.Length, data, offset + sent, chunk));
                    sent += chunk;
                }
            }

            /// <summary>
            /// Returns the index of the first 00 of a 00 00 01 code sequence lying wholly within
            /// [from, to), or -1.
            /// </summary>
            private static int FindStartCode(byte[] data, int from, int to, byte code)
            {
                for (int i = from; i + 3 < to; i++)
                {
                    if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1 && data[i + 3] == code)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// RFC 6184 (H.264, non-interleaved mode): the access unit's NAL units without their start
        /// codes, each in its own packet, or in FU-A fragments when larger than a packet.
        /// </summary>
        private class H264Payloader : ElementaryStreamPayloader
        {
            /// <summary>
            /// 28 is the FU-A NAL unit type.
            /// </summary>
            private const int FuIndicatorType = 28;
            /// <summary>
            /// FU indicator and FU header, rewritten for each fragment before BuildPacket copies
            /// them.
            /// </summary>
            private readonly byte[] m_fuHeader = new byte[2];

            public H264Payloader(IBufferPool bufferPool) : base(bufferPool, DynamicPayloadType)
            {
            }

            public override void Send(IStreamForwarder forwarder, byte[] data, int offset, int size, uint timestamp)
            {
                // Example: 00 00 00 01 67 … 00 00 01 68 … gives nal at 67. next lands on 68 and
                // nalEnd = next − 3 points at that 00 00 01. If the next code were 00 00 00 01,
                // the trim loop below drops its extra leading zero from the previous NAL.
                int end = offset + size;
                int nal = NextNal(data, offset, end);
                while (nal >= 0)
                {
                    int next = NextNal(data, nal, end);
                    int nalEnd = next >= 0 ? next - 3 : end;
                    // Trailing zero bytes belong to no NAL unit.
                    while (nalEnd > nal && data[nalEnd - 1] == 0)
                    {
                        nalEnd--;
                    }
                    // A NAL left empty after trimming is skipped rather than sent as an empty
                    // packet.
                    if (nalEnd > nal)
                    {
                        // Only the last NAL of the unit (no further start code) may get the
                        // marker.
                        SendNal(forwarder, data, nal, nalEnd - nal, timestamp, next < 0);
                    }
                    nal = next;
                }
            }

            private void SendNal(IStreamForwarder forwarder, byte[] data, int nal, int size, uint timestamp, bool lastOfUnit)
            {
                // A single NAL unit packet carries the NAL, header byte included, with no extra
                // header.
                if (size <= RtpPacketWriter.MaxPayloadSize)
                {
                    forwarder.Send(BuildPacket(timestamp, lastOfUnit, null, 0, data, nal, size));
                    return;
                }
                // A fragmented NAL's header byte is not sent as data. Its F and NRI bits (0xE0) go
                // into the FU indicator and its type (0x1F) into the FU header.
                byte nalHeader = data[nal];
                int maxChunk = RtpPacketWriter.MaxPayloadSize - m_fuHeader.Length;
                // sent starts at 1 to skip that header byte. With size − 1 = 2 × maxChunk there
                // are two fragments, the first with S (0x80) and the second with E (0x40).
                for (int sent = 1; sent < size;)
                {
                    int chunk = Math.Min(size - sent, maxChunk);
                    bool first = sent == 1;
                    bool last = sent + chunk == size;
                    m_fuHeader[0] = (byte)((nalHeader & 0xE0) | FuIndicatorType);
                    m_fuHeader[1] = (byte)((first ? 0x80 : 0) | (last ? 0x40 : 0) | (nalHeader & 0x1F));
                    // The marker is set only on the final fragment, and only when this NAL ends
                    // the unit.
                    forwarder.Send(BuildPacket(timestamp, last && lastOfUnit, m_fuHeader, m_fuHeader.Length, data, nal + sent, chunk));
                    sent += chunk;
                }
            }

            /// <summary>
            /// The first byte after the next 00 00 01 at or after from, or -1.
            /// </summary>
            private static int NextNal(byte[] data, int from, int end)
            {
                // A start code with no byte after it inside end returns -1, so it yields no NAL.
                for (int i = from; i + 2 < end; i++)
                {
                    if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1)
                    {
                        return i + 3 < end ? i + 3 : -1;
                    }
                }
                return -1;
            }
        }
    }
}

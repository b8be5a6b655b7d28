/*
 * Turns whole pictures into RTP packets for a stream forwarder. SetForwarder must be called before
 * Packetize, or every picture is ignored. Packetize recognises the format from the first bytes:
 * baseline JPEG goes through JpegFrame.TryParse and SendJpeg, JPEG 2000 goes to SendJpeg2000. Each
 * packet is a pool buffer holding the RTP header, the payload header and a slice of the picture,
 * and is handed to the forwarder. After Dispose, further calls do nothing.
 */
using System;
using Lantedor.Memory;
using PacketForwarder;
using UnitDriverBase;

namespace JPEGPacketizer
{
    /// <summary>
    /// Takes one whole picture per Packetize call and sends it as RTP packets to the forwarder,
    /// all with the picture's 90 kHz timestamp and the marker bit on the last one. A baseline
    /// JPEG goes out as RFC 2435 (payload type 26, its quantization tables in band with Q 255);
    /// a JPEG 2000 codestream as RFC 5371 (dynamic payload type 96). Anything else is dropped.
    /// </summary>
    public class JPEGPacketizer : IPacketizer
    {
        private const string TraceName = "JPEGPacketizer";
        /// <summary>
        /// 26 is the static RTP payload type for JPEG, and 96 is the first dynamic one.
        /// </summary>
        private const byte JpegPayloadType = 26;
        private const byte Jpeg2000PayloadType = 96;
        /// <summary>
        /// Fixed sizes of the payload headers: the 8-byte JPEG main header, the 4-byte restart
        /// header, and the 8-byte JPEG 2000 header.
        /// </summary>
        private const int JpegHeaderSize = 8;
        private const int RestartHeaderSize = 4;
        private const int Jpeg2000HeaderSize = 8;

        private readonly IBufferPool m_bufferPool = new MemoryBufferPool("JPEGPacketizer RTP Buffer pool");
        private readonly RtpPacketWriter m_jpegWriter = new RtpPacketWriter(JpegPayloadType);
        private readonly RtpPacketWriter m_jpeg2000Writer = new RtpPacketWriter(Jpeg2000PayloadType);
        private IStreamForwarder m_target;
        /// <summary>
        /// Makes the unsupported-format warning appear once per instance, not once per picture.
        /// </summary>
        private bool m_warnedUnsupported;
        private bool m_disposed;

        public void SetForwarder(IStreamForwarder target)
        {
            m_target = target;
        }

        public void Packetize(byte[] bytes, int size)
        {
            // Read into a local so that a SetForwarder or Dispose on another thread cannot null it
            // after the check.
            var target = m_target;
            // At least four bytes are required because the JPEG 2000 check reads bytes 0 to 3.
            if (target == null || m_disposed || bytes == null || size < 4)
            {
                return;
            }
            // Taken once so that every packet of this picture shares the same timestamp.
            uint timestamp = RtpPacketWriter.ClockTimestamp();
            // FF D8 is the JPEG start-of-image marker. A picture that fails TryParse falls through
            // to the warning.
            if (bytes[0] == 0xFF && bytes[1] == 0xD8)
            {
                JpegFrame frame;
                if (JpegFrame.TryParse(bytes, size, out frame))
                {
                    SendJpeg(target, bytes, frame, timestamp);
                    return;
                }
            }
            else if (bytes[0] == 0xFF && bytes[1] == 0x4F && bytes[2] == 0xFF && bytes[3] == 0x51)
            {
                // FF 4F FF 51 is the JPEG 2000 SOC marker followed by SIZ.
                SendJpeg2000(target, bytes, size, timestamp);
                return;
            }
            if (!m_warnedUnsupported)
            {
                m_warnedUnsupported = true;
                DebugTrace.Warning(TraceName, Guid.Empty, "Pictures that are neither baseline JPEG (4:2:2 or 4:2:0, at most 2040x2040) nor JPEG 2000 are dropped.");
            }
        }

        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                m_target = null;
                // The pool is released once. A later Packetize returns early because m_disposed is
                // checked.
                m_bufferPool.Dispose();
            }
        }

        private void SendJpeg(IStreamForwarder target, byte[] bytes, JpegFrame frame, uint timestamp)
        {
            int offset = 0;
            while (offset < frame.ScanSize)
            {
                // Example: with a restart interval and two 64-byte tables, the first packet's
                // header is 8 + 4 + 4 + 128 = 144 bytes, and later packets use 12.
                int headerSize = JpegHeaderSize + (frame.RestartInterval > 0 ? RestartHeaderSize : 0);
                if (offset == 0)
                {
                    headerSize += 4 + frame.QuantizationSize;
                }
                // Each packet carries as many scan bytes as still fit beside its headers within
                // MaxPayloadSize.
                int chunk = Math.Min(frame.ScanSize - offset, RtpPacketWriter.MaxPayloadSize - headerSize);
                // The final slice sets the RTP marker bit through WriteHeader.
                bool last = offset + chunk == frame.ScanSize;

                // Sized for exactly the RTP header, the payload headers and this slice.
                var buffer = m_bufferPool.GetBuffer(RtpPacketWriter.HeaderSize + headerSize + chunk, TraceName);
                var data = buffer.Data;
                int p = buffer.DataOffset;
                p += m_jpegWriter.WriteHeader(data, p, timestamp, last);

                // Main JPEG header: type-specific, 24-bit fragment offset, type, Q, width/8, height/8.
                data[p++] = 0;
                // The fragment offset counts scan bytes only, without any headers, so the second
                // packet's offset equals the first packet's chunk.
                data[p++] = (byte)(offset >> 16);
                data[p++] = (byte)(offset >> 8);
                data[p++] = (byte)offset;
                // Adding 64 gives types 64 or 65, which tell the receiver that restart markers are
                // present.
                data[p++] = (byte)(frame.Type + (frame.RestartInterval > 0 ? 64 : 0));
                data[p++] = 255;
                // Rounded up to whole 8-pixel blocks: width 1921 gives 241, and the 2040 limit
                // gives 255, the largest value a byte holds.
                data[p++] = (byte)((frame.Width + 7) / 8);
                data[p++] = (byte)((frame.Height + 7) / 8);
                if (frame.RestartInterval > 0)
                {
                    // Packets are not cut on restart intervals, so F and L are set with count 0x3FFF.
                    data[p++] = (byte)(frame.RestartInterval >> 8);
                    data[p++] = (byte)frame.RestartInterval;
                    data[p++] = 0xFF;
                    data[p++] = 0xFF;
                }
                if (offset == 0)
                {
                    // Quantization header: a zero byte, the precision bits, then the total table
                    // length in two bytes, followed by the tables.
                    data[p++] = 0;
                    data[p++] = frame.Precision;
                    data[p++] = (byte)(frame.QuantizationSize >> 8);
                    data[p++] = (byte)frame.QuantizationSize;
                    foreach (var table in frame.Tables)
                    {
                        // The tables are copied from the caller's array at the offsets TryParse
                        // recorded, so that array must stay unchanged during the call.
                        Buffer.BlockCopy(bytes, table.Offset, data, p, table.Length);
                        p += table.Length;
                    }
                }
                Buffer.BlockCopy(bytes, frame.ScanOffset + offset, data, p, chunk);
                // DataSize counts from DataOffset, not from the start of the buffer.
                buffer.DataSize = p + chunk - buffer.DataOffset;
                target.Send(buffer);
                offset += chunk;
            }
        }

        private void SendJpeg2000(IStreamForwarder target, byte[] bytes, int size, uint timestamp)
        {
            // The main header runs from SOC to the first SOT (FF 90); the first packet ends with
            // it when it fits, so that it travels whole (MHF 3).
            int mainHeaderSize = size;
            // The search starts after the two SOC bytes. With no SOT, the whole codestream counts
            // as main header.
            for (int i = 2; i + 1 < size; i++)
            {
                if (bytes[i] == 0xFF && bytes[i + 1] == 0x90)
                {
                    mainHeaderSize = i;
                    break;
                }
            }
            int maxChunk = RtpPacketWriter.MaxPayloadSize - Jpeg2000HeaderSize;
            int offset = 0;
            while (offset < size)
            {
                int chunk = Math.Min(size - offset, maxChunk);
                // When the whole main header fits in one packet but this slice would run past it,
                // the slice is cut at the header's end. Example: a 300-byte header and a larger
                // maxChunk give a first packet of exactly 300 bytes.
                if (offset < mainHeaderSize && mainHeaderSize < offset + chunk && mainHeaderSize <= maxChunk)
                {
                    chunk = mainHeaderSize - offset;
                }
                int end = offset + chunk;
                bool last = end == size;
                // MHF 0 is pure tile data, 1 is part of a header that continues, 3 is a whole
                // header starting at offset 0, and 2 is the end of a header that began in an
                // earlier packet.
                int mainHeaderFlag = offset >= mainHeaderSize ? 0
                    : end < mainHeaderSize ? 1
                    : offset == 0 ? 3 : 2;

                var buffer = m_bufferPool.GetBuffer(RtpPacketWriter.HeaderSize + Jpeg2000HeaderSize + chunk, TraceName);
                var data = buffer.Data;
                int p = buffer.DataOffset;
                p += m_jpeg2000Writer.WriteHeader(data, p, timestamp, last);
                // tp 0 (progressive), MHF, mh_id 0, T 1 (no tile number); priority 0 for the main
                // header, else 255; tile 0; reserved; 24-bit fragment offset.
                data[p++] = (byte)((mainHeaderFlag << 4) | 0x01);
                // Packets that carry main-header bytes get priority 0, and all others get 255.
                data[p++] = (byte)(mainHeaderFlag != 0 ? 0 : 255);
                data[p++] = 0;
                data[p++] = 0;
                data[p++] = 0;
                // Unlike the JPEG path, this offset counts from the codestream start, including
                // the main header.
                data[p++] = (byte)(offset >> 16);
                data[p++] = (byte)(offset >> 8);
                data[p++] = (byte)offset;
                Buffer.BlockCopy(bytes, offset, data, p, chunk);
                buffer.DataSize = p + chunk - buffer.DataOffset;
                target.Send(buffer);
                offset = end;
            }
        }
    }
}

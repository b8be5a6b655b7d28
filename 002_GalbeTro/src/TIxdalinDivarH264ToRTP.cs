using System;
using System.Runtime.InteropServices;
using Lantedor.Memory;
using PacketForwarder;

namespace GalbeTro
{
    /// <summary>
    /// Turns one camera's H.264 access units (Annex B) into RTP packets (RFC 6184, packetization
    /// mode 1: single NAL unit packets, FU-A fragments for NAL units over the payload limit) and
    /// hands them to the Forwarder registered under its key (depacketizer id + camera). It holds
    /// only plain values, so it lives in native memory as the depacketizer's per-camera builder.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct TIxdalinDivarH264ToRTP
    {
        public const byte PayloadType = 96;
        public const int HeaderSize = 12;
        public const int MaxPayloadSize = 1400;
        private const byte FuAType = 28;

        public uint Key;
        public uint Ssrc;
        public ushort SequenceNumber;
        public uint PacketCount;

        public void Init(uint key, int seed)
        {
            Key = key;
            var random = new Random(seed ^ Environment.TickCount);
            Ssrc = (uint)random.Next() ^ ((uint)random.Next() << 1);
            SequenceNumber = (ushort)random.Next(ushort.MaxValue + 1);
            PacketCount = 0;
        }

        /// <summary>
        /// Sends the access unit data[0..size) with the 90 kHz timestamp; the marker bit is set on
        /// its last packet. Nothing is sent while no forwarder is registered under Key.
        /// </summary>
        public void Packetize(byte[] data, int size, uint rtpTimestamp, DateTime frameTime)
        {
            Forwarder target = Depacketizer.GetForwarderForKey(Key);
            IBufferPool pool = Depacketizer.GetBufferPool(Key);
            if (target == null || pool == null)
            {
                return;
            }
            int nalStart = FindStartCode(data, 0, size, out int codeLength);
            if (nalStart < 0)
            {
                // No start code: the whole frame is one NAL unit.
                SendNal(target, pool, data, 0, size, rtpTimestamp, frameTime, true);
                return;
            }
            nalStart += codeLength;
            while (nalStart < size)
            {
                int next = FindStartCode(data, nalStart, size, out codeLength);
                int nalEnd = next < 0 ? size : next;
                // Trailing zero bytes belong to the next start code, not to this NAL unit.
                while (nalEnd > nalStart && data[nalEnd - 1] == 0)
                {
                    nalEnd--;
                }
                if (nalEnd > nalStart)
                {
                    SendNal(target, pool, data, nalStart, nalEnd - nalStart, rtpTimestamp, frameTime, next < 0);
                }
                if (next < 0)
                {
                    break;
                }
                nalStart = next + codeLength;
            }
        }

        private void SendNal(Forwarder target, IBufferPool pool, byte[] data, int offset, int length, uint timestamp, DateTime frameTime, bool lastOfFrame)
        {
            if (length <= MaxPayloadSize)
            {
                IBuffer buffer = pool.GetBuffer(HeaderSize + length, "GalbeTro");
                WriteHeader(buffer.Data, buffer.DataOffset, timestamp, lastOfFrame);
                Buffer.BlockCopy(data, offset, buffer.Data, buffer.DataOffset + HeaderSize, length);
                buffer.FrameTime = frameTime;
                target.Send(buffer);
                return;
            }
            byte nalHeader = data[offset];
            int position = offset + 1;
            int end = offset + length;
            bool first = true;
            while (position < end)
            {
                int chunk = Math.Min(MaxPayloadSize - 2, end - position);
                bool last = position + chunk >= end;
                IBuffer buffer = pool.GetBuffer(HeaderSize + 2 + chunk, "GalbeTro");
                byte[] packet = buffer.Data;
                int at = buffer.DataOffset;
                WriteHeader(packet, at, timestamp, last && lastOfFrame);
                packet[at + HeaderSize] = (byte)((nalHeader & 0xE0) | FuAType);
                packet[at + HeaderSize + 1] = (byte)((first ? 0x80 : 0) | (last ? 0x40 : 0) | (nalHeader & 0x1F));
                Buffer.BlockCopy(data, position, packet, at + HeaderSize + 2, chunk);
                buffer.FrameTime = frameTime;
                target.Send(buffer);
                position += chunk;
                first = false;
            }
        }

        private void WriteHeader(byte[] packet, int at, uint timestamp, bool marker)
        {
            packet[at] = 0x80;
            packet[at + 1] = (byte)((marker ? 0x80 : 0) | PayloadType);
            packet[at + 2] = (byte)(SequenceNumber >> 8);
            packet[at + 3] = (byte)SequenceNumber;
            packet[at + 4] = (byte)(timestamp >> 24);
            packet[at + 5] = (byte)(timestamp >> 16);
            packet[at + 6] = (byte)(timestamp >> 8);
            packet[at + 7] = (byte)timestamp;
            packet[at + 8] = (byte)(Ssrc >> 24);
            packet[at + 9] = (byte)(Ssrc >> 16);
            packet[at + 10] = (byte)(Ssrc >> 8);
            packet[at + 11] = (byte)Ssrc;
            SequenceNumber++;
            PacketCount++;
        }

        /// <summary>
        /// The index of the next 00 00 01 or 00 00 00 01 at or after from, or -1.
        /// </summary>
        private static int FindStartCode(byte[] data, int from, int size, out int codeLength)
        {
            for (int i = from; i + 2 < size; i++)
            {
                if (data[i] == 0 && data[i + 1] == 0)
                {
                    if (data[i + 2] == 1)
                    {
                        codeLength = 3;
                        return i;
                    }
                    if (i + 3 < size && data[i + 2] == 0 && data[i + 3] == 1)
                    {
                        codeLength = 4;
                        return i;
                    }
                }
            }
            codeLength = 0;
            return -1;
        }
    }
}

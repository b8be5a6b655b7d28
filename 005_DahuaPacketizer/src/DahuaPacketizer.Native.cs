// The half of 005 that the first commit does not hold (in the original, native C++ of this mixed
// assembly), written from its callers: the forwarder map, the channel's frame loop, the H.264 and
// G.711 RTP packetizers and the Dahua stream parser's entry points. The parser ("SP_" functions)
// is the vendor's native StreamParser library, reached by DllImport and not shipped here.
using System;
using System.Runtime.InteropServices;
using Lantedor.Memory;
using UnitDriverBase;
using UnitDriverCommon;

namespace Lantedor.Dap.CodecViewModel
{
    // Named by a using in both files of 005; no type of it is used.
}

namespace DahuaPacketizer
{
    /// <summary>
    /// Mirrors the layout of System.Guid: a uint, two ushorts and eight bytes, 16 bytes in all.
    /// That is why SetForwarder can write a Guid straight into one through a Guid pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct _GUID
    {
        public uint Data1; public ushort Data2; public ushort Data3;
        public byte B0, B1, B2, B3, B4, B5, B6, B7;
    }

    /// <summary>Seven ints: year, month, day, hour, minute, second, millisecond (see ConvertTime).</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SP_TIME
    {
        public int nYear, nMonth, nDay, nHour, nMinute, nSecond, nMilliSecond;
    }

    /// <summary>The parser's frame record; its frame time sits at byte 32 (32-bit layout).</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SP_FRAME_INFO
    {
        /// <summary>
        /// Fields keep the parser record's order under sequential layout. With 4-byte pointers, the
        /// four ints (16 bytes), streamPointer, streamLen, framePointer and frameLen (4 bytes each)
        /// place frameTime at byte 32.
        /// </summary>
        public int frameType, frameSubType, frameEncodeType, reserved;
        public byte* streamPointer; public int streamLen;
        public byte* framePointer; public int frameLen;
        public SP_TIME frameTime;
        public int nTimeStamp;
        public int frameSeq;
        public fixed int rest[32];
    }

    internal static unsafe class NativeMethods
    {
        private const string StreamParser = "StreamParser";
        /// <summary>
        /// OnDataReceived compares these against SP_FRAME_INFO.frameType to route a frame to the
        /// H.264 or the G.711 packetizer. Frames of any other type are skipped.
        /// </summary>
        public const int SP_FRAME_TYPE_VIDEO = 1;
        public const int SP_FRAME_TYPE_AUDIO = 2;

        /// <summary>
        /// Every entry point uses StdCall. DllImport resolves the library by name on the first
        /// call, so a host without it fails with DllNotFoundException only when a parser function
        /// is first called.
        /// </summary>
        [DllImport(StreamParser, CallingConvention = CallingConvention.StdCall)]
        public static extern int SP_LoadLibrary();
        [DllImport(StreamParser, CallingConvention = CallingConvention.StdCall)]
        public static extern void* SP_CreateStreamParser(int nBufferSize);
        [DllImport(StreamParser, CallingConvention = CallingConvention.StdCall)]
        public static extern int SP_ParseData(void* handle, byte* stream, int length);
        [DllImport(StreamParser, CallingConvention = CallingConvention.StdCall)]
        public static extern int SP_GetOneFrame(void* handle, SP_FRAME_INFO* frameInfo);
        [DllImport(StreamParser, CallingConvention = CallingConvention.StdCall)]
        public static extern int SP_Destroy(void* handle);
    }

    /// <summary>One RTP packet: 12-byte header and payload.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct TRTPDataBuffer
    {
        /// <summary>
        /// Send copies into this buffer and allows 1500 - 12 - headLen payload bytes. The largest
        /// payloads sent here fit: a 1400-byte FU-A fragment with its 2-byte header, or 1024 G.711
        /// bytes.
        /// </summary>
        public const int Capacity = 1500;
        public fixed byte Data[Capacity];
    }

    /// <summary>RTP state of one stream: callback, context (the stream's _GUID), sequence, SSRC.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RtpPacketizerState
    {
        /// <summary>
        /// Function pointer to an RtpReceiver. While it is IntPtr.Zero, Send returns at once and
        /// the sequence number does not advance.
        /// </summary>
        public IntPtr Callback;
        /// <summary>
        /// Passed unchanged as pContext with every packet. The channel owns and frees the memory it
        /// points to.
        /// </summary>
        public _GUID* Context;
        public ushort Sequence;
        public uint Ssrc;
        public byte PayloadType;
        public TRTPDataBuffer Packet;

        /// <summary>
        /// Writes the 12-byte RTP header into Packet, appends headLen header bytes and then len
        /// payload bytes, and calls the receiver before returning. The receiver must copy the
        /// packet, because the next Send overwrites the same buffer.
        /// </summary>
        public void Send(uint timestamp, bool marker, byte* head, int headLen, byte* payload, int len)
        {
            if (Callback == IntPtr.Zero) return;
            fixed (byte* p = Packet.Data)
            {
                // 0x80 is RTP version 2 with no padding, no header extension and no CSRC entries.
                p[0] = 0x80;
                // The marker bit is the top bit of byte 1, above the 7-bit payload type.
                p[1] = (byte)((marker ? 0x80 : 0) | PayloadType);
                // The sequence is written big-endian and then incremented. As a ushort, it wraps
                // from 65535 to 0.
                p[2] = (byte)(Sequence >> 8); p[3] = (byte)Sequence; Sequence++;
                p[4] = (byte)(timestamp >> 24); p[5] = (byte)(timestamp >> 16); p[6] = (byte)(timestamp >> 8); p[7] = (byte)timestamp;
                p[8] = (byte)(Ssrc >> 24); p[9] = (byte)(Ssrc >> 16); p[10] = (byte)(Ssrc >> 8); p[11] = (byte)Ssrc;
                for (int i = 0; i < headLen; i++) p[12 + i] = head[i];
                // Buffer.MemoryCopy throws ArgumentOutOfRangeException instead of writing past the
                // buffer when len exceeds the room left.
                Buffer.MemoryCopy(payload, p + 12 + headLen, TRTPDataBuffer.Capacity - 12 - headLen, len);
                // The pointer is turned back into a delegate on every packet. It must have been
                // made from a function with RtpReceiver's cdecl signature.
                var receiver = Marshal.GetDelegateForFunctionPointer<RtpReceiver>(Callback);
                // The size is the header, the extra head bytes and the payload. For example, a
                // full FU-A fragment gives 12 + 2 + 1400 = 1414.
                receiver((TRTPDataBuffer*)p, (uint)(12 + headLen + len), Context);
            }
        }
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void RtpReceiver(TRTPDataBuffer* pRtpPacket, uint nSize, void* pContext);

    /// <summary>H.264 (RFC 6184): one NAL unit per packet, FU-A above the MTU; payload type 96.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DahuaH264ToRTP
    {
        /// <summary>
        /// This is the largest NAL sent as a single packet. Larger NALs go out as FU-A fragments
        /// carrying at most 1400 payload bytes each.
        /// </summary>
        private const int Mtu = 1400;
        public RtpPacketizerState State;

        /// <summary>
        /// Splits an Annex B frame at its start codes and sends each NAL without its start code.
        /// Only the frame's last NAL (next &lt; 0) carries the marker. Bytes before the first start
        /// code are skipped, and a frame with no start code sends nothing.
        /// </summary>
        public void Packetize(byte* frame, int len, uint timestamp)
        {
            int pos = 0;
            int start = NextNal(frame, len, ref pos);
            while (start >= 0)
            {
                int next = NextNal(frame, len, ref pos);
                // A NAL ends at the first zero of the next start code. For example, a NAL starting
                // at 4 followed by 00 00 00 01 at 100..103 gives next = 104 and end = 100, so its
                // length is 96.
                int end = next >= 0 ? StartCodeBegin(frame, next) : len;
                SendNal(frame + start, end - start, timestamp, next < 0);
                start = next;
            }
        }

        /// <summary>
        /// Steps back 3 bytes to the first 00 of a three-byte code, and one byte more when the byte
        /// before it is also zero (a four-byte code). The i &gt; 0 test keeps the check from
        /// reading frame[-1]. For example, 00 00 00 01 at offset 0 gives nalStart 4, i = 1, and
        /// frame[0] == 0, so the result is 0.
        /// </summary>
        private static int StartCodeBegin(byte* frame, int nalStart)
        {
            int i = nalStart - 3;
            return (i > 0 && frame[i - 1] == 0) ? i - 1 : i;
        }

        /// <summary>
        /// Finds the next 00 00 01 at or after pos, moves pos just past it and returns that index.
        /// With none left, pos becomes len and -1 is returned. The i + 2 &lt; len bound keeps all
        /// three reads inside the frame.
        /// </summary>
        private static int NextNal(byte* frame, int len, ref int pos)
        {
            for (int i = pos; i + 2 < len; i++)
            {
                if (frame[i] == 0 && frame[i + 1] == 0 && frame[i + 2] == 1) { pos = i + 3; return pos; }
            }
            pos = len;
            return -1;
        }

        /// <summary>
        /// A NAL of up to 1400 bytes goes out whole. A larger one is sent as FU-A: its header byte
        /// is dropped, and its bits are carried in the 2-byte header of every fragment.
        /// </summary>
        private void SendNal(byte* nal, int len, uint timestamp, bool last)
        {
            if (len <= 0) return;
            if (len <= Mtu) { State.Send(timestamp, last, null, 0, nal, len); return; }
            byte* fu = stackalloc byte[2];
            // The FU indicator keeps the F and NRI bits (0xE0) of the NAL header and sets type 28.
            fu[0] = (byte)((nal[0] & 0xE0) | 28);
            int off = 1;
            while (off < len)
            {
                int chunk = Math.Min(Mtu, len - off);
                // The FU header holds the NAL type (low five bits), the S bit 0x80 on the first
                // fragment (off == 1) and the E bit 0x40 when the fragment ends the NAL. For len
                // 3001, the fragments start at offsets 1, 1401 and 2801 with 1400, 1400 and 200
                // bytes.
                fu[1] = (byte)((nal[0] & 0x1F) | (off == 1 ? 0x80 : 0) | (off + chunk == len ? 0x40 : 0));
                // Only the final fragment of the frame's last NAL gets the marker.
                State.Send(timestamp, last && off + chunk == len, fu, 2, nal + off, chunk);
                off += chunk;
            }
        }
    }

    /// <summary>G.711 (payload type 0/8): the frame's samples in packets of up to 1 kB.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DahuaG711ToRtp
    {
        public RtpPacketizerState State;

        public void Packetize(byte* frame, int len, uint timestamp, bool aLaw)
        {
            // Sets the payload type on every frame, replacing the 0 that the factory stored.
            State.PayloadType = (byte)(aLaw ? 8 : 0);
            for (int off = 0; off < len; off += 1024)
            {
                int chunk = Math.Min(1024, len - off);
                // The timestamp advances by the byte offset, since G.711 carries one byte per
                // sample. For example, 2500 bytes go out at ts, ts+1024 and ts+2048 with 1024,
                // 1024 and 452 bytes. The marker is never set.
                State.Send(timestamp + (uint)off, false, null, 0, frame + off, chunk);
            }
        }
    }

    internal static unsafe class Factory
    {
        /// <summary>
        /// All packetizers share this instance. It is locked because System.Random is not
        /// thread-safe.
        /// </summary>
        private static readonly Random s_random = new Random();

        /// <summary>
        /// Returns zeroed memory from AllocHGlobal, which the caller owns and frees with
        /// Marshal.FreeHGlobal. Callback stays zero until SetReceivers assigns it.
        /// </summary>
        private static T* New<T>(_GUID* guid, byte payloadType) where T : unmanaged
        {
            var p = (T*)Marshal.AllocHGlobal(sizeof(T));
            for (int i = 0; i < sizeof(T); i++) ((byte*)p)[i] = 0;
            // The cast holds because sequential layout puts State at offset 0 of both packetizer
            // structs.
            var state = (RtpPacketizerState*)p; // State is the first field of both packetizers
            state->Context = guid;
            state->PayloadType = payloadType;
            // Gives each stream a random SSRC and starting sequence. Random.Next() is
            // non-negative, so the SSRC's top bit is always 0. The sequence keeps the low 16 bits.
            lock (s_random) { state->Ssrc = (uint)s_random.Next(); state->Sequence = (ushort)s_random.Next(); }
            return p;
        }

        public static DahuaH264ToRTP* NewDahuaH264ToRtp(_GUID* guid) { return New<DahuaH264ToRTP>(guid, 96); }
        public static DahuaG711ToRtp* NewDahuaG711ToRtp(_GUID* guid) { return New<DahuaG711ToRtp>(guid, 0); }
    }

    unsafe partial class DahuaChannel
    {
        /// <summary>
        /// One unmanaged GUID is the Context of both packetizers. UnmanagedDispose frees it, so
        /// once the channel has it, the channel owns it.
        /// </summary>
        private _GUID* m_pGuid;

        /// <summary>
        /// Dereferences both packetizer pointers, so they must be allocated before this is called.
        /// </summary>
        internal void SetReceivers(_GUID* guid, IntPtr video, IntPtr audio)
        {
            m_pGuid = guid;
            m_pH264ToRtp->State.Callback = video;
            m_pG711ToRtp->State.Callback = audio;
        }

        /// <summary>
        /// Feeds the bytes to the parser, then takes frames for as long as SP_GetOneFrame returns
        /// 0.
        /// </summary>
        public void OnDataReceived(IntPtr pBuffer, uint nBufSize)
        {
            if (m_pStreamParser == null) return;
            NativeMethods.SP_ParseData(m_pStreamParser, (byte*)pBuffer, (int)nBufSize);
            SP_FRAME_INFO frame;
            while (NativeMethods.SP_GetOneFrame(m_pStreamParser, &frame) == 0)
            {
                uint timestamp;
                // A frame with no data, or one the heuristic gives no timestamp for, is skipped,
                // and the loop goes on to the next frame.
                if (frame.framePointer == null || frame.frameLen <= 0 || !GetRtpTimestampHeuristic(&frame, &timestamp))
                    continue;
                // Fires at most once, and only in playback. The field is cleared before the call,
                // so later frames and reentrant calls skip it.
                if (m_oFirstFrameTimeCallback != null && m_isPlayback)
                {
                    var callback = m_oFirstFrameTimeCallback;
                    m_oFirstFrameTimeCallback = null;
                    callback(m_lastFrameTime);
                }
                // Video timestamps pass unchanged, while audio timestamps are rescaled by 8/90.
                // For example, 90000 becomes 1000 × 8 = 8000, and since the division comes first,
                // a remainder below 90 is dropped. Encode type 14 sets aLaw (payload type 8), and
                // any other gives 0. A frame is dropped when its kind has no forwarder.
                if (frame.frameType == NativeMethods.SP_FRAME_TYPE_VIDEO && m_videoforwarder != null)
                    m_pH264ToRtp->Packetize(frame.framePointer, frame.frameLen, timestamp);
                else if (frame.frameType == NativeMethods.SP_FRAME_TYPE_AUDIO && m_audioforwarder != null)
                    m_pG711ToRtp->Packetize(frame.framePointer, frame.frameLen, timestamp / 90 * 8, frame.frameEncodeType == 14);
            }
        }

        /// <summary>
        /// Each pointer is nulled after it is released, so a second call does nothing.
        /// </summary>
        private void UnmanagedDispose()
        {
            if (m_pStreamParser != null)
            {
                NativeMethods.SP_Destroy(m_pStreamParser);
                m_pStreamParser = null;
                // Keeps the shared count of parser users from going below zero along this path.
                if (System.Threading.Interlocked.Decrement(ref s_nStreamParserUserCount) < 0)
                    s_nStreamParserUserCount = 0;
            }
            if (m_pH264ToRtp != null) { Marshal.FreeHGlobal((IntPtr)m_pH264ToRtp); m_pH264ToRtp = null; }
            if (m_pG711ToRtp != null) { Marshal.FreeHGlobal((IntPtr)m_pG711ToRtp); m_pG711ToRtp = null; }
            // The GUID is freed last, after both packetizers that held a pointer to it.
            if (m_pGuid != null) { Marshal.FreeHGlobal((IntPtr)m_pGuid); m_pGuid = null; }
        }
    }

    public unsafe partial class DahuaPacketizer
    {
        /// <summary>
        /// Holds the write lock throughout and does nothing once the packetizer is disposed. The
        /// first call for a guid creates its channel.
        /// </summary>
        private void SetForwarder(EntityType entityType, Guid guid, IStreamForwarder streamForwarder, Action<DateTime> firstFrameTimeCallback)
        {
            m_lock.EnterWriteLock();
            try
            {
                if (m_disposed) return;
                DahuaChannel channel;
                if (!m_channels.TryGetValue(guid, out channel))
                {
                    // Copies the Guid into unmanaged memory so both packetizers can hold a pointer
                    // to it as callback context. The channel frees this memory.
                    var pGuid = (_GUID*)Marshal.AllocHGlobal(sizeof(_GUID));
                    *(Guid*)pGuid = guid;
                    // firstFrameTimeCallback is used only when the channel is created. Later calls
                    // for the same guid keep the first callback.
                    channel = new DahuaChannel(pGuid, firstFrameTimeCallback);
                    // The pointers come from delegate fields, which keep the delegates alive for
                    // as long as the packetizer object lives.
                    channel.SetReceivers(pGuid,
                        Marshal.GetFunctionPointerForDelegate(m_videoRTPPacketReceiverDelegate),
                        Marshal.GetFunctionPointerForDelegate(m_audioRTPPacketReceiverDelegate));
                    m_channels[guid] = channel;
                }
                // EntityType.AudioEncoder sets the audio forwarder, and every other entity type
                // sets the video forwarder.
                if (entityType == EntityType.AudioEncoder)
                    channel.AudioStreamForwarder = streamForwarder;
                else
                    channel.VideoStreamForwarder = streamForwarder;
            }
            finally
            {
                m_lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Copies the packet into a pooled buffer, because the packetizer reuses its one packet
        /// buffer on its next Send.
        /// </summary>
        private void OnRTPPacketReceived(TRTPDataBuffer* pRtpPacket, uint nSize, IStreamForwarder forwarder)
        {
            IBuffer buffer = m_bufferPool.GetBuffer((int)nSize, "DahuaPacketizer");
            Marshal.Copy((IntPtr)pRtpPacket, buffer.Data, buffer.DataOffset, (int)nSize);
            buffer.DataSize = (int)nSize;
            forwarder.Send(buffer);
        }

        /// <summary>
        /// The write lock and m_disposed make this run once. After it, SetForwarder returns at
        /// once.
        /// </summary>
        private void Cleanup()
        {
            m_lock.EnterWriteLock();
            try
            {
                if (m_disposed) return;
                m_disposed = true;
                // Channels, which drive the packet callbacks, are disposed before the buffer pool.
                foreach (var channel in m_channels.Values) channel.Dispose();
                m_channels.Clear();
                m_bufferPool.Dispose();
            }
            finally
            {
                m_lock.ExitWriteLock();
            }
        }
    }
}

using System.Runtime.InteropServices;

namespace GalbeTro
{
    /// <summary>
    /// The header of the frame the depacketizer is passing through, filled from the recorder
    /// stream's frame header before the frame's bytes are read (224 bytes, as the constructor of
    /// Depacketizer allocates it).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 224)]
    public unsafe struct TRTPDecoderPassthroughMsg
    {
        /// <summary>Zero-based camera (input) number of the frame.</summary>
        public int Camera;
        /// <summary>FrameHeader.KeyFrameFlag when the frame starts with an IDR picture.</summary>
        public int Flags;
        /// <summary>Bytes of H.264 (Annex B) that follow the header.</summary>
        public int PayloadSize;
        /// <summary>Frames passed through since the stream started.</summary>
        public uint FrameCount;
        public TmStamp TimeStamp;

        /// <summary>
        /// The recorder's frame header, all little-endian: 4 bytes sync "IXDL", 2 bytes camera,
        /// 2 bytes flags, 4 bytes payload size, 4 bytes reserved, 8 bytes TmStamp; the H.264 access
        /// unit (Annex B start codes) follows.
        /// </summary>
        public static class FrameHeader
        {
            public const int Size = 24;
            public const uint Sync = 0x4C445849; // "IXDL" read little-endian
            public const int KeyFrameFlag = 1;
        }

        /// <summary>
        /// Reads a frame header from header[0..Size); false when the sync word is not there.
        /// </summary>
        public bool Read(byte* header)
        {
            if (*(uint*)header != FrameHeader.Sync)
            {
                return false;
            }
            Camera = *(ushort*)(header + 4);
            Flags = *(ushort*)(header + 6);
            PayloadSize = *(int*)(header + 8);
            TimeStamp = *(TmStamp*)(header + 16);
            FrameCount++;
            return PayloadSize >= 0;
        }
    }
}

using System.Runtime.InteropServices;

namespace GalbeTro
{
    /// <summary>
    /// The recorder's 8-byte frame time, read as one little-endian 64-bit word: bits 0-54 are
    /// 90 kHz ticks since 1601-01-01, bits 55-56 a count of 30-minute steps and bits 57-63 a signed
    /// count of 15-minute steps, which Depacketizer.ConvertTimeStampToUtc takes out to get UTC.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct TmStamp
    {
        public ulong Value;
    }
}

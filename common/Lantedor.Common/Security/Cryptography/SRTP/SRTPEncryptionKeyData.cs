// Written from its callers in 051: what an SRTP key needs beside its bytes to be used again
// (its index, the rollover counter and the RTP time it starts at), as stored in a key frame.
using System;

namespace Lantedor.Security.Cryptography.SRTP
{
    public class SRTPEncryptionKeyData
    {
        public SRTPEncryptionKeyData(uint keyIndex, uint roc, uint rtpTimestamp)
        {
            KeyIndex = keyIndex;
            Roc = roc;
            RtpTimestamp = rtpTimestamp;
        }

        public uint KeyIndex { get; private set; }
        public uint Roc { get; private set; }
        public uint RtpTimestamp { get; private set; }

        /// <summary>The three numbers, 4 bytes each, little-endian, in that order.</summary>
        public byte[] Serialize()
        {
            var data = new byte[12];
            Buffer.BlockCopy(BitConverter.GetBytes(KeyIndex), 0, data, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(Roc), 0, data, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(RtpTimestamp), 0, data, 8, 4);
            return data;
        }
    }
}

// Written from its callers in 051 (the encrypted test archive): SRTP encryption of RTP packets
// (RFC 3711, AES counter mode with the default key derivation). The master key and salt are the
// 16 + 14 bytes handed to SetKeys. Packets are encrypted in place and keep their length: no
// authentication tag is added (the archive's packets are read back from the file, not the
// network). The extension packet tells a reader which key a frame is under: its payload is the key
// index and the rollover counter (4 bytes each, big-endian).
using System;
using System.Security.Cryptography;
using Lantedor.Memory;
using Lantedor.Net.Streaming.Rtp;

namespace Lantedor.Security.Cryptography.SRTP
{
    public sealed class SRTPEncrypter : IDisposable
    {
        public const int ExtensionPayloadType = 127;

        private readonly Aes m_aes = Aes.Create();
        private byte[] m_sessionKey;
        private byte[] m_sessionSalt;
        private uint m_keyIndex;
        private uint m_roc;
        private int m_lastSequence = -1;
        private IBufferPool m_pool;
        private RtpPacket m_extensionPacket;

        public bool IsEncrypting { get; private set; }

        public void SetEncrypting(bool encrypting)
        {
            IsEncrypting = encrypting;
        }

        /// <summary>Forgets the keys and the rollover counter.</summary>
        public void Reset()
        {
            m_sessionKey = null;
            m_sessionSalt = null;
            m_roc = 0;
            m_lastSequence = -1;
        }

        /// <summary>Takes a master key (16 bytes) and salt (14 bytes) under that index; the session key and salt are derived from them.</summary>
        public void SetKeys(byte[] masterKeyAndSalt, uint keyIndex, int keyDerivationRate)
        {
            if (masterKeyAndSalt == null || masterKeyAndSalt.Length < 30)
                throw new ArgumentException("An SRTP master key and salt take 30 bytes.", nameof(masterKeyAndSalt));
            var masterKey = new byte[16];
            var masterSalt = new byte[14];
            Array.Copy(masterKeyAndSalt, 0, masterKey, 0, 16);
            Array.Copy(masterKeyAndSalt, 16, masterSalt, 0, 14);
            m_sessionKey = Derive(masterKey, masterSalt, 0x00, 16);
            m_sessionSalt = Derive(masterKey, masterSalt, 0x02, 14);
            m_keyIndex = keyIndex;
        }

        public uint GetRoc()
        {
            return m_roc;
        }

        /// <summary>Makes the packet that will carry the key index and rollover counter.</summary>
        public void CreateExtensionPacket(IBufferPool pool)
        {
            m_pool = pool;
        }

        /// <summary>A new packet with the current key index and rollover counter.</summary>
        public RtpPacket GetExtensionPacket()
        {
            var payload = new byte[8];
            for (int i = 0; i < 4; i++)
            {
                payload[i] = (byte)(m_keyIndex >> (24 - 8 * i));
                payload[4 + i] = (byte)(m_roc >> (24 - 8 * i));
            }
            m_extensionPacket = RtpPacket.Create(m_pool, ExtensionPayloadType, false, 0, 0, 0, payload, 0, payload.Length, DateTime.UtcNow);
            return m_extensionPacket;
        }

        /// <summary>
        /// Encrypts the packet's payload in place. The rollover counter goes up when the sequence
        /// number wraps, counted only on packets told to count.
        /// </summary>
        public SrtpResultCode Encrypt(RtpPacket packet, bool countSequence)
        {
            if (packet == null || packet.PayloadSize < 0)
                return SrtpResultCode.BadPacket;
            if (!IsEncrypting)
                return SrtpResultCode.Ok;
            if (m_sessionKey == null)
                return SrtpResultCode.NoKey;
            var sequence = packet.SequenceNumber;
            if (countSequence)
            {
                if (m_lastSequence >= 0 && sequence < m_lastSequence && m_lastSequence - sequence > 0x8000)
                    m_roc++;
                m_lastSequence = sequence;
            }
            var index = ((ulong)m_roc << 16) | sequence;
            var iv = new byte[16];
            Array.Copy(m_sessionSalt, 0, iv, 0, 14);
            var ssrc = packet.Ssrc;
            for (int i = 0; i < 4; i++)
                iv[4 + i] ^= (byte)(ssrc >> (24 - 8 * i));
            for (int i = 0; i < 6; i++)
                iv[8 + i] ^= (byte)(index >> (40 - 8 * i));
            XorKeyStream(m_sessionKey, iv, packet.Buffer.Data, packet.PayloadOffset, packet.PayloadSize);
            return SrtpResultCode.Ok;
        }

        public void Dispose()
        {
            m_aes.Dispose();
        }

        /// <summary>RFC 3711 4.3.1 with a key derivation rate of 0: AES-CM of the master key over the salt XOR the label.</summary>
        private byte[] Derive(byte[] masterKey, byte[] masterSalt, byte label, int length)
        {
            var iv = new byte[16];
            Array.Copy(masterSalt, 0, iv, 0, 14);
            iv[7] ^= label;
            var output = new byte[length];
            XorKeyStream(masterKey, iv, output, 0, length);
            return output;
        }

        /// <summary>XORs the data with AES in counter mode (the counter is the IV's last two bytes).</summary>
        private void XorKeyStream(byte[] key, byte[] iv, byte[] data, int offset, int count)
        {
            m_aes.Mode = CipherMode.ECB;
            m_aes.Padding = PaddingMode.None;
            using (var encryptor = m_aes.CreateEncryptor(key, null))
            {
                var counter = (byte[])iv.Clone();
                var block = new byte[16];
                for (int done = 0, n = 0; done < count; n++)
                {
                    counter[14] = (byte)(iv[14] ^ (n >> 8));
                    counter[15] = (byte)(iv[15] ^ n);
                    encryptor.TransformBlock(counter, 0, 16, block, 0);
                    for (int i = 0; i < 16 && done < count; i++, done++)
                        data[offset + done] ^= block[i];
                }
            }
        }
    }
}

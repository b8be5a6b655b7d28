// Written from its callers in 051: a key of one kind as a key frame stores it.
using System;
using System.Collections.Generic;

namespace Lantedor.Video.IO.Metadata.EncryptionSpecificTypes
{
    /// <summary>A key of one kind (an SRTP key): the key encrypted for a certificate, and what its kind needs beside it.</summary>
    public class SpecificEncryptionKeyData
    {
        public enum EncryptionKeyDataType
        {
            SrtpKey = 1,
        }

        public SpecificEncryptionKeyData(EncryptionKeyDataType type, EncryptionKeyInfo key, byte[] specificData)
        {
            Type = type;
            Key = key;
            SpecificData = specificData ?? new byte[0];
        }

        public EncryptionKeyDataType Type { get; }
        public EncryptionKeyInfo Key { get; }
        public byte[] SpecificData { get; }

        /// <summary>Type (4 bytes), key length (4) and key, data length (4) and data; little-endian.</summary>
        public byte[] Serialize()
        {
            var key = Key?.EncryptedKey ?? new byte[0];
            var result = new List<byte>();
            result.AddRange(BitConverter.GetBytes((int)Type));
            result.AddRange(BitConverter.GetBytes(key.Length));
            result.AddRange(key);
            result.AddRange(BitConverter.GetBytes(SpecificData.Length));
            result.AddRange(SpecificData);
            return result.ToArray();
        }
    }
}

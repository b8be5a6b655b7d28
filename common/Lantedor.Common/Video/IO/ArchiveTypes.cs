using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantedor.Memory;
using Lantedor.Video.IO.Metadata;

namespace Lantedor.Video.IO
{
    /// <summary>Kinds of events an archive records alongside the video.</summary>
    public enum ArchiverEventType
    {
        None = 0,
        /// <summary>Recording started (value 1) or stopped (value 0).</summary>
        RecordingState,
        /// <summary>Encrypted recording started (value 1) or stopped (value 0).</summary>
        RecordingStateEncrypted,
        // Appended from 051's callers (archive generation and transfers).
        RecordingEnded,
        EventRecordingStartTime,
        EventRecordingEndTime,
        Bookmark,
        MotionStart,
        MotionStop,
        VideoLossStart,
        VideoLossStop,
        ForcedStop,
        UnchangedPeriod,
        RecordingOnOff,
        RecordingModeOnOff,
        // Named by 054.
        StreamingActivity,
        UserAddBookmark,
        UserBookmark,
    }

    /// <summary>One event of an archive.</summary>
    public interface IG64Event
    {
        DateTime Timestamp { get; }
        ArchiverEventType Type { get; }
        int Value { get; }
        string Note { get; }
        string XmlData { get; }
    }

    /// <summary>An open archive file (G64), read through its stream.</summary>
    public interface IG64ArchiveReader : IDisposable
    {
        string FilePath { get; }
        Stream Stream { get; }
    }

    public static class ArchiveFile
    {
        public static bool Exists(string filePath)
        {
            return File.Exists(filePath);
        }

        public static void Delete(string filePath)
        {
            File.Delete(filePath);
        }

        /// <summary>Opens an archive file for shared reading; <paramref name="bufferPool"/> lends the read buffers when given.</summary>
        public static IG64ArchiveReader OpenG64Archive(string filePath, IBufferPool bufferPool = null)
        {
            return new G64ArchiveReader(filePath, bufferPool);
        }

        private sealed class G64ArchiveReader : IG64ArchiveReader
        {
            public G64ArchiveReader(string filePath, IBufferPool bufferPool)
            {
                FilePath = filePath;
                BufferPool = bufferPool;
                Stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            }

            public string FilePath { get; private set; }
            public Stream Stream { get; private set; }
            public IBufferPool BufferPool { get; private set; }

            public void Dispose()
            {
                Stream.Dispose();
            }
        }
    }
}

namespace Lantedor.Video.IO.Metadata
{
    /// <summary>The decryption keys valid from one moment of an encrypted recording.</summary>
    public class EncryptionKeyFrame
    {
        private readonly List<EncryptionKeyData> m_keys = new List<EncryptionKeyData>();

        public DateTime Timestamp { get; set; }

        public IEnumerable<EncryptionKeyData> EncryptionKeys
        {
            get { return m_keys; }
        }

        public void AddKey(EncryptionKeyData key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            m_keys.Add(key);
        }
    }

    /// <summary>
    /// One encrypted key of a key frame: the id of the certificate it is encrypted for and the
    /// encrypted key bytes. Serialized as: 16 bytes certificate id, 4 bytes little-endian length, key bytes.
    /// </summary>
    public class EncryptionKeyData
    {
        public EncryptionKeyData(Guid certificateId, byte[] encryptedKey)
        {
            CertificateId = certificateId;
            EncryptedKey = encryptedKey ?? new byte[0];
        }

        public Guid CertificateId { get; private set; }
        public byte[] EncryptedKey { get; private set; }

        public byte[] Serialize()
        {
            var data = new byte[16 + 4 + EncryptedKey.Length];
            Buffer.BlockCopy(CertificateId.ToByteArray(), 0, data, 0, 16);
            Buffer.BlockCopy(BitConverter.GetBytes(EncryptedKey.Length), 0, data, 16, 4);
            Buffer.BlockCopy(EncryptedKey, 0, data, 20, EncryptedKey.Length);
            return data;
        }

        public static EncryptionKeyData Read(byte[] data)
        {
            if (data == null || data.Length < 20) throw new InvalidDataException("An encryption key needs at least 20 bytes.");
            var idBytes = new byte[16];
            Buffer.BlockCopy(data, 0, idBytes, 0, 16);
            int length = BitConverter.ToInt32(data, 16);
            if (length < 0 || 20 + length > data.Length) throw new InvalidDataException("The encryption key length does not match its data.");
            var key = new byte[length];
            Buffer.BlockCopy(data, 20, key, 0, length);
            return new EncryptionKeyData(new Guid(idBytes), key);
        }
    }
}

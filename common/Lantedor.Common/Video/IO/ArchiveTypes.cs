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
        StreamingActivity = 1000,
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
        /// <summary>The file's header (see G64FileWriter); empty for a file that has none.</summary>
        G64FileHeader Header { get; }
        /// <summary>The events the file records.</summary>
        IEnumerable<IG64Event> GetEvents();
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

        /// <summary>Reads the archive file held in the stream (a file of a G64x archive).</summary>
        internal static IG64ArchiveReader OpenG64Archive(string filePath, Stream stream, IBufferPool bufferPool)
        {
            return new G64ArchiveReader(filePath, stream, bufferPool);
        }

        /// <summary>Opens a G64x archive (see G64xArchive).</summary>
        public static IG64xArchiveReader OpenG64xArchive(string filePath)
        {
            return new G64xArchive(filePath);
        }

        /// <summary>Adds a user's bookmark (its message as the event's note) to the file of the collection in a G64x
        /// archive (054's video file tile); see G64xArchive.AddEvent.</summary>
        public static void AddBookmarkToG64x(string filePath, Guid collection, DateTime time, string message)
        {
            G64xArchive.AddEvent(filePath, collection, time, ArchiverEventType.UserBookmark, 0, message);
        }

        /// <summary>Creates an archive file with the header <paramref name="info"/> (see G64FileWriter).</summary>
        public static IG64FileWriter CreateG64File(string filePath, G64FileInfo info, WriteMode mode = WriteMode.G64SingleFile, TimeSpan maximumFileLength = default(TimeSpan))
        {
            return new G64FileWriter(filePath, info);
        }

        private sealed class G64ArchiveReader : IG64ArchiveReader
        {
            private G64FileHeader m_header;

            public G64ArchiveReader(string filePath, IBufferPool bufferPool)
                : this(filePath, new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete), bufferPool)
            {
            }

            public G64ArchiveReader(string filePath, Stream stream, IBufferPool bufferPool)
            {
                FilePath = filePath;
                BufferPool = bufferPool;
                Stream = stream;
            }

            public string FilePath { get; private set; }
            public Stream Stream { get; private set; }
            public IBufferPool BufferPool { get; private set; }

            public G64FileHeader Header
            {
                get
                {
                    if (m_header == null)
                    {
                        var first = G64Records.Read(Stream, false).Take(1).ToList();
                        m_header = first.Count == 1 && first[0].Key == G64Records.HeaderRecord ? G64Records.ReadHeader(first[0].Value) : new G64FileHeader();
                    }
                    return m_header;
                }
            }

            public IEnumerable<IG64Event> GetEvents()
            {
                return G64Records.Read(Stream, false).Where(r => r.Key == G64Records.EventRecord).Select(r => G64Records.ReadEvent(r.Value)).ToList();
            }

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

        /// <summary>The frame's time and place in the stream (051's encrypted test archive sets them).</summary>
        public MetadataFrameHeader Header { get; } = new MetadataFrameHeader();

        /// <summary>
        /// The frame as metadata to packetize: the key count (4 bytes, little-endian), then each
        /// key's length (4 bytes) and serialized key.
        /// </summary>
        public Lantedor.Media.Metadata.MetadataFrame Create()
        {
            var data = new List<byte>(BitConverter.GetBytes(m_keys.Count));
            foreach (var key in m_keys)
            {
                var bytes = key.Serialize();
                data.AddRange(BitConverter.GetBytes(bytes.Length));
                data.AddRange(bytes);
            }
            return new Lantedor.Media.Metadata.MetadataFrame(data.ToArray(), Header.FrameTime, Header.RtpTimestamp);
        }
    }

    /// <summary>The header of a metadata frame.</summary>
    public class MetadataFrameHeader
    {
        public DateTime FrameTime { get; set; }
        public bool IsKeyFrame { get; set; }
        public uint RtpTimestamp { get; set; }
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

        /// <summary>
        /// A key of one kind for the certificates (thumbprints and GUIDs, in the same order) of an
        /// encoder's stream, valid for a while; its certificate id is the first certificate's and
        /// its bytes are the serialized specific key.
        /// </summary>
        public EncryptionKeyData(List<string> certificateThumbprints, List<Guid> certificateIds, Guid encoderId, Guid streamId,
            Lantedor.Video.IO.Metadata.EncryptionSpecificTypes.SpecificEncryptionKeyData specificKey, TimeSpan validity)
            : this(certificateIds != null && certificateIds.Count > 0 ? certificateIds[0] : Guid.Empty, specificKey?.Serialize())
        {
            CertificateThumbprints = certificateThumbprints ?? new List<string>();
            EncoderId = encoderId;
            StreamId = streamId;
            Validity = validity;
        }

        public Guid CertificateId { get; private set; }
        public byte[] EncryptedKey { get; private set; }
        public List<string> CertificateThumbprints { get; private set; } = new List<string>();
        public Guid EncoderId { get; private set; }
        public Guid StreamId { get; private set; }
        public TimeSpan Validity { get; private set; }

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

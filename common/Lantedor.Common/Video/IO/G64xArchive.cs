// Written from its callers in 051 (the restore, the backup set query, the transfer manager): the
// stand-in's layout of the engine's G64x archive, several archive files (G64FileWriter) in one
// (Write packs them: the engine's backups and exports are not written here; AddEvent adds an event to one of
// them). The file is "G64X",
// then the archive's type, entity id and name, start and end ticks, its specific data (a flag,
// then the text), its sources (5 Guids each: collection, encoder, usage, origin, media type), its
// files (name, source index, start and end ticks, size), then the files' bytes one after another,
// little-endian.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Lantedor.Memory;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Video.IO
{
    /// <summary>
    /// Parses a packed archive's index in the constructor and derives each file's offset. OpenFile,
    /// ExtractFile and GetEventsFromSource then seek one shared stream, so calls on one instance
    /// must not overlap.
    /// </summary>
    public sealed class G64xArchive : IG64xArchiveReader
    {
        private static readonly byte[] Signature = { (byte)'G', (byte)'6', (byte)'4', (byte)'X' };
        private readonly FileStream m_stream;
        /// <summary>
        /// Maps each file name to where that file's first byte lies in the archive; the constructor
        /// fills it once.
        /// </summary>
        private readonly Dictionary<string, long> m_offsets = new Dictionary<string, long>();
        private readonly ArchiveType m_type;

        /// <summary>
        /// Stored as an int right after the signature; members are 0, 1 and 2 in declaration order,
        /// so reordering them changes how existing archives read.
        /// </summary>
        public enum ArchiveType
        {
            Sequential,
            Export,
            Backup,
        }

        /// <summary>
        /// One index entry: SourceId indexes Sources, and FileSize is the byte count from which
        /// every later file's offset is summed.
        /// </summary>
        public class ArchiveFileInfo
        {
            public string FileName { get; set; }
            public int SourceId { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public long FileSize { get; set; }
        }

        /// <summary>A backed-up file's protection.</summary>
        public class ProtectedFile
        {
            public string Filename { get; set; }
            public bool IsInfinite { get; set; }
            public DateTime ProtectionEndTime { get; set; }
        }

        /// <summary>A backup's specific data: its time zone (OmnicastTimezoneHashGenerator) and its protected files.</summary>
        public class BackupSpecificData
        {
            public ulong TimeZoneId { get; set; }
            public List<ProtectedFile> ProtectedFiles { get; set; } = new List<ProtectedFile>();

            /// <summary>
            /// Parses the XML that XmlSerializer writes for this type; malformed text makes the
            /// serializer throw InvalidOperationException.
            /// </summary>
            public static BackupSpecificData Deserialize(string data)
            {
                using (var reader = new StringReader(data))
                    return (BackupSpecificData)new XmlSerializer(typeof(BackupSpecificData)).Deserialize(reader);
            }
        }

        /// <exception cref="InvalidDataException">The file is not a G64x archive.</exception>
        public G64xArchive(string filePath)
        {
            // Other readers may open the file meanwhile, but writers cannot until Dispose closes
            // it.
            m_stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                var reader = new BinaryReader(m_stream, Encoding.UTF8, true);
                if (!reader.ReadBytes(Signature.Length).SequenceEqual(Signature))
                    throw new InvalidDataException(filePath + " is not a G64x archive.");
                // The cast checks nothing: an unknown number becomes an unnamed ArchiveType value.
                m_type = (ArchiveType)reader.ReadInt32();
                EntityId = new Guid(reader.ReadBytes(16));
                EntityName = reader.ReadString();
                StartTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
                EndTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
                // A false flag means no specific data, kept as null; WriteArchive writes the flag
                // and the text the same way.
                SpecificData = reader.ReadBoolean() ? reader.ReadString() : null;
                // Each source is five Guids in WriteArchive's order; ToList forces the reads now,
                // so they follow the stream.
                Sources = Enumerable.Range(0, reader.ReadInt32()).Select(i => new UniqueSource(new Guid(reader.ReadBytes(16)), new Guid(reader.ReadBytes(16)),
                    new Guid(reader.ReadBytes(16)), new Guid(reader.ReadBytes(16)), new Guid(reader.ReadBytes(16)))).ToList();
                // Object initializers assign in written order, so the fields are read in the order
                // WriteArchive writes them.
                Files = Enumerable.Range(0, reader.ReadInt32()).Select(i => new ArchiveFileInfo
                {
                    FileName = reader.ReadString(),
                    SourceId = reader.ReadInt32(),
                    StartTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc),
                    EndTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc),
                    FileSize = reader.ReadInt64(),
                }).ToList();
                // The files' bytes follow the index back to back: an index ending at 500 with
                // sizes 1000 and 200 gives offsets 500 and 1500.
                var offset = m_stream.Position;
                foreach (var file in Files)
                {
                    m_offsets[file.FileName] = offset;
                    offset += file.FileSize;
                }
                // Only the last file's end is checked against the length, so missing bytes are
                // rejected while extra trailing bytes are allowed.
                if (offset > m_stream.Length)
                    throw new InvalidDataException(filePath + " is cut short.");
            }
            catch (EndOfStreamException e)
            {
                // The stream is closed here because a constructor that throws leaves no object to
                // dispose; a read past the end means a truncated or foreign file.
                m_stream.Dispose();
                throw new InvalidDataException(filePath + " is not a G64x archive.", e);
            }
            catch
            {
                // Any other failure also closes the stream, then rethrows unchanged.
                m_stream.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Reachable only through the interface, not as a public member of this class.
        /// </summary>
        ArchiveType IG64xArchiveReader.ArchiveType { get { return m_type; } }
        public Guid EntityId { get; }
        public string EntityName { get; }
        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
        public string SpecificData { get; }
        public List<UniqueSource> Sources { get; }
        public List<ArchiveFileInfo> Files { get; }

        /// <summary>
        /// Opens every packed file whose source equals the given one, by object.Equals, and gathers
        /// their events in index order.
        /// </summary>
        public List<IG64Event> GetEventsFromSource(UniqueSource source)
        {
            var events = new List<IG64Event>();
            foreach (var file in Files.Where(f => Equals(Sources[f.SourceId], source)))
                using (var reader = OpenFile(file.FileName, null))
                    events.AddRange(reader.GetEvents());
            return events;
        }

        /// <summary>
        /// Copies the whole file into memory first, so the returned reader reads its own copy, not
        /// this archive's stream.
        /// </summary>
        public IG64ArchiveReader OpenFile(string fileName, IBufferPool bufferPool)
        {
            var file = Find(fileName);
            var data = new byte[file.FileSize];
            m_stream.Position = m_offsets[fileName];
            m_stream.Read(data, 0, data.Length);
            return ArchiveFile.OpenG64Archive(fileName, new MemoryStream(data, false), bufferPool);
        }

        /// <summary>
        /// Copies one packed file in 64 KiB pieces; bytesCopied is written as the copy goes, so
        /// after a cancellation or failure the caller's variable shows how far it got.
        /// </summary>
        public long ExtractFile(string fileName, string destination, out long bytesCopied, CancellationToken cancelToken, LeakyBucket bucket)
        {
            var file = Find(fileName);
            bytesCopied = 0;
            m_stream.Position = m_offsets[fileName];
            var buffer = new byte[64 * 1024];
            // FileMode.Create replaces an existing destination, and a failure midway leaves the
            // partial file.
            using (var output = new FileStream(destination, FileMode.Create, FileAccess.Write))
            {
                while (bytesCopied < file.FileSize)
                {
                    cancelToken.ThrowIfCancellationRequested();
                    // Never asks for more than is left of this file, so it does not spill into the
                    // next one: a 100000-byte file reads 65536, then 34464.
                    var count = m_stream.Read(buffer, 0, (int)Math.Min(buffer.Length, file.FileSize - bytesCopied));
                    // Zero bytes read before FileSize is reached means the archive ended early.
                    if (count == 0)
                        throw new EndOfStreamException(fileName + " is cut short.");
                    // When a bucket is given, it is called with each piece's size and the token
                    // before that piece is written.
                    bucket?.Take(count, cancelToken);
                    output.Write(buffer, 0, count);
                    bytesCopied += count;
                }
            }
            return bytesCopied;
        }

        public void Dispose()
        {
            m_stream.Dispose();
        }

        /// <summary>
        /// Writes the archive files into one G64x archive of that type and entity; each file's
        /// source and times are read from the file itself.
        /// </summary>
        public static void Write(string path, ArchiveType type, Guid entityId, string entityName, string specificData, IList<string> files)
        {
            // Each source is kept once, so files from the same source share one index, found with
            // Contains and IndexOf.
            var sources = new List<UniqueSource>();
            var infos = new List<ArchiveFileInfo>();
            foreach (var file in files)
            {
                using (var reader = ArchiveFile.OpenG64Archive(file))
                {
                    var h = reader.Header;
                    var source = new UniqueSource(h.CollectionGuid, h.EncoderGuid, h.UsageGuid, h.OriginGuid, h.MediaTypeGuid);
                    if (!sources.Contains(source))
                        sources.Add(source);
                    // Only the file name is stored, not its folder, and it is the key OpenFile and
                    // ExtractFile look up; start and end come from ArchiveFileHelper.
                    infos.Add(new ArchiveFileInfo
                    {
                        FileName = Path.GetFileName(file), SourceId = sources.IndexOf(source), FileSize = reader.Stream.Length,
                        StartTime = ArchiveFileHelper.FindRealStartTime(reader), EndTime = ArchiveFileHelper.FindRealEndTime(reader),
                    });
                }
            }
            // Every file is read whole and held until the archive is written, so memory grows with
            // the archive's total size.
            WriteArchive(path, type, entityId, entityName, specificData, sources, infos, files.Select(File.ReadAllBytes).ToList());
        }

        /// <summary>
        /// Adds an event to the archive file of that collection which covers the time (else to the collection's first
        /// file), as the engine records events beside the video (G64Records); the archive is written again.
        /// </summary>
        /// <exception cref="InvalidDataException">The archive holds no file of that collection.</exception>
        internal static void AddEvent(string path, Guid collection, DateTime time, ArchiverEventType type, int value, string note)
        {
            ArchiveType archiveType;
            Guid entityId;
            string entityName, specificData;
            List<UniqueSource> sources;
            List<ArchiveFileInfo> infos;
            var contents = new List<byte[]>();
            int target;
            // The archive is read whole and closed before rewriting, because WriteArchive creates
            // the same path, which this instance's open handle would block.
            using (var archive = new G64xArchive(path))
            {
                archiveType = archive.m_type;
                entityId = archive.EntityId;
                entityName = archive.EntityName;
                specificData = archive.SpecificData;
                sources = archive.Sources;
                infos = archive.Files;
                var candidates = infos.Where(f => sources[f.SourceId].Collection == collection).ToList();
                // A file whose range covers the time, both ends included, wins; otherwise the
                // collection's first file is used. Files 10:00–10:30 and 10:30–11:00 with time
                // 10:30 give the first.
                var file = candidates.FirstOrDefault(f => f.StartTime <= time && time <= f.EndTime) ?? candidates.FirstOrDefault();
                if (file == null)
                    throw new InvalidDataException(path + " holds no file of " + collection + ".");
                target = infos.IndexOf(file);
                // Every file's bytes are loaded because the whole archive is rewritten, not only
                // the changed file.
                foreach (var info in infos)
                {
                    var data = new byte[info.FileSize];
                    archive.m_stream.Position = archive.m_offsets[info.FileName];
                    archive.m_stream.Read(data, 0, data.Length);
                    contents.Add(data);
                }
            }
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // The event record goes after the file's existing records, where G64Records.Read
                // will reach it in order.
                writer.Write(contents[target]);
                using (var eventStream = new MemoryStream())
                using (var eventWriter = new BinaryWriter(eventStream))
                {
                    // The payload is in the order G64Records.ReadEvent reads; the XML data field
                    // is always empty for events added here.
                    eventWriter.Write(time.ToUniversalTime().Ticks);
                    eventWriter.Write((int)type);
                    eventWriter.Write(value);
                    eventWriter.Write(note ?? string.Empty);
                    eventWriter.Write(string.Empty);
                    eventWriter.Flush();
                    G64Records.Write(writer, G64Records.EventRecord, eventStream.ToArray());
                }
                writer.Flush();
                contents[target] = stream.ToArray();
            }
            // The new size must be stored because offsets are summed from sizes on reading; the
            // file's times stay unchanged.
            infos[target].FileSize = contents[target].Length;
            WriteArchive(path, archiveType, entityId, entityName, specificData, sources, infos, contents);
        }

        /// <summary>
        /// Writes the layout the constructor reads; contents[i] must be infos[i]'s bytes, with
        /// length infos[i].FileSize, or every later offset is wrong.
        /// </summary>
        private static void WriteArchive(string path, ArchiveType type, Guid entityId, string entityName, string specificData,
            List<UniqueSource> sources, List<ArchiveFileInfo> infos, List<byte[]> contents)
        {
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Signature);
                writer.Write((int)type);
                writer.Write(entityId.ToByteArray());
                writer.Write(entityName ?? string.Empty);
                // The archive spans the earliest file start to the latest file end; with no files,
                // both are 0 ticks.
                writer.Write(infos.Count == 0 ? 0L : infos.Min(f => f.StartTime).Ticks);
                writer.Write(infos.Count == 0 ? 0L : infos.Max(f => f.EndTime).Ticks);
                writer.Write(specificData != null);
                if (specificData != null)
                    writer.Write(specificData);
                writer.Write(sources.Count);
                foreach (var source in sources)
                    foreach (var guid in new[] { source.Collection, source.Encoder, source.Usage, source.Origin, source.MediaType })
                        writer.Write(guid.ToByteArray());
                writer.Write(infos.Count);
                foreach (var info in infos)
                {
                    writer.Write(info.FileName);
                    writer.Write(info.SourceId);
                    writer.Write(info.StartTime.Ticks);
                    writer.Write(info.EndTime.Ticks);
                    writer.Write(info.FileSize);
                }
                foreach (var content in contents)
                    writer.Write(content);
            }
        }

        /// <summary>
        /// Matches the exact, case-sensitive name; an unknown name throws FileNotFoundException
        /// before any seek.
        /// </summary>
        private ArchiveFileInfo Find(string fileName)
        {
            var file = Files.FirstOrDefault(f => f.FileName == fileName);
            if (file == null)
                throw new FileNotFoundException(fileName + " is not in the archive.", fileName);
            return file;
        }
    }
}

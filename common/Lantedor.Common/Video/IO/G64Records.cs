// The records of the stand-in's archive file layout (described in G64FileWriter): written by
// G64FileWriter, read by ArchiveFile's readers and ArchiveFileHelper.
using System;
using Lantedor.Video.IO.Helpers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Lantedor.Video.IO
{
    internal static class G64Records
    {
        /// <summary>
        /// The four bytes every archive file starts with; Read rejects a stream that does not begin
        /// with them.
        /// </summary>
        internal static readonly byte[] Signature = { (byte)'G', (byte)'6', (byte)'4', (byte)'S' };
        /// <summary>
        /// Negative ticks mark non-frame records, and Read always loads their bytes, even when
        /// payloads were not asked for.
        /// </summary>
        internal const long HeaderRecord = -1;
        internal const long EventRecord = -2;
        /// <summary>Where the header's first and last frame times stand: after the signature and the record's ticks and length.</summary>
        internal const int HeaderTimesOffset = 4 + 8 + 4;

        /// <summary>
        /// A record is its ticks (8 bytes), its payload length (4 bytes), then the payload,
        /// little-endian; Read needs this 12-byte prefix before it tries a record.
        /// </summary>
        internal static void Write(BinaryWriter writer, long ticks, byte[] payload)
        {
            writer.Write(ticks);
            writer.Write(payload.Length);
            writer.Write(payload);
        }

        internal static byte[] HeaderBytes(G64FileInfo info)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // Zero placeholders for the first and last frame times, which ReadHeader reads as
                // null; after the signature and the record prefix they sit at HeaderTimesOffset,
                // 16 bytes into the file.
                writer.Write(0L);
                writer.Write(0L);
                foreach (var guid in new[] { info.CollectionGuid, info.EncoderGuid, info.UsageGuid, info.OriginGuid, info.MediaTypeGuid })
                    writer.Write(guid.ToByteArray());
                // Null names are written as empty strings, so they read back as empty rather than
                // null.
                writer.Write(info.CollectionName ?? string.Empty);
                writer.Write(info.EncoderName ?? string.Empty);
                var timeZone = info.OcTimeZoneInfo ?? new OCTimeZoneInfo();
                writer.Write(timeZone.TimezoneIndex);
                // Each array is its count, then its values; a null array is written as count 0 and
                // reads back as an empty array.
                foreach (var dates in new[] { timeZone.DaylightDate, timeZone.StandardDate })
                {
                    writer.Write(dates?.Length ?? 0);
                    foreach (var value in dates ?? new ushort[0])
                        writer.Write(value);
                }
                writer.Write(info.Encrypted);
                writer.Flush();
                return stream.ToArray();
            }
        }

        internal static G64FileHeader ReadHeader(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            // Ticks of zero or less mean not set, so the placeholders from HeaderBytes give null
            // start and end times.
            Func<long, DateTime?> time = ticks => ticks > 0 ? new DateTime(ticks, DateTimeKind.Utc) : (DateTime?)null;
            var header = new G64FileHeader { StartTimeUtc = time(reader.ReadInt64()), EndTimeUtc = time(reader.ReadInt64()) };
            header.CollectionGuid = new Guid(reader.ReadBytes(16));
            header.EncoderGuid = new Guid(reader.ReadBytes(16));
            header.UsageGuid = new Guid(reader.ReadBytes(16));
            header.OriginGuid = new Guid(reader.ReadBytes(16));
            header.MediaTypeGuid = new Guid(reader.ReadBytes(16));
            header.CollectionName = reader.ReadString();
            header.EncoderName = reader.ReadString();
            header.TheOcTimeZoneInfo = new OCTimeZoneInfo { TimezoneIndex = reader.ReadUInt64() };
            // The count is read when Range is called, and ToArray reads the values at once, so
            // they come in stream order before the next field.
            header.TheOcTimeZoneInfo.DaylightDate = Enumerable.Range(0, reader.ReadInt32()).Select(i => reader.ReadUInt16()).ToArray();
            header.TheOcTimeZoneInfo.StandardDate = Enumerable.Range(0, reader.ReadInt32()).Select(i => reader.ReadUInt16()).ToArray();
            header.Encrypted = reader.ReadBoolean();
            return header;
        }

        /// <summary>
        /// The stream's records from its start, each its ticks and (when asked) its bytes; a record
        /// cut short (a file whose writing stopped) ends them.
        /// </summary>
        /// <exception cref="InvalidDataException">The stream is not of this layout.</exception>
        internal static IEnumerable<KeyValuePair<long, byte[]>> Read(Stream stream, bool withPayload)
        {
            // Each call rescans from the start, whatever the stream's position was; the caller
            // keeps owning the stream, which the reader leaves open.
            stream.Position = 0;
            var reader = new BinaryReader(stream, Encoding.UTF8, true);
            if (stream.Length < Signature.Length || !reader.ReadBytes(Signature.Length).SequenceEqual(Signature))
                throw new InvalidDataException("Not an archive file.");
            // Fewer than 12 bytes left (ticks plus length) means a cut-short record, which ends
            // the sequence quietly.
            while (stream.Length - stream.Position >= 12)
            {
                var ticks = reader.ReadInt64();
                var length = reader.ReadInt32();
                // A negative length, or one longer than what remains, also ends it: for example,
                // 100 bytes left but a length of 200.
                if (length < 0 || stream.Length - stream.Position < length)
                    yield break;
                byte[] payload = null;
                // Frame records not asked for yield a null payload, and the position skips past
                // their bytes.
                if (withPayload || ticks < 0)
                    payload = reader.ReadBytes(length);
                else
                    stream.Position += length;
                // Enumeration is lazy, so the stream must stay open and unmoved until the caller's
                // loop ends.
                yield return new KeyValuePair<long, byte[]>(ticks, payload);
            }
        }

        /// <summary>
        /// Reads an event payload in the order G64xArchive.AddEvent writes it: UTC ticks, type as
        /// an int, value, note, then XML data.
        /// </summary>
        internal static IG64Event ReadEvent(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            return new G64Event(new DateTime(reader.ReadInt64(), DateTimeKind.Utc), (ArchiverEventType)reader.ReadInt32(), reader.ReadInt32(), reader.ReadString(), reader.ReadString());
        }

        private sealed class G64Event : IG64Event
        {
            public G64Event(DateTime timestamp, ArchiverEventType type, int value, string note, string xmlData)
            {
                Timestamp = timestamp;
                Type = type;
                Value = value;
                Note = note;
                XmlData = xmlData;
            }

            public DateTime Timestamp { get; }
            public ArchiverEventType Type { get; }
            public int Value { get; }
            public string Note { get; }
            public string XmlData { get; }
        }
    }
}

// Moved from the media engine stand-in (stubs/MediaEngine) and given the file's header: the
// stand-in's layout of the engine's archive file (the engine and its own format are not here).
// The file is "G64S", then records, each an 8-byte tick count, a 4-byte length and that many
// bytes, little-endian. A record of ticks 0 or more is a frame at that UTC time (what Export.cs's
// G64File reads); ticks -1 is the header (the first and last frame times, 0 before the first
// frame and kept up to date as frames are added, then G64FileInfo); ticks -2 an event the engine
// records beside the video (G64Records; no stand-in writes one). ArchiveFile.OpenG64Archive reads it.
using System;
using System.IO;

namespace Lantedor.Video.IO
{
    public sealed class G64FileWriter : IG64FileWriter
    {
        private BinaryWriter m_writer;
        private long m_firstFrame;
        private long m_lastFrame;

        public G64FileWriter(string path, G64FileInfo info)
        {
            Path = path;
            Info = info;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            m_writer = new BinaryWriter(File.Create(path));
            m_writer.Write(G64Records.Signature);
            G64Records.Write(m_writer, G64Records.HeaderRecord, G64Records.HeaderBytes(info));
        }

        public string Path { get; }
        public G64FileInfo Info { get; }

        public uint AddFrame(G64FrameInfo frame)
        {
            return AddFrame(frame.FrameTime, frame.IsEmpty ? new byte[0] : frame.Payload());
        }

        /// <summary>Writes a frame of these bytes at that time (the engine stand-in's exporter and generator write so); answers the bytes written.</summary>
        public uint AddFrame(DateTime frameTime, byte[] payload)
        {
            var ticks = frameTime.ToUniversalTime().Ticks;
            if (m_firstFrame == 0)
                m_firstFrame = ticks;
            m_lastFrame = ticks;
            G64Records.Write(m_writer, ticks, payload);
            m_writer.Seek(G64Records.HeaderTimesOffset, SeekOrigin.Begin);
            m_writer.Write(m_firstFrame);
            m_writer.Write(m_lastFrame);
            m_writer.Seek(0, SeekOrigin.End);
            m_writer.Flush();
            return (uint)payload.Length + 12;
        }

        /// <summary>Appends a frame to a file the writer made and closed (the recording engine stand-in writes so), keeping its header's frame times.</summary>
        public static void Append(string path, DateTime frameTime, byte[] payload)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            using (var writer = new BinaryWriter(stream))
            {
                stream.Position = G64Records.HeaderTimesOffset;
                var first = new BinaryReader(stream).ReadInt64();
                var ticks = frameTime.ToUniversalTime().Ticks;
                stream.Position = G64Records.HeaderTimesOffset;
                writer.Write(first == 0 ? ticks : first);
                writer.Write(ticks);
                writer.Seek(0, SeekOrigin.End);
                G64Records.Write(writer, ticks, payload);
            }
        }

        public void Close()
        {
            m_writer?.Dispose();
            m_writer = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}

// Written from its callers in 051 (the restore, the archive importers, the archive generation's
// indexer): an archive file's real first and last frame times, read from its frames (the header's
// times are missing in a file whose writing stopped).
using System;
using System.Linq;

namespace Lantedor.Video.IO.Helpers
{
    public static class ArchiveFileHelper
    {
        /// <summary>The first frame's time; DateTime.MinValue when the file has none. The stand-in's files do not mark key frames, so every type reads every frame.</summary>
        public static DateTime FindRealStartTime(IG64ArchiveReader reader, G64FrameType frameType = G64FrameType.Any)
        {
            var first = G64Records.Read(reader.Stream, false).Where(r => r.Key >= 0).Select(r => (long?)r.Key).FirstOrDefault();
            return first.HasValue ? new DateTime(first.Value, DateTimeKind.Utc) : DateTime.MinValue;
        }

        /// <summary>The last whole frame's time; DateTime.MaxValue when the file has none.</summary>
        public static DateTime FindRealEndTime(IG64ArchiveReader reader, G64FrameType frameType = G64FrameType.Any)
        {
            var last = G64Records.Read(reader.Stream, false).Where(r => r.Key >= 0).Select(r => (long?)r.Key).LastOrDefault();
            return last.HasValue ? new DateTime(last.Value, DateTimeKind.Utc) : DateTime.MaxValue;
        }
    }
}

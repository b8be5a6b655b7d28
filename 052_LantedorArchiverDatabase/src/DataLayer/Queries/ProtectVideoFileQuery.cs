/*
 * Carries the data for protecting one video file record: encoder, recorded time span, file path,
 * protection end time and an infinite flag.
 */
using System;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Protects a video file record
    /// </summary>
    public class ProtectVideoFileQuery : SqlQuery
    {
        public Guid EncoderId { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public DateTime ProtectionEndTime { get; set; }

        public bool Infinite { get; set; }

        public string Filepath { get; set; }

        public ProtectVideoFileQuery(Guid encoderId, DateTime startTime, DateTime endTime, string filepath, DateTime protectEndTime, bool fInfinite)
        {
            // Source is never set, so it stays null, and results built from this query carry a
            // null Source.
            QueryType = SqlQueryType.ProtectVideoFile;
            EncoderId = encoderId;
            StartTime = startTime;
            EndTime = endTime;
            Filepath = filepath;
            ProtectionEndTime = protectEndTime;
            Infinite = fInfinite;
        }
    }
}

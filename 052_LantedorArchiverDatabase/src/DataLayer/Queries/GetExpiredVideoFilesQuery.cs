/*
 * Requests expired video files from a per-source time map. The result groups the files found by
 * source.
 */
using System;
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the expired video files
    /// </summary>
    public class GetExpiredVideoFilesQuery : SqlQuery
    {
        public Dictionary<UniqueSource, DateTime> TimeMap { get; set; }

        public GetExpiredVideoFilesQuery(Dictionary<UniqueSource, DateTime> timeMap)
        {
            QueryType = SqlQueryType.GetExpiredVideoFiles;
            // Neither null-checked nor copied.
            TimeMap = timeMap;
        }
    }

    public class GetExpiredVideoFilesQueryResult : SqlQueryResult
    {
        public Dictionary<UniqueSource, List<VideoFile>> VideoFiles { get; set; }

        public GetExpiredVideoFilesQueryResult(GetExpiredVideoFilesQuery query, Dictionary<UniqueSource, List<VideoFile>> files)
            : base(query)
        {
            // Stored as is, so VideoFiles is null when files is null.
            VideoFiles = files;
        }
    }
}

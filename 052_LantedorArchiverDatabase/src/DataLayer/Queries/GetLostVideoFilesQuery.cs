/*
 * Requests the video files that the database lists but that are missing on the given disks. The
 * disk list and the result list are stored as passed, with no null checks and no copying.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the video files in the database that are missing on the disks
    /// </summary>
    public class GetLostVideoFilesQuery : SqlQuery
    {
        public List<string> EnabledDisks { get; set; }

        public GetLostVideoFilesQuery(List<string> disks)
        {
            QueryType = SqlQueryType.GetLostVideoFiles;
            EnabledDisks = disks;
        }
    }

    public class GetLostVideoFilesQueryResult : SqlQueryResult
    {
        public List<VideoFile> VideoFiles { get; set; }

        public GetLostVideoFilesQueryResult(GetLostVideoFilesQuery query, List<VideoFile> files)
            : base(query)
        {
            VideoFiles = files;
        }
    }
}

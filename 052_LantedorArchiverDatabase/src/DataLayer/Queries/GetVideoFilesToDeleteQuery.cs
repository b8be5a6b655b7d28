/*
 * Requests up to a maximum number of video files to delete from the given disks. The result list
 * is never null after construction.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the video files to delete
    /// </summary>
    public class GetVideoFilesToDeleteQuery : SqlQuery
    {
        public List<string> EnabledDisks { get; set; }

        public int MaximumResultCount { get; set; }

        /// <summary>
        /// If the caller omits it, maximumResultCount is 100. The disk list is stored without
        /// copying.
        /// </summary>
        public GetVideoFilesToDeleteQuery(List<string> disks, int maximumResultCount = 100)
        {
            Guard.ArgumentNotNull(disks, "disks");
            QueryType = SqlQueryType.GetVideoFilesToDelete;
            EnabledDisks = disks;
            MaximumResultCount = maximumResultCount;
        }
    }

    public class GetVideoFilesToDeleteQueryResult : SqlQueryResult
    {
        public List<VideoFile> VideoFiles { get; set; }

        public GetVideoFilesToDeleteQueryResult(GetVideoFilesToDeleteQuery query, List<VideoFile> files)
            : base(query)
        {
            // Null becomes an empty list, so receivers can enumerate VideoFiles directly.
            VideoFiles = files ?? new List<VideoFile>();
        }
    }
}

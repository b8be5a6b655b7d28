/*
 * Requests every video file of one source. The result either starts empty or holds a copy of the
 * list returned.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns all the video files of a source
    /// </summary>
    public class GetAllVideoFilesQuery : SqlQuery
    {
        public GetAllVideoFilesQuery(UniqueSource source)
        {
            QueryType = SqlQueryType.GetAllVideoFiles;
            Source = source;
        }
    }

    public class GetAllVideoFilesQueryResult : SqlQueryResult
    {
        public List<VideoFile> VideoFiles { get; set; }

        public GetAllVideoFilesQueryResult(GetAllVideoFilesQuery query)
            : base(query)
        {
            VideoFiles = new List<VideoFile>();
        }

        public GetAllVideoFilesQueryResult(GetAllVideoFilesQuery query, IList<VideoFile> files)
            : base(query)
        {
            // Copies into a new list, so later changes to the passed list do not reach the result.
            // A null files argument makes the List constructor throw.
            VideoFiles = new List<VideoFile>(files);
        }
    }
}

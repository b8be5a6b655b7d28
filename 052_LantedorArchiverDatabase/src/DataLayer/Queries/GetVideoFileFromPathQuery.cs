/*
 * Looks up one video file by source and path. When disconnected, it returns
 * VideoFile.InvalidInstance rather than null.
 */
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Gets a video file from the database by its path
    /// </summary>
    public class GetVideoFileFromPathQuery : SqlQuery
    {
        public string Path { get; set; }

        public GetVideoFileFromPathQuery(UniqueSource source, string path)
        {
            Guard.ArgumentNotNull(source, "source");
            // Both a null and an empty path are passed to Guard before the query is built.
            Guard.ArgumentNotNullOrEmptyString(path, "path");
            QueryType = SqlQueryType.GetVideoFileFromPath;
            Path = path;
            Source = source;
        }

        internal override SqlQueryResult GetResultIfDisconnected()
        {
            // Receivers get a non-null VideoFile and tell it apart from a real one by comparing
            // against InvalidInstance or checking validity.
            return new GetVideoFileFromPathQueryResult(this, VideoFile.InvalidInstance);
        }
    }

    public class GetVideoFileFromPathQueryResult : SqlQueryResult
    {
        public VideoFile VideoFile { get; private set; }

        public GetVideoFileFromPathQueryResult(GetVideoFileFromPathQuery query, VideoFile file)
            : base(query)
        {
            // Assigned as is, with no null check.
            VideoFile = file;
        }
    }
}

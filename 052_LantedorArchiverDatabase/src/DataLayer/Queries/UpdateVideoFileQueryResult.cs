/*
 * Result of an UpdateVideoFileQuery that takes the query's File reference at construction; File
 * stays settable, so it may later differ from the query.
 */
namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    public class UpdateVideoFileQueryResult : SqlQueryResult
    {
        public Data.VideoFile File { get; set; }

        public UpdateVideoFileQueryResult(UpdateVideoFileQuery query)
            :base(query)
        {
            File = query.File;
        }
    }
}

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Query that updates one video file, or only fetches it when IsGetFileQuery is set.
    /// </summary>
    public class UpdateVideoFileQuery : SqlQuery<VideoFile>
    {
        public VideoFile File
        {
            get { return ArchiverData; }
        }

        public UpdateType FieldToUpdate { get; set; }

        /// <summary>
        /// Indicates if the query was initialized just to get the vicdeo file (NO ACTUAL UPDATE NEEDED)
        /// </summary>
        public bool IsGetFileQuery { get; set; }

        public UpdateVideoFileQuery(VideoFile file)
        {
            Guard.ArgumentNotNull(file, "file");
            QueryType = SqlQueryType.UpdateVideoFile;
            ArchiverData = file;
            Source = file.Source;
            // Defaults to the end time and size update; set FieldToUpdate after construction for
            // other fields.
            FieldToUpdate = UpdateType.EndDateTimeAndSize;
        }
    }
}

/*
 * Packages one video file as an AddVideoFile query, storing the file and its source. The matching
 * result reads the file back from the query, so the receiver learns which file the request
 * concerned.
 */
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Adds a video file to the database
    /// </summary>
    public class AddVideoFileQuery : SqlQuery<VideoFile>
    {
        public VideoFile File
        {
            get { return ArchiverData; }
        }

        public AddVideoFileQuery(VideoFile videoFile)
        {
            Guard.ArgumentNotNull(videoFile, "videoFile");
            QueryType = SqlQueryType.AddVideoFile;
            ArchiverData = videoFile;
            // Reads videoFile.Source only after the Guard call on videoFile, and the result
            // constructor then copies this source from the query.
            Source = videoFile.Source;
        }
    }

    public class AddVideoFileQueryResult : SqlQueryResult
    {
        public VideoFile File { get; set; }

        public AddVideoFileQueryResult(AddVideoFileQuery query)
            : base(query)
        {
            // Takes the same VideoFile object that the query holds, so changes made through the
            // result's File are also seen through query.File.
            File = query.File;
        }
    }
}

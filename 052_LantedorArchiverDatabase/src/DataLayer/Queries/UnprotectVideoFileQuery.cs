namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Removes the protection for a video file record
    /// </summary>
    public class UnprotectVideoFileQuery : SqlQuery
    {
        public string Path { get; set; }

        public UnprotectVideoFileQuery(string path)
        {
            // Only the path names the record; it must be non-null and non-empty.
            Guard.ArgumentNotNullOrEmptyString(path, "path");
            QueryType = SqlQueryType.UnprotectVideoFile;
            Path = path;
        }
    }
}

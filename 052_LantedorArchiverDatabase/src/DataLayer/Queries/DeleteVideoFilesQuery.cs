/*
 * Lists video files to remove from the database and can regroup them by source.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Removes video files from the database
    /// </summary>
    public class DeleteVideoFilesQuery : SqlQuery
    {
        public List<VideoFile> Files { get; set; }

        public bool DeletingAllFiles { get; set; }

        public DeleteVideoFilesQuery(List<VideoFile> files)
        {
            Guard.ArgumentNotNull(files, "files");
            QueryType = SqlQueryType.DeleteVideoFiles;
            Files = files;
            // The query has no single source, because the files may belong to several.
            // FilesPerSource recovers the grouping.
            Source = null;
            DeletingAllFiles = false;
        }

        /// <summary>
        /// Groups the files by source
        /// </summary>
        public Dictionary<UniqueSource, List<VideoFile>> FilesPerSource()
        {
            // Example: files f1(S1), f2(S2), f3(S1) give {S1: [f1, f3], S2: [f2]}. The order
            // within each list follows Files. Keys compare by UniqueSource equality, and a file
            // with a null Source makes the dictionary throw ArgumentNullException.
            var filesPerSource = new Dictionary<UniqueSource, List<VideoFile>>();
            foreach (VideoFile file in Files)
            {
                if (!filesPerSource.ContainsKey(file.Source))
                {
                    filesPerSource.Add(file.Source, new List<VideoFile>());
                }
                filesPerSource[file.Source].Add(file);
            }
            return filesPerSource;
        }
    }
}

/*
 * A control message carrying groups of video files whose times and sizes are to be checked. Each
 * group is a List of VideoFile, written through the VideoFileList alias.
 */
using System.Collections.Generic;
using Lantedor.Archiver.Database.Data;
using VideoFileList = System.Collections.Generic.List<Lantedor.Archiver.Database.Data.VideoFile>;

namespace Lantedor.Archiver.Database.DataLayer.Messages
{
    public sealed class CheckFilesTimeAndSizeMessage : SqlManagerMessage
    {
        public IEnumerable<VideoFileList> Files { get; set; }

        public CheckFilesTimeAndSizeMessage(IEnumerable<VideoFileList> files)
        {
            Files = files;
        }
    }
}

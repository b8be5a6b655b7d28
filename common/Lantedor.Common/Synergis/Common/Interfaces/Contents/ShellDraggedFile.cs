// Written from its callers in 054 (the vault opens a video file in a tile; the video content builder builds a
// file's content from it).
namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    /// <summary>A file handed to the content builders as the shell hands a dragged file: by its path.</summary>
    public class ShellDraggedFile
    {
        public ShellDraggedFile(string file)
        {
            File = file;
        }

        /// <summary>The file's full path.</summary>
        public string File { get; }
    }
}

using System.IO;

namespace Lantedor.VideoSurveillance.Interfaces.Video
{
    /// <summary>A recorded video file on disk, to be played, converted or exported.</summary>
    public class VideoFile
    {
        /// <exception cref="FileNotFoundException">No file is at <paramref name="path"/>.</exception>
        public VideoFile(string path) : this(path, false)
        {
        }

        /// <exception cref="FileNotFoundException">No file is at <paramref name="path"/>.</exception>
        public VideoFile(string path, bool isReadOnly)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("No video file at " + path, path);
            Path = System.IO.Path.GetFullPath(path);
            IsReadOnly = isReadOnly;
        }

        public string Path { get; }

        /// <summary>Readers must not change the file.</summary>
        public bool IsReadOnly { get; }

        public override string ToString() => Path;
    }
}

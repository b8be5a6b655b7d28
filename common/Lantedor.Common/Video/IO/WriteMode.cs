// Written from its caller in 051 (the media importer): how an archive file is written.
namespace Lantedor.Video.IO
{
    public enum WriteMode
    {
        /// <summary>All frames in one file, whatever its length.</summary>
        G64SingleFile,
    }
}

/*
 * Read-only record of one file from a folder listing: its path, its size in bytes, and whether
 * that size differs from the previous listing.
 */
namespace OfflineUnitDriver.OfflineFilesWatcher
{
    public class FileChangedEvent
    {
        public string FullPath { get; private set; }
        public long FileSize { get; private set; }
        public bool FileSizeChanged { get; private set; }

        public FileChangedEvent(string path, long fileSize, bool fileSizeChanged = false)
        {
            FullPath = path;
            FileSize = fileSize;
            FileSizeChanged = fileSizeChanged;
        }
    }
}

// The contract of the file importer process's watcher service (missing from the first commit;
// FileImporterWatcher implements it). The watcher is reached only to keep the process alive
// while its file import services run; it has no call of its own.
namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter.MediaImporterService
{
    public interface IFileImporterWatcher
    {
    }
}

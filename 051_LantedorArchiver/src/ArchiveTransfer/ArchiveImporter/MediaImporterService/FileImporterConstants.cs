/*
 * Names shared by the helper that creates importer services and by the watcher: the isolated
 * domain, its host process and the service ids.
 */
namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter.MediaImporterService
{
    class FileImporterConstants
    {
        public const string FileImporterDomainId        = "FileImporterDomain";
        public const string FileImporterProcessName     = "LantedorFileImporter";
        public const string FileImporterServicePrefix   = "FileImportService_";
        public const string FileImporterWatcherServiceId= "FileImporterWatcherService";
    }
}

// Written from its callers in 051 (the import and restore importers): where the archiver
// allocates the archive file a transfer writes.
using System;

namespace Lantedor.VideoSurveillance.Archiving.DiskManagement
{
    /// <summary>Allocates an archive file on the archiver's disks for a described file.</summary>
    public interface IFileAllocator : Lantedor.Media.Export.IExportOutputPathProvider
    {
        IAsyncResult BeginAllocateArchiveFile(ExportedFileDescription description, ArchiverExportReasons reason, AsyncCallback callback, object state, string preferredFolder);

        ExportFilePathInfo EndAllocateArchiveFile(IAsyncResult asyncResult);
    }
}

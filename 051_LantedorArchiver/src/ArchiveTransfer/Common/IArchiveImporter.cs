/*
 * Declares the contract for importing one stream's archive as part of a transfer, and a builder
 * that creates an importer from a transfer id, the stream and group configuration, a file
 * allocator and a LeakyBucket. Importers are disposable, so whoever builds one owns its disposal.
 */
using System;
using System.Threading;
using Lantedor.Concurrency;
using Lantedor.Archiver.Entities;
using Lantedor.VideoSurveillance.Archiving.DiskManagement;
using Lantedor.Video.IO.Helpers;
using Lantedor.StreamManagement.Security;
using Lantedor.StreamManagement.Provider.BlockCamera;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    public interface IArchiveImporter : IDisposable
    {
        /// <summary>
        /// Guid of the running transfer.
        /// </summary>
        Guid TransferGuid { get; }

        event EventHandler<Lantedor.Archiver.ArchiveTransfer.ArchiveImporter.ImportStatisticsEventArgs> ImportStatisticsUpdated;

        event EventHandler<UniqueSourcesImportedEventArgs> UniqueSourcesImported;

        event EventHandler<BlockCameraEventArgs> CameraBlocked;

        /// <summary>
        /// Runs the import as an asynchronous continuation that the caller drives; the token is the
        /// caller's way to cancel it.
        /// </summary>
        IContinuation ImportArchive(CancellationToken m_cancelToken, IArchiveTransferContext ArchiveTransferContext);
        void UpdateOwners(TransferGroup.StreamOwner[] owners);
        void UpdateStreamId(string streamId, ITokenRenewalStrategyFactory strategy);
    }

    public interface IArchiveImporterBuilder
    {
        IArchiveImporter Build(Guid transferId, ITransferStreamConfig streamConfig, ITransferGroupConfig config, IFileAllocator exportOutputPathProvider, LeakyBucket bucket);
    }
}

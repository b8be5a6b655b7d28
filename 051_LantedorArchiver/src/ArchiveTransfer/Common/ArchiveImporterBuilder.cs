/*
 * Chooses and constructs the importer that performs one stream's transfer, based on the transfer
 * group's type. Build switches on config.ArchiveTransferType and passes its arguments straight to
 * the chosen importer's constructor. The backup, trickling and consolidation importers also
 * receive streamConfig.Owners; the restore and import importers do not. A database import whose
 * stream asks for ImportStrategy.Restore is handled as a restore.
 */
using System;
using Lantedor.Archiver.ArchiveTransfer.ArchiveImporter;
using Lantedor.Archiver.Entities;
using Lantedor.VideoSurveillance.Archiving.DiskManagement;
using Lantedor.Video.IO.Helpers;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Class to build an <see cref="IArchiveImporter"/> for a given <see cref="ITransferGroupConfig"/>
    /// </summary>
    public class ArchiveImporterBuilder : IArchiveImporterBuilder
    {
        #region public methods

        /// <summary>
        /// Each call builds a new importer, so a caller gets a separate instance for every
        /// transfer.
        /// </summary>
        public IArchiveImporter Build(Guid transferId, ITransferStreamConfig streamConfig, ITransferGroupConfig config, IFileAllocator exportOutputPathProvider, LeakyBucket bucket)
        {
            switch (config.ArchiveTransferType)
            {
                case TransferGroup.Type.Backup:
                    return new BackupArchiveImporter(transferId, streamConfig, config, exportOutputPathProvider, streamConfig.Owners, bucket);

                case TransferGroup.Type.Archiver:
                    return new ArchiverTricklingImporter(transferId, streamConfig, config, exportOutputPathProvider, streamConfig.Owners, bucket);

                case TransferGroup.Type.ArchiveConsolidation:
                    return new ArchiveConsolidationImporter(transferId, streamConfig, config, exportOutputPathProvider, streamConfig.Owners, bucket);

                case TransferGroup.Type.Restore:
                    return new RestoreArchiveImporter(transferId, streamConfig, config, exportOutputPathProvider, bucket);
               case TransferGroup.Type.ImportDatabaseRoleSpecific:
                  // The goto case reuses the Restore branch, so this stream gets a
                  // RestoreArchiveImporter with the same arguments. Any other strategy gets an
                  // ImportArchiveImporter.
                  if (streamConfig.ImportStrategy == ImportStrategy.Restore)
                  {
                     // If the user chooses DatabaseDirective.Restore
                     goto case TransferGroup.Type.Restore;
                  }
                  else
                  {
                     // User imports and chooses DatabaseDirective.Archiver or DatabaseDirective.Current
                     return new ImportArchiveImporter(transferId, streamConfig, config, exportOutputPathProvider, bucket);
                  }
            }
            // Reached only for a type value that no case above handles.
            throw new ArgumentOutOfRangeException("config.ArchiveTransferType");
        }

        #endregion
    }
}

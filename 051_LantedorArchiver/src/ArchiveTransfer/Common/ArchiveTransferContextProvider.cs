using System;
using Lantedor.Archiver.Entities;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Static class to build an <see cref="IArchiveTransferContext"/> based on the <see cref="ITransferStreamConfig"/> and the <see cref="ITransferGroupConfig"/>
    /// </summary>
    public static class ArchiveTransferContextProvider
    {
        /// <summary>
        /// Get an <see cref="IArchiveTransferContext"/> based on the <see cref="ITransferGroupConfig"/>
        /// </summary>
        public static IArchiveTransferContext Get(ITransferStreamConfig streamConfig, ITransferGroupConfig transferGroupConfig)
        {
	        // This switch must stay in step with ArchiveImporterBuilder; a type handled there but
	        // missing here throws below.
	        switch (transferGroupConfig.ArchiveTransferType)
	        {
                case TransferGroup.Type.Backup:
                    return BuildBackupTransferContext(streamConfig, transferGroupConfig);

		        case TransferGroup.Type.Archiver:
                    return BuildArchiverTricklingTransferContext(streamConfig, transferGroupConfig);

                case TransferGroup.Type.ArchiveConsolidation:
                    return BuildArchiveConsolidationTransferContext(streamConfig, transferGroupConfig);

                case TransferGroup.Type.Restore:
                    return BuildRestoreTransferContext(streamConfig, transferGroupConfig);

                // Every import, whatever its strategy, gets the import context, even though the
                // builder may hand it a restore importer.
                case TransferGroup.Type.ImportDatabaseRoleSpecific:
                    return BuildImportTransferContext(streamConfig, transferGroupConfig);
	        }
	        throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Build an Archiver specific transfer context
        /// </summary>

        static IArchiveTransferContext BuildArchiverTricklingTransferContext(ITransferStreamConfig streamConfig, ITransferGroupConfig transferGroupConfig)
        {
            return new ArchiveTransferContext(streamConfig, transferGroupConfig, string.Empty);
        }

        /// <summary>
        /// Build an Archiver specific consolidation transfer context
        /// </summary>
        static IArchiveTransferContext BuildArchiveConsolidationTransferContext(ITransferStreamConfig streamConfig, ITransferGroupConfig transferGroupConfig)
        {
            return new ArchiveTransferContext(streamConfig, transferGroupConfig, string.Empty);
        }

        /// <summary>
        /// Build an Archiver specific backup transfer context
        /// </summary>
        private static IArchiveTransferContext BuildBackupTransferContext(ITransferStreamConfig streamConfig, ITransferGroupConfig transferGroupConfig)
        {
            return new ArchiveTransferContext(streamConfig, transferGroupConfig, string.Empty);
        }

        /// <summary>
        /// Build an Archiver specific restore transfer context
        /// </summary>
        static IArchiveTransferContext BuildRestoreTransferContext(ITransferStreamConfig streamConfig, ITransferGroupConfig transferGroupConfig)
        {
            // For restores the stream id is used as the current file path, so it matches the
            // FilePath that RestoreGroupConfig.GetTimeRange looks up.
            return new ArchiveTransferContext(streamConfig, transferGroupConfig, streamConfig.StreamId);
        }

        /// <summary>
        /// Build an Archiver specific import transfer context
        /// </summary>
        static IArchiveTransferContext BuildImportTransferContext(ITransferStreamConfig streamConfig, ITransferGroupConfig transferGroupConfig)
        {
            return new ArchiveTransferContext(streamConfig, transferGroupConfig, streamConfig.StreamId);
        }
    }
}

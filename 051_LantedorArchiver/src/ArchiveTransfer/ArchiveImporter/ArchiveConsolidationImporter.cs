// The importer of an archive consolidation group (missing from the first commit; written from
// ArchiveImporterBuilder's call and the trickling importer's extension point): it trickles like
// the archiver's importer, but reads only the archive sources the group lists, and its files are
// written as archive-transfer files.
using System;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Media.Export;
using Lantedor.Video.IO.Helpers;
using static Lantedor.Archiver.Entities.TransferGroup;
using Lantedor.VideoSurveillance.Archiving.DiskManagement;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter
{
    public class ArchiveConsolidationImporter : ArchiverTricklingImporter
    {
        public ArchiveConsolidationImporter(Guid transferId, ITransferStreamConfig streamConfig, ITransferGroupConfig config, IExportOutputPathProvider exportOutputPathProvider,
            StreamOwner[] owners, LeakyBucket bucket)
            : base(transferId, streamConfig, config, exportOutputPathProvider, owners, bucket)
        {
        }

        protected override ArchiverTransferConfiguration GetTransferConfiguration(LeakyBucket bucket, IArchiveTransferContext context)
        {
            var configuration = base.GetTransferConfiguration(bucket, context);
            configuration.ArchiveSourcesMode = ArchiveSourcesMode.IncludeListedSources;
            configuration.AdditionalParameters["~~~ArchiverExportReason~~~"] = ArchiverExportReasons.ArchiveTransfer;
            return configuration;
        }
    }
}

// Written from its callers in 054 (ArchiveTransferService answers a backup query; the restore wizard lists the archives found).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>The archives a backup query found, and how the query completed.</summary>
    public class BackupResultsEventArgs : EventArgs
    {
        public BackupResultsEventArgs(IList<ArchiveInfo> archiveInfos, ReportQueryCompletedEventArgs completionResults)
        {
            ArchiveInfos = archiveInfos ?? new List<ArchiveInfo>();
            CompletionResults = completionResults;
        }

        public IList<ArchiveInfo> ArchiveInfos { get; private set; }

        public ReportQueryCompletedEventArgs CompletionResults { get; private set; }
    }
}

// Written from its implementation and callers in 054 (ArchiveTransferService; the archive transfer tab, its dialogs and
// the restore wizard reach it through the workspace's services).
using System;
using System.Collections.Generic;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>Archive transfer groups (backup, duplication, restore) of the system: their states, and starting and stopping them.
    /// A workspace service: the video module creates and registers it (ModuleBase.Load), as its callers find it there.</summary>
    public interface IArchiveTransferService : Lantedor.Workspace.Services.IService
    {
        event BackupResultsEventHandler BackupResultsReceived;

        event TransferStateEventHandler TransferDetailsStateChanged;

        event TransferRemovedEventHandler TransferGroupsRemoved;

        event TransferStateEventHandler TransferGroupsStateChanged;

        void CancelBackupQuery();

        void GetBackups(IList<Guid> includedEntities, IList<Guid> excludedEntities, RestoreType restoreType, Guid customAgentId, string customPath, DateTime startTime, DateTime endTime);

        void ShowManualTransferDlg();

        void ShowRestoreArchivesDlg();

        void ShowTransferGroupDetailsDlg(Guid transferGroupId);

        void StartManualTransfer(Guid transferGroupId, Lantedor.Synergis.Routables.Actions.Action action);

        void StartMonitoringTransferGroups();

        void StartRestore(IList<ArchiveInfo> archiveInfos, TimeSpan protectionPeriod);

        void StartTransfer(Guid transferGroupId);

        void StartTransfer(IEnumerable<Guid> transferGroupIds);

        void StopMonitoringTransferGroups();

        void StopRestore(Guid restoreId, IEnumerable<Guid> agentIds);

        void StopTransfer(Guid transferGroupId);

        void StopTransfer(IEnumerable<Guid> transferGroupIds);
    }

    public delegate void BackupResultsEventHandler(object sender, BackupResultsEventArgs e);

    public delegate void TransferStateEventHandler(object sender, TransferStateEventArgs e);

    public delegate void TransferRemovedEventHandler(object sender, TransferRemovedEventArgs e);
}

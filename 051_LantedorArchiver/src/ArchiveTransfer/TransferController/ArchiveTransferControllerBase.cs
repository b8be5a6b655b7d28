// The base of the transfer of one stream (missing from the first commit; written from
// ArchiveTransferController, which derives from it, and from IArchiveTransferController, which the
// group controller and the transfer manager read). A transfer runs the derived class's
// InternalBeginTransfer as a callflow, keeps the state of the run on the transfer context, and
// its outcome (result, error code and details, times) once it ends.
using System;
using System.Collections.Generic;
using System.Threading;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Network;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.ArchiveTransfer.TransferController
{
    public abstract class ArchiveTransferControllerBase : IArchiveTransferController
    {
        protected readonly IArchiveImporter m_archiveImporter;
        private CancellationTokenSource m_cancelSource = new CancellationTokenSource();
        protected CancellationToken m_cancelToken;
        protected bool m_isDatabaseOnline = true;

        protected ArchiveTransferControllerBase(IArchiveTransferContext archiveTransferContext, IArchiveImporter archiveImporter)
        {
            ArchiveTransferContext = archiveTransferContext;
            m_archiveImporter = archiveImporter;
            m_cancelToken = m_cancelSource.Token;
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            LastTransferResult = TransferStateStatus.None;
            CancelReason = TransferResultCode.UnspecifiedError;
            ArchiveTransferContext.StateStatus = TransferStateStatus.Idle;
        }

        public IArchiveTransferContext ArchiveTransferContext { get; }

        protected ILogger Logger { get; }

        /// <summary>Why the running transfer was cancelled (UnspecifiedError while it was not).</summary>
        protected TransferResultCode CancelReason { get; private set; }

        public Guid Id { get { return ArchiveTransferContext.Id; } }
        public Guid CollectionId { get { return ArchiveTransferContext.CollectionId; } }
        public Guid TransferGuid { get { return m_archiveImporter != null ? m_archiveImporter.TransferGuid : Id; } }
        public string CurrentFile { get { return ArchiveTransferContext.CurrentFile; } }
        public TransferStateStatus Status { get { return ArchiveTransferContext.StateStatus; } }
        public DateTime LastTransferStart { get; private set; }
        public DateTime LastTransferEnd { get; private set; }
        public float Progression { get { return (float)ArchiveTransferContext.PercentageCompleted; } }
        public BitRate Bitrate { get { return BitRate.FromBitsPerSecond(ArchiveTransferContext.Bitrate); } }
        public long TransferedDataSize { get; protected set; }
        public TransferStateStatus LastTransferResult { get; private set; }
        public TransferResultCode ErrorCode { get; private set; }
        public string ErrorDetails { get; private set; }

        /// <summary>The database went away or came back; a transfer does not start while it is away.</summary>
        public bool IsDatabaseOnline
        {
            get { return m_isDatabaseOnline; }
            set
            {
                if (m_isDatabaseOnline && !value)
                    DatabaseConnectionLost();
                m_isDatabaseOnline = value;
            }
        }

        public event EventHandler<TransferStateChangedEventArgs> TransferStateChanged;
        public event EventHandler<TransferControllerHealthEventEventArgs> TransferControllerHealthEvent;

        public abstract IEnumerator<IContinuation> PersistTransferResult(ArchiveTransferResult archiveTransferResult);

        protected abstract void DatabaseConnectionLost();
        protected abstract void ReleaseSemaphore();
        protected abstract void DatabaseDisconnected();
        protected abstract IEnumerator<IContinuation> InternalBeginTransfer();

        /// <summary>The export of the transfer begins: the run is marked as transferring from now.</summary>
        protected void ExportStarting()
        {
            LastTransferStart = DateTime.UtcNow;
            ArchiveTransferContext.LastTransferStartedTime = LastTransferStart;
            SetStatus(TransferStateStatus.Transferring);
        }

        /// <summary>
        /// Runs one transfer to its end and keeps its outcome: the status the result code gives,
        /// its code and description, the end time. Its result is the callflow's result.
        /// </summary>
        public IEnumerator<IContinuation> StartNextTransferAsync()
        {
            if (m_cancelSource.IsCancellationRequested)
            {
                m_cancelSource = new CancellationTokenSource();
                m_cancelToken = m_cancelSource.Token;
                CancelReason = TransferResultCode.UnspecifiedError;
            }
            SetStatus(TransferStateStatus.Started);
            var run = Callflow.CreateContinuation(InternalBeginTransfer());
            yield return run;
            ArchiveTransferResult result;
            try
            {
                run.EndContinuation();
                result = run.Result as ArchiveTransferResult ?? new ArchiveTransferResult(TransferResultCode.TransferFailed, string.Empty);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Transfer {0} failed.", Id);
                result = new ArchiveTransferResult(TransferResultCode.TransferFailed, ex.Message);
            }
            Complete(result);
            yield return new CallFlowReturn(result);
        }

        private void Complete(ArchiveTransferResult result)
        {
            LastTransferEnd = DateTime.UtcNow;
            ErrorCode = result.Code;
            ErrorDetails = result.Description;
            LastTransferResult = ToStatus(result);
            var health = TransferControllerHealthEvent;
            if (health != null && !result.Succeeded)
                health(this, new TransferControllerHealthEventEventArgs(Id, CollectionId, LastTransferResult, ErrorCode));
            SetStatus(TransferStateStatus.Idle);
        }

        /// <summary>The state a transfer result leaves: success, cancelled (aborted) or failed.</summary>
        public static TransferStateStatus ToStatus(ArchiveTransferResult result)
        {
            if (result.Succeeded)
                return TransferStateStatus.Success;
            if (result.Code == TransferResultCode.Canceled)
                return TransferStateStatus.Aborting;
            return TransferStateStatus.Failed;
        }

        public void BeginCancelTransfer(AsyncCallback callback, object state, TransferResultCode cancelReason = TransferResultCode.Success)
        {
            CancelReason = cancelReason;
            m_cancelSource.Cancel();
            if (callback != null)
            {
                var result = new AsyncResult(callback, state);
                result.Complete((object)null, true);
            }
        }

        public void SetLastStatusCancelled(TransferResultCode cancelReason = TransferResultCode.Success)
        {
            ErrorCode = cancelReason;
            LastTransferResult = TransferStateStatus.Aborting;
            SetStatus(TransferStateStatus.Idle);
        }

        /// <summary>The last run's times and outcome as the database kept them (a controller built after a restart).</summary>
        protected void RestoreLastResult(DateTime start, DateTime end, TransferStateStatus result, TransferResultCode code, string details)
        {
            LastTransferStart = start;
            LastTransferEnd = end;
            LastTransferResult = result;
            ErrorCode = code;
            ErrorDetails = details;
        }

        private void SetStatus(TransferStateStatus status)
        {
            ArchiveTransferContext.StateStatus = status;
            TransferStateChanged?.Invoke(this, new TransferStateChangedEventArgs(status, Id));
        }

        public virtual void Dispose()
        {
            m_cancelSource.Cancel();
            m_archiveImporter?.Dispose();
            Logger.Dispose();
        }
    }
}

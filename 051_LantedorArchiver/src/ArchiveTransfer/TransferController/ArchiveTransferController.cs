/*
 * Runs one archive transfer for a single controller of a transfer group and keeps that
 * controller's last outcome in the transfer-status store. The constructor reads the stored result
 * before anything else and restores its times and outcome through RestoreLastResult.
 * InternalBeginTransfer checks for cancellation and database availability, then runs the importer
 * and hands the outcome to PersistTransferResult. LastPersistedTransferResult is a cache shared by
 * these methods, and a null value makes the next persist read the row first. The semaphore passed
 * to the constructor is released once by InternalBeginTransfer when it finishes, and also by
 * ReleaseSemaphore.
 */
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Database.Data;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Common.Enumerations;
using System;
using System.Collections.Generic;

namespace Lantedor.Archiver.ArchiveTransfer.TransferController
{
    public class ArchiveTransferController : ArchiveTransferControllerBase
    {
        #region Properties
        /// <summary>
        /// Read from the transfer context on every access, so the value changes whenever the
        /// context changes.
        /// </summary>
        public string LastCreatedFiles
        {
            get
            {
                return ArchiveTransferContext.LastCreatedFiles;
            }
        }

        public string StreamId
        {
            get
            {
                return ArchiveTransferContext.StreamId;
            }
        }

        /// <summary>
        /// Cached copy of the row last read or written for this group and controller. It is cleared
        /// by the constructor and whenever the database goes away, so the next write starts from a
        /// fresh read.
        /// </summary>
        public TransferResult LastPersistedTransferResult
        {
            get;
            set;
        }

        public string CameraName
        {
            get
            {
                return ArchiveTransferContext.CameraName;
            }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// BeginExecuteNow(...).EndExecute() blocks the constructor until the load finishes. The
        /// cache is then cleared, so the first PersistTransferResult reads the row again instead of
        /// trusting this early copy.
        /// </summary>
        public ArchiveTransferController(IArchiveTransferContext archiveTransferContext, IArchiveImporter archiveImporter, CallflowSemaphore2 semaphore) : base(archiveTransferContext, archiveImporter)
        {
            m_archiveTransferSemaphore = semaphore;

            // Load last transfer result from database
            Callflow.BeginExecuteNow(TryLoadLastResultFromDb()).EndExecute();

            // Once we load the result, there is no need to hold a reference
            LastPersistedTransferResult = null;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Updates the cached row in place, or reads it first, and then writes it back. A failure
        /// to read or write is logged and does not reach the caller.
        /// </summary>
        public override IEnumerator<IContinuation> PersistTransferResult(ArchiveTransferResult archiveTransferResult)
        {
            // No cached row yet, either after construction or after a database loss, so the stored
            // row is fetched before it is updated.
            if (LastPersistedTransferResult == null)
            {
                var loadTransferTask = Callflow.CreateContinuation(GlobalArchiveTransferContext.TransferStatusPersistence.GetLastTransferResult(ArchiveTransferContext.TransferGroupConfig.Id, Id));
                yield return loadTransferTask;

                try
                {
                    loadTransferTask.EndContinuation();
                }
                catch (Exception e)
                {
                    Logger.TraceWarning(e, "TransferGroup Id {0}, Controller Id {1}: Exception persisting transfer result to database", ArchiveTransferContext.TransferGroupConfig.Id, Id);
                    // Nothing is written on this call. The cache stays null, so the next call
                    // tries the read again.
                    yield break;
                }

                // A null result, or one that is not a TransferResult, counts as no row, and the
                // else branch creates one.
                LastPersistedTransferResult = loadTransferTask.Result as TransferResult;

                if (LastPersistedTransferResult != null)
                {
                    // An EndTime of DateTime.MinValue means the run has no end time, so the
                    // previous LastEndTime is kept. A cancelled run whose result carries MinValue
                    // therefore still shows the last real end time.
                    LastPersistedTransferResult.UpdateResult(LastTransferStart,
                                                             archiveTransferResult.EndTime > DateTime.MinValue ? archiveTransferResult.EndTime : LastPersistedTransferResult.LastEndTime,
                                                             archiveTransferResult.Succeeded ? 1 : 7,
                                                             (int)archiveTransferResult.Code,
                                                             archiveTransferResult.Description);
                }
                else
                {
                    // First result for this group and controller. Unlike an update, EndTime is
                    // stored as given, even when it is MinValue.
                    LastPersistedTransferResult = new TransferResult(ArchiveTransferContext.TransferGroupConfig.Id,
                                                                     Id,
                                                                     (int)ArchiveTransferContext.TransferGroupConfig.ArchiveTransferType,
                                                                     LastTransferStart,
                                                                     archiveTransferResult.EndTime,
                                                                     archiveTransferResult.Succeeded ? 1 : 7,
                                                                     (int)archiveTransferResult.Code,
                                                                     archiveTransferResult.Description);
                }
            }
            else
            {
                LastPersistedTransferResult.UpdateResult(LastTransferStart,
                                                         archiveTransferResult.EndTime > DateTime.MinValue ? archiveTransferResult.EndTime : LastPersistedTransferResult.LastEndTime,
                                                         archiveTransferResult.Succeeded ? 1 : 7,
                                                         (int)archiveTransferResult.Code,
                                                         archiveTransferResult.Description);
            }

            // Persist the transfer result
            var c = Callflow.CreateContinuation(GlobalArchiveTransferContext.TransferStatusPersistence.UpdateTransferResult(LastPersistedTransferResult));
            // A failed write is only logged. The cache keeps the updated values, and the next call
            // updates and writes them again.
            yield return c;

            try
            {
                c.EndContinuation();
            }
            catch (Exception e)
            {
                Logger.TraceWarning(e, "TransferGroup Id {0}, Controller Id {1}: Exception persisting transfer result to database", ArchiveTransferContext.TransferGroupConfig.Id, Id);
            }
        }
        #endregion Public methods

        #region Protected methods
        /// <summary>
        /// Reads this controller's last stored result into LastPersistedTransferResult and the last
        /// run's times and outcome; a failed read leaves both as they are.
        /// </summary>
        private IEnumerator<IContinuation> TryLoadLastResultFromDb()
        {
            var load = Callflow.CreateContinuation(GlobalArchiveTransferContext.TransferStatusPersistence.GetLastTransferResult(ArchiveTransferContext.TransferGroupConfig.Id, Id));
            yield return load;
            try
            {
                load.EndContinuation();
            }
            catch (Exception e)
            {
                Logger.TraceWarning(e, "TransferGroup Id {0}, Controller Id {1}: Exception loading the last transfer result", ArchiveTransferContext.TransferGroupConfig.Id, Id);
                yield break;
            }
            LastPersistedTransferResult = load.Result as TransferResult;
            if (LastPersistedTransferResult != null)
            {
                // The stored result is 1 for a success and 7 for a failure (PersistTransferResult).
                RestoreLastResult(LastPersistedTransferResult.LastStartTime, LastPersistedTransferResult.LastEndTime,
                                  LastPersistedTransferResult.LastResult == 1 ? TransferStateStatus.Success : TransferStateStatus.Failed,
                                  (TransferResultCode)LastPersistedTransferResult.LastErrorCode, LastPersistedTransferResult.Details);
            }
        }

        protected override void DatabaseConnectionLost()
        {
            // Dropping the cache forces the next persist to read the row from the database once it
            // is back.
            LastPersistedTransferResult = null;
        }

        protected override void ReleaseSemaphore()
        {
            m_archiveTransferSemaphore.ReleaseOne();
        }

        protected override void DatabaseDisconnected()
        {
            LastPersistedTransferResult = null;
        }
        #endregion Protected methods

        #region Protected Abstract methods
        /// <summary>
        /// The result is persisted on the cancellation path and after the import, but not when the
        /// database is offline. Every exit from the try block releases the semaphore.
        /// </summary>
        protected override IEnumerator<IContinuation> InternalBeginTransfer()
        {
            ArchiveTransferResult result;

            try
            {
                if (m_cancelToken.IsCancellationRequested)
                {
                    // Cancelled before the import starts. A CancelReason of UnspecifiedError is
                    // reported as Canceled, and any other reason is kept as it is.
                    result = new ArchiveTransferResult(CancelReason == TransferResultCode.UnspecifiedError ? TransferResultCode.Canceled : CancelReason, "", true);

                    var persistLatestTransferResultTask = Callflow.CreateContinuation(PersistTransferResult(result));
                    yield return persistLatestTransferResultTask;
                    persistLatestTransferResultTask.EndContinuation();

                    yield return new CallFlowReturn(result);
                    yield break;
                }

                // Returns DatabaseOffline without calling PersistTransferResult.
                if (!m_isDatabaseOnline)
                {
                    yield return new CallFlowReturn(new ArchiveTransferResult(TransferResultCode.DatabaseOffline, "", true));
                    yield break;
                }

                // Allow to provide information before the export
                ExportStarting();

                // Export the archives
                var importTask = m_archiveImporter.ImportArchive(m_cancelToken, ArchiveTransferContext);              

                // Wait until done
                yield return importTask;

                // A cancellation that arrives during the import overrides whatever result the
                // importer stored in the context.
                if (m_cancelToken.IsCancellationRequested)
                {
                    result = new ArchiveTransferResult(CancelReason == TransferResultCode.UnspecifiedError ? TransferResultCode.Canceled : CancelReason, "", true);
                }
                else
                {
                    // Archive importer return code
                    result = ArchiveTransferContext.TransferResult ?? new ArchiveTransferResult(TransferResultCode.TransferFailed, TLanguage.GetString(268435727), true);
                }


                var c = Callflow.CreateContinuation(PersistTransferResult(result));
                yield return c;
                c.EndContinuation();
            }
            finally
            {
                // Runs on normal completion, on both early yield breaks, on exceptions, and when
                // the iterator is disposed before it finishes.
                m_archiveTransferSemaphore.ReleaseOne();
            }

            // The result is returned only after the semaphore has been released.
            yield return new CallFlowReturn(result);
        }
        #endregion

        /// <summary>
        /// Shared semaphore supplied by the caller. This class only releases it.
        /// </summary>
        private readonly CallflowSemaphore2 m_archiveTransferSemaphore;
    }
}

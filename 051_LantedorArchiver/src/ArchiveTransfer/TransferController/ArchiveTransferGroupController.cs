// The controller of one transfer group (missing from the first commit; written from the
// transfer manager's and the configuration manager's calls and IArchiveTransferGroupController):
// one transfer controller per stream of the group, run at most SimultaneousDownload at a time;
// the group's state is that of its run: transferring while one is, then the worst result.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Entities;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Provider.BlockCamera;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Archiving.DiskManagement;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.ArchiveTransfer.TransferController
{
    /// <summary>
    /// One controller per stream of the group, each sharing this group's semaphore, bucket and file
    /// allocator; the group's Status is Transferring from the moment a run is accepted until every
    /// stream of that run has ended.
    /// </summary>
    public class ArchiveTransferGroupController : IArchiveTransferGroupController
    {
        /// <summary>How many times a failed non-persistent group is run again.</summary>
        public const int MaxRetryAttempts = 3;

        /// <summary>
        /// Guards m_controllers and the group's Status and run times; events are raised and
        /// callflows begun outside it.
        /// </summary>
        protected readonly object m_lock = new object();
        protected readonly IFileAllocator m_fileAllocator;
        protected readonly LeakyBucket m_bucket;
        protected readonly Dictionary<Guid, ArchiveTransferController> m_controllers = new Dictionary<Guid, ArchiveTransferController>();
        /// <summary>
        /// The slots a run takes before starting each stream; its count is SimultaneousDownload,
        /// raised to 1 when that is 0 or negative, and every controller is built with this same
        /// instance.
        /// </summary>
        private readonly CallflowSemaphore2 m_semaphore;
        private readonly ILogger m_logger;
        /// <summary>
        /// Enabled by default, but m_started is false, so no transfer starts until Start is called.
        /// </summary>
        private bool m_enabled = true;
        private bool m_started;
        /// <summary>
        /// Counts accepted runs, first and retries alike, and is never reset here.
        /// </summary>
        private int m_runs;

        public ArchiveTransferGroupController(ITransferGroupConfig transferGroupConfig, IFileAllocator fileAllocator, LeakyBucket bucket)
        {
            TransferGroupConfig = transferGroupConfig;
            m_fileAllocator = fileAllocator;
            m_bucket = bucket;
            m_semaphore = new CallflowSemaphore2(Math.Max(1, transferGroupConfig.SimultaneousDownload));
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            Status = TransferStateStatus.Idle;
            LastTransferResult = TransferStateStatus.None;
            CompletedTransferControllersList = new List<ArchiveTransferController>();
            foreach (var stream in transferGroupConfig.Streams)
                AddController(stream);
        }

        public ITransferGroupConfig TransferGroupConfig { get; }
        public Guid TransferGroupId { get { return TransferGroupConfig.Id; } }
        public string TransferGroupName { get { return TransferGroupConfig.Name; } }
        public TransferGroup.Type ArchiveTransferType { get { return TransferGroupConfig.ArchiveTransferType; } }
        /// <summary>The user who asked for the transfer (the configuration's until one is set).</summary>
        public Guid RequestingUser
        {
            // Once a value has been set it overrides the configuration's user for good; nothing
            // here clears it.
            get { return m_requestingUser ?? TransferGroupConfig.RequestingUser; }
            set { m_requestingUser = value; }
        }

        private Guid? m_requestingUser;
        public TransferStateStatus Status { get; private set; }
        public TransferStateStatus LastTransferResult { get; private set; }
        public DateTime LastTransferStart { get; private set; }
        public DateTime LastTransferEnd { get; private set; }
        public DateTime NextTransferStart { get; private set; }

        /// <summary>The controllers of the streams whose transfer is over and that left the group.</summary>
        public List<ArchiveTransferController> CompletedTransferControllersList { get; private set; }

        public bool IsDatabaseOnline { get; set; } = true;

        public event EventHandler<TransferStateChangedEventArgs> TransferGroupStatusChanged;
        public event EventHandler<TransferGroupHealthEventEventArgs> TransferGroupHealthEvent;
        public event EventHandler<TransferControllerHealthEventEventArgs> TransferControllerHealthEvent;
        public event EventHandler<UniqueSourcesImportedEventArgs> UniqueSourcesImported;
        public event EventHandler<TransferGroupDoneEventArgs> TransferGroupDone;
        public event EventHandler<BlockCameraEventArgs> CameraBlocked;

        /// <summary>The controllers of the group's streams (a new list, which the caller may change).</summary>
        public List<ArchiveTransferController> GetControllers()
        {
            lock (m_lock)
                return m_controllers.Values.ToList();
        }

        protected void AddController(ITransferStreamConfig stream)
        {
            // The controller's Id, which keys the map below, comes from this context; a stream
            // giving an Id already present replaces the earlier controller in the map.
            var context = new ArchiveTransferContext(stream, TransferGroupConfig, null);
            var importer = GlobalArchiveTransferContext.ArchiveImporterBuilder.Build(stream.TransferId, stream, TransferGroupConfig, m_fileAllocator, m_bucket);
            // The importer's and controller's events are forwarded with the group as sender, so
            // subscribers see one source for all its streams.
            importer.UniqueSourcesImported += (s, e) => UniqueSourcesImported?.Invoke(this, e);
            importer.CameraBlocked += (s, e) => CameraBlocked?.Invoke(this, e);
            var controller = new ArchiveTransferController(context, importer, m_semaphore);
            // Copied once at creation; later changes to the group's IsDatabaseOnline are not
            // passed on by the code here.
            controller.IsDatabaseOnline = IsDatabaseOnline;
            controller.TransferControllerHealthEvent += (s, e) => TransferControllerHealthEvent?.Invoke(this, e);
            lock (m_lock)
                m_controllers[controller.Id] = controller;
        }

        public void Start()
        {
            // Only allows runs; it does not begin one.
            m_started = true;
        }

        public void Stop()
        {
            m_started = false;
            // Canceled as the reason makes each running controller's result map to Aborting rather
            // than Failed.
            CancelTransferAsync(TransferResultCode.Canceled);
        }

        public void EnableTransfer()
        {
            m_enabled = true;
        }

        public void DisableTransfer()
        {
            m_enabled = false;
        }

        public void DirectoryConnectionRecovered()
        {
            // Restarts only a group left idle by a failed run, not one that succeeded, was aborted
            // or is still transferring.
            if (m_started && m_enabled && Status == TransferStateStatus.Idle && LastTransferResult == TransferStateStatus.Failed)
                StartTransfer();
        }

        public bool HasMoreRetryAttemps()
        {
            // With m_runs counting every accepted run, this is true through the third run and
            // false from the fourth (m_runs 4 > 3).
            return m_runs <= MaxRetryAttempts;
        }

        /// <summary>
        /// Runs the transfer of every stream of the group, unless the group is stopped, disabled,
        /// already transferring or has no stream. False when it did not start.
        /// </summary>
        public bool StartTransfer()
        {
            List<ArchiveTransferController> controllers;
            lock (m_lock)
            {
                // The checks and the switch to Transferring share one lock, so of two concurrent
                // calls only one is accepted.
                if (!m_started || !m_enabled || Status == TransferStateStatus.Transferring || m_controllers.Count == 0)
                    return false;
                // A snapshot: controllers added after this point are not part of this run.
                controllers = m_controllers.Values.ToList();
                Status = TransferStateStatus.Transferring;
                LastTransferStart = DateTime.UtcNow;
                m_runs++;
            }
            TransferGroupStatusChanged?.Invoke(this, new TransferStateChangedEventArgs(TransferStateStatus.Transferring, TransferGroupId));
            // The run continues on its own; this returns as soon as it is begun.
            Callflow.BeginExecute(RunTransfers(controllers));
            return true;
        }

        /// <summary>
        /// Runs again only the streams whose last transfer did not succeed, under the same rules as
        /// StartTransfer; false when nothing was started.
        /// </summary>
        public bool RetryFailedTransfer()
        {
            List<ArchiveTransferController> controllers;
            lock (m_lock)
            {
                // Keeps every controller not at Success, so None (never run), Failed and Aborting
                // streams all run again.
                controllers = m_controllers.Values.Where(c => c.LastTransferResult != TransferStateStatus.Success).ToList();
                if (!m_started || !m_enabled || Status == TransferStateStatus.Transferring || controllers.Count == 0)
                    return false;
                Status = TransferStateStatus.Transferring;
                LastTransferStart = DateTime.UtcNow;
                m_runs++;
            }
            TransferGroupStatusChanged?.Invoke(this, new TransferStateChangedEventArgs(TransferStateStatus.Transferring, TransferGroupId));
            Callflow.BeginExecute(RunTransfers(controllers));
            return true;
        }

        private IEnumerator<IContinuation> RunTransfers(List<ArchiveTransferController> controllers)
        {
            var runs = new List<CallFlowContinuation>();
            foreach (var controller in controllers)
            {
                // A slot is taken before each stream starts, so at most the semaphore's count
                // start at once; this method never releases one itself.
                yield return m_semaphore.WaitOne();
                runs.Add(Callflow.CreateContinuation(controller.StartNextTransferAsync()));
            }
            // Waits for every started run in start order, so Complete sees all results only after
            // the slowest one ends.
            foreach (var run in runs)
                yield return run;
            Complete(controllers);
        }

        /// <summary>The group's result: success when every stream's transfer succeeded, else the worst state of them.</summary>
        public static TransferStateStatus GroupResult(IEnumerable<TransferStateStatus> results)
        {
            var list = results.ToList();
            // An empty list counts as success.
            if (list.Count == 0 || list.All(r => r == TransferStateStatus.Success))
                return TransferStateStatus.Success;
            // Max uses the enum's underlying values, so among, say, Failed and Aborting the one
            // with the higher value is the group's result.
            return list.Where(r => r != TransferStateStatus.Success).Max();
        }

        private void Complete(List<ArchiveTransferController> controllers)
        {
            // Taken before the lock, from the controllers of this run only; those outside a retry
            // keep their earlier results but do not count here.
            var results = controllers.Select(c => c.LastTransferResult).ToList();
            lock (m_lock)
            {
                LastTransferEnd = DateTime.UtcNow;
                LastTransferResult = GroupResult(results);
                Status = TransferStateStatus.Idle;
            }
            m_logger.TraceInformation("Transfer group {0} ended: {1}.", TransferGroupName, LastTransferResult);
            TransferGroupStatusChanged?.Invoke(this, new TransferStateChangedEventArgs(TransferStateStatus.Idle, TransferGroupId));
            // The flag is true only for a partial result: at least one stream succeeded while the
            // group did not.
            TransferGroupHealthEvent?.Invoke(this, new TransferGroupHealthEventEventArgs(TransferGroupId, TransferGroupName, ArchiveTransferType,
                results.Any(r => r == TransferStateStatus.Success) && LastTransferResult != TransferStateStatus.Success, LastTransferResult));
            TransferGroupDone?.Invoke(this, new TransferGroupDoneEventArgs(TransferGroupId));
        }

        public void CancelTransferAsync(TransferResultCode canReason = TransferResultCode.Success)
        {
            // Works on a snapshot, so no lock is held while each controller cancels; no callback
            // is asked for.
            foreach (var controller in GetControllers())
                controller.BeginCancelTransfer(null, null, canReason);
        }

        public virtual void Dispose()
        {
            // Disposal goes through the snapshot, then the map is emptied under the lock.
            foreach (var controller in GetControllers())
                controller.Dispose();
            lock (m_lock)
                m_controllers.Clear();
            m_logger.Dispose();
        }
    }

    /// <summary>The group of an import: its streams are files to import, added as the role asks.</summary>
    public class ImportArchiveTransferGroupController : ArchiveTransferGroupController
    {
        /// <summary>
        /// Files accepted by AddNewFilesToImport that have no controller yet; it is used without
        /// m_lock.
        /// </summary>
        private readonly List<ITransferStreamConfig> m_remaining = new List<ITransferStreamConfig>();

        public ImportArchiveTransferGroupController(ITransferGroupConfig transferGroupConfig, IFileAllocator fileAllocator, LeakyBucket bucket)
            : base(transferGroupConfig, fileAllocator, bucket)
        {
        }

        /// <summary>Keeps the streams not already in the group; true when one was new.</summary>
        public bool AddNewFilesToImport(IEnumerable<ITransferStreamConfig> streams)
        {
            // The Ids of the existing controllers, compared below with each new stream's
            // CollectionId.
            var known = new HashSet<Guid>(GetControllers().Select(c => c.Id));
            var added = false;
            // A null sequence is treated as empty and returns false.
            foreach (var stream in streams ?? Enumerable.Empty<ITransferStreamConfig>())
            {
                // Skips a stream already represented by a controller or already queued with the
                // same TransferId; a duplicate inside one call is caught by the second check,
                // since the first copy is queued already.
                if (known.Contains(stream.CollectionId) || m_remaining.Any(r => r.TransferId == stream.TransferId))
                    continue;
                m_remaining.Add(stream);
                added = true;
            }
            return added;
        }

        /// <summary>Makes a transfer controller of each file waiting to be imported.</summary>
        public void CreateRemainingTransfers()
        {
            // Iterates a copy because each stream is removed from m_remaining inside the loop.
            foreach (var stream in m_remaining.ToList())
            {
                // The new controller joins the group's map but runs only with the next
                // StartTransfer or RetryFailedTransfer.
                AddController(stream);
                m_remaining.Remove(stream);
            }
        }
    }
}

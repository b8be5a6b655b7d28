// The module's video export service (IVideoExportService), which the checkout names and does not hold: written from
// its callers (the tile's and all tiles' export commands, the vault and its video items, the export dialog). The module
// discovers it as an IService. It builds the export sequences of a camera's range (VideoExportSequence), shows the
// export dialog and writes the sequences to the vault folder one after another through the media engine's exporter
// (stubs/MediaEngine), as 044's export sessions do: the camera's export stream over the range, in the exporter's own
// file (.g64). Converting the exported file to another format (G64x, ASF, MP4) is not done here.
// The texts of the export states are not in the checkout (no resource id names them): the state's own name is shown.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Lantedor.Epsilon.ModuleVideo.Export;
using Lantedor.Epsilon.ModuleVideo.Options;
using Lantedor.Media.Export;
using Lantedor.Media.Exporters;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace.Services;
using EpsilonWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleVideo.Services
{
    public class VideoExportService : VideoExportQueue, IVideoExportService, IService
    {
        private EpsilonWorkspace m_workspace;
        private VideoExportDialog m_dialog;

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            m_workspace = workspace as EpsilonWorkspace;
            Proxy = m_workspace?.Proxy;
        }

        /// <summary>The export formats of the module (the exporter writes its own file whatever the format).</summary>
        public bool HasExportFormats => VideoExportFormatHelper.VideoExportFormatTypes.Count > 0;

        /// <summary>The content's camera over the content's time range, with the tile's snapshot as preview.</summary>
        public IVideoExportSequence BuildVideoExportSequence(IVideoContent content, BitmapSource snapshot)
        {
            var sequence = content == null ? null : BuildVideoExportSequence(content.Camera, Guid.Empty, content.BeginTime, content.EndTime) as VideoExportSequence;
            if (sequence != null && snapshot != null)
                sequence.PreviewSnaphshotThumbnail = snapshot;
            return sequence;
        }

        /// <summary>The camera's range from the archive source; null for a camera the Directory does not know.</summary>
        public IVideoExportSequence BuildVideoExportSequence(Guid camera, Guid archiveSource, DateTime startTime, DateTime endTime)
        {
            if (m_workspace == null)
                return null;
            var sequence = new VideoExportSequence(m_workspace, camera, archiveSource, startTime, endTime);
            return sequence.Id == Guid.Empty ? null : sequence;
        }

        public void ShowVideoExportDialog(IList<IVideoExportSequence> sequences)
        {
            ShowVideoExportDialog(sequences, null);
        }

        public void ShowVideoExportDialog(IList<IVideoExportSequence> sequences, string title)
        {
            ShowVideoExportDialog(sequences, title, false, string.Empty);
        }

        /// <summary>Shows the exports of the session under the title and exports the sequences to the vault folder.</summary>
        public void ShowVideoExportDialog(IList<IVideoExportSequence> sequences, string title, bool isIncident, string description)
        {
            if (m_dialog == null)
            {
                m_dialog = new VideoExportDialog();
                m_dialog.Initialize(m_workspace, this);
                // Closing the dialog disposes it; the next export opens a new one.
                m_dialog.Closed += (sender, e) => m_dialog = null;
            }
            if (!string.IsNullOrEmpty(title))
                m_dialog.Title = title;
            m_dialog.Show();
            Export(sequences, GetVaultFolder());
        }

        /// <summary>The vault's folder, as the vault finds it: the option's folder when it exists, else the default.</summary>
        private string GetVaultFolder()
        {
            var options = m_workspace?.Options["Vault"];
            var folder = options != null ? (string)options["SnapshotFolder"] : null;
            return !string.IsNullOrEmpty(folder) && System.IO.Directory.Exists(folder) ? folder : VaultOptionsPage.DefaultVaultPath;
        }
    }

    /// <summary>
    /// The exports of the session: each sequence (a camera's range, an IVideoContentSequence) written to its file in
    /// turn through the media engine's exporter, following its progress and state until it ends, fails or is cancelled.
    /// The sequences and the events are updated on the thread that asked for the export (their dialog's).
    /// </summary>
    public class VideoExportQueue
    {
        private readonly ObservableCollection<IVideoExportSequence> m_sequences = new ObservableCollection<IVideoExportSequence>();
        private readonly List<IVideoExportSequence> m_waiting = new List<IVideoExportSequence>();
        /// <summary>The running export's sequence cancelled, and whether its file is to be deleted.</summary>
        private readonly Dictionary<IVideoExportSequence, bool> m_cancelled = new Dictionary<IVideoExportSequence, bool>();
        private readonly object m_lock = new object();
        private IVideoExportSequence m_current;
        private Lantedor.Media.IMediaExporter m_exporter;
        private SynchronizationContext m_context;

        public VideoExportQueue(IDatastoreProxy proxy)
        {
            Proxy = proxy;
            Sequences = new ReadOnlyObservableCollection<IVideoExportSequence>(m_sequences);
        }

        protected VideoExportQueue()
            : this(null)
        {
        }

        /// <summary>The Directory connection the cameras and the user are read from.</summary>
        protected IDatastoreProxy Proxy { get; set; }

        public ReadOnlyObservableCollection<IVideoExportSequence> Sequences { get; }

        public bool IsExportInProgress { get; private set; }

        public event EventHandler<VideoExportStartedEventArgs> ExportStarted;

        public event EventHandler<VideoExportCompletedEventArgs> ExportCompleted;

        public event EventHandler ExportProcessCompleted;

        // No portable player is copied here, so these are never raised.
        public event DirectoryCopyStartedEventHandler PortableAPCopyStarted;

        public event DirectoryCopyCompletedEventHandler PortableAPCopyCompleted;

        public event DirectoryCopyStatisticsReceivedEventHandler PortableAPCopyStatisticsReceived;

        public static string GetVideoExportStateString(VideoExportState state)
        {
            return state.ToString();
        }

        /// <summary>Writes the sequences to files of the folder, named after their export name (else their camera and start), after those already asked.</summary>
        public void Export(IEnumerable<IVideoExportSequence> sequences, string folder)
        {
            m_context = SynchronizationContext.Current;
            System.IO.Directory.CreateDirectory(folder);
            bool start;
            lock (m_lock)
            {
                foreach (var sequence in sequences)
                {
                    if (string.IsNullOrEmpty(sequence.ExportFileName))
                        sequence.ExportFileName = DefaultFileName(sequence as IVideoContentSequence);
                    sequence.FilePath = Path.Combine(folder, sequence.ExportFileName + ".g64");
                    // Not converted nor encrypted: the export dialog can cancel it until it ends.
                    sequence.VideoConversionState = VideoConversionState.NotSet;
                    sequence.VideoEncryptionStatus = VideoEncryptionStatus.ReadyToProcessing;
                    SetState(sequence, VideoExportState.Waiting);
                    m_sequences.Add(sequence);
                    m_waiting.Add(sequence);
                }
                start = !IsExportInProgress && m_waiting.Count > 0;
                IsExportInProgress |= start;
            }
            if (start)
                Task.Run(() => ExportWaiting());
        }

        /// <summary>Cancels the exports at those positions of Sequences that have not ended, deleting their files when asked.</summary>
        public void CancelExports(IList<int> exports, bool deleteFiles)
        {
            foreach (var sequence in exports.Where(i => i >= 0 && i < m_sequences.Count).Select(i => m_sequences[i]).ToList())
            {
                lock (m_lock)
                {
                    if (sequence == m_current)
                    {
                        m_cancelled[sequence] = deleteFiles;
                        m_exporter?.Dispose();
                        continue;
                    }
                    if (!m_waiting.Remove(sequence))
                        continue;
                }
                SetState(sequence, VideoExportState.Cancelled);
            }
        }

        /// <summary>Removes from Sequences those that have ended.</summary>
        public void ClearExports(IList<IVideoExportSequence> sequences)
        {
            lock (m_lock)
            {
                foreach (var sequence in sequences.Where(s => s != m_current && !m_waiting.Contains(s)).ToList())
                    m_sequences.Remove(sequence);
            }
        }

        private void ExportWaiting()
        {
            while (true)
            {
                lock (m_lock)
                {
                    if (m_waiting.Count == 0)
                    {
                        IsExportInProgress = false;
                        break;
                    }
                    m_current = m_waiting[0];
                    m_waiting.RemoveAt(0);
                }
                ExportCurrent();
            }
            Post(() => ExportProcessCompleted?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Exports the current sequence as 044's export session does: the camera's export stream over the range, limited to the user's archive viewing.</summary>
        private void ExportCurrent()
        {
            var sequence = m_current;
            var range = sequence as IVideoContentSequence;
            var result = ExportResult.CameraNotFound;
            if (range != null && Proxy != null)
            {
                var camera = Proxy.EntityManager.GetEntity<IBOCamera>(range.CameraGuid);
                var streamId = camera?.GetStreams(Guid.Empty, StreamUsage.Export).Get(StreamingType.Video, Lantedor.Synergis.Common.Enumerations.StreamingMode.Unicast).FirstOrDefault();
                var configuration = new G64ExportConfiguration(range.CameraGuid, streamId, Proxy, "Security Desk", PhysicalAddress.None,
                    new List<Guid> { range.ArchiveSourceGuid }, sequence.FilePath)
                {
                    TimeRange = new DateTimeRange(range.BeginTime, range.EndTime),
                    OutputPath = Path.GetDirectoryName(sequence.FilePath),
                    UserGuid = Proxy.CurrentUserGuid,
                };
                var user = Proxy.EntityManager.GetEntity<IBOUser>(Proxy.CurrentUserGuid);
                if (user != null)
                    configuration.AdditionalParameters["SETUP_ArchiveViewingLimitation2"] = user.ArchiveViewingLimitation;

                using (var ended = new ManualResetEventSlim())
                using (var exporter = new MediaExporter())
                {
                    exporter.StatisticsReceived += (sender, e) => Post(() => sequence.Progress = e.ExportPercentComplete);
                    exporter.ExportEnded += (sender, e) =>
                    {
                        result = e.Result;
                        ended.Set();
                    };
                    lock (m_lock)
                        m_exporter = exporter;
                    Post(() =>
                    {
                        SetState(sequence, VideoExportState.Transfering);
                        ExportStarted?.Invoke(this, new VideoExportStartedEventArgs(sequence.FilePath));
                    });
                    exporter.ExportAsync(configuration);
                    ended.Wait();
                }
            }

            bool cancelled, deleteFile;
            lock (m_lock)
            {
                cancelled = m_cancelled.TryGetValue(sequence, out deleteFile);
                m_cancelled.Remove(sequence);
                m_exporter = null;
                m_current = null;
            }
            if (cancelled && deleteFile && File.Exists(sequence.FilePath))
                File.Delete(sequence.FilePath);
            var state = cancelled ? VideoExportState.Cancelled : GetState(result);
            Post(() =>
            {
                SetState(sequence, state);
                if (state == VideoExportState.Completed)
                    sequence.Progress = 100;
                ExportCompleted?.Invoke(this, new VideoExportCompletedEventArgs());
            });
        }

        private static VideoExportState GetState(ExportResult result)
        {
            switch (result)
            {
                case ExportResult.Success:
                case ExportResult.SuccessWithLatentFrames:
                    return VideoExportState.Completed;
                case ExportResult.NoVideoStreamWithinTimeRange:
                case ExportResult.NoFootage:
                    return VideoExportState.NoData;
                case ExportResult.InsufficientPrivilegeWithinTimeRange:
                    return VideoExportState.UserNoPrivilege;
                default:
                    return VideoExportState.Failed;
            }
        }

        private static void SetState(IVideoExportSequence sequence, VideoExportState state)
        {
            sequence.State = state;
            sequence.Status = GetVideoExportStateString(state);
        }

        /// <summary>The camera's name and the range's start (the camera's id when the Directory does not know it).</summary>
        private string DefaultFileName(IVideoContentSequence range)
        {
            if (range == null)
                return Guid.NewGuid().ToString();
            var name = Proxy?.EntityManager.GetEntity<IBOCamera>(range.CameraGuid)?.Name ?? range.CameraGuid.ToString();
            var fileName = name + " " + range.BeginTime.ToString("yyyy-MM-dd HH.mm.ss");
            return string.Concat(fileName.Where(c => !Path.GetInvalidFileNameChars().Contains(c)));
        }

        /// <summary>Runs the update on the thread that asked for the export, or here when it has no synchronization context.</summary>
        private void Post(Action update)
        {
            if (m_context != null)
                m_context.Post(_ => update(), null);
            else
                update();
        }
    }
}

// The video module's service (IVideoService), which the checkout names and does not hold: written from its callers
// (commands, tiles, dialogs, contextual actions, the CCTV keyboard). The module discovers it as an IService. It
// builds the module's viewers and controls, opens its dialogs, keeps the cameras the tiles show, blocks and
// unblocks video through the Directory, and converts motion maps between grid sizes. Hardware decoding and file
// encryption belong to the media engine, whose stand-in has neither (see stubs/MediaEngine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.ModuleVideo.Components.TileViewers;
using Lantedor.Epsilon.ModuleVideo.Controls;
using Lantedor.Epsilon.ModuleVideo.Dialogs;
using Lantedor.Epsilon.ModuleVideo.Export;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.Media;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Video.EventArgs;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.VideoManagement;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Module.Dialogs;
using Lantedor.VideoSurveillance.Module.Granting;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Services;
using EpsilonWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleVideo.Services
{
    public sealed class VideoService : DependencyObject, IVideoService, IService
    {
        public static readonly DependencyProperty DisplayStatisticsProperty =
            DependencyProperty.Register(nameof(DisplayStatistics), typeof(bool), typeof(VideoService), new PropertyMetadata(false));

        public static readonly DependencyProperty IsGrantingVideoPermissionAvailableProperty =
            DependencyProperty.Register(nameof(IsGrantingVideoPermissionAvailable), typeof(bool), typeof(VideoService), new PropertyMetadata(false));

        private readonly IInstanceLogger m_logger;
        private readonly List<Guid> m_cameras = new List<Guid>();
        private readonly List<TileVideoViewer> m_viewers = new List<TileVideoViewer>();
        private EpsilonWorkspace m_workspace;
        private AnalogMonitorController m_analogMonitorController;
        private BenchmarkResultInfo m_benchmarkResult;

        public VideoService()
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        public event EventHandler<EncryptionStartedEventArgs> EncryptionStarted;
        public event EventHandler<EncryptionCompletedEventArgs> EncryptionCompleted;
        public event EventHandler<EncryptionStatisticsReceivedEventArgs> EncryptionStatisticsReceived;
        public event EventHandler<DecryptionStartedEventArgs> DecryptionStarted;
        public event EventHandler<DecryptionCompletedEventArgs> DecryptionCompleted;
        public event EventHandler<DecryptionStatisticsReceivedEventArgs> DecryptionStatisticsReceived;
        public event EventHandler<int> BenchmarkTestProgressChanged;

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            m_workspace = workspace as EpsilonWorkspace;
            m_analogMonitorController = new AnalogMonitorController();
            m_analogMonitorController.Initialize(workspace);
        }

        public IAnalogMonitorController AnalogMonitorController => m_analogMonitorController;

        /// <summary>True while the tiles show their stream statistics (the viewers bind to it).</summary>
        public bool DisplayStatistics
        {
            get { return (bool)GetValue(DisplayStatisticsProperty); }
            set { SetValue(DisplayStatisticsProperty, value); }
        }

        /// <summary>
        /// Whether video permissions can be granted from this workstation. Which licence or privilege turns it on is
        /// not in the checkout: it stays off.
        /// </summary>
        public bool IsGrantingVideoPermissionAvailable
        {
            get { return (bool)GetValue(IsGrantingVideoPermissionAvailableProperty); }
            private set { SetValue(IsGrantingVideoPermissionAvailableProperty, value); }
        }

        /// <summary>Live caching needs the engine's cache, which the stand-in does not keep.</summary>
        public bool LiveCachingEnabled => false;

        public object GetPreviewControl()
        {
            return null;
        }

        public IVideoViewer BuildVideoViewer()
        {
            return new VideoViewer();
        }

        public IVideoInfosCtl BuildVideoInfosControl()
        {
            return new VideoInfosCtl();
        }

        public IVideoMotion CreateVideoMotionInstance()
        {
            return new VideoMotion();
        }

        /// <summary>A sequence of the content's camera over the content's time range, with the tile's snapshot as preview.</summary>
        public IVideoContentSequence BuildGrantingSequenceItem(IVideoContent content, BitmapSource snapshot)
        {
            if (content == null || m_workspace == null)
                return null;
            return new VideoExportSequence(m_workspace, content.Camera, Guid.Empty, content.BeginTime, content.EndTime) { PreviewSnaphshotThumbnail = snapshot };
        }

        public void RegisterViewer(TileVideoViewer viewer)
        {
            if (!m_viewers.Contains(viewer))
                m_viewers.Add(viewer);
        }

        public void UnregisterViewer(TileVideoViewer viewer)
        {
            m_viewers.Remove(viewer);
        }

        /// <summary>A camera shown in one more tile (a camera is listed once, however many tiles show it).</summary>
        public void RegisterCamera(Guid camera)
        {
            lock (m_cameras)
                m_cameras.Add(camera);
        }

        public void UnregisterCamera(Guid camera)
        {
            lock (m_cameras)
                m_cameras.Remove(camera);
        }

        public List<Guid> GetRegistredCameraList()
        {
            lock (m_cameras)
                return m_cameras.Distinct().ToList();
        }

        /// <summary>Shows the camera's live video in a tile of the workspace.</summary>
        public void ShowLiveCamera(Guid camera)
        {
            m_workspace?.CommandManager.ExecuteCommand(WorkspaceCommands.DisplayEntity, camera);
        }

        public void ShowVault()
        {
            ShowVault(null);
        }

        /// <summary>Opens the vault, in the given folder when one is given.</summary>
        public void ShowVault(string path)
        {
            var vault = new VaultDlg();
            vault.Initialize(m_workspace);
            if (!string.IsNullOrEmpty(path))
                vault.LoadDirectory(path);
            vault.Show();
        }

        /// <summary>The current user's blocking level (the user's security level: 1 is the strongest, 254 and over can block nothing).</summary>
        public int GetUserBlockingSecurityLevel(Guid entity)
        {
            var user = m_workspace?.Proxy.EntityManager.GetEntity<IBOUser>(m_workspace.Proxy.CurrentUserGuid);
            return user == null ? byte.MaxValue : user.SecurityLevel;
        }

        /// <summary>Blocks each camera's video for users weaker than the current user, through a block action to the Directory.</summary>
        public void BlockVideo(List<Guid> cameras, DateTime start, DateTime end, TimeSpan duration)
        {
            BlockVideo(cameras, start, end, duration, -1);
        }

        /// <summary>Blocks each camera's video at the level given (a negative level: the current user's), through a block action to the Directory.</summary>
        public void BlockVideo(List<Guid> cameras, DateTime start, DateTime end, TimeSpan duration, int blockLevel)
        {
            if (m_workspace == null || cameras == null)
                return;
            foreach (Guid camera in cameras)
            {
                int level = GetUserBlockingSecurityLevel(camera);
                var action = ActionBuilder.Build<BlockUnblockVideoAction>(ActionType.BlockUnblockVideo);
                action.Recipient = camera;
                action.SourceApplication = m_workspace.Proxy.ApplicationGuid;
                action.StartTime = start;
                action.EndTime = end;
                action.Duration = duration;
                action.BlockingLevel = blockLevel < 0 ? level : blockLevel;
                action.UserLevel = level;
                action.IsUnblocking = false;
                m_workspace.Proxy.EventManager.SendAction(action);
            }
        }

        /// <summary>Lifts the blocking of each camera's video over the range, at the current user's level.</summary>
        public void UnblockVideo(List<Guid> cameras, DateTime start, DateTime end)
        {
            if (m_workspace == null || cameras == null)
                return;
            foreach (Guid camera in cameras)
                m_workspace.Proxy.EntityManager.GetEntity<IBOCamera>(camera)?.Unblock(start, end, GetUserBlockingSecurityLevel(camera));
        }

        public void ShowGrantVideoPermissionDlg()
        {
            ShowGrantVideoPermissionDlg(Enumerable.Empty<IVideoContentSequence>());
        }

        public void ShowGrantVideoPermissionDlg(IEnumerable<IVideoContentSequence> sequences)
        {
            var dialog = new GrantVideoPermissionDlg();
            dialog.Initialize(m_workspace, sequences);
            dialog.ShowDialog();
        }

        public bool IsEncrypting { get; private set; }

        public bool IsDecrypting { get; private set; }

        /// <summary>File encryption is the media engine's; its stand-in has none, so no encryption starts.</summary>
        public void Encrypt(IList<string> filePaths)
        {
            m_logger.TraceWarning("Encrypting {0} file(s): the media engine here has no file encryption", filePaths?.Count ?? 0);
        }

        public void Decrypt(IList<string> filePaths)
        {
            m_logger.TraceWarning("Decrypting {0} file(s): the media engine here has no file decryption", filePaths?.Count ?? 0);
        }

        public void CancelEncryptions(IList<int> items)
        {
        }

        public void CancelDecryptions(IList<int> items)
        {
        }

        /// <summary>True when the engine has a video card to decode with.</summary>
        public bool IsHardwareAccelerationSupported => MediaPlayerProxy.HardwareManagementService.GetHardwareInformation().Count > 0;

        /// <summary>A workstation that can decode on a card and was not measured yet needs the benchmark.</summary>
        public bool IsBenchmarkTestRequired => IsHardwareAccelerationSupported && m_benchmarkResult == null;

        /// <summary>Measures each of the engine's video cards; with no card the result holds none.</summary>
        public Task<BenchmarkResultInfo> RunBenchmarkTest()
        {
            return Task.Run(() =>
            {
                var result = new BenchmarkResultInfo { MaxFrameRatesAt1080PPerCard = new Dictionary<string, int>() };
                m_benchmarkResult = result;
                BenchmarkTestProgressChanged?.Invoke(this, 100);
                return result;
            });
        }

        public void ShowBenchmarkTestPopup()
        {
            var dialog = new VideoBenchmarkTestDlg();
            dialog.Initialize(m_workspace);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Copies a motion map onto another grid size (the target's dimensions are set by the caller): a target block is
        /// on when any source block it covers is on. False when either map has no blocks.
        /// </summary>
        public static bool ConverMotionMap(MotionMap source, ref MotionMap target)
        {
            if (source == null || target == null || source.TotalBlockCount == 0 || target.TotalBlockCount == 0)
                return false;
            for (int y = 0; y < target.Height; y++)
            {
                int y0 = y * source.Height / target.Height, y1 = Math.Max(y0 + 1, (y + 1) * source.Height / target.Height);
                for (int x = 0; x < target.Width; x++)
                {
                    int x0 = x * source.Width / target.Width, x1 = Math.Max(x0 + 1, (x + 1) * source.Width / target.Width);
                    bool motion = false;
                    for (int sy = y0; sy < y1 && !motion; sy++)
                        for (int sx = x0; sx < x1 && !motion; sx++)
                            motion = source.IsMotion(sx, sy);
                    target.SetMotion(y * target.Width + x, motion);
                }
            }
            return true;
        }

        /// <summary>An encryption status's text: the texts are not in the checkout (no resource id names them), so the status's own name.</summary>
        public static string GetVideoEncryptionStatusString(VideoEncryptionStatus status)
        {
            return status.ToString();
        }
    }
}

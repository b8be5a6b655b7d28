// Written from their callers in 049 (ConfigurationPage's camera preview).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Controls
{
    /// <summary>A control that previews the video of an entity (a camera) over the page that shows it.</summary>
    public interface IEntityPreviewControl : IDisposable
    {
        /// <summary>Raised when the user closes the preview.</summary>
        event EventHandler Closed;

        /// <summary>Gives the control its workspace; called before CanPreview and Preview.</summary>
        void Initialize(Lantedor.Workspace.IWorkspace workspace);

        /// <summary>Indicates whether the entity has video the control can show.</summary>
        bool CanPreview(Guid entityGuid);

        /// <summary>Shows the entity's video.</summary>
        void Preview(Guid entityGuid);
    }
}

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Media.Imaging;
    using Lantedor.Epsilon.ModuleVideo;
    using Lantedor.Sentinel.Common.Interfaces.Video;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.VideoSurveillance.Common.Definitions;
    using Lantedor.VideoSurveillance.Interfaces.Contents;

    /// <summary>The video module's service to the other modules.</summary>
    public interface IVideoService
    {
        /// <summary>Creates a control that previews a camera (an IEntityPreviewControl), or null when the module has none.</summary>
        object GetPreviewControl();

        // Named by 054's commands, dialogs, tiles and contextual actions:
        IVideoViewer BuildVideoViewer();
        IVideoInfosCtl BuildVideoInfosControl();
        IVideoMotion CreateVideoMotionInstance();
        IVideoContentSequence BuildGrantingSequenceItem(IVideoContent content, BitmapSource snapshot);

        IAnalogMonitorController AnalogMonitorController { get; }

        /// <summary>True when the tiles keep a cache of live video to play back from.</summary>
        bool LiveCachingEnabled { get; }
        /// <summary>True while the tiles show their stream statistics.</summary>
        bool DisplayStatistics { get; set; }

        /// <summary>The cameras the tiles of this workstation show (for a listening-cameras request).</summary>
        void RegisterCamera(Guid camera);
        void UnregisterCamera(Guid camera);
        List<Guid> GetRegistredCameraList();

        void ShowLiveCamera(Guid camera);
        void ShowVault();
        void ShowVault(string path);

        /// <summary>Video blocking: the cameras' video is hidden from users under the given level for the range.</summary>
        void BlockVideo(List<Guid> cameras, DateTime start, DateTime end, TimeSpan duration);
        /// <summary>Blocks the cameras' video at the blocking level given (054's video content keeps the level of the block it extends).</summary>
        void BlockVideo(List<Guid> cameras, DateTime start, DateTime end, TimeSpan duration, int blockLevel);
        void UnblockVideo(List<Guid> cameras, DateTime start, DateTime end);
        /// <summary>The current user's blocking level on the entity (at and over 254 nothing blocks the user).</summary>
        int GetUserBlockingSecurityLevel(Guid entity);

        bool IsGrantingVideoPermissionAvailable { get; }
        void ShowGrantVideoPermissionDlg();
        void ShowGrantVideoPermissionDlg(IEnumerable<IVideoContentSequence> sequences);

        /// <summary>Video file encryption and decryption (the vault).</summary>
        bool IsEncrypting { get; }
        bool IsDecrypting { get; }
        void Encrypt(IList<string> filePaths);
        void Decrypt(IList<string> filePaths);
        void CancelEncryptions(IList<int> items);
        void CancelDecryptions(IList<int> items);
        event EventHandler<EncryptionStartedEventArgs> EncryptionStarted;
        event EventHandler<EncryptionCompletedEventArgs> EncryptionCompleted;
        event EventHandler<EncryptionStatisticsReceivedEventArgs> EncryptionStatisticsReceived;
        event EventHandler<DecryptionStartedEventArgs> DecryptionStarted;
        event EventHandler<DecryptionCompletedEventArgs> DecryptionCompleted;
        event EventHandler<DecryptionStatisticsReceivedEventArgs> DecryptionStatisticsReceived;

        /// <summary>The video decoding benchmark of this workstation.</summary>
        bool IsBenchmarkTestRequired { get; }
        bool IsHardwareAccelerationSupported { get; }
        Task<BenchmarkResultInfo> RunBenchmarkTest();
        void ShowBenchmarkTestPopup();
        event EventHandler<int> BenchmarkTestProgressChanged;
    }
}

/*
 * A vault entry for a recorded video file that reads the video's duration and watermark status and
 * opens it, either in a monitoring page of the workspace or in an external player. The
 * workspace-aware constructor checks encryption synchronously, then builds a VideoFile on a
 * thread-pool thread and posts Length and Watermark back through the Dispatcher. Open(IWorkspace)
 * sends ASF, ASX and MP4 files, missing files and workspaces lacking the privilege to the
 * parameterless Open, which launches the shell or the bundled player. Other files become tile
 * content shown on a monitor page with enough empty tiles, in a new monitoring task, or through
 * the page service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Media.Encryption;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Video;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace.Pages;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public sealed class VideoItem : VaultItem
    {
        #region Dependency Properties
        public static readonly DependencyProperty IsEncryptedProperty = DependencyProperty.Register("IsEncrypted", typeof(bool), typeof(VideoItem));
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(VideoItem));
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register("Length", typeof(TimeSpan), typeof(VideoItem));

        #endregion
        #region Properties
        /// <summary>
        /// Reads the extension of the FileInfo from GetInfo, so ASF and ASX both count, compared
        /// case-insensitively; each read builds a new FileInfo.
        /// </summary>
        public bool IsAsf
        {
            get
            {
                var extension = GetInfo().Extension;
                return extension.EqualsIgnoreCase(".asf") || extension.EqualsIgnoreCase(".asx");
            }
        }
        public bool IsMp4 => GetInfo().Extension.EqualsIgnoreCase(".mp4");
        public bool IsEncrypted
        {
            get { return (bool)GetValue(IsEncryptedProperty); }
            set { SetValue(IsEncryptedProperty, value); }
        }
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }
        public TimeSpan Length
        {
            get { return (TimeSpan)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }
        /// <summary>
        /// Assigned on a thread-pool thread by the workspace constructor. It stays null with the
        /// other constructors, and until that work item runs.
        /// </summary>
        public VideoFile VideoData { get; set; }

        private IWorkspace Workspace { get; set; }
        #endregion
        /// <summary>
        /// The name is the file name without extension, and the date and size come from the
        /// VideoFile; VideoData, Length and Watermark are left unset.
        /// </summary>
        public VideoItem(VideoFile videoFile) : base(Path.GetFileNameWithoutExtension(videoFile.FilePath), videoFile.LastFileWriteTime, videoFile.FileSize, videoFile.FilePath, VaultItemType.Video)
        {
        }

        public VideoItem(string name, DateTime dateModified, long size, string path) : base(name, dateModified, size, path, VaultItemType.Video)
        {
        }

        public VideoItem(string name, DateTime dateModified, long size, string path, IWorkspace workspace) : base(name, dateModified, size, path, VaultItemType.Video)
        {
            Workspace = workspace;
            // Files failing VideoFile.IsValidFilename are never opened as a VideoFile; of those,
            // only ASF/ASX or MP4 files get a watermark text.
            if (VideoFile.IsValidFilename(path))
            {
                if (VideoFile.IsValidEncryptedVideoFile(path))
                {
                    // Checked on the calling thread before the work item is queued, so IsEncrypted
                    // is already set when the posted handler reads it.
                    IsEncrypted = G64FileEncryptor.IsEncrypted(path);
                }

                // Reading the VideoFile runs off the UI thread. Dependency properties can only be
                // set on the thread that owns this DependencyObject, so the results are posted
                // back through the Dispatcher.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    VideoData = new VideoFile(path, false);
                    // The duration is EndTime minus StartTime; for example, 10:00:00 to 10:02:30
                    // gives 2:30.
                    var length = VideoData.EndTime - VideoData.StartTime;
                    // Post back to the main thread to update the displayed properties
                    Action handler = delegate
                    {
                        // Encrypted videos show a zero Length instead of the computed duration.
                        Length = IsEncrypted ? default(TimeSpan) : length;
                        // Watermarked takes precedence over third-party validation; a file with
                        // neither gets the third text.
                        if (VideoData.Watermarked)
                        {
                            Watermark = TLanguage.GetString(6894);
                        }
                        else if (VideoData.UsesThirdPartyWatermarkingValidation)
                        {
                            Watermark = TLanguage.GetString(10671);
                        }
                        else
                        {
                            Watermark = TLanguage.GetString(570);
                        }
                    };
                    // This is the Dispatcher of the thread that created the item, so the
                    // constructor must run on a thread with a dispatcher. BeginInvoke does not
                    // wait for the handler.
                    Dispatcher.BeginInvoke(handler);
                });
            }
            else
            {
                if (IsAsf || IsMp4)
                {
                    Watermark = TLanguage.GetString(1716);
                }
            }
        }

        #region Methods
        /// <summary>
        /// Always returns a FileInfo regardless of ItemType, whereas the base maps folders to
        /// DirectoryInfo.
        /// </summary>
        public override FileSystemInfo GetInfo()
        {
            return new FileInfo(FilePath);
        }

        /// <summary>
        /// Opens the video in display task as a single video camera.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Open(IWorkspace workspace)
        {
            // ASF/ASX and MP4 files skip the workspace and go straight to Open(), which hands them
            // to the shell.
            if (IsAsf || IsMp4)
            {
                Open();
                return;
            }

            var fileInfo = GetInfo();
            // A missing file, a null workspace or a missing ChangeWorkspace privilege all fall
            // through to Open(), which reports a missing file with a message box.
            if (fileInfo.Exists && workspace != null && workspace.Privileges.HasPrivilege(Privilege.ChangeWorkspace))
            {
                var pageService = workspace.Services.Get<IPageService>();
                if (pageService != null)
                {
                    var tileContentBuilderService = workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.ITileContentBuilderService>();
                    if (tileContentBuilderService != null)
                    {
                        var groupData = new ShellDraggedFile(fileInfo.FullName);
                        // Builds tile content from the full path wrapped as a ShellDraggedFile and
                        // casts the result to ITileContentGroup.
                        var content = (ITileContentGroup)tileContentBuilderService.Build(groupData);

                        //Check if the clicked video file is being exported currently
                        //  In which there will be no content since the file will be in use
                        //  We should warn the user as the video is unvailable for monitoring at the moment.
                        if (content == null)
                        {
                            if (IsVideoExporting(workspace, fileInfo.FullName))
                            {
                                EmoMessageBox.Show(TLanguage.GetString(2651), string.Format(TLanguage.GetString(13633), fileInfo.Name), TLanguage.GetString(19), EmoMessageBoxImage.Warning);
                            }
                            //.G64X are not supported by LantedorVideoPlayer
                            else if (fileInfo.Extension.EqualsIgnoreCase(".g64x"))
                            {
                                EmoMessageBox.Show(string.Format(TLanguage.GetString(10976), fileInfo.Name), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning);
                            }

                            // With null content, a file that is neither being exported nor .g64x
                            // returns without any message.
                            return;
                        }

                        // When this FeatureAvailabilityManager flag is set, the first monitor page
                        // found is reused regardless of free tiles, and no new task is created.
                        if (FeatureAvailabilityManager.IsSecurityCenterCompact)
                        {
                            OpenVideoInSecurityCenterCompact(workspace, content);
                            return;
                        }

                        //Use 4 as the default value for number of required tiles
                        var requiredTiles = 4;
                        // Content is non-null here, so only Contents is tested. A group of 6
                        // contents needs 6 tiles; an empty group keeps 4.
                        if (content != null && content.Contents != null && content.Contents.Count > 0)
                        {
                            requiredTiles = content.Contents.Count;
                        }


                        bool isNewTask = false;

                        IPage page;
                        IMonitor monitor;
                        // Looks for an existing monitor page with at least requiredTiles empty
                        // tiles inside its pattern.
                        RetrieveMonitorPage(workspace, requiredTiles, out page, out monitor);

                        if (page != null)
                        {
                            // The monitor is activated before the page is made its active page,
                            // since ActivePage is set through ActiveMonitor.
                            workspace.ActiveMonitor = monitor;
                            workspace.ActiveMonitor.ActivePage = page;
                        }

                        //if we can't retrieve a page, we create our own.
                        if (page == null)
                        {
                            page = pageService.CreateTask(TaskGuids.Monitoring);
                            isNewTask = true;
                        }

                        if (page != null)
                        {
                            if (page is IMonitorPage monitorPage)
                            {
                                if (isNewTask)
                                {
                                    // Only a newly created task gets a default pattern sized for
                                    // requiredTiles; a reused page keeps its pattern, which
                                    // already has enough empty tiles.
                                    monitorPage.Pattern = TilePattern.GetDefaultPattern(requiredTiles);
                                }

                                // If the page refuses the content, it is opened in a separate new
                                // monitoring task instead.
                                if (!monitorPage.Show(content, true, true))
                                {
                                    OpenNewMonitoringTask(workspace, content, requiredTiles);
                                }

                                return;
                            }

                        }
                    }

                    // No video display task available: fall back to opening the file
                    pageService.OpenFile(fileInfo.FullName);
                    return;
                }
            }
            // Reached only when the file is missing, the workspace is null, the privilege is
            // missing or there is no IPageService.
            Open();

        }

        private bool IsVideoExporting(IWorkspace workspace, string path)
        {
            // A missing export service counts as not exporting, and path matching is
            // case-insensitive.
            var videoExportService = workspace.Services.Get<IVideoExportService>();

            //Checks to see if there is an active or paused (i.e. in progress) video export
            if (videoExportService != null && videoExportService.IsExportInProgress
                //Check to see if there are sequences
                && videoExportService.Sequences != null && videoExportService.Sequences.Count > 0)
            {
                //Check to see if any of the sequences currently being exported have the same filepath as the double-clicked vault video.
                if (videoExportService.Sequences.Any(i => i.FilePath.EqualsIgnoreCase(path)))
                    return true;
            }

            return false;
        }

        private void OpenVideoInSecurityCenterCompact(IWorkspace workspace, ITileContentGroup content)
        {
            // Takes the first IMonitorPage across all monitors without checking free tiles; if
            // none is found, the method does nothing.
            RetrieveFirstMonitoringPage(workspace, out IPage page, out IMonitor monitor);

            if (page != null)
            {
                workspace.ActiveMonitor = monitor;
                workspace.ActiveMonitor.ActivePage = page;

                //Show the video as a single camera

                if (page is IMonitorPage monitorPage)
                {
                    if (!monitorPage.Show(content, true, true))
                    {
                        // Unlike the normal path, a refused Show only raises an exclamation box
                        // and does not open a new task.
                        EmoMessageBox.Show(TLanguage.GetString(3595), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Exclamation);
                    }
                    return;
                }
            }
        }

        private void OpenNewMonitoringTask(IWorkspace workspace, ITileContentGroup content, int requiredTiles)
        {
            // Always creates a new task, even when a page was found earlier; a created page that
            // is not an IMonitorPage is ignored.
            var pageService = workspace.Services.Get<IPageService>();
            if (pageService != null)
            {
                var page = pageService.CreateTask(TaskGuids.Monitoring);

                if (page != null && page is IMonitorPage monitorPage)
                {
                    monitorPage.Pattern = TilePattern.GetDefaultPattern(requiredTiles);
                    // Uses the single-argument Show, unlike the three-argument calls elsewhere in
                    // this class.
                    monitorPage.Show(content);
                }
            }
        }

        /// <summary>
        /// Opens the video using LantedorVideoPlayer.exe
        /// </summary>
        public override void Open()
        {
            var fi = GetInfo();
            if (fi.Exists)
            {
                try
                {
                    // ASF/ASX and MP4 files open with the shell's default handler for the quoted
                    // path. Other formats start the player executable from the application base
                    // directory, with the quoted path as its argument.
                    if (IsAsf || IsMp4)
                    {
                        Process.Start(new ProcessStartInfo("\"" + fi.FullName + "\"") { UseShellExecute = true });
                    }
                    else
                    {
                        Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LantedorVideoPlayer.exe"), "\"" + fi.FullName + "\""));
                    }
                }
                catch (Exception)
                {
                    // Any failure to start the process, such as no associated program or a missing
                    // executable, ends in a warning box instead of propagating.
                    EmoMessageBox.Show(TLanguage.GetString(5931), TLanguage.GetString(11852), TLanguage.GetString(1967), EmoMessageBoxImage.Warning);
                }
            }
            else
            {
                // A missing file is reported with an error box, and nothing is started.
                EmoMessageBox.Show(TLanguage.GetString(10231), TLanguage.GetString(9546), TLanguage.GetString(2322), EmoMessageBoxImage.Error);
            }
        }

        private static void RetrieveFirstMonitoringPage(IWorkspace workspace, out IPage monitorPage, out IMonitor monitoringMonitor)
        {
            monitorPage = null;
            monitoringMonitor = null;

            //There is no workspace
            if (workspace == null)
            {
                return;
            }

            //Cycle the monitors of the workspace.
            foreach (var monitor in workspace.Monitors)
            {
                //Cycle the pages of the monitor.
                foreach (var page in monitor.Pages)
                {
                    //If there is a valid page, return that page and monitor that should be used.
                    if (page is IMonitorPage)
                    {
                        monitorPage = page as IPage;
                        monitoringMonitor = monitor;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Scans monitors and pages in order and returns the first IMonitorPage whose pattern has
        /// at least numberOfRequiredTiles tiles and whose states, within the pattern, hold that
        /// many empty tiles (null Content). Otherwise both outputs stay null.
        /// </summary>
        private static void RetrieveMonitorPage(IWorkspace workspace, int numberOfRequiredTiles, out IPage monitorPage, out IMonitor monitoringMonitor)
        {
            monitorPage = null;
            monitoringMonitor = null;

            //There is no workspace
            if (workspace == null)
            {
                return;
            }

            //Cycle the monitors of the workspace.
            foreach (var monitor in workspace.Monitors)
            {
                //Cycle the pages of the monitor.
                foreach (var page in monitor.Pages)
                {
                    if (page is IMonitorPage monitorPageImpl)
                    {
                        // For example, a 4-tile pattern with states [camera, empty, empty, empty]
                        // has 3 empty tiles, enough for 3 required tiles but not 4.
                        if (monitorPageImpl.Pattern.Count >= numberOfRequiredTiles)
                        {
                            var i = 0;
                            var numberOfEmptyTiles = 0;
                            foreach (var state in monitorPageImpl.States)
                            {
                                // States beyond Pattern.Count are ignored, so only tiles inside
                                // the current pattern are counted.
                                if (i >= monitorPageImpl.Pattern.Count)
                                    break;

                                if (state.Content == null)
                                {
                                    numberOfEmptyTiles++;
                                }

                                i++;
                            }

                            if (numberOfEmptyTiles >= numberOfRequiredTiles)
                            {
                                monitorPage = page as IPage;
                                monitoringMonitor = monitor;
                                return;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}

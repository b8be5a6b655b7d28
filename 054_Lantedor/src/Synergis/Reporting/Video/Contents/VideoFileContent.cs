/*
 * Wraps a recorded video file as tile content that can only be played back, storing the file in
 * the "VideoFile" field of the content's field collection. The Build overloads accept a file only
 * when its lowercased extension is in the playable media list, and they return null otherwise. The
 * overloads with a source then set the source GUID, the playback URI and the restricted range.
 * EvaluateCommand decides which commands are enabled and ExecuteCommand carries them out. Between
 * them they handle PTZ, bookmarks (.g64x files only), conversion (.g64 and .g64x files), video
 * information and snapshots, and pass every other command to the base class. Drag and drop,
 * through the nested surrogate, carries only the file path, and cloning copies the file and
 * Source.
 */
namespace Lantedor.Synergis.Reporting.Video.Contents
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;
    using System.Windows.Media.Imaging;
    using System.Xml.Serialization;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
    using Lantedor.Epsilon.Common.Interfaces.Serialization;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleVideo.Export;
    using Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.G64;
    using Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.G64x;
    using Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.G64x.Enum;
    using Lantedor.IO;
    using Lantedor.Platform;
    using Lantedor.Platform.Interfaces.Video;
    using Lantedor.Platform.Windows.Controls.Timeline.Events;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.Export;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
    using Lantedor.Synergis.Common.Interfaces.Remoting;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Print;
    using Lantedor.Synergis.Reporting.Video.Contents.ReportItems;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Video.IO;
    using Lantedor.VideoSurveillance.Common;
    using Lantedor.VideoSurveillance.Interfaces.Exceptions;
    using Lantedor.VideoSurveillance.Interfaces.Security;
    using Lantedor.VideoSurveillance.Interfaces.Services;
    using Lantedor.VideoSurveillance.Interfaces.Video;
    using Lantedor.VideoSurveillance.UserInterface.Printing;
    using Lantedor.VideoSurveillance.Windows.Controls.Bookmarks;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Commands;
    using Lantedor.Xml.Serialization;

    /// <summary>
    /// Ties the class to its nested surrogate type, so drag-and-drop serialization goes through
    /// VideoFileContentSerializationDragDropData.
    /// </summary>
    [SerializationServiceSurrogate(typeof(VideoFileContent.VideoFileContentSerializationDragDropData))]
    public class VideoFileContent : VideoContent, IVideoFileContent
    {
        #region Private fields
        /// <summary>
        /// Lowercase extensions, with the leading dot, that CanConvertVideo accepts. They are
        /// matched as suffixes of the lowercased path, so "Cam1.G64X" qualifies.
        /// </summary>
        readonly List<String> m_supportedExtensionForReExport = new List<string> { ".g64", ".g64x" };
        #endregion

        #region Constructors

        protected VideoFileContent()
        {
        }

        /// <summary>
        /// Used by Build: the collection already holds the "VideoFile" entry that the VideoFile
        /// property reads.
        /// </summary>
        protected VideoFileContent(FieldsCollection data)
            : base(data)
        {
        }

        /// <summary>
        /// A null file, or one whose extension is not playable, leaves the "VideoFile" field unset.
        /// In that case IsValid reports false rather than the constructor throwing.
        /// </summary>
        protected VideoFileContent(IVideoFile videoFile)
        {
            if (videoFile == null)
            {
                return;
            }

            // Path.GetExtension gives null only for a null path. A path without an extension gives
            // an empty string, which then goes through the list lookup.
            string extension = Path.GetExtension(videoFile.FilePath);
            if (extension != null)
            {
                // Lowercased so that upper- and lower-case spellings of the same extension give
                // the same lookup result.
                extension = extension.ToLower();
                if (GlobalDefinitions.PlayableMediaExtensions.Contains(extension))
                {
                    EnsureFieldValue("VideoFile", videoFile);
                }
            }
        }

        #endregion

        /// <summary>
        /// Build a new VideoFileContent instance.
        /// </summary>
        /// <param name="videoFile">Video File</param>
        /// <returns>Video File Content</returns>
        public static VideoFileContent Build(IVideoFile videoFile)
        {
            // Returns null instead of throwing. The overloads that take a source rely on this and
            // set their properties only when content was built.
            if (videoFile == null)
            {
                return null;
            }

            string extension = Path.GetExtension(videoFile.FilePath);
            if (extension != null)
            {
                extension = extension.ToLower();
                // Any extension not in the playable list, including the empty one, falls through
                // to the null return below.
                if (GlobalDefinitions.PlayableMediaExtensions.Contains(extension))
                {
                    // The key must match the one the VideoFile property reads; under any other key
                    // IsValid would be false.
                    var data = new FieldsCollection();
                    data.Add("VideoFile", videoFile);
                    return new VideoFileContent(data);
                }
            }

            return null;
        }

        /// <summary>
        /// Build a new VideoFileContent instance.
        /// </summary>
        /// <param name="videoFile">Video File</param>
        /// <param name="source">Source video unit or camera</param>
        /// <returns>Video File Content</returns> 
        public static VideoFileContent Build(IVideoFile videoFile, Guid source, string sourceUri)
        {
            // Passing null for the range leaves SpecificPlaybackRange unset.
            return Build(videoFile, source, sourceUri, null);
        }

        /// <summary>
        /// Build a new VideoFileContent instance.
        /// </summary>
        /// <param name="videoFile">Video File</param>
        /// <param name="source">Source video unit or camera</param>
        /// <param name="sourceUri">Video file URI.</param>
        /// <param name="packageRestrictedRange">The range of the package provided.</param>
        /// <returns>Video File Content</returns>
        public static VideoFileContent Build(IVideoFile videoFile, Guid source, string sourceUri, IDateTimeRange packageRestrictedRange)
        {
            // Goes through the single-argument overload, so the same null and extension filtering
            // applies before any property is set.
            VideoFileContent content = Build(videoFile);
            if (content != null)
            {
                // A non-empty Source makes DetermineTitle use the media source name instead of the
                // file name.
                content.Source = source;
                // Collection derives the archive collection id from this URI.
                content.PlaybackSourceUri = sourceUri;
                content.SpecificPlaybackRange = packageRestrictedRange;
            }

            return content;
        }

        #region Properties

        /// <summary>
        /// Gets a value indicating whether playback is available for this video
        /// </summary>
        public override Boolean IsPlaybackAvailable
        {
            get
            {
                // Reported as true whether or not a file has been set; IsValid is the check that
                // needs a file.
                return true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the content is considered direct/online.
        /// </summary>
        public override Boolean IsOnlineContent
        {
            get
            {
                return false;
            }

            protected set
            {
                // Any attempt to set the flag throws, so the value stays fixed at false.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the content is fit for remote shipping.
        /// </summary>
        public override Boolean IsRemotable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating video file is valid.
        /// </summary>
        public override Boolean IsValid
        {
            get
            {
                // Depends only on whether the "VideoFile" field holds a file; AddBookmark and the
                // AddBookmark command both check it.
                return this.VideoFile != null;
            }
        }

        /// <summary>
        /// Gets video file.
        /// </summary>
        public IVideoFile VideoFile
        {
            get
            {
                // The Contains check means a missing field gives null instead of going through the
                // indexer.
                return this.Contains("VideoFile") ? (IVideoFile)this["VideoFile"] : null;
            }

            protected set
            {
                // CloneCore and ApplyDragDropSerializationData set the file through this setter.
                EnsureFieldValue("VideoFile", value);
            }
        }

        /// <summary>
        /// Gets a value indicating the source unit GUID.
        /// </summary>
        public Guid Source
        {
            // Stays Guid.Empty unless Build or CloneCore sets it.
            get;
            protected set;
        }

        /// <summary>
        /// Gets archive source collection id.
        /// </summary>
        public Guid Collection
        {
            get
            {
                // Guid.Empty is returned when the URI is empty or the helper finds no id.
                // AddBookmark passes this value both to the file writer and to the bookmark event.
                Guid collectionGuid = Guid.Empty;
                if (!String.IsNullOrEmpty(PlaybackSourceUri))
                {
                    var guid = MediaFileHelper.GetCollectionId(PlaybackSourceUri);
                    if (guid != null)
                    {
                        collectionGuid = guid.Value;
                    }
                }
                return collectionGuid;
            }
        }

        /// <summary>
        /// Can this content be sent to the converter manager
        /// </summary>
        public bool CanConvertVideo
        {
            get
            {
                // Returning early means the lambda below never sees a null VideoFile.
                if (VideoFile == null)
                    return false;

                // For example, "D:\\clips\\Cam1.G64X" lowercases to a path ending in ".g64x" and
                // gives true, while "cam1.mp4" gives false.
                if (!m_supportedExtensionForReExport.Any(supportedExtension => VideoFile.FilePath.ToLower().EndsWith(supportedExtension)))
                {
                    return false;
                }

                return true;
            }
        }

        public override bool CanExportVideo
        {
            // Always false, so the ExportVideo command is always reported as disabled for file
            // content.
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines if a command is available for this content.
        /// </summary>
        /// <param name="command">The command to evaluate.</param>
        /// <param name="args">The event args.</param>
        public override void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // A null command throws before any branch runs; the exception carries no parameter
            // name.
            if (command == null)
            {
                throw new ArgumentNullException();
            }

            // All PTZ commands are reported as executable and handled. ExecuteCommand, however,
            // acts on them only when m_ptzController is non-null.
            if (command.Id == WorkspaceCommands.PtzPanLeft
                || command.Id == WorkspaceCommands.PtzPanRight
                || command.Id == WorkspaceCommands.PtzPanStop
                || command.Id == WorkspaceCommands.PtzTiltDown
                || command.Id == WorkspaceCommands.PtzTiltUp
                || command.Id == WorkspaceCommands.PtzTiltStop
                || command.Id == WorkspaceCommands.PtzStopPanTilt
                || command.Id == WorkspaceCommands.PtzZoomIn
                || command.Id == WorkspaceCommands.PtzZoomOut
                || command.Id == WorkspaceCommands.PtzStopZoom)
            {
                args.CanExecute = true;
                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.AddBookmark)
            {
                // Bookmarking needs Playback mode, CanAddBookmark and a file. The result is then
                // narrowed to .g64x files, the format AddBookmark writes into.
                if (VideoMode == VideoMode.Playback && CanAddBookmark && IsValid)
                {
                    args.CanExecute = true;
                    string extension = Path.GetExtension(this.VideoFile.FilePath);
                    if (extension != null)
                    {
                        // For example, "cam1.g64" gives ".g64", which is not ".g64x", so the
                        // command is disabled; a path with no extension gives "" and is disabled
                        // too.
                        if (extension.ToLower() != ".g64x")
                        {
                            args.CanExecute = false;
                        }
                    }
                }
                else
                {
                    args.CanExecute = false;
                }
                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.VideoInformation)
            {
                // Video information, snapshot saving and snapshot printing are enabled only while
                // the content is running. OnRunningStateChanged invalidates the two snapshot
                // commands so that they are evaluated again.
                args.CanExecute = IsRunning;
                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.SaveSnapshot)
            {
                args.CanExecute = this.IsRunning;
                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.PrintSnapshot)
            {
                args.CanExecute = this.IsRunning;
                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.ConvertVideo)
            {
                args.CanExecute = CanConvertVideo;
                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.ExportVideo)
            {
                args.CanExecute = CanExportVideo;
                args.Handled = true;
            }

            // Any command not matched above is left to the base class.
            if (!args.Handled)
            {
                base.EvaluateCommand(command, args);
            }
        }

        /// <summary>
        /// Executes a command for this content.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="args">The event args.</param>
        public override void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (command == null)
            {
                throw new ArgumentNullException();
            }

            // Without a PTZ controller, none of these branches run. Handled then stays false and
            // PTZ commands fall through to the base class.
            if (this.m_ptzController != null)
            {
                if (command.Id == WorkspaceCommands.PtzPanLeft)
                {
                    // The speed defaults to the global PTZ setting, and an int parameter overrides
                    // it. Math.Abs fixes the sign: pan left is always negative, so a setting of 3
                    // sends -3, and a parameter of -5 still sends -5.
                    int ptzSpeed = Lantedor.Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed;
                    if (args.Parameter is int)
                        ptzSpeed = (int)args.Parameter;
                    m_ptzController.ExecutePanCommand(-Math.Abs(ptzSpeed));
                    args.Handled = true;
                }
                else if (command.Id == WorkspaceCommands.PtzPanRight)
                {
                    int ptzSpeed = Lantedor.Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed;
                    if (args.Parameter is int)
                        ptzSpeed = (int)args.Parameter;
                    // Pan right is always positive: a parameter of -5 becomes +5.
                    m_ptzController.ExecutePanCommand(Math.Abs(ptzSpeed));
                    args.Handled = true;
                }
                else if (command.Id == WorkspaceCommands.PtzPanStop)
                {
                    // A speed of zero stops the pan axis only; tilt is untouched.
                    m_ptzController.ExecutePanCommand(0);
                    args.Handled = true;
                }
                else if (command.Id == WorkspaceCommands.PtzTiltDown)
                {
                    int ptzSpeed = Lantedor.Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed;
                    if (args.Parameter is int)
                        ptzSpeed = (int)args.Parameter;
                    // Tilt down is always negative and tilt up always positive, whatever sign the
                    // parameter has.
                    m_ptzController.ExecuteTiltCommand(-Math.Abs(ptzSpeed));
                    args.Handled = true;
                }
                else if (command.Id == WorkspaceCommands.PtzTiltUp)
                {
                    int ptzSpeed = Lantedor.Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed;
                    if (args.Parameter is int)
                        ptzSpeed = (int)args.Parameter;
                    m_ptzController.ExecuteTiltCommand(Math.Abs(ptzSpeed));
                    args.Handled = true;
                }
                else if (command.Id == WorkspaceCommands.PtzTiltStop)
                {
                    m_ptzController.ExecuteTiltCommand(0);
                    args.Handled = true;
                }
                else if (command.Id == WorkspaceCommands.PtzStopPanTilt)
                {
                    // Stops pan and tilt together.
                    m_ptzController.ExecutePanTiltCommand(0, 0);
                    args.Handled = true;
                }
                else if (command.Id == WorkspaceCommands.PtzZoomIn)
                {
                    int ptzSpeed = Lantedor.Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed;
                    if (args.Parameter is int)
                        ptzSpeed = (int)args.Parameter;
                    // Zoom does not go through the controller. It calls ControlPTZ with the zoom
                    // target cast to int and the chosen speed.
                    ControlPTZ(VideoPTZCommand.Zoom, (int)ZoomTarget.In, ptzSpeed);
                    args.Handled = true;
                }
                else if (command.Id == WorkspaceCommands.PtzZoomOut)
                {
                    int ptzSpeed = Lantedor.Epsilon.ModuleVideo.PTZ.Settings.Instance.PtzSpeed;
                    if (args.Parameter is int)
                        ptzSpeed = (int)args.Parameter;
                    ControlPTZ(VideoPTZCommand.Zoom, (int)ZoomTarget.Out, ptzSpeed);
                    args.Handled = true;
                }
                else if (command.Id == WorkspaceCommands.PtzStopZoom)
                {
                    // Stopping the zoom sends ZoomTarget.In with zero speed.
                    ControlPTZ(VideoPTZCommand.StopZoom, (int)ZoomTarget.In, 0);
                    args.Handled = true;
                }
            }

            // Checked whether or not a PTZ controller exists.
            if (command.Id == WorkspaceCommands.ConvertVideo)
            {
                // If the service or the file is missing, no dialog is shown. The command is still
                // marked handled, so the base class does not run it.
                var videoConversionService = Workspace.Services.Get<IVideoConversionService>();
                if (videoConversionService != null)
                {
                    var videoFile = VideoFile;
                    if (videoFile != null)
                    {
                        // The sequence defaults to the whole file, from StartTime to EndTime, with
                        // G64 options. Its export name is the file name without its extension, so
                        // "cam1.g64x" becomes "cam1".
                        var sequence = new VideoExportSequence(Workspace, videoFile, videoFile.StartTime, videoFile.EndTime);
                        sequence.Options = new VideoExportFormatG64Options();
                        sequence.ExportFileName = Path.GetFileNameWithoutExtension(videoFile.FilePath);

                        // The preview thumbnail is optional; with no snapshot, the sequence keeps
                        // its default.
                        BitmapSource frame = GetSnapshot(false, false);
                        if (frame != null)
                        {
                            sequence.PreviewSnaphshotThumbnail = frame;
                        }

                        DateTime endTime, beginTime;
                        // The timeline selection replaces the whole-file range only when both ends
                        // are set and begin is strictly before end. An inverted or zero-length
                        // selection keeps the full range.
                        if (ExtractExportRange(out beginTime, out endTime))
                        {
                            if (beginTime < endTime)
                            {
                                sequence.BeginTime = beginTime;
                                sequence.EndTime = endTime;
                            }
                        }

                        videoConversionService.ShowConversionSettingsDialog(videoFile, sequence);
                    }
                }
                args.Handled = true;
            }
            else if (command.Id == WorkspaceCommands.AddBookmark)
            {
                // AddBookmark checks CanAddBookmark and IsValid again itself.
                AddBookmark();
                args.Handled = true;
            }

            if (args.Handled != true)
            {
                base.ExecuteCommand(command, args);
            }
        }

        /// <summary>
        /// Serializes the IContent instance as a drag&amp;drop surrogate.
        /// </summary>
        /// <returns>The serialized instance.</returns>
        public override Object SerializeDragDropSurrogate()
        {
            // The base fill writes the shared fields, and the override below adds FilePath.
            var data = new VideoFileContentSerializationDragDropData();
            FillDragDropSerializationData(data);
            return data;
        }

        /// <summary>
        /// Adds a bookmark in the video file at the current time.
        /// </summary>
        public override void AddBookmark()
        {
            // Returns silently rather than throwing when bookmarking is not allowed.
            if (!CanAddBookmark)
            {
                return;
            }

            if (IsValid)
            {
                using (var dlg = new BookmarkDlg())
                {
                    bool? dialogResult = null;
                    // Outside Playback mode the dialog is never shown, dialogResult stays null,
                    // and nothing is written.
                    if (VideoMode == VideoMode.Playback)
                    {
                        bool mustResume = false;
                        // Playback is paused while the modal dialog is open. It is resumed
                        // afterwards only if this method paused it, so a video the user had
                        // already paused stays paused.
                        if (this.State != VideoState.Paused)
                        {
                            mustResume = true;
                            Pause();
                        }

                        dlg.Initialize(Workspace, this.VideoFile);
                        // The dialog starts at the current playback time; the time the user
                        // confirms in the dialog is the one used below.
                        dlg.Time = VideoTime;

                        dlg.Owner = Workspace.ActiveMonitor.Window;
                        dialogResult = dlg.ShowDialog();

                        if (mustResume)
                        {
                            Resume();
                        }
                    }

                    if (dialogResult == true)
                    {
                        // The bookmark is written into the .g64x file first and then added as a
                        // timeline event. Collection is used as both GUID arguments of the event,
                        // and it is Guid.Empty when there is no playback URI.
                        ArchiveFile.AddBookmarkToG64x(VideoFile.FilePath, this.Collection, dlg.Time, dlg.Message);
                        ITimelineEvent bookmarkEvent = new BookmarkEvent(Collection, Collection, dlg.Time, dlg.Message);
                        AddBookmarkEvent(bookmarkEvent);
                    }
                }
            }
        }
        
        /// <summary>
        /// DateTime.MinValue marks a selection end as unset, and true is returned only when both
        /// ends are set. The order of the two ends is not checked here; the ConvertVideo branch
        /// compares them.
        /// </summary>
        public bool ExtractExportRange(out DateTime beginTime, out DateTime endTime)
        {
            beginTime = GetValueOrDefault("SelectionStartTime", DateTime.MinValue);
            endTime = GetValueOrDefault("SelectionEndTime", DateTime.MinValue);
            return beginTime != DateTime.MinValue && endTime != DateTime.MinValue;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Initializes the Content instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // File content can play its audio but offers no talk-back.
            this.CanListen = true;
            this.CanTalk = false;
        }

        /// <summary>
        /// Clones the specified content instance.
        /// </summary>
        /// <param name="clone">The cloned instance.</param>
        protected override void CloneCore(IContent clone)
        {
            // The base class clones first; this method then copies the file reference and Source
            // onto the clone.
            base.CloneCore(clone);
            VideoFileContent fileContent = clone as VideoFileContent;
            if (fileContent != null)
            {
                fileContent.VideoFile = VideoFile;
                fileContent.Source = Source;
            }
        }

        /// <summary>
        /// Determines the title contents.
        /// </summary>
        protected override void DetermineTitle()
        {
            string title = string.Empty;
            if (VideoFile != null)
            {
                // With a source, the title is the media source name for the video encoder id
                // derived from Source. Without one, it is the file name minus its extension, so
                // "cam1.g64x" gives "cam1". With no file at all, the title is empty.
                if (!this.Source.Equals(Guid.Empty))
                {
                    Guid videoEncoderId = Archiver.Common.GuidUtilities.ToVideoEncoderId(this.Source);
                    title = VideoFile.GetMediaSourceName(videoEncoderId);
                }
                else
                {
                    title = Path.GetFileNameWithoutExtension(VideoFile.FilePath);
                }
            }

            Title = title;
            FullPathTitle = title;
        }

        /// <summary>
        /// Called when the running state of the content has changed.
        /// </summary>
        protected override void OnRunningStateChanged()
        {
            base.OnRunningStateChanged();
            // Both snapshot commands depend on IsRunning, so they are invalidated here to make
            // their enabled state be evaluated again.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SaveSnapshot, this);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.PrintSnapshot, this);
        }

        /// <summary>
        /// Applies the info from drag and drop surrogate.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="data">Serialized data</param>
        protected override void ApplyDragDropSerializationData(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, ContentSerializationDragDropData data)
        {
            base.ApplyDragDropSerializationData(workspace, data);
            VideoFileContentSerializationDragDropData fileDragDropSurrogate = data as VideoFileContentSerializationDragDropData;
            if (fileDragDropSurrogate != null)
            {
                // Only the path travels with the drag. A new VideoFile is built from it, and
                // unlike Build, no extension check is made.
                VideoFile = new Lantedor.VideoSurveillance.Interfaces.Video.VideoFile(fileDragDropSurrogate.FilePath, false);
            }
        }

        /// <summary>
        /// Fills the drag and drop serialization data.
        /// </summary>
        /// <param name="data">Serialized data</param>
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);
            VideoFileContentSerializationDragDropData fileDragDropSurrogate = data as VideoFileContentSerializationDragDropData;
            if (fileDragDropSurrogate != null)
            {
                var videoFile = this.VideoFile;
                if (videoFile != null)
                {
                    // With no file, FilePath stays null in the surrogate.
                    fileDragDropSurrogate.FilePath = videoFile.FilePath;
                }
            }
        }

        /// <summary>
        /// Every requested mode is coerced to Playback, which is the mode the bookmark checks in
        /// EvaluateCommand and AddBookmark require.
        /// </summary>
        protected override object OnVideoModeCoerceValue(VideoMode mode)
        {
            return VideoMode.Playback;
        }
        #endregion

        #region Nested type (s)

        /// <summary>
        /// Maps the surrogate back to VideoFileContent; the XmlType attribute names the element
        /// "VideoFileContent", and FilePath is written as an XML attribute.
        /// </summary>
        [SerializationDragDropServiceSurrogate(typeof(VideoFileContent))]
        [XmlType("VideoFileContent")]
        public class VideoFileContentSerializationDragDropData : VideoContentSerializationDragDropData
        {
            [XmlAttribute("FilePath")]
            public String FilePath
            {
                get;
                set;
            }
        }

        #endregion
    }
}

/*
 * Supports a video tile content that can play live or recorded camera video. It copies the tile's
 * state into clones and into saved or drag-and-drop data, and it sets up the playback source,
 * stream usage, PTZ and stream-info flags when the tile starts. It coerces video mode, bookmark
 * and snapshot rights from the workspace privileges, and it writes audit entries for saved or
 * printed snapshots. It also works out snapshot file names and formats, lays out a snapshot for
 * printing and steps playback speed forward. Initialize and the coerce methods read the camera
 * through Proxy.EntityManager and check rights through Workspace.Privileges, so they only give
 * real results once both are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Contents;
using Lantedor.Epsilon.ModuleVideo.Options;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.Platform.Common.Core.Actions;
using Lantedor.Platform.Interfaces.Options;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Remoting;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Reporting.Video.Contents;
using Lantedor.Synergis.Windows.Data;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Windows.Controls.Videos;
using Lantedor.Workspace.Commands;
using Image = System.Drawing.Image;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace Lantedor.Synergis.Tiles.Contents
{
    // System.IO's Directory, not the namespace Lantedor.Directory that the enclosing namespace finds first.
    using Directory = System.IO.Directory;

	public partial class VideoContent : EntityContent, IVideoContent, IEntityContent, ITileContent, IContent, ICloneable, IRemotable, ICommandThunk, IPlaybackContent, IAudioContent, IDegradableContent
    {
        /// <summary>
        /// Video-specific state is copied only when the clone is a VideoContent. base.CloneCore
        /// still runs for any clone type, so the base state is copied even when the cast fails.
        /// </summary>
        protected override void CloneCore(IContent clone)
        {
            var videoContent = clone as VideoContent;
            if (videoContent != null)
			{
				videoContent.BeginTime = BeginTime;
				videoContent.Camera = Camera;
				videoContent.EndTime = EndTime;
				videoContent.VideoMode = VideoMode;
				videoContent.VideoTime = VideoTime;
				videoContent.IsPaused = IsPaused;
				videoContent.PlaybackSpeed = PlaybackSpeed;
				videoContent.State = State;
				videoContent.Recording = Recording;
				videoContent.IsListening = IsListening;
				videoContent.IsTalking = IsTalking;
			}

            base.CloneCore(clone);
        }

        /// <summary>
        /// The title is taken from the generic title extraction, keyed on "CameraGuid".
        /// </summary>
        protected override void DetermineTitle()
        {
            base.ExtractGenericTitle("CameraGuid");
        }

        protected override void FillDragDropSerializationData(Lantedor.Epsilon.Common.Interfaces.Serialization.ContentSerializationDragDropData data)
        {
            // The base data is filled first, and video fields are added only when the data object
            // is the video-specific drag-and-drop type.
            base.FillDragDropSerializationData(data);

            var dragDropData = data as VideoContentSerializationDragDropData;
            if (dragDropData == null)
                return;

            dragDropData.CameraGuid = Camera;
            dragDropData.VideoMode = VideoMode;

            // In Live mode there is no position to carry over, so the time and pause state keep
            // their defaults. CurrentTime is stored as raw ticks.
            if (VideoMode != VideoMode.Live)
            {
                dragDropData.CurrentTime = VideoTime.Ticks;
                dragDropData.IsPaused = IsPaused;
            }
        }

        protected override void FillSerializationData(Lantedor.Epsilon.Common.Interfaces.Serialization.ContentSerializationData data)
        {
            // The base fields are written first; the video fields are written only when the data
            // object is a VideoContentSerializationData.
            base.FillSerializationData(data);

            var videoData = data as VideoContentSerializationData;
            if (videoData == null)
                return;

            videoData.Camera = Camera;
            videoData.VideoMode = VideoMode;
            videoData.VideoTime = VideoTime;
            videoData.BeginTime = BeginTime;
            videoData.EndTime = EndTime;
            videoData.IsListening = IsListening;
            videoData.IsLooping = IsLooping;
            videoData.IsPaused = IsPaused;
            videoData.DwellTime = DwellTime;
            videoData.SelectionStart = SelectionStart;
            videoData.SelectionEnd = SelectionEnd;
            videoData.SequenceData = SequenceData as SequenceChild;
            videoData.AuxiliaryId = PtzAuxiliaryId;
            videoData.PresetId = PtzPresetId;
            videoData.PatternId = PtzPatternId;
            videoData.PresetTourId = PtzPresetTourId;
            videoData.ViewingMode = ViewingMode;

            // A saved view window is written as it is. Otherwise the live window is turned into
            // fractions of RenderingDimension: for example, window (160, 90, 320, 180) on a
            // 640x360 rendering becomes (0.25, 0.25, 0.5, 0.5). An empty or zero-size window is
            // written as Rect.Empty.
            if (m_savedViewWindow != null)
            {
                videoData.ViewWindow = (Rect)m_savedViewWindow;
            }
            else
            {
                videoData.ViewWindow = ViewWindow.IsEmpty || ViewWindow.Width == 0 || ViewWindow.Height == 0 ? Rect.Empty : new Rect(ViewWindow.X / RenderingDimension.Width, ViewWindow.Y / RenderingDimension.Height, ViewWindow.Width / RenderingDimension.Width, ViewWindow.Height / RenderingDimension.Height);
            }

            // Saved digital PTZ coordinates win over the current ones. When neither exists, a new
            // default instance supplies the pan, tilt and zoom values.
            var temp = m_savedDigitalPtzCoordinates ?? DigitalPtzCoordinates ?? new DigitalPtzCoordinates();
            videoData.Pan = temp.Pan;
            videoData.Tilt = temp.Tilt;
            videoData.Zoom = temp.Zoom;
        }

        protected override void Initialize()
        {
            m_logger.TraceDebug("Initializing");
            // The flags are reset and the three coerced properties are evaluated again after the
            // base step. Those coercions return fallback values while Workspace or Proxy is null,
            // so running them here gives privilege-based results.
            base.Initialize();
            IsDigitalZoomActive = false;
            IsTailingActivated = false;
            CoerceValue(CanAddBookmarkProperty);
            CoerceValue(CanSaveAndPrintSnapshotsProperty);
            CoerceValue(VideoModeProperty);
            RefreshActions();

            // camera stays null when there is no Proxy or entity manager. IsPtz needs both a PTZ
            // camera and the current user's BasicPtzOperations privilege on that camera.
            var camera = Proxy != null && Proxy.EntityManager != null ? Proxy.EntityManager.GetEntity<IBOCamera>(Camera) : null;
            IsPtz = camera != null && camera.IsPtz && Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BasicPtzOperations, Proxy.CurrentUserGuid, camera.EntityGuid);

            // A new PTZ controller is created on every Initialize and bound to this content and
            // its workspace.
            m_ptzController = new PtzVideoContentController(Workspace, this);

            // A playback source is chosen only when an archive source id was set and the camera
            // resolved. The kind of entity behind that id decides how the ArchiveSource is built.
            // Any other entity or role type leaves PlaybackSource unchanged.
            if (Proxy != null && m_archiveSourceId != Guid.Empty && camera != null)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(m_archiveSourceId);
                if (entity != null)
                {
                    if (entity.Type == EntityType.Role)
                    {
                        var role = (IBORole)entity;

                        // For an Archiver role, the source is keyed on the role and lists every
                        // agent of that role as a Primary selection.
                        if (role.RoleType == RoleGuids.Archiver)
                        {
                            PlaybackSource = new ArchiveSource(role.EntityGuid);
                            role.Agents.ForEach(delegate(Guid o)
                            {
                                PlaybackSource.PlaybackSources.Add(new PlaybackSourceSelection(o, PlaybackSourceType.Primary));
                            });
                        }

                        else if (role.RoleType == RoleGuids.AuxiliaryArchiver)
                            PlaybackSource = new ArchiveSource(role.EntityGuid, new PlaybackSourceSelection(role.EntityGuid, PlaybackSourceType.Auxiliary));
                        else if (role.RoleType == RoleGuids.SecurityCenterFederation || role.RoleType == RoleGuids.OmnicastFederation)
                            PlaybackSource = new ArchiveSource(role.EntityGuid, new PlaybackSourceSelection(role.EntityGuid, PlaybackSourceType.Federation));
                    }

                    else if (entity.Type == EntityType.Agent)
                    {
                        // For an agent, the source is keyed on the agent's owning role and lists
                        // every agent of that role as a Primary selection.
                        var masterRole = Proxy.EntityManager.GetEntity<IBORole>(((IBOAgent)entity).RoleId);
                        PlaybackSource = new ArchiveSource(masterRole.EntityGuid);
                        masterRole.Agents.ForEach(delegate(Guid o)
                        {
                            PlaybackSource.PlaybackSources.Add(new PlaybackSourceSelection(o, PlaybackSourceType.Primary));
                        });
                    }

                    else if (entity.Type == EntityType.Camera)
                    {
                        // For a camera, the source is keyed on the current camera rather than the
                        // looked-up entity. The agents of the entity's master role are added as
                        // Federation selections.
                        var masterRole = Proxy.EntityManager.GetEntity<IBORole>(entity.Owners.MasterRole);
						
                        PlaybackSource = new ArchiveSource(camera.EntityGuid);
                        masterRole.Agents.ForEach(delegate(Guid o)
                        {
                            PlaybackSource.PlaybackSources.Add(new PlaybackSourceSelection(o, PlaybackSourceType.Federation));
                        });
                    }
                }
            }

            // Initialize the stream usage with either the federation setting if this is a federated camera, or the defaults ones otherwise
            if (camera != null && camera.Owners != null && (camera.Owners.MasterRoleType == ExternalSystemType.SecurityCenterFederation || camera.Owners.MasterRoleType == ExternalSystemType.OmnicastFederation))
                StreamUsage = camera.FederationStreamUsage;
            else
            {
                // For a camera that is not federated, the default comes from the "Video" options
                // page. When that page is absent, StreamUsage is left as it is.
                var optionsExtension = Workspace.Options["Video"];
                if (optionsExtension != null)
                    StreamUsage = (StreamUsage)optionsExtension["DefaultStreamUsage"];
            }

            // ClientNetwork is set only when current network options are found.
            var networkOption = OptionsHelper.GetCurrentNetworkOptions(Workspace);
            if (networkOption != null)
                ClientNetwork = networkOption.ClientNetwork;

            // The background-process notification service is resolved once here and kept in a
            // field.
            m_notificationService = Workspace.Services.Get<IBackgroundProcessNotificationService>();

            // The stream statistics and stream status flags are evaluated last, after Proxy has
            // been used for everything else.
            EvaluateCanShowStreamInfo();
        }
       
        /// <summary>
        /// Coercion is skipped and the requested mode returned while Workspace or Proxy is null.
        /// Otherwise any requested mode other than Live or Playback is coerced to Live.
        /// </summary>
        protected virtual object OnVideoModeCoerceValue(VideoMode mode)
        {
            if (Workspace != null && Proxy != null)
            {
                switch (mode)
                {
                    // Live becomes Playback when the camera lacks the live-mode feature. It also
                    // becomes Playback when the user lacks AllowVideo on the camera and playback
                    // is available. In every other case the switch breaks and the method returns
                    // Live.
                    case VideoMode.Live:
                        {
                            var camera = Proxy.EntityManager.GetEntity<IBOCamera>(Camera);
                            if (camera != null && !camera.IsFeatureSupported(VideoSurveillance.Common.Enumerations.CameraFeatureCapabilties.FeatureLiveMode))
                                return VideoMode.Playback;

                            if (!Workspace.Privileges.HasPrivilege(Camera, Privilege.AllowVideo) && IsPlaybackAvailable)
                                return VideoMode.Playback;

                            break;
                        }
                    case VideoMode.Playback:
                        {
                            // Playback is kept only when playback is available; for example, a
                            // Playback request with IsPlaybackAvailable false falls through and
                            // becomes Live.
                            if (IsPlaybackAvailable)
                                return mode;

                            break;
                        }
                }

                return VideoMode.Live;
            }

            return mode;
        }

        private void AddSnapshotActivityTrail(ActivityType activityType, string printerLocation = "", string printerName = "", string fileName = "", string fileType = "")
        {
            // Nothing is recorded unless a system configuration exists and the audit log is
            // enabled for this activity type.
            var systemConfiguration = Proxy != null && Proxy.EntityManager != null ? Proxy.EntityManager.SystemConfiguration : null;
            if (systemConfiguration == null || !systemConfiguration.IsEnabledAuditLog(activityType))
                return;

            // A live snapshot is stamped with the current time. A playback snapshot uses the video
            // position converted to local time, and it is turned back to UTC when the parameter is
            // built.
            var timestamp = DateTime.Now;
            if (VideoMode == VideoMode.Playback)
                timestamp = VideoTime.ToLocalTime();

            // The timestamp carries the camera's time zone id. The local machine's zone is used
            // only when the camera cannot be resolved.
            var timeZone = TimeZoneInfo.Local.Id;
            var camera = Proxy.EntityManager.GetEntity<IBOCamera>(Camera);
            if (camera != null)
                timeZone = camera.TimeZone.Id;

            IDescriptionHelper auditTrailDescriptionResult = null;
            // Only FileSaved and FilePrinted build a description, from the file name and type or
            // the printer location and name. Any other activity type leaves the description null,
            // and no action is sent.
            if (activityType == ActivityType.FileSaved)
            {
                auditTrailDescriptionResult = Proxy.EventManager != null
                    ? Proxy.EventManager.BuildDescriptionHelper(
                        new List<Parameter>
                    {
                        new Parameter(timestamp.ToUniversalTime(), false, timeZone),
                        new Parameter(fileName, true),
                        new Parameter(fileType, true)
                    }, 7298)
                    : null;
            }
            if (activityType == ActivityType.FilePrinted)
            {
                auditTrailDescriptionResult = Proxy.EventManager != null
                    ? Proxy.EventManager.BuildDescriptionHelper(
                        new List<Parameter>
                    {
                        new Parameter(timestamp.ToUniversalTime(), false, timeZone),
                        new Parameter(printerLocation, true),
                        new Parameter(printerName, true)
                    }, 7299)
                    : null;
            }
            // The insert-activity-trail action is sent only when both the description and the
            // trail info could be built.
            if (auditTrailDescriptionResult != null)
            {
                var activityTrailInfo = ActionsHelper.BuildActivityTrailInfo(Proxy, activityType, Camera, auditTrailDescriptionResult);
                if (activityTrailInfo != null)
                {
                    var action = ActionsHelper.CreateActionInsertActivityTrails(Proxy, activityTrailInfo);
                    Proxy.EventManager.SendAction(action);
                }
            }
        }

        /// <summary>
        /// Without a Proxy both flags are false. With an empty EntityGuid both are true. Otherwise
        /// each flag comes from its own privilege check for the current user on EntityGuid.
        /// </summary>
        private void EvaluateCanShowStreamInfo()
        {
            if (Proxy != null)
            {
                if (EntityGuid != Guid.Empty)
                {
                    CanShowStreamStatistics = Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ViewStreamStatistics, Proxy.CurrentUserGuid, EntityGuid);
                    CanShowStreamStatus = Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ViewStreamStatus, Proxy.CurrentUserGuid, EntityGuid);
                }
                else
                {
                    CanShowStreamStatistics = true;
                    CanShowStreamStatus = true;
                }
            }
            else
            {
                CanShowStreamStatistics = false;
                CanShowStreamStatus = false;
            }
        }

        /// <summary>
        /// One content is built per camera of each Door or HID access point found under the entity,
        /// searching recursively. Each content is initialized against the workspace before it is
        /// added.
        /// </summary>
        private static IList<IContent> GetVideoContents(IWorkspace workspace, IBOSupportCameras boEntity, VideoMode videoMode, DateTime videoTime)
        {
            var videoContents = new List<IContent>();

            var entityList = boEntity.GetChildren(EntityType.AccessPoint, true).ToList();
            // The access points are queued into one EntityQuery and run together, so that the
            // GetEntity calls that follow can resolve each one.
            var names = new EntityGuidQuery();
            foreach (var accessPoint in entityList)
            {
                names.AddQuery(accessPoint, EntityType.AccessPoint, ValidFlags.All);
            }
            workspace.Proxy.EntityManager.EntityQuery(names);
            foreach (var accessPoint in entityList)
            {
                var boAccessPoint = workspace.Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint);
                if (boAccessPoint.AccessPointType == AccessPointType.Door || boAccessPoint.AccessPointType == AccessPointType.HID)
                {
                    foreach (var camera in boAccessPoint.Cameras)
                    {
                        var content = new AccessPointGroupVideoContent(boEntity.EntityGuid, accessPoint, camera, videoMode, videoTime);
                        content.Initialize(workspace);
                        videoContents.Add(content);
                    }
                }
            }

            // When no door or HID camera produced a content, the method falls back to one content
            // per camera attached directly to the entity, with no access point id.
            if (videoContents.Count == 0)
            {
                foreach (var camera in boEntity.Cameras)
                {
                    var content = new AccessPointGroupVideoContent(boEntity.EntityGuid, camera, videoMode, videoTime);
                    content.Initialize(workspace);
                    videoContents.Add(content);
                }
            }

            return videoContents;
        }

        /// <summary>
        /// This is the static dependency-property callback that forwards to the instance coercion.
        /// The base value is returned untouched when the object is not a VideoContent or the value
        /// is not a bool.
        /// </summary>
        private static object OnPropertyCanAddBookmarkCoerceValue(DependencyObject d, object baseValue)
        {
            var content = d as VideoContent;
            if (content != null && baseValue is bool)
                return content.OnCanAddBookmarkCoerceValue((bool)baseValue);

            return baseValue;
        }

        /// <summary>
        /// This is the static callback for the snapshot-rights property, and it uses the same
        /// forwarding and pass-through rules as the bookmark callback.
        /// </summary>
        private static object OnPropertyCanSaveAndPrintSnapshotsCoerceValue(DependencyObject d, object baseValue)
        {
            var content = d as VideoContent;
            if (content != null && baseValue is bool)
                return content.OnCanSaveAndPrintSnapshotsCoerceValue((bool)baseValue);

            return baseValue;
        }

        /// <summary>
        /// This is the static callback for VideoMode; a value that is not a VideoMode, or an object
        /// that is not a VideoContent, passes through unchanged.
        /// </summary>
        private static object OnPropertyVideoModeCoerceValue(DependencyObject d, object baseValue)
        {
            var content = d as VideoContent;
            if (content != null && baseValue is VideoMode)
                return content.OnVideoModeCoerceValue((VideoMode)baseValue);

            return baseValue;
        }

        /// <summary>
        /// Each backslash, slash, colon, asterisk, question mark, double quote, single quote, angle
        /// bracket or pipe is replaced. For example, "Cam:1/2" with "_" becomes "Cam_1_2".
        /// </summary>
        private static string RemoveUnsupportedChar(string filename, string replacement)
        {
            return Regex.Replace(filename, @"[\\\/:\*\?""'<>|]", replacement);
        }

        /// <summary>
        /// The height keeps the stream's aspect ratio using integer math, multiplying before
        /// dividing. For example, a 1920x1080 stream with desired width 160 gives 160*1080/1920 =
        /// 90. The method returns 0 without a viewer or when the stream width is not positive.
        /// </summary>
        private int GetThumbnailHeight(int desiredWidth)
        {
            if (VideoViewer != null)
            {
                var tempVideoSize = VideoViewer.StreamDimension;

                return tempVideoSize.Width <= 0 ? 0 : desiredWidth * (int)tempVideoSize.Height / (int)tempVideoSize.Width;
            }

            return 0;
        }

        /// <summary>
        /// The metadata is written onto the source image itself before it is encoded. The image is
        /// then saved as BMP into a memory stream that becomes the BitmapImage source. A null image
        /// gives null.
        /// </summary>
        private static BitmapSource ConvertToBitmapSource(Image image, Dictionary<MetaProperty, string> metadata = null)
        {
            if (image != null)
            {
                if (metadata != null)
                {
                    foreach (var meta in metadata)
                    {
                        image.SetMetaValue(meta.Key, meta.Value);
                    }
                }

                var bitmapImage = new BitmapImage();

                bitmapImage.BeginInit();
                var memoryStream = new MemoryStream();
                image.Save(memoryStream, ImageFormat.Bmp);
                // The stream is rewound to position 0 after saving, so the BitmapImage decodes
                // from the start of the BMP data.
                memoryStream.Seek(0, SeekOrigin.Begin);
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();

                return bitmapImage;
            }
            return null;
        }

        /// <summary>
        /// This only acts in playback. While paused it steps one frame. Otherwise it applies the
        /// next forward speed, and a Normal result means there is no speed change.
        /// </summary>
        private void ForwardInternal()
        {
            m_logger.TraceDebug("Forwarding internally");
            if (VideoMode == VideoMode.Playback)
            {
                if (IsPaused)
                    NextFrame();
                else
                {
                    var playbackSpeed = GetNextForwardSpeed(this);
                    if (playbackSpeed != PlaybackHelper.ePlaybackSpeed.Normal)
                        SetPlaybackSpeed((int)playbackSpeed);
                }
            }
        }

        /// <summary>
        /// The speed steps from slow-motion 4X to 2X, to 1X, and then to SlowMotionNormalForward.
        /// Any rewind switches to forward, and normal forward playback takes the next speed from
        /// PlaybackHelper. When slow motion is active but the speed matches none of the three,
        /// Normal is returned.
        /// </summary>
        private PlaybackHelper.ePlaybackSpeed GetNextForwardSpeed(VideoContent videoContent)
        {
            var proposedPlaybackSpeed = PlaybackHelper.ePlaybackSpeed.Normal;
            if (videoContent.IsSlowMotion)
            { // One of the slow motion speed is active
                if (videoContent.IsRewind)
                {// If slow-motion rewind active, next speed will be slow-motion 4X
                    proposedPlaybackSpeed = PlaybackHelper.ePlaybackSpeed.SlowMotion4XForward;
                }
                else if (videoContent.PlaybackSpeed == PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.SlowMotion4XForward))
                { // If slow-motion 4X active, next speed will be slow-motion 2X
                    proposedPlaybackSpeed = PlaybackHelper.ePlaybackSpeed.SlowMotion2XForward;
                }
                else if (videoContent.PlaybackSpeed == PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.SlowMotion2XForward))
                { // If slow-motion 2X active, next speed will be slow-motion 1X
                    proposedPlaybackSpeed = PlaybackHelper.ePlaybackSpeed.SlowMotion1XForward;
                }
                else if (videoContent.PlaybackSpeed == PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.SlowMotion1XForward))
                { // If slow-motion 1X is active, next speed will be normal speed
                    proposedPlaybackSpeed = PlaybackHelper.ePlaybackSpeed.SlowMotionNormalForward;
                }
            }
            else
            {// No slow motion speed is active
                if (videoContent.IsRewind)
                {// If rewind active, next speed will be normal
                    proposedPlaybackSpeed = PlaybackHelper.ePlaybackSpeed.Forward1X;
                }
                else
                {// If normal speed active, next speed will be the next speed in the available speed list
                    proposedPlaybackSpeed = PlaybackHelper.GetNextForwardSpeed(videoContent.PlaybackSpeed);
                }
            }
            return proposedPlaybackSpeed;
        }

        /// <summary>
        /// The extension and index always go together: 1 for bmp, 2 for the default or Jpeg, 3 for
        /// gif and 4 for png. Without Vault options, or with an unmatched format, the default
        /// extension and 2 are used.
        /// </summary>
        private void GetExtensionInfo(out string extension, out int index)
        {
            extension = DefaultExtension;
            index = 2;

            var vaultOptions = Workspace.Options["Vault"];
            if (vaultOptions != null)
            {
                var snapshotFormat = (SnapshotFormat)vaultOptions["SnapshotFormat"];
                switch (snapshotFormat)
                {
                    case SnapshotFormat.Bmp:
                        extension = ".bmp";
                        index = 1;
                        break;
                    case SnapshotFormat.Jpeg:
                        extension = DefaultExtension;
                        index = 2;
                        break;
                    case SnapshotFormat.Gif:
                        extension = ".gif";
                        index = 3;
                        break;
                    case SnapshotFormat.Png:
                        extension = ".png";
                        index = 4;
                        break;
                }
            }
        }

        /// <summary>
        /// The folder is the Vault SnapshotFolder when it is set and exists, otherwise the default
        /// vault path. A missing folder is created, and an IOException is ignored.
        /// </summary>
        private string GetFilename(string defaultFilename)
        {
            var path = VaultOptionsPage.DefaultVaultPath;
            var options = Workspace.Options["Vault"];
            if (options != null)
            {
                var snapshotFolder = (string)options["SnapshotFolder"];
                if (!string.IsNullOrEmpty(snapshotFolder) && Directory.Exists(snapshotFolder))
                    path = snapshotFolder;
            }
            var directoryInfo = new DirectoryInfo(path);
            if (!directoryInfo.Exists)
            {
                try
                {
                    directoryInfo.Create();
                }
                catch (IOException)
                {
                }
            }
            // An empty string is returned when the folder still does not exist after the create
            // attempt.
            var filePath = string.Empty;
            if (Directory.Exists(path))
            {
                string @extension;
                int index;
                GetExtensionInfo(out @extension, out index);
                var fileName = defaultFilename + @extension;
                filePath = Path.Combine(path, fileName);
                // When the plain name is taken, numbered names are tried in turn. For example,
                // "snap.png", then "snap (2).png", then "snap (3).png", until the first free one
                // is found.
                if (File.Exists(filePath))
                {
                    for (var i = 2; i <= int.MaxValue; i++)
                    {
                        fileName = $"{defaultFilename} ({i}){@extension}";
                        filePath = Path.Combine(path, fileName);
                        if (!File.Exists(filePath))
                            break;
                    }
                }
            }
            return filePath;
        }

        /// <summary>
        /// This returns the start of the first sequence, in list order, that begins strictly after
        /// time. DateTime.MinValue means there is no such sequence or the list is null.
        /// </summary>
        private DateTime GetNextSequenceStart(DateTime time)
        {
            if (PlaybackSequenceList != null)
            {
                foreach (var sequence in PlaybackSequenceList)
                {
                    if (sequence.StartTime > time)
                    {
                        return sequence.StartTime;
                    }
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// This scans from the end of the list for the first sequence that ended strictly before
        /// time. It returns DateTime.MinValue when none is found or the list is null.
        /// </summary>
        private DateTime GetPreviousSequenceEnd(DateTime time)
        {
            if (PlaybackSequenceList != null)
            {
                for (int i = PlaybackSequenceList.Count - 1; i >= 0; --i)
                {
                    if (PlaybackSequenceList[i].EndTime < time)
                    {
                        return PlaybackSequenceList[i].EndTime;
                    }
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// The image is scaled by the smaller of the two ratios so it fits, and it is centred on
        /// the other axis. For example, an 800x600 area and a 400x400 image give ratios 2 and 1.5.
        /// The image becomes 600x600 at x = (800-600)/2 = 100 and y = 0.
        /// </summary>
        private Rect GetPrintRect(Size printArea, Size imageSize)
        {
            var ratioX = printArea.Width / imageSize.Width;
            var ratioY = printArea.Height / imageSize.Height;
            var ratio = Math.Min(ratioX, ratioY);

            double x, y;

            if (ratioX == ratio)
            {
                x = 0;
                y = (printArea.Height - (imageSize.Height * ratio)) / 2;
            }
            else
            {
                x = (printArea.Width - (imageSize.Width * ratio)) / 2;
                y = 0;
            }

            double width = imageSize.Width * ratio;
            double height = imageSize.Height * ratio;

            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// Both flags stay false when the content is not connected or there is no Vault options
        /// page.
        /// </summary>
        private void GetVaultSettings(out bool writeDataOnSnapshots, out bool writeAdditionalDataOnSnapshots)
        {
            writeDataOnSnapshots = false;
            writeAdditionalDataOnSnapshots = false;

            if (IsConnected)
            {
                var options = Workspace.Options["Vault"];
                if (options != null)
                {
                    writeDataOnSnapshots = (bool)options["DataOnSnapshots"];
                    writeAdditionalDataOnSnapshots = (bool)options["AdditionalDataOnSnapshots"];
                }
            }
        }

        /// <summary>
        /// A null Workspace or a false proposal gives false. A local video file with no camera is
        /// always allowed. Otherwise the AddBookmark privilege on the camera decides.
        /// </summary>
        private bool OnCanAddBookmarkCoerceValue(bool proposedValue)
        {
            if (Workspace == null)
                return false;

            if (proposedValue)
            {
                if (Camera == Guid.Empty && this is VideoFileContent)
                {//Special case for local video files
                    return true;
                }
                return Workspace.Privileges.HasPrivilege(Camera, Privilege.AddBookmark);
            }
            return false;
        }

        private bool OnCanSaveAndPrintSnapshotsCoerceValue(bool proposedValue)
        {
            if (Workspace == null)
                return false;

            // Snapshots are allowed only when both the proposed value is true and the user holds
            // SaveAndPrintSnapshots on the camera.
            return proposedValue && Workspace.Privileges.HasPrivilege(Camera, Privilege.SaveAndPrintSnapshots);
        }

        private void ProtectVideoFile()
        {
            m_logger.TraceDebug("Protecting video file");
            // The protected range runs from one minute before the current video time to four
            // minutes after it, with an empty string as the final argument.
            var protectInfo = new ProtectVideoInfo(VideoTime.AddMinutes(-1.0), VideoTime.AddMinutes(4.0), Camera, string.Empty);
            var list = new List<ProtectVideoInfo> { protectInfo };
            using (var dialog = new ProtectVideoDialog(list))
            {
                // The dialog allows future times only when the proposed stop time is later than
                // the current UTC time. The dialog is initialized against the workspace, shown
                // modally and disposed when it closes.
                dialog.AllowsFutureTime = protectInfo.StopTime > DateTime.UtcNow;
                dialog.Initialize(Workspace);
                dialog.ShowDialog();
            }
        }
    }
}

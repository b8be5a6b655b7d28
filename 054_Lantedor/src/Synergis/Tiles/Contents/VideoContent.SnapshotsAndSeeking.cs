/*
 * Covers a video tile's snapshots, seeking and playback controls, and most calls are forwarded to
 * VideoViewer, which may be null and is checked before use. The GetSnapshot overloads capture a
 * frame from the viewer and convert it to a BitmapSource. PrintSnapshot and SaveSnapshot use that
 * frame, record an activity trail entry, and SaveSnapshot can then embed audit metadata by calling
 * GetAuditMetadata and AddMetadata, which rewrites the saved file. ForceSeek widens the timeline
 * range before calling Seek. Seek either switches to live or seeks the viewer, and, like Pause,
 * Resume and the frame steps, raises CommandExecuted scoped to the selected and linked tiles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Reporting;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Interfaces.VideoProcessing;
using Lantedor.Epsilon.Interfaces.VideoProcessing.Recordings;
using Lantedor.Epsilon.ModuleVideo.Controls;
using Lantedor.ServiceModel;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using Lantedor.Sentinel.Common.XmlBusinessObjects.VideoProcessing;
using Lantedor.Sentinel.Resources;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Define;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Datatypes;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Filtering;
using Lantedor.Synergis.Common.Interfaces.Remoting;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Reporting.Mapping;
using Lantedor.Synergis.Common.Interfaces.Reporting.Video;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.TypedActions;
using Lantedor.Synergis.Common.Interfaces.VideoTimeline;
using Lantedor.Synergis.Common.Tools;
using Lantedor.Synergis.Model.User;
using Lantedor.Synergis.Reporting.Mapping.Contents;
using Lantedor.Synergis.Reporting.Video.Contents;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Filtering;
using Lantedor.Synergis.Windows.Data.Remoting;
using Lantedor.Synergis.Windows.Data.VideoTimeline;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.DataModel.Camera.Ptz;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Interfaces;
using Lantedor.Workspace.Interfaces.Monitors.Notifications;
using Microsoft.Win32;
using Btab = Lantedor.Sentinel.Resources.TLanguage;
using Size = System.Windows.Size;
using Image = System.Drawing.Image;

namespace Lantedor.Synergis.Tiles.Contents
{
    public partial class VideoContent : EntityContent, IVideoContent, ICommandThunk, IPlaybackContent, IAudioContent, IDegradableContent
    {
        /// <summary>
        /// Builds the drill-down list for this tile. It returns an empty list, never null, when
        /// there is no report service, the camera entity can't be resolved, the camera isn't
        /// native, or the user lacks the privilege for the ProtectedVideo report.
        /// </summary>
        public override List<DrillDownDescriptor> ExtractDrillDowns()
        {
            var drillDowns = new List<DrillDownDescriptor>();
            var reportService = Workspace.Services.Get<IReportService>();

            if (reportService != null)
            {
                // Proxy and its EntityManager are each checked, so a tile without a proxy yields a
                // null entity and falls through to the empty list.
                var entity = (Proxy != null && Proxy.EntityManager != null) ? Proxy.EntityManager.GetEntity<IBOCamera>(Camera) : null;
                if (entity != null && entity.IsNative && reportService.HasPrivilege(ReportGuids.ProtectedVideo))
                {
                    var ddd = reportService.CreateReportDrillDownDescriptor(ReportGuids.ProtectedVideo, Camera);
                    // The report service may return no descriptor, so only a non-null one is
                    // added.
                    if (ddd != null) drillDowns.Add(ddd);
                }
            }

            return drillDowns;
        }

        /// <summary>
        /// Remote entry point that always uses a five-minute window on each side. Its GUID is the
        /// same one that Seek puts on its CommandExecuted event.
        /// </summary>
        [RemoteCommand("{AFD3ADF3-A4BA-42A8-BDE2-47C4B5BEE7D3}")]
        public void ForceSeek(DateTime dt)
        {
            ForceSeek(dt, TimeSpan.FromMinutes(5));
        }

        /// <summary>
        /// Centres the timeline range on dt. With dt at 12:00 and an offset of five minutes,
        /// BeginTime becomes 11:55 and EndTime 12:05. The range change is published before Seek
        /// moves the position.
        /// </summary>
        public void ForceSeek(DateTime dt, TimeSpan offset)
        {
            // The IsDebugEnabled check avoids building the argument array and formatting dt when
            // debug logging is off.
            if (m_logger.IsDebugEnabled)
                m_logger.TraceDebug("Forcing seek at {0} with offset", new object[2] { dt.ToLogTime(), offset });

            BeginTime = dt - offset;
            EndTime = dt + offset;
            NotifyTimelineRangeChanged();

            Seek(dt);
        }

        /// <summary>
        /// Returns null when there is no viewer or the viewer can't take snapshots. The caption
        /// starts as Title when writeInfo is set, otherwise as empty. With writeAdditionalInfo and
        /// a logged-on proxy, the current user's name from ExportHelper.GetUserName is appended.
        /// For example, Title "Lobby" gives "Lobby", a newline, then the user name.
        /// </summary>
        public virtual BitmapSource GetSnapshot(bool writeInfo, bool writeAdditionalInfo)
        {
            m_logger.TraceDebug("Getting snapshot ({0})", writeInfo ? "write info" : "don't write info");
            var tmpInfo = writeInfo ? Title : string.Empty;
            if (VideoViewer != null && VideoViewer.SupportsSnapshots)
            {
                if (writeAdditionalInfo && Proxy != null && Proxy.IsLoggedOn)
                {
                    IBOUser user = Proxy.EntityManager.GetEntity<IBOUser>(Proxy.CurrentUserGuid);
                    if (user != null)
                    {
                        // A newline is only added when text already exists, so a caption made of
                        // the user name alone doesn't start with a blank line.
                        if (!string.IsNullOrWhiteSpace(tmpInfo)) tmpInfo += Environment.NewLine;
                        tmpInfo += Lantedor.Media.Export.ExportHelper.GetUserName(user);
                    }
                }

                // The viewer draws the caption; the result goes through ConvertToBitmapSource with
                // a null second argument.
                return ConvertToBitmapSource(VideoViewer.GetSnapshot(writeInfo, tmpInfo), null);
            }
            return null;
        }

        /// <summary>
        /// Only the width of size is used, defaulting to MaxThumbnailWidth when size is null. The
        /// height comes from GetThumbnailHeight for that width, so the aspect is decided there.
        /// </summary>
        public BitmapSource GetSnapshot(Size? size)
        {
            m_logger.TraceDebug("Getting snapshot with size {0}", size);
            int thumbnailWidth = MaxThumbnailWidth;

            if (size != null)
                thumbnailWidth = (int)size.Value.Width;

            Image img = null;

            if (VideoViewer != null)
            {
                Size thumbnailSize = new Size(thumbnailWidth, GetThumbnailHeight(thumbnailWidth));
                // Both dimensions are truncated to whole pixels. A width of 0.5 becomes 0.
                var thumbnailWidthPixels = (int)thumbnailSize.Width;
                var thumbnailHeightPixels = (int)thumbnailSize.Height;

                // A zero or negative dimension skips the viewer call, so img stays null and
                // ConvertToBitmapSource receives null.
                if (thumbnailWidthPixels > 0 && thumbnailHeightPixels > 0)
                {
                    img = VideoViewer.GetSnapshot(thumbnailWidthPixels, thumbnailHeightPixels);
                }
            }

            return ConvertToBitmapSource(img, null);
        }

        /// <summary>
        /// Reads the vault settings and forwards them: the date/time flag becomes writeInfo and the
        /// audit-metadata flag becomes writeAdditionalInfo. PrintSnapshot and SaveSnapshot both
        /// take their frame through this overload.
        /// </summary>
        public BitmapSource GetSnapshot()
        {
            bool writeDateTime, writeAuditMetadata;
            GetVaultSettings(out writeDateTime, out writeAuditMetadata);
            return GetSnapshot(writeDateTime, writeAuditMetadata);
        }

        /// <summary>
        /// Starts an asynchronous fetch of the cached time ranges. With no viewer, it returns an
        /// already completed AsyncResult whose result is null, so callers still follow the
        /// Begin/End pattern.
        /// </summary>
        public IAsyncResult BeginGetVideoCache(AsyncCallback callback, object state)
        {
            m_logger.TraceDebug("Begin getting video cache");
            if (VideoViewer == null)
            {
                var tmp = new AsyncResult<List<IDateTimeRange>>(callback, state);
                tmp.Complete(null);
                return tmp;
            }

            return VideoViewer.BeginGetVideoCache(callback, state);
        }

        /// <summary>
        /// Must receive the IAsyncResult from BeginGetVideoCache. When there is no viewer, it casts
        /// that result back to the AsyncResult type created there and returns its null result.
        /// </summary>
        public List<IDateTimeRange> EndGetVideoCache(IAsyncResult asyncResult)
        {
            m_logger.TraceDebug("End getting video cache");
            if (VideoViewer == null)
            {
                return ((AsyncResult<List<IDateTimeRange>>)asyncResult).EndInvoke();
            }

            return VideoViewer.EndGetVideoCache(asyncResult);
        }

        /// <summary>
        /// Scans m_sequenceList linearly with both bounds inclusive. With a range of 10:00–10:05, a
        /// time of 10:05 returns true. A null or empty list returns false.
        /// </summary>
        public bool HasVideo(DateTime time)
        {
            if (m_sequenceList != null)
            {
                foreach (var timeRange in m_sequenceList)
                {
                    if (time >= timeRange.StartTime && time <= timeRange.EndTime)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only raises SeekNextEvent; its handlers perform the seek. Nothing is sent to the viewer
        /// and no CommandExecuted is raised.
        /// </summary>
        public void NextEvent()
        {
            m_logger.TraceDebug("Seeking to next event");
            if (SeekNextEvent != null)
                SeekNextEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Steps one frame forward. CommandExecuted is raised even when the viewer is null, so
        /// linked tiles receive the step regardless of this tile's viewer.
        /// </summary>
        [RemoteCommand("{026E8B5B-F348-44EA-B046-AAFF13EC81A7}")]
        public void NextFrame()
        {
            m_logger.TraceDebug("Seeking to next frame");
            if (VideoViewer != null)
            {
                VideoViewer.PlayNextFrame();
            }

            OnCommandExecuted(this,
                new CommandExecutedEventArgs(this, new Guid("{026E8B5B-F348-44EA-B046-AAFF13EC81A7}"), null, RemotingScope.SelectedTile | RemotingScope.Linked));
        }

        /// <summary>
        /// Raises TimelineRangeChanged without arguments; listeners read BeginTime and EndTime
        /// themselves.
        /// </summary>
        public void NotifyTimelineRangeChanged()
        {
            m_logger.TraceDebug("Notifying timeline range changed");
            if (TimelineRangeChanged != null)
            {
                TimelineRangeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Toggles playback based on this tile's own state. With no signal, the speed is set to
        /// 11.0 and a paused tile resumes. Otherwise the checks run in order: a paused tile
        /// resumes, ended file content restarts, fast forward or rewind is reset to speed 11.0
        /// without pausing, and anything else pauses. For example, a tile in fast forward keeps
        /// playing after a toggle.
        /// </summary>
        public void PlayPause()
        {
            m_logger.TraceDebug("Playing/pausing");
            var videoFileContent = this as IVideoFileContent;
            if (State == VideoState.NoSignal)
            {
                SetPlaybackSpeed(11.0);
                if (IsPaused)
                {
                    Resume();
                }
            }
            else
            {
                if (IsPaused)
                    Resume();
                else if ((State == VideoState.End) && (videoFileContent != null))
                    Restart();
                else if (IsFastForward || IsFastRewind)
                {
                    SetPlaybackSpeed(11.0);
                }
                else
                    Pause();
            }
        }

        /// <summary>
        /// Toggles this tile to follow the state of another tile, videoContent. If that tile is
        /// paused, ended as a file, has no signal, or is fast forwarding or rewinding, this tile
        /// takes the play path; otherwise it pauses. A null reference falls back to PlayPause().
        /// </summary>
        public void PlayPause(VideoContent videoContent)
        {
            if (videoContent == null)
            {
                PlayPause();
                return;
            }
            if (videoContent.IsPaused || (videoContent.State == VideoState.End && videoContent is IVideoFileContent) || (videoContent.State == VideoState.NoSignal || videoContent.IsFastForward || videoContent.IsFastRewind))
            {
                // A paused tile with no signal skips this branch, so the third branch can set the
                // speed before resuming it.
                if (IsPaused && State != VideoState.NoSignal)
                    Resume();
                else if (State == VideoState.End && this is IVideoFileContent)
                    Restart();
                else if (State == VideoState.NoSignal || videoContent.IsFastForward || videoContent.IsFastRewind)
                {
                    SetPlaybackSpeed(11.0);
                    if (IsPaused)
                    {
                        Resume();
                    }
                }
            }
            else
            {
                // An already paused tile returns here, so Pause isn't called again and no second
                // CommandExecuted is raised.
                if (IsPaused)
                    return;
                Pause();
            }
        }

        /// <summary>
        /// A tile in a sequential playback restarts all sequences through
        /// SequentialPlaybackContent. A single video file seeks to its file start time. Any other
        /// content does nothing.
        /// </summary>
        private void Restart()
        {
            if (SequentialPlaybackContent != null && IsPartOfASequentialPlayback)
            {
                SequentialPlaybackContent.RestartSequences();
            }
            else
            {
                var content = this as IVideoFileContent;
                if (content != null)
                    Seek(content.VideoFile.StartTime);
            }
        }

        /// <summary>
        /// Returns early, without calling the viewer or raising CommandExecuted, when playback
        /// isn't available. Resume has no such check.
        /// </summary>
        [RemoteCommand("{7A59F742-E921-4C54-8711-3CEFF46813D2}")]
        public virtual void Pause()
        {
            m_logger.TraceDebug("Pausing");
            if (!IsPlaybackAvailable)
                return;

            if (VideoViewer != null)
            {
                VideoViewer.Pause();
            }
            OnCommandExecuted(this,
                new CommandExecutedEventArgs(this, new Guid("{7A59F742-E921-4C54-8711-3CEFF46813D2}"), null, RemotingScope.SelectedTile | RemotingScope.Linked));
        }

        /// <summary>
        /// Resumes the viewer when there is one and always raises CommandExecuted for the selected
        /// and linked tiles.
        /// </summary>
        [RemoteCommand("{49D6EB31-230A-4D36-B1CE-6AF7FE3506C9}")]
        public virtual void Resume()
        {
            m_logger.TraceDebug("Resuming");
            if (VideoViewer != null)
            {
                VideoViewer.Resume();
            }
            OnCommandExecuted(this,
                new CommandExecutedEventArgs(this, new Guid("{49D6EB31-230A-4D36-B1CE-6AF7FE3506C9}"), null, RemotingScope.SelectedTile | RemotingScope.Linked));
        }

        /// <summary>
        /// Extends the base prefetch queries with one for the camera, asking for its node link,
        /// operation mode, server link, geolocation and entity data.
        /// </summary>
        public override ICollection<PrefetchQueryData> Prefetch()
        {
            var prefetchQueryDataCollection = base.Prefetch();
            prefetchQueryDataCollection.Add(new PrefetchQueryData(Camera, ValidFlags.NodeLink
                                                                          | ValidFlags.OperationMode
                                                                          | ValidFlags.SentinelServerLink
                                                                          | ValidFlags.GeoLocation
                                                                          | ValidFlags.Entity));
            return prefetchQueryDataCollection;
        }

        /// <summary>
        /// Only raises SeekPreviousEvent; its handlers do the seeking.
        /// </summary>
        public void PreviousEvent()
        {
            m_logger.TraceDebug("Seeking to previous event");
            if (SeekPreviousEvent != null)
                SeekPreviousEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Steps one frame back. Like NextFrame, it raises CommandExecuted even without a viewer.
        /// </summary>
        [RemoteCommand("{9514AF12-4530-4EE0-8C0C-096B43C09A8D}")]
        public void PreviousFrame()
        {
            m_logger.TraceDebug("Seeking to previous frame");
            if (VideoViewer != null)
            {
                VideoViewer.PlayPreviousFrame();
            }

            OnCommandExecuted(this,
                new CommandExecutedEventArgs(this, new Guid("{9514AF12-4530-4EE0-8C0C-096B43C09A8D}"), null, RemotingScope.SelectedTile | RemotingScope.Linked));
        }

        /// <summary>
        /// Shows a warning and no print dialog when no snapshot is available. After the user
        /// confirms the dialog, the bitmap is placed in the page's imageable area through
        /// GetPrintRect; Size.Empty is passed when the printer reports no imageable area. Any
        /// SystemException is shown to the user instead of propagating.
        /// </summary>
        public void PrintSnapshot()
        {
            m_logger.TraceDebug("Printing snapshot");
            var bitmap = GetSnapshot();
            if (bitmap == null)
            {
                WorkspaceMessageBox.Show(Btab.GetString(222),
                    Btab.GetString(3413), Btab.GetString(25), EmoMessageBoxImage.Warning);
                return;
            }

            try
            {
                PrintDialog printDialog = new PrintDialog();
                if (printDialog.ShowDialog().GetValueOrDefault())
                {
                    DrawingVisual drawingVisual = new DrawingVisual();
                    DrawingContext drawingContext = drawingVisual.RenderOpen();

                    Size area = Size.Empty;
                    var printCapabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);
                    if (printCapabilities.PageImageableArea != null)
                    {
                        area = new Size(printCapabilities.PageImageableArea.ExtentWidth, printCapabilities.PageImageableArea.ExtentHeight);
                    }

                    drawingContext.DrawImage(bitmap, GetPrintRect(area, new Size(bitmap.PixelWidth, bitmap.PixelHeight)));

                    // Closing the DrawingContext commits the drawing into the visual, so it must
                    // happen before PrintVisual.
                    drawingContext.Close();
                    printDialog.PrintVisual(drawingVisual, "Snapshot");

                    // The activity trail is written only after PrintVisual returns, and records
                    // the print queue's location and name.
                    AddSnapshotActivityTrail(ActivityType.Printed, printDialog.PrintQueue.Location, printDialog.PrintQueue.Name, "", "");
                }
            }
            catch (SystemException ex)
            {
                EmoMessageBox.ShowException(ex);
            }
        }

        /// <summary>
        /// Passes the canvas to the viewer; does nothing when there is no viewer.
        /// </summary>
        public void RegisterAdditionnalRenderingSurface(Canvas renderingSurface)
        {
            m_logger.TraceDebug("Registering additionnal rendering surface");
            if (VideoViewer != null)
            {
                VideoViewer.RegisterAdditionnalRenderingSurface(renderingSurface);
            }
        }

        /// <summary>
        /// m_savedViewWindow holds fractions of the rendering size and is scaled back to pixels
        /// here. A saved (0.25, 0.25, 0.5, 0.5) at 800×600 becomes Rect(200, 150, 400, 300).
        /// Without a stored window or a positive rendering size, nothing changes and the saved
        /// values stay for a later call.
        /// </summary>
        public void RestoreViewWindow()
        {
            if (HasStoredViewWindow && !RenderingDimension.IsEmpty)
            {
                if (RenderingDimension.Height > 0 && RenderingDimension.Width > 0)
                {
                    if (m_savedViewWindow.HasValue)
                    {
                        // Rect.Empty holds infinite values, which scaling would carry into
                        // ViewWindow, so a zero rectangle is used instead.
                        if (m_savedViewWindow.Value.IsEmpty)
                        {
                            m_savedViewWindow = new Rect(0, 0, 0, 0);
                        }

                        ViewWindow = new Rect(m_savedViewWindow.Value.X * RenderingDimension.Width,
                                              m_savedViewWindow.Value.Y * RenderingDimension.Height,
                                              m_savedViewWindow.Value.Width * RenderingDimension.Width,
                                              m_savedViewWindow.Value.Height * RenderingDimension.Height);
                        // Clearing the saved window makes the restore happen once.
                        m_savedViewWindow = null;
                    }

                    if (m_savedDigitalPtzCoordinates != null)
                    {
                        DigitalPtzCoordinates = new DigitalPtzCoordinates(m_savedDigitalPtzCoordinates.Pan, m_savedDigitalPtzCoordinates.Tilt, m_savedDigitalPtzCoordinates.Zoom);
                        // Saved PTZ coordinates are likewise applied once and then dropped.
                        m_savedDigitalPtzCoordinates = null;
                    }

                    // Raised whenever the size checks pass, even if only one of the two saved
                    // values, or neither, was present.
                    ViewVindowRestored?.Invoke(this, new ViewWindowRestoredEventArgs(ViewWindow, DigitalPtzCoordinates));
                }
            }
        }

        /// <summary>
        /// Rewind goes through RewindInternal, while RewindVideoViewer below calls the viewer
        /// directly.
        /// </summary>
        public void Rewind()
        {
            m_logger.TraceDebug("Rewinding");
            RewindInternal();
        }

        public void RewindVideoViewer()
        {
            if (VideoViewer != null)
            {
                VideoViewer.Rewind();
            }
        }

        /// <summary>
        /// The time used in the file name is the current time in live mode and the video time
        /// converted to local time in playback. With a Title, the name is "camera (time zone)"
        /// built from cleaned strings; without one it stays empty.
        /// </summary>
        public void SaveSnapshot()
        {
            m_logger.TraceDebug("Saving snapshot");
            var localTimeZoneVideoTime = DateTime.Now;
            if (VideoMode == VideoMode.Playback)
            {
                localTimeZoneVideoTime = VideoTime.ToLocalTime();
            }

            string timeZone = TLanguage.GetTimeZoneAbbreviation(TimeZoneInfo.Local, localTimeZoneVideoTime);

            string cleanFileName = string.Empty;
            if (!string.IsNullOrEmpty(Title))
            {
                string cameraName = RemoveUnsupportedChar(Title, "");
                // Title is cleaned with an empty replacement, while the time string uses "_" as
                // RemoveUnsupportedChar's second argument.
                string cleanTime = RemoveUnsupportedChar(localTimeZoneVideoTime.ToString(), "_");
                cleanFileName = $"{cameraName} ({cleanTime} {timeZone})";
            }

            // When GetFilename returns a name, no dialog is shown.
            var fileName = GetFilename(cleanFileName);
            // The frame is captured before any save dialog opens, so it is the frame at the time
            // of the command.
            var bitmap = GetSnapshot();
            if (bitmap == null)
            {
                WorkspaceMessageBox.Show(Btab.GetString(222),
                    Btab.GetString(3413), Btab.GetString(25), EmoMessageBoxImage.Warning);
                return;
            }
            string ext;
            if (string.IsNullOrEmpty(fileName))
            {
                int filterIndex;
                // GetExtensionInfo supplies the dialog's default extension and selected filter;
                // cancelling the dialog returns without writing anything.
                GetExtensionInfo(out ext, out filterIndex);

                var saveFileDialog = new SaveFileDialog
                {
                    FileName = cleanFileName,
                    DefaultExt = ext,
                    Filter = TLanguage.GetString(3480),
                    FilterIndex = filterIndex
                };

                if (saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    fileName = saveFileDialog.FileName;
                }
                else
                {
                    return;
                }
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    // File.Create overwrites an existing file of the same name.
                    using (var stream = File.Create(fileName))
                    {
                        ext = Path.GetExtension(fileName);

                        if (ext != null)
                        {
                            BitmapEncoder encoder;
                            // The encoder follows the lower-cased extension: DefaultExtension
                            // gives JPEG, .png gives PNG, .gif gives GIF, and any other extension
                            // gives BMP.
                            switch (ext.ToLower())
                            {
                                case DefaultExtension:
                                    encoder = new JpegBitmapEncoder();
                                    break;

                                case ".png":
                                    encoder = new PngBitmapEncoder();
                                    break;

                                case ".gif":
                                    encoder = new GifBitmapEncoder();
                                    break;

                                default:
                                    encoder = new BmpBitmapEncoder();
                                    break;
                            }

                            BitmapFrame frame = BitmapFrame.Create(bitmap);
                            encoder.Frames.Add(frame);
                            encoder.Save(stream);
                            // The stream is closed before FileInfo reads the length, so Length
                            // reflects the written data; the using block disposing it again is
                            // harmless.
                            stream.Close();

                            var fi = new FileInfo(fileName);

                            //If the snapshot data is empty, delete the file and return.
                            if (fi.Length == 0)
                            {
                                // A zero-byte result is deleted and reported with the same warning
                                // as a missing snapshot, with no trail entry or notification.
                                fi.Delete();
                                WorkspaceMessageBox.Show(Btab.GetString(222),
                                    Btab.GetString(3413), Btab.GetString(25), EmoMessageBoxImage.Warning);
                                return;
                            }

                            // The trail entry records the saved file's name and extension.
                            AddSnapshotActivityTrail(ActivityType.Snapshot, "", "", fi.Name, fi.Extension);

                            var slidingNotification = new SnapshotSlidingNotification();
                            slidingNotification.Initialize(fileName, Workspace);

                            // A sliding notification carrying the saved file path is sent through
                            // the notification service.
                            m_notificationService.Notify(slidingNotification);

                        }
                    }

                    //Add snapshot audit.
                    var user = Workspace.Proxy.EntityManager.GetEntity<IBOUser>(Proxy.CurrentUserGuid);
                    // Metadata is added only after the file stream is closed, because AddMetadata
                    // reopens and replaces the file. It is skipped for .bmp files, when the user
                    // entity has no XML data, or when the deserialised user doesn't include audit
                    // metadata.
                    if (!ext.Equals(".bmp") && user != null && !string.IsNullOrEmpty(user.XmlData))
                    {
                        var sentinelUser = User.Deserialize(user.XmlData);
                        if (sentinelUser != null && sentinelUser.IncludeAuditMetadata)
                        {
                            // The video time is passed in UTC; GetAuditMetadata converts it for
                            // the sequence start time.
                            AddMetadata(fileName, GetAuditMetadata(VideoTime.ToUniversalTime()));
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // Only access-denied errors are caught here; other I/O exceptions propagate to
                    // the caller.
                    WorkspaceMessageBox.Show(Btab.GetString(222),
                            Btab.GetString(5245), Btab.GetString(25), EmoMessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Null data is a no-op, which covers GetAuditMetadata returning null. Any exception is
        /// logged and not rethrown, so a failure leaves the file without metadata.
        /// </summary>
        public static void AddMetadata(string filename, G64xAuditMetadata data)
        {
            if (data == null)
                return;

            try
            {
                using (MemoryStream tmpStream = new MemoryStream())
                {
                    using (Stream fileStream = File.Open(filename, FileMode.Open, FileAccess.ReadWrite))
                    {
                        // The whole file is copied into memory and its stream closed before the
                        // Bitmap is built, so the Bitmap reads from the MemoryStream rather than
                        // the file that is later deleted.
                        byte[] srcImageByte = new byte[fileStream.Length];
                        fileStream.Read(srcImageByte, 0, srcImageByte.Length);
                        tmpStream.Write(srcImageByte, 0, srcImageByte.Length);
                    }

                    using (var tmpBitmap = new Bitmap(tmpStream))
                    {
                        // First() requires at least one sequence; GetAuditMetadata always builds
                        // exactly one.
                        tmpBitmap.SetMetaValue(MetaProperty.Model, data.Sequences.First().CameraName);
                        tmpBitmap.SetMetaValue(MetaProperty.DateTime, data.ExportTime);
                        tmpBitmap.SetMetaValue(MetaProperty.DateTimeOriginal, data.ExportTime);
                        tmpBitmap.SetMetaValue(MetaProperty.Software, data.WorkstationName);
                        tmpBitmap.SetMetaValue(MetaProperty.Artist, data.OperatorName);
                        // The serialised metadata is stored in UserComment, beside the camera
                        // name, export time, workstation and operator set in separate properties.
                        tmpBitmap.SetMetaValue(MetaProperty.UserComment, data.Serialize());

                        Coordinate coord = data.Sequences.First().CameraLocation;
                        // GPS tags are written only when the first sequence has a location other
                        // than Coordinate.Empty.
                        if (coord != Coordinate.Empty)
                        {
                            string exifLatitude = ExifHelper.ConvertToExifGpsCoords(coord.Latitude);
                            // The reference letter comes from the sign: 45.5 gives N and -33.9
                            // gives S; ExifHelper converts the value itself.
                            string exifLatRef = coord.Latitude > 0 ? "N" : "S";

                            string exifLongitude = ExifHelper.ConvertToExifGpsCoords(coord.Longitude);
                            string exifLongRef = coord.Longitude > 0 ? "E" : "W";

                            tmpBitmap.SetMetaValue(MetaProperty.GpsLatitude, exifLatitude);
                            tmpBitmap.SetMetaValue(MetaProperty.GpsLatitudeRef, exifLatRef);
                            tmpBitmap.SetMetaValue(MetaProperty.GpsLongitude, exifLongitude);
                            tmpBitmap.SetMetaValue(MetaProperty.GpsLongitudeRef, exifLongRef);
                        }

                        // GetTempFileName creates an empty temporary file, which FileMode.Create
                        // below overwrites.
                        string tmpPath = Path.GetTempFileName();
                        ImageFormat imageFormat = null;
                        // The match is exact on the extension string; an extension with no case
                        // leaves imageFormat null, and the file is left as saved.
                        switch (Path.GetExtension(filename))
                        {
                            case ".png":
                                imageFormat = ImageFormat.Png;
                                break;
                            case ".tiff":
                                imageFormat = ImageFormat.Tiff;
                                break;
                            case ".bmp":
                                imageFormat = ImageFormat.Bmp;
                                break;
                            case ".gif":
                                imageFormat = ImageFormat.Gif;
                                break;
                            case DefaultExtension:
                                imageFormat = ImageFormat.Jpeg;
                                break;
                        }

                        if (imageFormat != null)
                        {
                            using (var outputStream = new MemoryStream())
                            {
                                using (var tmpFileStream = new FileStream(tmpPath, FileMode.Create, FileAccess.ReadWrite))
                                {
                                    // The bitmap is encoded to memory and then written to the temp
                                    // file, so the original stays in place until encoding has
                                    // succeeded.
                                    tmpBitmap.Save(outputStream, imageFormat);
                                    var tmpData = outputStream.ToArray();
                                    tmpFileStream.Write(tmpData, 0, tmpData.Length);
                                }
                            }
                            // File.Move fails when the destination exists, so the original is
                            // deleted before the temp file takes its name.
                            File.Delete(filename);
                            File.Move(tmpPath, filename);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.GetClassLogger(typeof(VideoContent)).TraceError(ex, "Failed to add metadata to image file");
            }
        }

        /// <summary>
        /// Returns null unless the current user's deserialised settings include audit metadata.
        /// Otherwise it builds metadata with the application name, the current local time in "G"
        /// format plus the zone abbreviation, the operator name, and one sequence named after the
        /// cleaned Title.
        /// </summary>
        private G64xAuditMetadata GetAuditMetadata(DateTime sequenceTime)
        {
            var includeAudit = false;
            IBOUser user = Proxy.EntityManager.GetEntity<IBOUser>(Proxy.CurrentUserGuid);

            if (user != null)
            {
                var sentinelUser = User.Deserialize(user.XmlData);
                if (sentinelUser != null)
                {
                    includeAudit = sentinelUser.IncludeAuditMetadata;
                }
            }

            if (includeAudit)
            {
                var time = DateTime.Now;
                G64xAuditMetadata metadata = new G64xAuditMetadata
                {
                    WorkstationName = Proxy.ApplicationName,
                    ExportTime = time.ToString("G") + " " + TLanguage.GetTimeZoneAbbreviation(TimeZoneInfo.Local, time),
                    OperatorName = Lantedor.Media.Export.ExportHelper.GetUserName(user),
                    MetadataType = MetadataType.StandardGeolocation
                };

                G64xSequence sequence = new G64xSequence { CameraName = RemoveUnsupportedChar(Title, "") };

                var tmpGuid = EntityGuid;
                // File content with an empty EntityGuid falls back to its Source, mapped through
                // CameraHelper.TransformEncoderGuid.
                if (tmpGuid == Guid.Empty && this as VideoFileContent != null && ((VideoFileContent)this).Source != Guid.Empty)
                {
                    tmpGuid = CameraHelper.TransformEncoderGuid(((VideoFileContent)this).Source);
                }

                var camera = Proxy.EntityManager.GetEntity<IBOCamera>(tmpGuid);
                // Location and start time are filled only when the camera entity resolves;
                // otherwise the sequence keeps just its name.
                if (camera != null)
                {
                    sequence.CameraLocation = new Coordinate(camera.Latitude, camera.Longitude);
                    // The start time conversion uses EntityGuid, while the camera lookup above may
                    // have used the fallback GUID.
                    sequence.StartTime = Lantedor.Media.Export.ExportHelper.ConvertTimeToLocal(Proxy, sequenceTime, EntityGuid);
                    sequence.EndTime = string.Empty;
                }

                metadata.Sequences = new List<G64xSequence> { sequence };
                return metadata;
            }

            return null;
        }

        /// <summary>
        /// Seeks on the specified date. If date is in the future, the tile goes to live mode.
        /// </summary>
        public void Seek(DateTime dt)
        {
            // The time is only formatted for the log when debug logging is enabled.
            if (m_logger.IsDebugEnabled)
                m_logger.TraceDebug("Seeking at {0}", dt.ToLogTime());

            // Is the seek asked in the future: then we can go back to live
            if (dt > DateTime.UtcNow)
            {
                // Without the AllowVideo privilege on the camera, a seek into the future changes
                // nothing. The check is skipped when Workspace or Proxy is null.
                if ((Workspace != null) && (Proxy != null) && !Workspace.Privileges.HasPrivilege(Camera, Privilege.AllowVideo))
                {
                    return;
                }

                VideoMode = VideoMode.Live;
                return;
            }

            // A seek into the past is dropped entirely when playback isn't available, with no
            // viewer call or event.
            if (!IsPlaybackAvailable)
                return;

            // Else seek on the past
            if (VideoViewer != null)
            {
                VideoViewer.Seek(dt);
            }

            // The event carries dt and the GUID of ForceSeek(DateTime)'s RemoteCommand attribute.
            OnCommandExecuted(this,
                new CommandExecutedEventArgs(this, new Guid("{AFD3ADF3-A4BA-42A8-BDE2-47C4B5BEE7D3}"),
                new object[] { dt }, RemotingScope.SelectedTile | RemotingScope.Linked));
        }

        /// <summary>
        /// Builds the surrogate used for drag and drop, filled by FillDragDropSerializationData.
        /// </summary>
        public override object SerializeDragDropSurrogate()
        {
            var surrogate = new VideoContentSerializationDragDropData();
            FillDragDropSerializationData(surrogate);
            return surrogate;
        }

        /// <summary>
        /// Builds the surrogate used for serialization, filled by FillSerializationData.
        /// </summary>
        public override object SerializeSurrogate()
        {
            var surrogate = new VideoContentSerializationData();
            FillSerializationData(surrogate);
            return surrogate;
        }
    }
}

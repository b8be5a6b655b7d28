using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Images;

using Lantedor.Epsilon.Common.Interfaces.Workspace;

using Lantedor.Sentinel.Common.Interfaces.Video;

using Lantedor.VideoSurveillance.Interfaces.Services;

using Lantedor.Utils;

namespace Lantedor.Epsilon.ModuleVideo.Components.ImageExtractors
{
    // ===================================================================================
    /// <summary>
    /// This class represents a camera image extractor
    /// </summary>
    public class VideoSnapshotPresenterCamera : VideoSnapshotPresenter
    {
        private IVideoViewer        m_videoViewer;
        private ComboEntityBrowser  m_videoSourceBrowser;

        /// <summary>
        /// Gets the workspace
        /// </summary>
        IWorkspace Workspace
        {
            get;
            set;
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public VideoSnapshotPresenterCamera(IWorkspace workspace)
        {
            // The workspace is stored even when null, so the preference and video-source methods
            // can test Workspace and do nothing without one.
            Workspace = workspace;
            if (workspace != null)
            {
                // The browser is built before preferences load, because loading selects the saved
                // camera in this browser.
                InitializeVideoSourceBrowser(workspace);
                LoadUserPreferences();
            }

            // Taking snapshots is advertised whatever the camera state; CanTakeSnapshot then
            // follows the live video through the VideoStarted and VideoStopped handlers.
            IsTakeSnapshotSupported = true;
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Called when this image extractor is discarded from its source browser
        /// </summary>
        public override void Dispose()
        {
            // The selection handler is detached before disposing, so a late SelectionChanged
            // cannot build a viewer on a presenter being torn down.
            if (m_videoSourceBrowser != null)
            {
                m_videoSourceBrowser.SelectionChanged -= OnVideoSourceBrowserSelectionChanged;
                m_videoSourceBrowser.Dispose();
                m_videoSourceBrowser = null;
            }

            if (m_videoViewer != null)
            {
                // Video is stopped before the events are detached. A stop raised during teardown
                // still reaches OnVideoStopped and clears CanTakeSnapshot.
                m_videoViewer.Stop();
                UnsubscribeVideo();
                m_videoViewer.Dispose();
                m_videoViewer = null;
            }

            // The workspace is cleared before the base dispose, so later preference calls return
            // at their null check.
            Workspace = null;

            base.Dispose();
        }

        public override void OnKeepSnapshot()
        {
            // The camera is remembered only when a snapshot is kept, not on each selection change.
            SaveUserPreferences();
            base.OnKeepSnapshot();
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Called when the snapshot should be taken (just before calling KeepSnapshot)
        /// </summary>
        public override void OnTakeSnapshot()
        {
            if (m_videoViewer != null)
            {
                // Only a System.Drawing.Bitmap is handled. Any other result, or null, leaves the
                // previous Snapshot and skips the base call.
                var snapshot = m_videoViewer.GetSnapshot() as System.Drawing.Bitmap;
                if (snapshot != null)
                {
                    // The GDI bitmap is converted to a WPF BitmapSource before the base class is
                    // told a snapshot exists.
                    Snapshot = snapshot.ToBitmapSource();
                    base.OnTakeSnapshot();
                }
            }
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Called when the video source changed
        /// </summary>
        private void OnVideoSourceBrowserSelectionChanged(object sender, EventArgs e)
        {
            if (m_videoSourceBrowser != null)
            {
                // Snapshots are disabled until the new viewer raises VideoStarted, so no frame
                // from the old camera can be captured.
                CanTakeSnapshot = false;

                // get selected camera
                Guid camera = m_videoSourceBrowser.SelectedEntity;

                // update video source
                UpdateVideoSource(camera);

                // reset snapshot
                OnDiscardSnapshot();
            }
        }

        /// <summary>
        /// Video started
        /// </summary>
        private void OnVideoStarted(object sender, EventArgs e)
        {
            CanTakeSnapshot = true;
        }

        /// <summary>
        /// Video stopped
        /// </summary>
        private void OnVideoStopped(object sender, EventArgs e)
        {
            CanTakeSnapshot = false;
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Initializes the combo entity browser used to select the camera
        /// </summary>
        private void InitializeVideoSourceBrowser(IWorkspace workspace)
        {
            // The 300-pixel minimum width is a layout choice for the camera picker.
            m_videoSourceBrowser = new ComboEntityBrowser() 
            { 
                MinWidth = 300, 
            };

            m_videoSourceBrowser.Initialize(workspace);
            // The view type is set and the handler attached before Refresh. Any selection the
            // refresh makes then goes through OnVideoSourceBrowserSelectionChanged.
            m_videoSourceBrowser.ViewType = typeof(EntityBrowserLogicalView);
            m_videoSourceBrowser.SelectionChanged += OnVideoSourceBrowserSelectionChanged;
            m_videoSourceBrowser.Refresh();

            // Exposing the browser through the base property is what lets it appear in the
            // presenter's UI.
            VideoSourceBrowser = m_videoSourceBrowser;
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Loads user preferences
        /// </summary>
        private void LoadUserPreferences()
        {            
            // check workspace connection
            if (Workspace == null ||
                !Workspace.Proxy.IsLoggedOn)
            {
                // Preferences live on the current user entity, so nothing is loaded when no
                // session is logged on.
                return;
            }

            // get, check current user
            var user = Workspace.Proxy.EntityManager.CurrentUser;
            if (user != null)
            {
                // Selecting the saved camera raises SelectionChanged, which starts the live video
                // for it. Refresh then updates the display.
                m_videoSourceBrowser.SelectEntity(user.LastSelectedCameraForSnapshot);
                m_videoSourceBrowser.Refresh();
            }
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Saves user preferences
        /// </summary>
        private void SaveUserPreferences()
        {
            // check workspace connection
            if (Workspace == null ||
                !Workspace.Proxy.IsLoggedOn)
            {
                return;
            }

            // get, check current user
            var user = Workspace.Proxy.EntityManager.CurrentUser;
            if (user != null)
            {
                // The camera of the running viewer is saved, not the browser selection. The two
                // differ when the selected entity is not a camera.
                user.LastSelectedCameraForSnapshot = m_videoViewer.Camera;
            }
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Subscribes to video events
        /// </summary>
        private void SubscribeVideo()
        {
            if (m_videoViewer != null)
            {
                m_videoViewer.VideoStarted += OnVideoStarted;
                m_videoViewer.VideoStopped += OnVideoStopped;
            }
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Unsubscribes to video events
        /// </summary>
        private void UnsubscribeVideo()
        {
            if (m_videoViewer != null)
            {
                m_videoViewer.VideoStarted -= OnVideoStarted;
                m_videoViewer.VideoStopped -= OnVideoStopped;
            }
        }

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Method called to update the camera source
        /// </summary>
        /// <param name="camera">the selected camera</param>
        private void UpdateVideoSource(Guid camera)
        {
            // default value
            bool success = false;

            // A new viewer is built only when the Guid resolves to a camera entity. For Guid.Empty
            // or a non-camera entity, the block is skipped.
            if (Workspace != null)
            {
                // get the selected camera
                var cameraEntity = 
                    Workspace.Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera>(camera);

                // make sure we have a camera
                if (cameraEntity != null)
                {
                    // close existing video viewer if any
                    if (m_videoViewer != null)
                    {
                        // The old viewer is stopped, detached and disposed before a new one
                        // replaces it, so two viewers never stream at once.
                        m_videoViewer.Stop();
                        UnsubscribeVideo();
                        m_videoViewer.Dispose();
                        m_videoViewer = null;
                    }

                    // initialize video source
                    VideoSource = null;

                    // get the video service
                    var videoService = Workspace.Services.Get<IVideoService>();
                    if (videoService != null)
                    {
                        // build a new video viewer
                        IVideoViewer videoViewer = videoService.BuildVideoViewer();
                        // The viewer must also be a FrameworkElement, because it is hosted as the
                        // content of a ContentControl.
                        if (videoViewer != null &&
                            (videoViewer as FrameworkElement) != null)
                        {
                            var border = videoViewer as FrameworkElement;

                            // initialize the new video viewer
                            (videoViewer as IWorkspaceExtension).Initialize(Workspace);
                            // The workspace is attached before the video is initialized, so the
                            // viewer has its services when it binds the camera.
                            videoViewer.InitializeVideo(cameraEntity);

                            // The field is set before SubscribeVideo, which only subscribes the
                            // viewer held in m_videoViewer.
                            m_videoViewer = videoViewer;
                            SubscribeVideo();

                            // make sure live is shown
                            videoViewer.SwitchToLive();

                            // instantiate a new content control
                            VideoSource = new ContentControl()
                            {
                                Content = border,
                            };

                            // success
                            success = true;
                        }
                    }
                }
            }

            // no video : reset last known camera
            if (!success && camera != Guid.Empty)
            {
                // When no new viewer was built for a non-empty selection, any remaining viewer is
                // stopped and released, and the displayed source is cleared, leaving nothing to capture.
                if (m_videoViewer != null)
                {
                    m_videoViewer.Stop();
                    UnsubscribeVideo();
                    m_videoViewer.Dispose();
                }
                m_videoViewer = null;
                VideoSource = null;
            }
        }
    }
}

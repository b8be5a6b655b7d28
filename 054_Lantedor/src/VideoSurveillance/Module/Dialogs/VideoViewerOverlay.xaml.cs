/*
 * Shows a live camera preview in a small overlay with close, pop-out and stream-info buttons.
 * Initialize must run first: it stores the workspace, prepares the viewer and listens for size
 * changes of the active monitor's window. Preview looks up a camera, detaches any earlier content,
 * wraps the camera in new video content placed in a tile content group, binds it to the viewer and
 * switches to live. When the stream reports its size or the window is resized, the viewer is sized
 * to keep the stream's aspect ratio, larger on wide windows. Dispose detaches handlers and
 * releases the viewer and popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.VideoSurveillance.Interfaces.Services;
using IWorkspace = Lantedor.Workspace.IWorkspace;
// What a tile shows, a content or a group of them (the base both share here).
using Content = Lantedor.Synergis.Common.Interfaces.Contents.IContent;

namespace Lantedor.VideoSurveillance.Module.Dialogs
{
    using System.Windows.Controls.Primitives;

    using Lantedor.VideoSurveillance.Interfaces.Controls;

    public partial class VideoViewerOverlay : UserControl, IEntityPreviewControl, IDisposable
    {
        #region Fields
        /// <summary>
        /// Created on the first stream-info click and reused for later clicks until Dispose.
        /// </summary>
        private Epsilon.ModuleVideo.Components.TileWidgets.StreamInfoPopup m_streamInfoPopup;
        /// <summary>
        /// The content being previewed; its StreamUsageChanged handler and viewer link are removed
        /// whenever it is replaced or disposed.
        /// </summary>
        private IVideoContent m_videoContent;

        #endregion

        #region Properties
        /// <summary>
        /// Lets XAML bindings follow the previewed content; null until a camera has been previewed.
        /// </summary>
        public static readonly DependencyProperty VideoContentProperty = DependencyProperty.Register(nameof(VideoContent), typeof(IVideoContent), typeof(VideoViewerOverlay), new PropertyMetadata(null));

        public IVideoContent VideoContent
        {
            get => (IVideoContent)GetValue(VideoContentProperty);
            set => SetValue(VideoContentProperty, value);
        }

        public Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        #endregion

        #region Constructors
        public VideoViewerOverlay()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// The content is unlinked from the viewer before the viewer is disposed, and each released
        /// field is set to null so a later call skips it.
        /// </summary>
        public void Dispose()
        {
            if (m_videoContent != null)
            {
                m_videoContent.StreamUsageChanged -= OnVideoContentStreamUsageChanged;
                m_videoContent.VideoViewer = null;
                m_videoContent = null;
            }

            if (m_videoViewer != null)
            {
                m_videoViewer.VideoDimensionRefreshed -= OnVideoViewerVideoDimensionRefreshed;
                m_videoViewer.Dispose();
                m_videoViewer = null;
            }

            if (m_streamInfoPopup != null)
            {
                m_streamInfoPopup.VideoContent = null;
                m_streamInfoPopup.Dispose();
                m_streamInfoPopup = null;
            }

            if (Workspace != null)
            {
                ((IWorkspace)Workspace).ActiveMonitor.Window.SizeChanged -= OnMainWindowSizeChanged;
            }
        }

        #endregion

        #region Events
        public event EventHandler Closed;

        #endregion

        #region Private Callbacks
        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            FireClosed();
        }

        private void OnButtonPopOutClick(object sender, RoutedEventArgs e)
        {
            // The camera id is read before FireClosed, since a Closed handler may dispose this
            // control, which clears m_videoContent.
            Guid camera = m_videoContent.Camera;
            FireClosed();
            IVideoService video = ((IWorkspace)Workspace).Services.Get<IVideoService>();
            // If no video service is registered, the overlay just closes.
            video?.ShowLiveCamera(camera);
        }

        private void OnButtonStreamInfoClick(object sender, RoutedEventArgs e)
        {
            if (m_streamInfoPopup == null)
            {
                m_streamInfoPopup = new Epsilon.ModuleVideo.Components.TileWidgets.StreamInfoPopup();
                m_streamInfoPopup.Initialize(Workspace);
            }
            // The popup anchors to the clicked button and gets the current content on every click,
            // so it follows later previews.
            m_streamInfoPopup.PlacementTarget = sender as Button;
            m_streamInfoPopup.VideoContent = m_videoContent;
            m_streamInfoPopup.IsOpen = true;

            // Marks the click handled so it stops bubbling here.
            e.Handled = true;
        }

        private void OnMainWindowSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // A window resize reruns the sizing logic, because the 1.5 scale depends on the window
            // width.
            OnVideoViewerVideoDimensionRefreshed(sender, EventArgs.Empty);
        }

        private void OnVideoViewerVideoDimensionRefreshed(object sender, EventArgs eventArgs)
        {
            // A zero height means the stream size is not known yet; skipping avoids dividing by
            // zero.
            if (m_videoViewer.StreamDimension.Height > 0)
            {
                // When the main window is at least 1280 wide, the preview is made 50% larger
                var scenario = 1d;
                if (((IWorkspace)Workspace).ActiveMonitor.Window.Width >= 1280)
                    scenario = 1.5;

                // Example: a 1920x1080 stream gives a width of 240 × 1920/1080 ≈ 426.7; on a
                // window 1280 or wider both are scaled by 1.5 to 640x360.
                double viewerHeight = 240;
                double viewerWidth = viewerHeight * (m_videoViewer.StreamDimension.Width / m_videoViewer.StreamDimension.Height);
                m_videoViewer.Width = viewerWidth * scenario;
                m_videoViewer.Height = viewerHeight * scenario;
            }
        }

        private void OnVideoContentStreamUsageChanged(object sender, EventArgs e)
        {
            // Nothing to restart without a viewer, content, or a non-empty camera id.
            if (m_videoViewer == null || m_videoContent == null || m_videoContent.Camera == Guid.Empty)
                return;

            m_videoViewer.Stop();

            // The camera is looked up again; if it is no longer found, the viewer stays stopped.
            var camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(m_videoContent.Camera);

            if (camera != null)
            {
                m_videoViewer.InitializeVideo(camera, m_videoContent.StreamUsage, false, false);
                m_videoViewer.SwitchToLive();
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// True only when the entity exists and its type is camera.
        /// </summary>
        public bool CanPreview(Guid entityGuid)
        {
            var entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            return entity != null && entity.Type == Synergis.Common.Enumerations.EntityType.Camera;
        }

        public void Initialize(IWorkspace workspace)
        {
            // Stored as the Epsilon workspace interface; it is cast to the Lantedor.Workspace one
            // where the monitor or services are needed.
            Workspace = (Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;

            m_videoViewer.Initialize((IWorkspace)Workspace);

            ((IWorkspace)Workspace).ActiveMonitor.Window.SizeChanged += OnMainWindowSizeChanged;
        }

        public void Preview(Guid entityGuid)
        {
            // Stopping and unsubscribing first keeps the old stream's dimension reports from
            // resizing the viewer for the new camera.
            m_videoViewer.Stop();
            m_videoViewer.VideoDimensionRefreshed -= OnVideoViewerVideoDimensionRefreshed;

            if (m_videoContent != null)
            {
                m_videoContent.StreamUsageChanged -= OnVideoContentStreamUsageChanged;
                m_videoContent.VideoViewer = null;
                m_videoContent = null;
            }

            var camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(entityGuid);

            if (camera != null)
            {
                // The new content joins a fresh group initialized with the workspace; the group is
                // held only by this local.
                var group = new TileContentGroup();
                ((Content)group).Initialize((IWorkspace)Workspace);

                m_videoContent = new VideoContent(camera);
                m_videoContent.StreamUsageChanged += OnVideoContentStreamUsageChanged;
                m_videoContent.VideoViewer = m_videoViewer;
                group.Merge((IContent)m_videoContent);

                VideoContent = m_videoContent;

                m_videoViewer.InitializeVideo(camera, m_videoContent.StreamUsage, false, false);

                m_videoViewer.SwitchToLive();
                // Subscribed after switching to live, so sizing follows the new stream's reports.
                m_videoViewer.VideoDimensionRefreshed += OnVideoViewerVideoDimensionRefreshed;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Raises Closed with empty arguments; nothing happens when there are no subscribers.
        /// </summary>
        private void FireClosed()
        {
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}

/*
 * Runs the camera tailing configuration tab. It decides whether the tab is shown, manages the
 * lifetime of a live video viewer, and moves the camera's VisualTrackingXml between the camera
 * object and the TailingPage view. RefreshState sets m_camera, tab visibility and the PTZ flag
 * from the current entity and privileges. On activation a viewer is built, handed to the page and
 * switched to live video; deactivation and disposal stop it again. RefreshData pushes the camera's
 * zones into the view, and SaveState reads them back before the base save.
 */
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// The sub-page is registered for camera entities and depends on a feature identified by this
    /// GUID.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Camera)]
    [FeatureAvailability("DEFC8BDC-8B49-42A8-B4ED-02C2C857F3C3")]
    public sealed class TailingPagePresenter : ConfigurationSubPagePresenter
    {
        public static readonly DependencyProperty IsPtzProperty = DependencyProperty.Register("IsPtz", typeof(bool), typeof(TailingPagePresenter), new PropertyMetadata(false));
        public bool IsPtz
        {
            get => (bool)GetValue(IsPtzProperty);
            set => SetValue(IsPtzProperty, value);
        }

        protected override ValidFlags MonitoredValidFlags => ValidFlags.Privileges;

        public override int Priority => 500;

        public override ImageSource TabImage => ImageProvider.GetImageSource(Images.SmallImage.Camera_Small);

        public TailingPagePresenter()
        {
            Name = TLanguage.GetString(4275);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Camera_Small);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseVideoPlayer();
            }
            base.Dispose(disposing);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The viewer is acquired before the camera is connected, because ConnectCamera does
            // nothing when no viewer exists. Hidden tabs start no video.
            if (IsTabVisible)
            {
                AcquireVideoPlayer();
                ConnectCamera();
            }
        }

        protected override void OnDeactivated()
        {
            // The viewer is released before the base deactivation runs.
            ReleaseVideoPlayer();
            base.OnDeactivated();
        }

        protected override void OnEntityGuidChanged()
        {
            // Visibility, PTZ state and m_camera are recomputed before the base handler for the
            // new entity runs.
            RefreshState();
            base.OnEntityGuidChanged();
        }

        public override IConfigurationSubPageView CreateView()
        {
            // The stored view is the one that RefreshData and SaveState use later, so CreateView
            // has to run before them.
            m_view = new TailingPage();
            return m_view;
        }

        public override void RefreshData()
        {
            RefreshState();
            if (m_camera != null)
            {
                // The zones are loaded with the read-only state that GetReadOnly returns at this
                // moment.
                bool isReadOnly = GetReadOnly();
                m_view.SetVisualTrackingXml(m_camera.VisualTrackingXml, isReadOnly);
            }
        }

        protected override bool ResetState(bool removeFromCache)
        {
            bool isOperationCompleted = base.ResetState(removeFromCache);
            // After the base reset, the view is reloaded from the camera, and the base result is
            // returned unchanged.
            RefreshData();
            return isOperationCompleted;
        }

        protected override bool SaveState(bool beforeUnloading)
        {
            if (m_camera != null)
            {
                // The view's zones are written into the camera before the base save. With no
                // camera, false is returned and the base save is skipped.
                m_camera.VisualTrackingXml = m_view.GetVisualTrackingXml();
                return base.SaveState(beforeUnloading);
            }
            return false;
        }

        private void AcquireVideoPlayer()
        {
            // Any earlier viewer is released first. If the video service or the built viewer is
            // null, m_videoViewer stays null and the page gets no viewer.
            ReleaseVideoPlayer();

            IVideoService videoService = Workspace.Services.Get<IVideoService>();
            if (videoService != null)
            {
                m_videoViewer = videoService.BuildVideoViewer();

                if (m_videoViewer != null)
                {
                    m_videoViewer.Initialize(Workspace);
                    ((TailingPage)SpecificPage).SetVideoPlayer(m_videoViewer);
                }
            }
        }

        private void ConnectCamera()
        {
            if (m_videoViewer != null)
            {
                // The camera is passed through an as-cast, then the viewer is switched to live
                // video.
                m_videoViewer.InitializeVideo(m_camera as Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera);
                m_videoViewer.SwitchToLive();
            }
        }

        private void ReleaseVideoPlayer()
        {
            if (m_videoViewer != null)
            {
                m_videoViewer.Stop();
                m_videoViewer.Dispose();
                m_videoViewer = null;
            }
        }

        private void RefreshState()
        {
            bool isTabElegible = false;
            bool isPtzDevice = false;
            // The tab is shown only for a logged-on proxy, a TBOCamera entity that is not a
            // sequence, ghost or wearable camera, and the AllowVideo privilege on that camera.
            // Anything else leaves both flags false.
            if (Proxy.IsLoggedOn)
            {
                m_camera = Entity as TBOCamera;
                if (m_camera != null)
                {
                    isTabElegible = !m_camera.IsSequence && !m_camera.IsGhostCamera && !m_camera.IsWearableCamera;
                    if (isTabElegible)
                    {
                        isTabElegible = Workspace.Privileges.HasPrivilege(m_camera.EntityGuid, Privilege.AllowVideo);
                    }
                    // The PTZ flag comes from the camera even when the privilege check hides the
                    // tab.
                    isPtzDevice = m_camera.IsPtz;
                }
            }

            IsTabVisible = isTabElegible;
            IsPtz = isPtzDevice;
        }

        private TBOCamera m_camera;
        private IVideoViewer m_videoViewer;
        private TailingPage m_view;
    }
}

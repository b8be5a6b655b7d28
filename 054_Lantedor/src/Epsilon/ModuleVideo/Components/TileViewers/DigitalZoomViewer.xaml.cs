using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.DataModel.Entities;
using Lantedor.Platform.BusinessObjects;
using Lantedor.Platform.Routables;
using Lantedor.Platform.Tiles;
using Lantedor.Platform.Tiles.Overlay;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.ExtendedWpfToolkit.VirtualizingTreeView;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Controls;
using Lantedor.Workspace.Options;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Interaction logic for DigitalZoomViewer.xaml
    /// </summary>
    public partial class DigitalZoomViewer : Synergis.Tiles.Plugins.TilePluginBase, ITileViewerView
    {
        #region Dependency Properties
        /// <summary>
        /// Video options dependency property.
        /// </summary>
        public static readonly DependencyProperty VideoOptionsProperty =
            DependencyProperty.Register("VideoOptions", typeof(IOptionsExtension), typeof(DigitalZoomViewer), new PropertyMetadata(null));

        /// <summary>
        /// Camera privilege for ptz operations dependency property.
        /// </summary>
        public static readonly DependencyProperty HasPtzOperationsPrivilegesProperty =
            DependencyProperty.Register("HasPtzOperationsPrivileges", typeof(bool), typeof(DigitalZoomViewer), new PropertyMetadata(false));

        /// <summary>
        /// User privilege for digital zoom dependency property.
        /// </summary>
        public static readonly DependencyProperty HasDigitalZoomPrivilegesProperty =
            DependencyProperty.Register("HasDigitalZoomPrivileges", typeof(bool), typeof(DigitalZoomViewer), new PropertyMetadata(true));

        /// <summary>
        /// Tile overlay host.
        /// </summary>
        public static readonly DependencyProperty HostProperty =
            DependencyProperty.Register("Host", typeof(Lantedor.Platform.Tiles.Overlay.TileOverlayHost), typeof(DigitalZoomViewer));

        /// <summary>
        /// Information is available dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInformationAvailableProperty =
            DependencyProperty.Register("IsInformationAvailable", typeof(bool), typeof(DigitalZoomViewer), new PropertyMetadata(false));
        #endregion

        #region ITileViewerView Members
        /// <summary>
        /// Gets the content information.
        /// </summary>
        public IContentInfoViewer ContentInfoViewer { get; }

        /// <summary>
        /// Gets the context menu items.
        /// </summary>
        public IList<Control> ContextMenuItems { get; }

        /// <summary>
        /// Gets the visibility.
        /// </summary>
        Visibility ITileViewerView.Visibility
        {
            get => Visibility;
            set => Visibility = value;
        }

        /// <summary>
        /// Gets the placement.
        /// </summary>
        public TileViewPlacement Placement => TileViewPlacement.Foreground;

        /// <summary>
        /// Gets or sets a value indicating whether information is available.
        /// </summary>
        public bool IsInformationAvailable
        {
            get => (bool)GetValue(IsInformationAvailableProperty);
            set => SetValue(IsInformationAvailableProperty, value);
        }
        #endregion

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        public TileOverlayHost Host
        {
            get => (TileOverlayHost)GetValue(HostProperty);
            set => SetValue(HostProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether a digital zoom privileges is granted.
        /// </summary>
        public bool HasDigitalZoomPrivileges
        {
            get => (bool)GetValue(HasDigitalZoomPrivilegesProperty);
            set => SetValue(HasDigitalZoomPrivilegesProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether a ptz commands privileges is granted.
        /// </summary>
        public bool HasPtzOperationsPrivileges
        {
            get => (bool)GetValue(HasPtzOperationsPrivilegesProperty);
            set => SetValue(HasPtzOperationsPrivilegesProperty, value);
        }

        /// <summary>
        /// Gets or sets the videos options.
        /// </summary>
        public IOptionsExtension VideoOptions
        {
            get => (IOptionsExtension)GetValue(VideoOptionsProperty);
            set => SetValue(VideoOptionsProperty, value);
        }

        /// <summary>
        /// Video content of this plugin
        /// </summary>
        private IVideoContent _content;

        /// <summary>
        /// Flag indicating that the content has been subscribed to
        /// </summary>
        private bool m_isContentSubscribed;

        /// <summary>
        /// Indicate that DigitalZoom has been initialize already
        /// </summary>
        private bool IsDigitalZoomInitialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalZoomViewer"/> class.
        /// </summary>
        public DigitalZoomViewer()
        {
            InitializeComponent();

            // Hooks the zoom control's own events before any content exists, so the control can
            // report view-window changes as soon as it is shown. The flag set here keeps a later
            // Update from hooking the same handlers twice.
            SubscribeDigitalZoom();

            // These two handlers stay attached for the whole life of the viewer. They let the zoom
            // control detach and re-attach this viewer from the content's events, and they are
            // removed only in Dispose.
            m_digitalZoom.UnsubscribeDigitalZoom += OnUnsubscribeDigitalZoom;
            m_digitalZoom.SubscribeDigitalZoom += OnSubscribeDigitalZoom;

            // No content is assigned yet, so this always collapses the viewer until CurrentData is
            // set.
            EvaluateVisibility();
        }

        /// <summary>
        /// Update the plugin based on the context.
        /// </summary>
        /// <param name="context"></param>
        public override void Update(ITilePluginContext context)
        {
            base.Update(context);

            // A tile with no data detaches from the zoom control's events, so the control's
            // view-window and rendering-surface requests are not forwarded while nothing is shown.
            // The handlers are re-attached on the next Update that carries data.
            IsInformationAvailable = CurrentData != null;
            if (!IsInformationAvailable)
            {
                UnsubscribeDigitalZoom();
                return;
            }
            SubscribeDigitalZoom();
        }

        /// <summary>
        /// Provides services to the plug-in.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <remarks>
        /// Must be called once right after the plug-in has been instantiated before it is used.</remarks>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            m_digitalZoom.Initialize(Workspace);
        }

        /// <summary>
        /// Subscribe the Viewer to the content events
        /// </summary>
        private void SubscribeContent(IVideoContent content)
        {
            // The flag blocks a second subscription, because the += lines below would otherwise
            // attach every handler again and each event would be handled twice. The flag is set
            // even when content is null. A later call with real content is then ignored until
            // UnsubscribeContent clears it, which OnCurrentDataChanged always does first.
            if (m_isContentSubscribed)
            {
                return;
            }

            m_isContentSubscribed = true;

            if (content != null)
            {
                content.StreamDimensionChanged += OnStreamDimensionChanged;
                content.ViewWindowChanged += OnVideoContentViewWindowChanged;
                content.ToggleDigitalZoomCommand += OnToggleDigitalZoomCommand;
                content.OverlayDisplayModeChanged += OnVideoContentOverlayDisplayModeChanged;
                content.DigitalZoomChanged += OnDigitalZoomChanged;
                content.LensDiscovered += OnLensDiscovered;
                content.DigitalPtzCommand += OnDigitalPtzCommandChanged;
                content.ViewVindowRestored += OnViewVindowRestored;
                content.DigitalZoomToRegionCommand += OnDigitalZoomCtlToRegion;
                content.PtzChanged += OnPtzChanged;
                // PtzChanged and DigitalPtzChanged share one handler, because both only need the
                // zoom control to recompute its own visibility.
                content.DigitalPtzChanged += OnPtzChanged;
                content.DewarpedZoneChanged += OnDewarpedZoneChanged;
                content.DewarpableZoneChanged += OnDewarpableZoneChanged;
                content.VideoModeChanged += OnVideoContentVideoModeChanged;
                content.TailingChanged += OnVideoContentTailingChanged;
            }
        }

        /// <summary>
        /// Unsubscribe the Viewer from content events
        /// </summary>
        private void UnsubscribeContent(IVideoContent content)
        {
            // The flag is cleared before the null check, so after any unsubscribe the next
            // SubscribeContent call attaches again.
            m_isContentSubscribed = false;

            if (content != null)
            {
                content.StreamDimensionChanged -= OnStreamDimensionChanged;
                content.ViewWindowChanged -= OnVideoContentViewWindowChanged;
                content.ToggleDigitalZoomCommand -= OnToggleDigitalZoomCommand;
                content.OverlayDisplayModeChanged -= OnVideoContentOverlayDisplayModeChanged;
                content.DigitalZoomChanged -= OnDigitalZoomChanged;
                content.LensDiscovered -= OnLensDiscovered;
                content.DigitalPtzCommand -= OnDigitalPtzCommandChanged;
                content.ViewVindowRestored -= OnViewVindowRestored;
                content.DigitalZoomToRegionCommand -= OnDigitalZoomCtlToRegion;
                content.PtzChanged -= OnPtzChanged;
                content.DigitalPtzChanged -= OnPtzChanged;
                content.DewarpedZoneChanged -= OnDewarpedZoneChanged;
                content.DewarpableZoneChanged -= OnDewarpableZoneChanged;
                content.VideoModeChanged -= OnVideoContentVideoModeChanged;
                content.TailingChanged -= OnVideoContentTailingChanged;
            }
        }

        /// <summary>
        /// Subscribe the Viewer to the ZoomCtl events
        /// </summary>
        private void SubscribeDigitalZoom()
        {
            // The guard keeps repeated calls from Update and the constructor from stacking
            // duplicate handlers on the zoom control.
            if (!IsDigitalZoomInitialized)
            {
                m_digitalZoom.ViewWindowChanged += OnViewWindowChanged;
                m_digitalZoom.RegisterAdditionnalRenderingSurface += OnRegisterAdditionnalRenderingSurface;
                m_digitalZoom.TriggerZoomChanged += OnTriggerZoomChanged;
                m_digitalZoom.VisualParentChanged += OnVisualParentChanged;
                m_digitalZoom.ExitZoomChanged += OnExitZoomChanged;
                m_digitalZoom.ForceUpdateViewWindowChanged += OnForceUpdateViewWindowChanged;
            }
            IsDigitalZoomInitialized = true;
        }

        /// <summary>
        /// Unsubscribe the Viewer from ZoomCtl events
        /// </summary>
        private void UnsubscribeDigitalZoom()
        {
            // Removing a handler that was never added has no effect, so this is harmless when the
            // viewer is not subscribed.
            m_digitalZoom.ViewWindowChanged -= OnViewWindowChanged;
            m_digitalZoom.RegisterAdditionnalRenderingSurface -= OnRegisterAdditionnalRenderingSurface;
            m_digitalZoom.TriggerZoomChanged -= OnTriggerZoomChanged;
            m_digitalZoom.VisualParentChanged -= OnVisualParentChanged;
            m_digitalZoom.ExitZoomChanged -= OnExitZoomChanged;
            m_digitalZoom.ForceUpdateViewWindowChanged -= OnForceUpdateViewWindowChanged;
            IsDigitalZoomInitialized = false;
        }

        /// <summary>
        /// Evaluate viewer visibility
        /// </summary>
        private void EvaluateVisibility()
        {
            // With content present but no digital zoom right, the viewer is Hidden, so it still
            // takes layout space. With no content it is Collapsed and takes none.
            if (_content != null)
            {
                Visibility = HasDigitalZoomPrivileges ? _content.EvaluateDigitalZoomVisibility() : Visibility.Hidden;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Invoked when CurrentData has changed
        /// </summary>
        protected override void OnCurrentDataChanged()
        {
            base.OnCurrentDataChanged();

            // The old content must be detached before _content is replaced. Otherwise the old
            // video keeps raising events into this viewer and drives the zoom control with the
            // wrong picture.
            UnsubscribeContent(_content);
            _content = CurrentData as IVideoContent;
            IBOCamera camera = null;
            // The lens is cleared on every content change. It is set again only when the new
            // content raises LensDiscovered.
            m_digitalZoom.VideoLens = null;

            if (_content != null)
            {
                // The privilege check below uses the camera entity. Content whose camera cannot be
                // resolved falls back to the file or default branches.
                camera = Proxy.EntityManager.GetEntity<IBOCamera>(_content.Camera);
                VideoOptions = Workspace.Options["Video"];
                m_digitalZoom.IsOfflineMode = false;

                if (camera != null)
                {
                    HasPtzOperationsPrivileges = Workspace.Privileges.HasPrivilege(camera.EntityGuid, Privilege.BasicPtzOperations);
                    // The digital zoom right is checked for the user, not for the camera. The
                    // pan-tilt right is checked against this camera's guid.
                    HasDigitalZoomPrivileges = Workspace.Privileges.HasPrivilege(Privilege.DigitalZoom);
                }
                else if (_content is IVideoFileContent)
                {
                    // Video files have no camera to steer, so pan-tilt is always denied and
                    // digital zoom is always allowed. IsOfflineMode is set to true here and is
                    // reset above for any other content.
                    HasPtzOperationsPrivileges = false;
                    HasDigitalZoomPrivileges = true;
                    m_digitalZoom.IsOfflineMode = true;
                }
                else
                {
                    HasPtzOperationsPrivileges = false;
                    HasDigitalZoomPrivileges = true;
                }

                // The view window and the zoom flags are copied only after subscribing, so a
                // ViewWindowChanged raised in between still reaches the zoom control.
                SubscribeContent(_content);
                m_digitalZoom.ViewWindow = _content.ViewWindow;
                m_digitalZoom.FixedZoom = _content.IsFixedZoom;
                // The control stays enabled under fixed zoom only when the content allows
                // fixed-zoom manipulation.
                m_digitalZoom.IsEnabled = !_content.IsFixedZoom || _content.IsFixedZoomManipulationAllowed;
            }

            // This also runs with a null camera and null content, so the zoom control can clear
            // itself when the data goes away.
            m_digitalZoom.Update(camera, _content);
            EvaluateVisibility();
        }

        /// <summary>
        /// On Exit zoom command changed, toggle zoom.
        /// </summary>
        private void OnExitZoomChanged(object sender, EventArgs e)
        {
            // Only the concrete VideoContent exposes ToggleDigitalZoom. After toggling, the
            // command is invalidated so its enabled or checked state is re-evaluated for this
            // content.
            if (_content is VideoContent vc)
            {
                vc.ToggleDigitalZoom();
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleDigitalZoom, vc);
            }
        }

        private void OnSubscribeDigitalZoom(object sender, EventArgs e)
        {
            SubscribeContent(_content);
        }

        private void OnUnsubscribeDigitalZoom(object sender, EventArgs e)
        {
            UnsubscribeContent(_content);
        }

        /// <summary>
        /// Viewwindow changed handler
        /// </summary>
        private void OnViewWindowChanged(object sender, ViewWindowChangeEventArgs e)
        {
            if (_content != null)
            {
                // This forwards the zoom control's window to the content. The content may then
                // raise ViewWindowChanged, which OnVideoContentViewWindowChanged copies back into
                // the control.
                _content.ViewWindow = e.ViewWindow;
            }
        }

        /// <summary>
        /// Force update viewWindow handler
        /// </summary>
        private void OnForceUpdateViewWindowChanged(object sender, EventArgs e)
        {
            if (_content is VideoContent videoContent)
            {
                // This asks the content to raise its view-window change again, so listeners resync
                // without the window value being changed.
                videoContent.OnViewWindowChanged();

            }
        }

        /// <summary>
        /// The visual parent of the viewer has changed, update the host
        /// </summary>
        private void OnVisualParentChanged(object sender, EventArgs e)
        {
            // The host is looked up again each time the control is reparented. It is null when no
            // TileOverlayHost ancestor exists.
            Host = DependencyObjectHelper.FindAncestor<TileOverlayHost>(this);
        }

        /// <summary>
        /// The view window of the content changed, refresh the digitalZoom
        /// </summary>
        private void OnVideoContentViewWindowChanged(object sender, ViewWindowChangedEventArgs e)
        {
            if (_content != null)
            {
                m_digitalZoom.ViewWindow = _content.ViewWindow;
                m_digitalZoom.FixedZoom = _content.IsFixedZoom;
                m_digitalZoom.IsEnabled = !_content.IsFixedZoom || _content.IsFixedZoomManipulationAllowed;
            }
        }

        private void OnDewarpableZoneChanged(object sender, EventArgs<EllipseGeometry> e)
        {
            m_digitalZoom.DewarpableZoneRatioChanged(e);
        }

        private void OnDewarpedZoneChanged(object sender, EventArgs<PathGeometry> e)
        {
            m_digitalZoom.DewarpedZoneChanged(e);
        }

        private void OnPtzChanged(object sender, EventArgs e)
        {
            m_digitalZoom.SetDigitalZoomVisibility();
        }

        /// <summary>
        /// Called when a lens is discovered
        /// </summary>
        private void OnLensDiscovered(object sender, EventArgs e)
        {
            var videoContent = sender as VideoContent;
            if (videoContent != null)
            {
                m_digitalZoom.VideoLens = videoContent.VideoLens;
            }

            EvaluateVisibility();
        }

        /// <summary>
        /// Called when the digital zoom state of the content changed
        /// </summary>
        private void OnDigitalZoomChanged(object sender, EventArgs e)
        {
            var videoContent = sender as VideoContent;
            if (videoContent != null)
            {
                // Zoom is shown as active only for digital zoom that is not digital pan-tilt.
                // During digital pan-tilt the zoom windows stay off.
                m_digitalZoom.IsZoomed = videoContent.IsDigitalZoomActive && !videoContent.IsDigitalPtz;
            }
        }

        /// <summary>
        /// Called when the zoom in the digital zoom ctl needs to zoom in
        /// </summary>
        private void OnDigitalZoomCtlToRegion(object sender, EventArgs<Rect> e)
        {
            // Zoom-to-region, pan-tilt commands and toggle are all ignored while the content is in
            // digital pan-tilt, because that mode drives the view instead.
            if (_content != null && !_content.IsDigitalPtz)
            {
                m_digitalZoom.ZoomTo(e.Data);
            }
        }

        /// <summary>
        /// Invoked when the view window of the content is restored.
        /// </summary>
        private void OnViewVindowRestored(object sender, ViewWindowRestoredEventArgs e)
        {
            m_digitalZoom.UpdateControlsToVideoSize(e.ViewWindow);
            EvaluateVisibility();
        }

        /// <summary>
        /// Invoked when the video content issues a digital PTZ command
        /// </summary>
        private void OnDigitalPtzCommandChanged(object sender, PTZCommandEventArgs e)
        {
            if (_content != null && !_content.IsDigitalPtz)
            {
                m_digitalZoom.DigitalPtzCommand(e);
            }
        }

        private void OnVideoContentOverlayDisplayModeChanged(object sender, EventArgs e)
        {
            SetDigitalZoomViewerVisibility();
        }

        private void SetDigitalZoomViewerVisibility()
        {
            EvaluateVisibility();
        }

        /// <summary>
        /// Invoked when the content wants to toggle zoom
        /// </summary>
        private void OnToggleDigitalZoomCommand(object sender, EventArgs e)
        {
            if (_content != null && !_content.IsDigitalPtz)
            {
                m_digitalZoom.ToggleDigitalZoom();
            }
            // Visibility is re-evaluated even when the toggle was ignored.
            SetDigitalZoomViewerVisibility();
        }

        /// <summary>
        /// Invoked when the ZoomCtl wants to turn on zoom
        /// </summary>
        private void OnTriggerZoomChanged(object sender, EventArgs e)
        {
            if (sender is DigitalZoomCtl && _content != null)
            {
                _content.TriggerZoomChanged();
            }
        }

        /// <summary>
        /// Invoked when the ZoomCtl wants to register a surface to the video decoder
        /// </summary>
        private void OnRegisterAdditionnalRenderingSurface(object sender, EventArgs e)
        {
            if (sender is DigitalZoomCtl)
            {
                var zoomCtl = sender as DigitalZoomCtl;
                // Surfaces are registered only while zoomed and when the content is not blocked.
                // The zoom window and its canvas must exist before the decoder can draw into them.
                if (_content != null &&
                    m_digitalZoom.m_zoomWnd != null && m_digitalZoom.m_zoomWnd.InternalCanvas != null &&
                    m_digitalZoom.IsZoomed && !_content.IsBlocked)
                {
                    _content.RegisterAdditionnalRenderingSurface(zoomCtl.m_zoomWnd.InternalCanvas);
                    // The panoramic window is registered together with the zoom window, so both
                    // views are fed the same decoded picture.
                    _content.RegisterAdditionnalRenderingSurface(zoomCtl.m_panoramicWnd.InternalCanvas);
                }
            }
        }

        private void OnStreamDimensionChanged(object sender, EventArgs e)
        {
            if (_content != null)
            {
                // A zero height marks a stream whose size is not yet known. Passing it on would
                // give the zoom control a degenerate picture size, for example a 0 by 0 source to
                // scale against.
                if (_content.StreamDimension.Height > 0)
                {
                    m_digitalZoom.OnStreamDimensionChanged(_content.StreamDimension, _content.RenderingDimension, _content.TransformedDimension);
                }
            }
        }

        /// <summary>
        /// Invoked when video mode changed.
        /// </summary>
        private void OnVideoContentVideoModeChanged(object sender, EventArgs e)
        {
            EvaluateVisibility();
        }

        /// <summary>
        /// Invoked when tailing changed.
        /// </summary>
        private void OnVideoContentTailingChanged(object sender, EventArgs e)
        {
            EvaluateVisibility();
        }

        /// <summary>
        /// Clean up child visual tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers on the child control are removed so the control holds no references
                // back to this viewer after disposal.
                UnsubscribeDigitalZoom();

                m_digitalZoom.UnsubscribeDigitalZoom -= OnUnsubscribeDigitalZoom;
                m_digitalZoom.SubscribeDigitalZoom -= OnSubscribeDigitalZoom;
            }
            base.Dispose(disposing);
        }
    }
}

/*
 * Overlay tile plugin that ties a digital PTZ control, m_digitalPtz, to the tile's current video
 * content. When the tile data changes, the viewer detaches its handlers from the old content and
 * attaches them to the new one. It then copies the zoom and move permissions and the PTZ
 * coordinates into the control. Content events are forwarded into the control, and the control's
 * view changes are written back into the content. There are two separate subscription sets:
 * content events, which the control itself can also switch on and off through its events, and
 * control events, which a flag guards against double attachment. Visibility is recomputed after
 * most state changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Queries;
using Lantedor.VideoSurveillance.DataModel.BusinessObjects;
using Lantedor.Workspace;

namespace Lantedor.VideoSurveillance.Module.Components.TileView.DigitalPtz
{
    /// <summary>
    /// Interaction logic for DigitalPtzViewer.xaml
    /// </summary>
    public partial class DigitalPtzViewer : TilePluginBase, ITileViewerView
    {
        #region Attributes
        /// <summary>
        /// Current tile data viewed as video, or null when the data is not IVideoContent. Handlers
        /// attached to it must be detached before the reference is replaced.
        /// </summary>
        private IVideoContent m_content;
        /// <summary>
        /// True while this viewer's three handlers are attached to the control. It stops
        /// SubscribeDigitalPtz from adding them twice.
        /// </summary>
        private bool m_isDigitalPtzInitialized;
        #endregion

        #region Dependency properties

        /// <summary>
        /// Defaults to true. EvaluateVisibility hides the viewer whenever this is false.
        /// </summary>
        public static readonly DependencyProperty HasDigitalZoomPrivilegesProperty = DependencyProperty.Register("HasDigitalZoomPrivileges", typeof(bool), typeof(DigitalPtzViewer), new PropertyMetadata(true));
        /// <summary>
        /// Update sets this to whether CurrentData is non-null.
        /// </summary>
        public static readonly DependencyProperty IsInformationAvailableProperty = DependencyProperty.Register("IsInformationAvailable", typeof(bool), typeof(DigitalPtzViewer), new PropertyMetadata(false));

        #endregion

        #region Properties

        public IContentInfoViewer ContentInfoViewer => null;

        public IList<Control> ContextMenuItems => null;

        public bool HasDigitalZoomPrivileges
        {
            get { return (bool)GetValue(HasDigitalZoomPrivilegesProperty); }
            set { SetValue(HasDigitalZoomPrivilegesProperty, value); }
        }

        /// <summary>
        /// Gates the command, preset and zoom-toggle handlers, so these are ignored for content
        /// that is not digital PTZ.
        /// </summary>
        public bool IsDigitalPtz => m_content != null && m_content.IsDigitalPtz;

        public bool IsInformationAvailable
        {
            get { return (bool)GetValue(IsInformationAvailableProperty); }
            set { SetValue(IsInformationAvailableProperty, value); }
        }

        public TileViewPlacement Placement => TileViewPlacement.InOverlay;

        /// <summary>
        /// The explicit interface member forwards to the element's own WPF Visibility.
        /// </summary>
        Visibility ITileViewerView.Visibility
        {
            get { return base.Visibility; }
            set { base.Visibility = value; }
        }

        #endregion Properties

        #region Constructor

        public DigitalPtzViewer()
        {
            InitializeComponent();

            // The control's events are attached at construction. With no content yet,
            // EvaluateVisibility starts the viewer hidden.
            SubscribeDigitalPtz();

            m_digitalPtz.SubscribeDigitalPtz += OnSubscribeDigitalPtz;
            m_digitalPtz.UnsubscribeDigitalPtz += OnUnsubscribeDigitalPtz;

            EvaluateVisibility();
        }

        #endregion Constructor

        #region Destructors

        /// <summary>
        /// Handlers are removed only on an explicit dispose, which drops the references between the
        /// content, the control and this viewer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from the overlay's events and from the current content's events.
                UnsubscribeContent(m_content);
                UnsubscribeDigitalPtz();
                m_digitalPtz.SubscribeDigitalPtz -= OnSubscribeDigitalPtz;
                m_digitalPtz.UnsubscribeDigitalPtz -= OnUnsubscribeDigitalPtz;
            }

            base.Dispose(disposing);
        }

        #endregion Destructors

        #region Event handlers

        protected override void OnCurrentDataChanged()
        {
            base.OnCurrentDataChanged();

            // The old content is detached before the field is overwritten. Otherwise its events
            // would keep calling into this viewer.
            UnsubscribeContent(m_content);
            m_content = CurrentData as IVideoContent;

            var camera = (IBOCamera)null;
            // The lens is cleared here so a previous content's lens does not carry over;
            // OnLensDiscovered sets it again.
            m_digitalPtz.VideoLens = null;

            if (m_content != null)
            {
                // The privilege is checked only when the camera entity resolves. If the lookup
                // returns null, the flag stays true.
                HasDigitalZoomPrivileges = true;

                m_digitalPtz.VideoOptions = Workspace.Options["Video"];
                camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);
                if (camera != null)
                {
                    HasDigitalZoomPrivileges = Workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.DigitalZoom);
                }

                SubscribeContent(m_content);

                // Fixed zoom disables zooming, and moving follows the content's own flag. The
                // coordinates are passed as a new DigitalPtzCoordinates built from the content's
                // value.
                m_digitalPtz.CanZoom = !m_content.IsFixedZoom;
                m_digitalPtz.CanMove = m_content.IsFixedZoomManipulationAllowed;
                m_digitalPtz.DigitalPtzCoordinates = new DigitalPtzCoordinates(m_content.DigitalPtzCoordinates);
            }

            // This runs even without content, with a null camera and content, so the control is
            // reset.
            m_digitalPtz.Update(camera, m_content);

            EvaluateVisibility();
        }

        private void OnDewarpableZoneChanged(Object sender, EventArgs<System.Windows.Media.EllipseGeometry> e)
        {
            m_digitalPtz.OnDewarpableZoneRatioChanged(e);
        }

        private void OnDewarpedZoneChanged(Object sender, EventArgs<System.Windows.Media.PathGeometry> e)
        {
            m_digitalPtz.OnDewarpedZoneChanged(e);
        }

        private void OnDewarpedPositionChanged(Object sender, DigitalPtzCoordinatesChangedEventArgs e)
        {
            m_digitalPtz.OnDewarpedPositionChanged(e);
        }

        private void OnDigitalPtzCommand(Object sender, PTZCommandEventArgs e)
        {
            if (IsDigitalPtz)
            {
                m_digitalPtz.OnPtzCommand(e);
            }
        }

        /// <summary>
        /// Only acts when the content is the concrete VideoContent type.
        /// </summary>
        private void OnForceUpdateViewWindowChanged(Object sender, EventArgs e)
        {
            (m_content as VideoContent)?.OnViewWindowChanged();
        }

        private void OnGoToPreset(Object sender, EventArgs<Rect> e)
        {
            if (IsDigitalPtz)
            {
                m_digitalPtz.GoToPreset(e.Data);
            }
        }

        private void OnLensDiscovered(Object sender, EventArgs e)
        {
            // The lens is taken only from a VideoContent sender, but visibility is re-evaluated
            // for any sender.
            var videoContent = sender as VideoContent;
            if (videoContent != null)
            {
                m_digitalPtz.VideoLens = videoContent.VideoLens;
            }

            EvaluateVisibility();
        }

        private void OnPtzChanged(Object sender, EventArgs e)
        {
            m_digitalPtz.SetDigitalPtzVisibility();
        }

        private void OnRegisterAdditionnalRenderingSurface(Object sender, EventArgs e)
        {
            var digitalPTZ = sender as DigitalPtzCtl;
            // The overview canvas is registered as an extra rendering surface only when the
            // control is zoomed, the content is not blocked, and every reference in the chain
            // exists.
            if (digitalPTZ?.m_overview?.InternalCanvas != null && m_content != null && digitalPTZ.Presenter.IsZoomed && !m_content.IsBlocked)
            {
                m_content.RegisterAdditionnalRenderingSurface(digitalPTZ.m_overview.InternalCanvas);
            }
        }

        private void OnStreamDimensionChanged(Object sender, EventArgs e)
        {
            if (m_content != null)
            {
                // A stream with zero height is skipped, so the control never receives empty
                // dimensions.
                if (m_content.StreamDimension.Height > 0)
                {
                    m_digitalPtz.OnStreamDimensionChanged(m_content.StreamDimension, m_content.RenderingDimension, m_content.TransformedDimension);
                }
            }
        }

        /// <summary>
        /// The control can request the content events again. This re-attaches them to whatever
        /// content is current.
        /// </summary>
        private void OnSubscribeDigitalPtz(Object sender, EventArgs e)
        {
            SubscribeContent(m_content);
        }

        private void OnToggleDigitalZoomCommand(Object sender, EventArgs e)
        {
            if (IsDigitalPtz)
            {
                m_digitalPtz.ToggleDigitalZoom();
            }
        
            EvaluateVisibility();
        }

        private void OnUnsubscribeDigitalPtz(Object sender, EventArgs e)
        {
            UnsubscribeContent(m_content);
        }

        private void OnVideoContentOverlayDisplayModeChanged(Object sender, EventArgs e)
        {
            EvaluateVisibility();
        }

        private void OnVideoContentTailingChanged(Object sender, EventArgs e)
        {
            EvaluateVisibility();
        }

        private void OnVideoContentVideoModeChanged(Object sender, EventArgs e)
        {
            EvaluateVisibility();
        }

        private void OnVideoContentViewWindowChanged(Object sender, ViewWindowChangedEventArgs e)
        {
            if (m_content != null)
            {
                // Resyncs the same three values that OnCurrentDataChanged sets, plus the
                // presenter's viewing mode.
                m_digitalPtz.CanZoom = !m_content.IsFixedZoom;
                m_digitalPtz.CanMove = m_content.IsFixedZoomManipulationAllowed;
                m_digitalPtz.DigitalPtzCoordinates = new DigitalPtzCoordinates(m_content.DigitalPtzCoordinates);
                m_digitalPtz.Presenter.ViewingMode = m_content.ViewingMode;
            }
        }

        private void OnViewChanged(Object sender, ViewChangeEventArgs e)
        {
            if (m_content != null)
            {
                // This is the reverse direction: coordinates chosen in the control are stored on
                // the content as a new instance.
                m_content.DigitalPtzCoordinates = new DigitalPtzCoordinates(e.DigitalPtzCoordinates);
            }
        }

        private void OnViewVindowRestored(Object sender, ViewWindowRestoredEventArgs e)
        {
            m_digitalPtz.DigitalPtzCoordinates = e.DigitalPtzCoordinates;
            m_digitalPtz.UpdateControlsToVideoSize();
            EvaluateVisibility();
        }

        #endregion Event handlers

        #region Public methods

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            // The control is initialized with this viewer's Workspace after base initialization.
            m_digitalPtz.Initialize(Workspace);
        }

        public override void Update(ITilePluginContext context)
        {
            base.Update(context);
            // Tiles with data attach the control's handlers, and empty tiles detach them. The flag
            // makes repeated updates with data harmless.
            IsInformationAvailable = CurrentData != null;
            if (IsInformationAvailable)
            {
                SubscribeDigitalPtz();
            }
            else
            {
                UnsubscribeDigitalPtz();
            }
        }

        #endregion Public methods

        #region Private methods

        private void EvaluateVisibility()
        {
            if (m_content != null)
            {
                // With content present, the content decides visibility unless the privilege is
                // missing. Without content or privilege the viewer is Hidden.
                Visibility = HasDigitalZoomPrivileges ? m_content.EvaluateDigitalPtzVisibility() : Visibility.Hidden;
            }
            else
            {
                Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// DigitalPtzChanged and PtzChanged both route to OnPtzChanged. This list must stay in step
        /// with UnsubscribeContent.
        /// </summary>
        private void SubscribeContent(IVideoContent content)
        {
            if (content != null)
            {
                content.StreamDimensionChanged += OnStreamDimensionChanged;
                content.ViewWindowChanged += OnVideoContentViewWindowChanged;
                content.ToggleDigitalZoomCommand += OnToggleDigitalZoomCommand;
                content.OverlayDisplayModeChanged += OnVideoContentOverlayDisplayModeChanged;
                content.LensDiscovered += OnLensDiscovered;
                content.DigitalZoomToRegionCommand += OnGoToPreset;
                content.DigitalPtzCommand += OnDigitalPtzCommand;
                content.ViewVindowRestored += OnViewVindowRestored;
                content.DigitalPtzChanged += OnPtzChanged;
                content.PtzChanged += OnPtzChanged;
                content.VideoModeChanged += OnVideoContentVideoModeChanged;
                content.TailingChanged += OnVideoContentTailingChanged;
                content.DewarpableZoneChanged += OnDewarpableZoneChanged;
                content.DewarpedZoneChanged += OnDewarpedZoneChanged;
                content.DewarpedPositionChanged += OnDewarpedPositionChanged;
            }
        }

        private void SubscribeDigitalPtz()
        {
            if (!m_isDigitalPtzInitialized)
            {
                m_digitalPtz.ViewChanged += OnViewChanged;
                m_digitalPtz.ForceUpdateViewWindowChanged += OnForceUpdateViewWindowChanged;
                m_digitalPtz.RegisterAdditionnalRenderingSurface += OnRegisterAdditionnalRenderingSurface;
            }
            // The flag is set to true whether or not the handlers were just added.
            m_isDigitalPtzInitialized = true;
        }

        private void UnsubscribeContent(IVideoContent content)
        {
            if (content != null)
            {
                content.StreamDimensionChanged -= OnStreamDimensionChanged;
                content.ViewWindowChanged -= OnVideoContentViewWindowChanged;
                content.ToggleDigitalZoomCommand -= OnToggleDigitalZoomCommand;
                content.OverlayDisplayModeChanged -= OnVideoContentOverlayDisplayModeChanged;
                content.LensDiscovered -= OnLensDiscovered;
                content.DigitalZoomToRegionCommand -= OnGoToPreset;
                content.DigitalPtzCommand -= OnDigitalPtzCommand;
                content.ViewVindowRestored -= OnViewVindowRestored;
                content.DigitalPtzChanged -= OnPtzChanged;
                content.PtzChanged -= OnPtzChanged;
                content.VideoModeChanged -= OnVideoContentVideoModeChanged;
                content.TailingChanged -= OnVideoContentTailingChanged;
                content.DewarpableZoneChanged -= OnDewarpableZoneChanged;
                content.DewarpedZoneChanged -= OnDewarpedZoneChanged;
                content.DewarpedPositionChanged -= OnDewarpedPositionChanged;
            }
        }

        private void UnsubscribeDigitalPtz()
        {
            // Removal is unconditional and also clears the flag, so the next SubscribeDigitalPtz
            // attaches the handlers again.
            m_digitalPtz.ViewChanged -= OnViewChanged;
            m_digitalPtz.ForceUpdateViewWindowChanged -= OnForceUpdateViewWindowChanged;
            m_digitalPtz.RegisterAdditionnalRenderingSurface -= OnRegisterAdditionnalRenderingSurface;
            m_isDigitalPtzInitialized = false;
        }

        #endregion Private methods
    }
}

// Written from its callers in 054 (the digital zoom viewer, whose XAML holds it): the digital zoom of a tile. The view
// window is the part of the video shown, in fractions of the picture (0,0,1,1 for all of it); zooming to a region,
// stepping the zoom and panning move it within the picture, and each change is reported (ViewWindowChanged) for the
// video content to render. While zoomed, the zoom and panoramic windows are shown and offered as rendering surfaces.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Epsilon.ModuleVideo.DigitalZoom;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    public partial class DigitalZoomCtl : System.Windows.Controls.UserControl
    {
        /// <summary>The whole picture.</summary>
        public static readonly Rect FullView = new Rect(0, 0, 1, 1);

        /// <summary>The smallest part of the picture a zoom shows, on each axis.</summary>
        private const double MinimumViewSize = 0.05;

        internal readonly ZoomWindowView m_zoomWnd = new ZoomWindowView();
        internal readonly PanoramicWindowView m_panoramicWnd = new PanoramicWindowView();

        private Rect m_viewWindow = FullView;
        private bool m_isZoomed;

        public DigitalZoomCtl()
        {
            var grid = new Grid();
            grid.Children.Add(m_zoomWnd);
            m_panoramicWnd.HorizontalAlignment = HorizontalAlignment.Right;
            m_panoramicWnd.VerticalAlignment = VerticalAlignment.Bottom;
            grid.Children.Add(m_panoramicWnd);
            Content = grid;
            SetDigitalZoomVisibility();
            IsVisibleChanged += (sender, e) => ((bool)e.NewValue ? SubscribeDigitalZoom : UnsubscribeDigitalZoom)?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The view window changed; the content renders it.</summary>
        public event EventHandler<ViewWindowChangeEventArgs> ViewWindowChanged;

        /// <summary>The zoom started: the zoom and panoramic windows are to be rendered into.</summary>
        public event EventHandler RegisterAdditionnalRenderingSurface;

        /// <summary>The zoom changed (the content tells its users).</summary>
        public event EventHandler TriggerZoomChanged;

        public event EventHandler VisualParentChanged;

        /// <summary>The user left the zoom from the control.</summary>
        public event EventHandler ExitZoomChanged;

        /// <summary>The view window is to be sent again (the picture's size changed).</summary>
        public event EventHandler ForceUpdateViewWindowChanged;

        /// <summary>The control is shown: its viewer follows the content again.</summary>
        public event EventHandler SubscribeDigitalZoom;

        /// <summary>The control is hidden: its viewer stops following the content.</summary>
        public event EventHandler UnsubscribeDigitalZoom;

        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        public IBOCamera Camera { get; private set; }

        public IVideoContent VideoContent { get; private set; }

        public ILens VideoLens { get; set; }

        /// <summary>True for a video file's content, which has no camera.</summary>
        public bool IsOfflineMode { get; set; }

        /// <summary>True while the content's zoom is fixed: zoom commands leave the view window alone.</summary>
        public bool FixedZoom { get; set; }

        public Size StreamDimension { get; private set; }

        public Size RenderingDimension { get; private set; }

        public Size TransformedDimension { get; private set; }

        /// <summary>The zone of a fish-eye picture that can be dewarped, as a ratio of the picture.</summary>
        public EllipseGeometry DewarpableZone { get; private set; }

        /// <summary>Gets or sets the part of the picture shown (fractions of the picture).</summary>
        public Rect ViewWindow
        {
            get { return m_viewWindow; }
            set { m_viewWindow = Clamp(value); }
        }

        /// <summary>Gets or sets whether the tile shows a zoomed part of the picture.</summary>
        public bool IsZoomed
        {
            get { return m_isZoomed; }
            set
            {
                if (m_isZoomed == value)
                    return;
                m_isZoomed = value;
                SetDigitalZoomVisibility();
                if (value)
                    RegisterAdditionnalRenderingSurface?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Takes the camera and the content shown; the zoom starts over on the whole picture for a new content.</summary>
        public void Update(IBOCamera camera, IVideoContent content)
        {
            bool newContent = !ReferenceEquals(content, VideoContent);
            Camera = camera;
            VideoContent = content;
            IsOfflineMode = content != null && camera == null && content is IVideoFileContent;
            if (newContent && content == null)
            {
                m_viewWindow = FullView;
                IsZoomed = false;
            }
        }

        /// <summary>Shows the region given (fractions of the picture).</summary>
        public void ZoomTo(Rect region)
        {
            if (FixedZoom || region.IsEmpty)
                return;
            SetViewWindow(region);
        }

        /// <summary>Starts or ends the zoom; ending it shows the whole picture again.</summary>
        public void ToggleDigitalZoom()
        {
            if (IsZoomed)
            {
                SetViewWindow(FullView);
                IsZoomed = false;
            }
            else
            {
                IsZoomed = true;
            }

            TriggerZoomChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The user left the zoom from the control.</summary>
        public void ExitZoom()
        {
            ExitZoomChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs a PTZ command on the view window, as the digital PTZ control reads them: ZoomStep zooms in by Arg2 percent
        /// (out when Arg1 is not 0), PanTiltStart moves the window by Arg1 and Arg2 percent of its size, DigitalPTZCenter
        /// shows the whole picture.
        /// </summary>
        public void DigitalPtzCommand(PTZCommandEventArgs e)
        {
            if (e == null || FixedZoom)
                return;

            Rect view = m_viewWindow;
            switch (e.PTZCommand)
            {
                case VideoPTZCommand.ZoomStep:
                    double percent = e.Arg1 == 0 ? e.Arg2 : -e.Arg2;
                    double scale = Math.Max(0.01, 1 - percent / 100.0);
                    var center = new Point(view.X + view.Width / 2, view.Y + view.Height / 2);
                    double width = view.Width * scale, height = view.Height * scale;
                    SetViewWindow(new Rect(center.X - width / 2, center.Y - height / 2, width, height));
                    break;
                case VideoPTZCommand.PanTiltStart:
                    view.Offset(view.Width * e.Arg1 / 100.0, view.Height * e.Arg2 / 100.0);
                    SetViewWindow(view);
                    break;
                case VideoPTZCommand.DigitalPTZCenter:
                    SetViewWindow(FullView);
                    break;
            }
        }

        /// <summary>Takes the view window the content restored.</summary>
        public void UpdateControlsToVideoSize(Rect viewWindow)
        {
            ViewWindow = viewWindow;
            IsZoomed = m_viewWindow != FullView;
        }

        public void OnStreamDimensionChanged(Size streamDimension, Size renderingDimension, Size transformedDimension)
        {
            StreamDimension = streamDimension;
            RenderingDimension = renderingDimension;
            TransformedDimension = transformedDimension;
            ForceUpdateViewWindowChanged?.Invoke(this, EventArgs.Empty);
        }

        public void DewarpableZoneRatioChanged(EventArgs<EllipseGeometry> e)
        {
            DewarpableZone = e?.Data;
        }

        /// <summary>Shows on the panoramic window the zone the dewarping shows.</summary>
        public void DewarpedZoneChanged(EventArgs<PathGeometry> e)
        {
            m_panoramicWnd.ZoomedZoneIndicator = e?.Data;
        }

        /// <summary>Shows the zoom and panoramic windows while zoomed, and hides them otherwise.</summary>
        public void SetDigitalZoomVisibility()
        {
            Visibility visibility = IsZoomed ? Visibility.Visible : Visibility.Collapsed;
            m_zoomWnd.Visibility = visibility;
            m_panoramicWnd.Visibility = visibility;
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            VisualParentChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetViewWindow(Rect view)
        {
            m_viewWindow = Clamp(view);
            IsZoomed = m_viewWindow != FullView;
            ViewWindowChanged?.Invoke(this, new ViewWindowChangeEventArgs(m_viewWindow));
        }

        /// <summary>The region kept within the picture, no smaller than the smallest zoom and no larger than the picture.</summary>
        private static Rect Clamp(Rect view)
        {
            if (view.IsEmpty)
                return FullView;
            double width = Math.Min(1, Math.Max(MinimumViewSize, view.Width));
            double height = Math.Min(1, Math.Max(MinimumViewSize, view.Height));
            double x = Math.Min(1 - width, Math.Max(0, view.X));
            double y = Math.Min(1 - height, Math.Max(0, view.Y));
            return new Rect(x, y, width, height);
        }
    }
}

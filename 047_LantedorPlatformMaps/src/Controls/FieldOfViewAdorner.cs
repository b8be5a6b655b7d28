/*
 * Draws a camera's field of view on a map as a translucent wedge centred on its map item, cut back
 * where it meets shapes flagged to block the view. It also lets a user drag the wedge to steer a
 * PTZ camera or, in designer mode, reshape it with three arc thumbs. Incoming pan/tilt/zoom values
 * go through UpdatePtzFromCoordinates and UpdateFromCoordinates, which set Angle, Distance and
 * Zoom on the map item and then call UpdateFieldOfView. That method either updates the plain
 * line-plus-arc figure (RefreshFieldOfView) or collects blocking shape edges and traces an outline
 * polygon (RefreshFovWithMapItemps, ComputeNewFov, GetFovPoints). Mouse drags run the reverse
 * path, turning a pixel position into angle, pan, tilt and distance and raising PtzChanged on
 * release. Geometry and thumbs exist only after the Loaded-priority callback queued by the
 * constructor, and meter/pixel conversions give zero until SetMapEngine supplies an engine.
 */
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Utils;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Platform.Maps.Thumbs;
using Lantedor.Platform.Maps.Views;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Lantedor.Geometry;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Maps.Utils;
using Lantedor.Windows.Controls;
using FeatureManager = Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Maps.Controls
{
    public class FieldOfViewAdorner : FrameworkElement, IMapObjectViewChild, IDisposable
    {
        #region Constants

        /// <summary>
        /// A distance in meters divided by this constant gives the latitude span used here;
        /// longitude spans are further divided by the cosine of the latitude, as in
        /// RefreshFovWithMapItemps and UpdateFieldOfView.
        /// </summary>
        private const double MeterToCoordConversion = 111111;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Fill for the gradient circle drawn in OnRender; UpdateFovBrush points it at one of the
        /// two shared static brushes.
        /// </summary>
        private RadialGradientBrush m_fovBrush;
        /// <summary>
        /// Shared by all instances and built once in the static constructor: blue for fixed
        /// cameras, lime for mobile ones.
        /// </summary>
        private static readonly RadialGradientBrush s_fovBrushFixed;
        private static readonly RadialGradientBrush s_fovBrushMobile;
        /// <summary>
        /// Line and arc of the plain wedge figure built in CreateFieldOfView; RefreshFieldOfView
        /// edits them in place rather than rebuilding the figure.
        /// </summary>
        private ArcSegment m_arcSegment;
        /// <summary>
        /// Circle whose radius is the reach in pixels; OnRender clips it to the outline so the
        /// radial gradient fades from the camera outward only inside the wedge.
        /// </summary>
        private EllipseGeometry m_ellipseGeometry;
        private readonly FieldOfViewMapItem m_fieldOfViewMapItem;
        private LineSegment m_lineSegment;
        private Path m_path;
        private Pen m_pathPen;
        /// <summary>
        /// Besides rotating the figure, this serves as the "geometry built" marker:
        /// RefreshFieldOfView and RefreshFovWithMapItemps do nothing while it is null.
        /// </summary>
        private RotateTransform m_rtArc;
        /// <summary>
        /// Moves the figure's origin (the camera) to the centre of the map item; OnRender
        /// re-centres it on every frame.
        /// </summary>
        private TranslateTransform m_tranlateTransform;
        /// <summary>
        /// Created in InitThumbs; VisualChildrenCount reports zero until then.
        /// </summary>
        private VisualCollection m_visualChildren;
        private IMapEngine m_mapEngine;
        private readonly IDatastoreProxy m_proxy;
        private readonly IWorkspace m_workspace;
        /// <summary>
        /// Direction of the wedge in degrees, measured clockwise from screen up: 0 points up, 90
        /// right, 180 down.
        /// </summary>
        private double m_angle;
        private PathGeometry m_pathGeometry;
        /// <summary>
        /// Last pan and tilt derived from a mouse drag; these are what PtzChanged reports.
        /// </summary>
        private double m_pan;
        private double m_tilt;
        /// <summary>
        /// True from a qualifying left press until its release; while set, incoming PTZ positions
        /// are ignored and PtzChanged waits for the button-up.
        /// </summary>
        private bool m_isMovingPTZFov;
        private bool m_hasPrivilege;
        private bool m_isDisposed;
        private bool m_isSelected;
        /// <summary>
        /// Set when a drag computed the values; the next UpdateFromCoordinates uses it once to
        /// reconcile the tilt sign and then clears it.
        /// </summary>
        private bool m_isLastUpdateByUser;

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// Gets the MapItemGuid which is the entity unique id.
        /// </summary>
        public Guid MapItemGuid
        {
            get
            {
                // Without a map item both ids fall back to Guid.Empty rather than throwing.
                if (m_fieldOfViewMapItem != null)
                {
                    return m_fieldOfViewMapItem.EntityId;
                }

                return Guid.Empty;
            }
        }

        /// <summary>
        /// Gets the MapItemUniqueId.
        /// </summary>
        public Guid MapItemUniqueId
        {
            get
            {
                if (m_fieldOfViewMapItem != null)
                {
                    return m_fieldOfViewMapItem.UniqueId;
                }

                return Guid.Empty;
            }
        }

        /// <summary>Gets or sets if the field of view adorner is selected.</summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            // SetValue runs OnIsSelectedPropertyChanged synchronously, so the thumb visibility is
            // decided from the dependency value before the field below is written. The field is
            // what UpdateThumbsPosition reads, and it only stays in step when the change goes
            // through this setter.
            set
            {
                SetValue(IsSelectedProperty, value);
                m_isSelected = value;
            }
        }

        public bool IsFixed
        {
            // A missing map item counts as fixed.
            get { return m_fieldOfViewMapItem == null || m_fieldOfViewMapItem.IsFixed; }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                if (m_visualChildren == null)
                {
                    return 0;
                }

                return m_visualChildren.Count;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the angle of the field of view.
        /// </summary>
        public double Angle
        {
            get { return m_angle; }
            // Assigning the same value is a no-op, so redraws happen only on a real change. In
            // designer mode the angle is also written back as the item's Offset, which makes a
            // designer drag edit the stored orientation.
            set
            {
                if (value != m_angle)
                {
                    m_angle = value;

                    if (m_fieldOfViewMapItem != null && m_fieldOfViewMapItem.IsInDesignerMode)
                    {
                        m_fieldOfViewMapItem.Offset = value;
                    }

                    UpdateFieldOfView();
                }
            }
        }

        /// <summary>
        /// Read once in Init; together with the PTZ privilege it gates mouse steering in
        /// OnPreviewMouseLeftButtonDown.
        /// </summary>
        private bool IsLicenseValid { get; set; }

        /// <summary>
        /// Gets the layer id of the field of view.
        /// </summary>
        public Guid LayerId
        {
            // Every instance reports the same default field-of-view layer.
            get { return DefaultMapLayers.FovId; }
        }

        public MapItem ParentMapItem
        {
            get { return m_fieldOfViewMapItem; }
        }

        #endregion

        #region Properties Fields

        /// <summary>Registers a dependency property as backing store for the IsSelected property.</summary>
        public static readonly DependencyProperty IsSelectedProperty;

        #endregion

        /// <summary>
        /// The workspace is dereferenced at once, so it must not be null. Init reads privilege and
        /// licence synchronously, while geometry and thumbs are built later by
        /// InitializeFieldOfViewItem. That method runs at Loaded priority, after pending layout, so
        /// AdornerLayer.GetAdornerLayer in BuildArcThumbAdorner has a chance to find a layer
        /// instead of returning null.
        /// </summary>
        public FieldOfViewAdorner(FieldOfViewMapItem fieldOfViewMapItem, IWorkspace workspace)
        {
            m_fieldOfViewMapItem = fieldOfViewMapItem;
            m_workspace = workspace;
            m_proxy = workspace.Proxy;
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(InitializeFieldOfViewItem));
            Init();
        }

        #region IDisposable implementation.

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only forgets the thumb presenters and raises the disposed flag; that flag makes the
            // queued initializer and the dispatched PTZ and outline updates return early.
            if (m_fieldOfViewArcThumbsPresenter != null)
            {
                m_fieldOfViewArcThumbsPresenter.Clear();
            }

            m_isDisposed = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="FieldOfViewAdorner"/> class.
        /// </summary>
        ~FieldOfViewAdorner()
        {
            // Runs the same work as an explicit Dispose, since the disposing argument is not
            // consulted.
            Dispose(false);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Registers IsSelected with a default of false and a change callback, and builds the two
        /// shared brushes once for all instances.
        /// </summary>
        static FieldOfViewAdorner()
        {
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(FieldOfViewAdorner),
                new PropertyMetadata(false, OnIsSelectedPropertyChanged));
            s_fovBrushFixed = CreateFovBrush(Colors.DodgerBlue);
            s_fovBrushMobile = CreateFovBrush(Colors.Lime);
        }

        /// <summary>
        /// Creates a gradient brush to represent field of view.
        /// </summary>
        /// <param name="color">Gradient color.</param>
        /// <returns>Radial gradient brush.</returns>
        private static RadialGradientBrush CreateFovBrush(Color color)
        {
            // Goes from the full colour at the centre to the same colour with alpha 0 at the rim,
            // for example DodgerBlue fading to transparent blue, with the whole brush at half
            // opacity. Freezing makes it read-only, so one instance can be shared by every
            // adorner.
            RadialGradientBrush gradient = new RadialGradientBrush();

            gradient.Center = new Point(0.5, 0.5);
            gradient.GradientOrigin = new Point(0.5, 0.5);
            gradient.RadiusX = 0.5;
            gradient.RadiusY = 0.5;
            gradient.Opacity = 0.5;

            GradientStop color0Stop = new GradientStop();
            color0Stop.Color = color;
            color0Stop.Offset = 0.0;
            gradient.GradientStops.Add(color0Stop);

            GradientStop color1Stop = new GradientStop();
            color1Stop.Color = Color.FromArgb(0, color.R, color.G, color.B);
            color1Stop.Offset = 1.0;
            gradient.GradientStops.Add(color1Stop);

            gradient.Freeze();
            return gradient;
        }

        /// <summary>
        /// Thumbs exist only in designer mode; each one gets an AdornerContentPresenter in the
        /// second list when an adorner layer was found.
        /// </summary>
        private readonly List<FieldOfViewArcThumb> m_fieldOfViewArcThumbs = new List<FieldOfViewArcThumb>();
        private readonly List<AdornerContentPresenter> m_fieldOfViewArcThumbsPresenter = new List<AdornerContentPresenter>();
        /// <summary>
        /// Start, middle and end points of the arc in the map item's pixel space; ArrangeOverride
        /// pairs them with m_fieldOfViewArcThumbs by position.
        /// </summary>
        private List<Point> m_arcPoints = new List<Point>();

        #endregion

        #region Properties Callbacks

        /// <summary>
        /// Called when IsSelected has changed state.
        /// </summary>
        /// <param name="d">Dependency object.</param>
        /// <param name="e">Property changed event argument.</param>
        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback required by the dependency property; it forwards to the instance
            // that changed.
            var item = d as FieldOfViewAdorner;

            if (item != null)
            {
                item.OnIsSelectedChanged();
            }
        }

        /// <summary>
        /// Called by OnIsSelectedPropertyChanged when IsSelected has changed state.
        /// </summary>
        private void OnIsSelectedChanged()
        {
            // Shows or hides the thumbs, recomputes their target points and forces an arrange
            // pass, which is where the thumbs are actually placed.
            UpdateThumbsVisibility();
            RefreshArcPoints();
            InvalidateArrange();
        }

        /// <summary>
        /// Zoom is taken from the map item as it stands, because a drag changes only pan, tilt and
        /// distance.
        /// </summary>
        private void OnPtzChanged()
        {
            if (PtzChanged != null)
                PtzChanged(this, new FieldOfViewAdornerPtzArgs(MapItemGuid, m_pan, m_tilt, m_fieldOfViewMapItem.Zoom));
        }

        /// <summary>
        /// This event is raised when pan, tilt or zoom values has been changed due to a mouse drag.
        /// </summary>
        public event EventHandler<FieldOfViewAdornerPtzArgs> PtzChanged;

        public event EventHandler<EntityIdChangedArgs> EntityIdChanged;
        #endregion

        /// <summary>
        /// When the mouse enter the Fov during a drag the underlying map should ignore the drag map event.
        /// </summary>
        /// <param name="e">MouseEventArgs.</param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Steering starts only outside designer mode, for an entity that resolves to a PTZ
            // camera, with a valid licence and the PTZ privilege; an unknown entity yields no
            // camera and no drag. Capturing the mouse keeps move and up events arriving even when
            // the pointer leaves the element.
            base.OnPreviewMouseDown(e);
            var cam = m_proxy.EntityManager.GetEntity<IBOCamera>(m_fieldOfViewMapItem.EntityId);

            if (!m_fieldOfViewMapItem.IsInDesignerMode && cam != null && cam.IsPtz && IsLicenseValid && m_hasPrivilege)
            {
                m_isMovingPTZFov = true;
                CaptureMouse();
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Each move during a drag recomputes the angle, pan, tilt and reach from the pointer
            // position.
            if (m_isMovingPTZFov)
            {
                Point mouseLocation = e.GetPosition(this);
                MovePtzToPixelCoordinates(mouseLocation);
            }
        }

        /// <summary>
        /// The mouse point is relative to this element, and the map item's half size is taken as
        /// the camera position.
        /// </summary>
        public void MovePtzToPixelCoordinates(Point mouseLocation)
        {
            // We set pan, tilt and zoom depending on the location of the mouse in relation to FoV item.
            double x = mouseLocation.X;
            double y = mouseLocation.Y;
            var centerItem = new Point(m_fieldOfViewMapItem.ActualWidth / 2,
               m_fieldOfViewMapItem.ActualHeight / 2);

            // Atan of dy/dx only covers -90..90, so the steps below recover the full circle and
            // shift the zero to screen up. For example, pointer right of centre: 0 + 90 = 90;
            // pointer left: 0 + 180 + 90 = 270; pointer straight above: -90 + 90 = 0.
            double angleInRadians = Math.Atan((y - centerItem.Y) / (x - centerItem.X));

            //Transform the angle from being relative to the x axe to be relative to the y axe.
            double newAngle = angleInRadians * 180 / Math.PI;
            if (x - centerItem.X < 0)
            {
                newAngle += 180;
            }
            // The screen bearing becomes the wedge angle at once, and the camera pan is derived
            // from it.
            newAngle += 90;
            //We set immediately the field of view angle to respond at user moves and to increase the expectancy of the control.
            Angle = newAngle;

            //Computation of the value of pan
            m_pan = (newAngle - (m_fieldOfViewMapItem.Offset - m_fieldOfViewMapItem.HardwareOffset)) % 360;
            // C# % keeps the dividend's sign, so the result lies between -360 and 360; one
            // correction on each side folds it into -180..180. Example: newAngle 350, Offset 30,
            // HardwareOffset 10 gives 350 - 20 = 330, then 330 - 360 = -30.
            if (m_pan < -180)
            {
                m_pan += 360;
            }

            if (m_pan > 180)
            {
                m_pan -= 360;
            }

            //Computation of the value of tilt
            var distanceInPixel = Math.Sqrt(Math.Pow(x - m_fieldOfViewMapItem.ActualWidth / 2, 2) +
               Math.Pow(y - m_fieldOfViewMapItem.ActualHeight / 2, 2));

            // The pixel distance becomes meters through the map scale and is capped at the item's
            // MaxDistance.
            var distanceInMeters = ComputeCurrentDistanceFromPixelToMeters(distanceInPixel);
            if (distanceInMeters > m_fieldOfViewMapItem.MaxDistance)
            {
                distanceInMeters = m_fieldOfViewMapItem.MaxDistance;
            }

            // Tilt is 90 degrees minus the angle whose tangent is ground distance over altitude.
            // Example: altitude 10 m and distance 10 m give atan(1) = 45 degrees, so tilt 45;
            // distance 0 gives tilt 90, straight down.
            angleInRadians = -Math.Atan(distanceInMeters / m_fieldOfViewMapItem.Altitude);
            angleInRadians = angleInRadians + Math.PI / 2; //It is relative to the x axe.
            m_tilt = angleInRadians * 180 / Math.PI;
            // A reversed mount reports tilt with the opposite sign, matching
            // UpdateFromCoordinates, which sets IsReversed from a negative tilt.
            if (m_fieldOfViewMapItem.IsReversed)
            {
                m_tilt *= -1;
            }

            // Distance is kept in meters; ComputeCurrentDistance turns it back into pixels for
            // drawing.
            m_fieldOfViewMapItem.Distance = distanceInMeters;

            m_isLastUpdateByUser = true;
            // Outside a drag, for example when called directly, the new values are reported at
            // once; during a drag they wait for the button-up.
            if (!m_isMovingPTZFov)
            {
                OnPtzChanged();
            }

            UpdateFieldOfView();
        }

        /// <summary>
        /// Perform the final update of the field of view by sending to the Security Center the new pan,
        /// tilt and zoom values of the camera.
        /// </summary>
        /// <param name="e">MouseEventArgs.</param>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The final pan, tilt and zoom are sent once per drag. The flag is cleared even when
            // no drag was in progress.
            base.OnPreviewMouseLeftButtonUp(e);
            if (m_isMovingPTZFov)
            {
                ReleaseMouseCapture();
                OnPtzChanged();
            }

            m_isMovingPTZFov = false;
        }

        /// <summary>
        /// Nothing is drawn until CreateFieldOfView has built the path and pen.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (m_path != null && m_pathPen != null)
            {
                // The clip limits the gradient circle to the current outline, whether that is the
                // plain figure or the obstacle-trimmed polygon.
                drawingContext.PushClip(m_path.Data);

                // Re-centres on the item's actual size at each render; CreateTransformGroup and
                // UpdateTransformGroup use the declared Width and Height instead.
                m_tranlateTransform.X = m_fieldOfViewMapItem.ActualWidth / 2;
                m_tranlateTransform.Y = m_fieldOfViewMapItem.ActualHeight / 2;
                m_ellipseGeometry.Center = new Point(m_tranlateTransform.X, m_tranlateTransform.Y);

                drawingContext.DrawGeometry(m_fovBrush, null, m_ellipseGeometry);
                // Draws the outline with its thin black pen after the fill, then drops the clip so
                // later drawing is unaffected.
                drawingContext.DrawGeometry(m_path.Fill, m_pathPen, m_path.Data);
                drawingContext.Pop();
            }

            // Runs on every render so the thumbs follow the outline when it changes.
            UpdateThumbsPosition();
        }

        private void UpdateThumbsPosition()
        {
            // When selected, asks the adorner layer hosting the first presenter to re-lay out the
            // adorners attached to this element. With no presenters, for example outside designer
            // mode, it returns at once.
            if (m_isSelected)
            {
                if (m_fieldOfViewArcThumbsPresenter == null) return;
                var contentPresenter = m_fieldOfViewArcThumbsPresenter.FirstOrDefault();
                if (contentPresenter == null) return;
                var adornerLayer = AdornerLayer.GetAdornerLayer(contentPresenter);
                adornerLayer?.Update(this);
            }
        }

        public void ApplyNewOffset(double offset)
        {
            // Only forwards to the map item; no redraw is triggered here.
            m_fieldOfViewMapItem?.ApplyNewOffset(offset);
        }

        #region Private Methods

        private void InitializeFieldOfViewItem()
        {
            // Disposal can happen before this queued callback runs, in which case nothing is
            // built.
            if (m_isDisposed)
            {
                return;
            }

            if (m_fieldOfViewMapItem != null)
            {
                // Angle is set first so that CreateTransformGroup picks up the stored orientation.
                // The setter's UpdateFieldOfView does nothing harmful at this point because the
                // rotate transform does not exist yet.
                Angle = m_fieldOfViewMapItem.Offset;

                if (m_fieldOfViewMapItem != null)
                {
                    CreateFieldOfView();
                    InitThumbs();
                    RefreshArcPoints();
                }
            }
        }

        /// <summary>
        /// No redraw is triggered here. Until an engine is set, pixel distances are 0, the obstacle
        /// path is skipped and RefreshFieldOfView does nothing.
        /// </summary>
        public void SetMapEngine(IMapEngine mapEngine)
        {
            m_mapEngine = mapEngine;
        }

        /// <summary>
        /// Re-reads the offset and re-chooses brush and hit testing, since a new entity may differ
        /// in being fixed or mobile, then tells listeners the ids.
        /// </summary>
        public void UpdateFieldOfViewEntity(Guid oldEntityId, Guid newEntityId)
        {
            if (m_fieldOfViewMapItem != null)
            {
                Angle = m_fieldOfViewMapItem.Offset;
            }

            UpdateFovBrush();

            if (EntityIdChanged != null)
                EntityIdChanged(this, new EntityIdChangedArgs(oldEntityId, newEntityId));            
        }

        /// <summary>
        /// While the user is dragging, camera reports are dropped so they do not pull the wedge
        /// away from the pointer.
        /// </summary>
        public void UpdatePtzFromCoordinates(double pan, double tilt, double zoom)
        {
            // Do not update the field of view when the user is modifying it manually.
            if (m_isMovingPTZFov)
            {
                return;
            }

            // The disposed check sits inside the action because BeginInvoke runs it later, when
            // the adorner may already be disposed.
            Action action = () =>
            {
                if (!m_isDisposed)
                {
                    this.UpdateFromCoordinates(pan, tilt, zoom);
                }
            };

            // WPF objects may only be touched on their dispatcher thread, so calls from other
            // threads are queued rather than run directly.
            if (this.Dispatcher.CheckAccess())
                action();
            else
                this.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Arrange the children based on the mouse location.
        /// This allow the use of point coordinates on thumb control (ActualWidth, ActualHeight).
        /// </summary>
        /// <param name="finalSize">Final size.</param>
        /// <returns>Final size used.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Each thumb gets a square of AnchorPointThumbSize (7) centred on its arc point. For
            // example, point (100, 40) gives the rectangle from (96.5, 36.5) sized 7 by 7. Outside
            // designer mode the thumb list is empty and the loop does nothing.
            var pIndex = m_arcPoints.GetEnumerator();
            foreach (FieldOfViewArcThumb child in m_fieldOfViewArcThumbs)
            {
                pIndex.MoveNext();
                Point location = pIndex.Current;
                double startX = location.X - (child.AnchorPointThumbSize / 2);
                double startY = location.Y - (child.AnchorPointThumbSize / 2);
                var rect = new Rect(new Point(startX, startY), new Size(child.AnchorPointThumbSize, child.AnchorPointThumbSize));
                child.Arrange(rect);
            }

            // Queued rather than called so the adorner layer re-lays out after this arrange pass
            // completes.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(UpdateThumbsPosition));

            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index must be below VisualChildrenCount, as the layout system guarantees.
            return m_visualChildren[index];
        }

        /// <summary>
        /// Updates the field of view.
        /// First creates the arc of the field of view.
        /// Second applies the transform: Start by rotating then translating the couple line-arc at the
        /// right place.
        /// </summary>
        private void RefreshFieldOfView()
        {
            // Updates the plain line-and-arc figure and needs both an engine and a built geometry.
            // The rotation puts the figure's start edge at 270 + Angle - AngleOfView/2. For
            // example, Angle 90 and AngleOfView 60 give (270 + 90 - 30) % 360 = 330.
            if (m_mapEngine != null && m_rtArc != null)
            {
                var distance = ComputeCurrentDistance();
                // Puts the figure's own geometry back as the path data before its segments are
                // edited.
                m_path.Data = m_pathGeometry;
                UpdateTransformGroup();
                m_rtArc.Angle = (270 + Angle - m_fieldOfViewMapItem.AngleOfView / 2) % 360;
                m_lineSegment.Point = new Point(distance, 0);
                // The arc spans AngleOfView divided by Zoom, so it must be drawn as a large arc
                // once that reaches 180 degrees. For example, 60 at zoom 2 spans 30 degrees.
                m_arcSegment.IsLargeArc = m_fieldOfViewMapItem.AngleOfView / m_fieldOfViewMapItem.Zoom >= 180;
                m_arcSegment.Size = new Size(Math.Abs(distance), Math.Abs(distance));
                m_arcSegment.Point = GetArcPointToDisplay(distance);
                m_ellipseGeometry.RadiusX = distance;
                m_ellipseGeometry.RadiusY = distance;
                RefreshArcPoints();
                InvalidateVisual();
            }
        }

        private void RefreshFovWithMapItemps(List<IMapObject> items)
        {
            // Does nothing until geometry exists; callers pass an empty list when no obstacle
            // search is wanted.
            if (items != null && m_rtArc != null)
            {
                Action action = () =>
                {
                    List<Segment> segments = new List<Segment>();

                    // Even when disposal was not detected, an empty segment list still reaches
                    // ComputeNewFov, which then draws an unobstructed sector.
                    if (!m_isDisposed)
                    {
                        var mapHost = m_fieldOfViewMapItem.MapHost;
                        if (mapHost != null && items.Count > 0)
                        {
                            Coordinate camLocation = m_fieldOfViewMapItem.Location;
                            Point? camLocationPx = m_mapEngine.CoordinateToPixel(new Coordinate(camLocation.Latitude, camLocation.Longitude));
                            var maxDistance = m_fieldOfViewMapItem.Distance;

                            if (mapHost.GetMap() is IBOMap map && camLocationPx != null)
                            {
                                // The search box around the camera reaches twice the reach scaled
                                // by the map's scale factor on each side. For example, Distance 50
                                // and scaleFactor 1 give a half-size of 100 m, which is 100 /
                                // 111111 of latitude on a geolocated map.
                                var scaleFactor = map.ScaleFactor;

                                //The offset is computed in both geo localized and non localized case because the optimization on verification of items intersection is not reliable.
                                Coordinate topLeftOffset;
                                Coordinate bottomRightOffset;
                                if (map.GeoLocalized)
                                {
                                    topLeftOffset = new Coordinate(camLocation.Latitude - maxDistance * scaleFactor * 2 / MeterToCoordConversion, camLocation.Longitude + maxDistance * scaleFactor * 2 / (MeterToCoordConversion * Math.Cos(camLocation.Latitude)));
                                    bottomRightOffset = new Coordinate(camLocation.Latitude + maxDistance * scaleFactor * 2 / MeterToCoordConversion, camLocation.Longitude - maxDistance * scaleFactor * 2 / (MeterToCoordConversion * Math.Cos(camLocation.Latitude)));
                                }
                                else
                                {
                                    // On a non-geolocated map the reach is used directly in map
                                    // coordinate units.
                                    topLeftOffset = new Coordinate(camLocation.Latitude - maxDistance * scaleFactor * 2, camLocation.Longitude - maxDistance * scaleFactor * 2);
                                    bottomRightOffset = new Coordinate(camLocation.Latitude + maxDistance * scaleFactor * 2, camLocation.Longitude + maxDistance * scaleFactor * 2);
                                }

                                // Latitude goes into X and longitude into Y, both for this box and
                                // for the edge lines below, so the containment test compares like
                                // with like.
                                Point topLeft = new Point(topLeftOffset.Latitude, topLeftOffset.Longitude);
                                Point bottomRight = new Point(bottomRightOffset.Latitude, bottomRightOffset.Longitude);
                                Rect rect = new Rect(topLeft, bottomRight);

                                // Only shapes flagged as blocking the view contribute edges.
                                IEnumerable<MOShape> moShapeList = from x in items.OfType<MOShape>()
                                                                   where x.BlockFieldOfView
                                                                   select x;

                                RectangleGeometry arc = new RectangleGeometry() { Rect = rect };
                                foreach (var item in moShapeList)
                                {
                                    // Edges come back in pixel space and are turned into
                                    // coordinates only for the box test; the kept segments stay in
                                    // pixels for ComputeNewFov.
                                    foreach (var pair in GetSegmentFromItemInReach(item))
                                    {
                                        Coordinate startPoint = m_mapEngine.PixelToCoordinate(pair.PointA);
                                        Coordinate endPoint = m_mapEngine.PixelToCoordinate(pair.PointB);
                                        LineGeometry line = new LineGeometry(new Point(startPoint.Latitude, startPoint.Longitude), new Point(endPoint.Latitude, endPoint.Longitude));

                                        // A non-empty intersection detail means the edge lies
                                        // inside the box or crosses it; edges wholly outside are
                                        // dropped.
                                        if (arc.FillContainsWithDetail(line) != IntersectionDetail.Empty)
                                        {
                                            segments.Add(pair);
                                        }
                                    }
                                }
                            }
                        }

                        ComputeNewFov(segments);
                    }
                };
                if (this.Dispatcher.CheckAccess())
                    action();
                else
                    this.Dispatcher.BeginInvoke(action);
            }
        }

        private bool IsDistanceInRange(Coordinate p1, Coordinate p2, double maxDistance)
        {
            // Without a map engine no distance can be measured, so the answer is false.
            if (m_mapEngine != null)
            {
                if (m_mapEngine.IsGeoLocalized)
                {
                    // Geolocated maps compare true ground distance in meters; other maps let
                    // GeoTools decide with the engine's help.
                    return GeoTools.GetDistanceInMeters(p1.Latitude, p1.Longitude, p2.Latitude, p2.Longitude) <= maxDistance;
                }
                else
                {
                    return GeoTools.IsCoordinateInRange(p1, p2, maxDistance, m_mapEngine);
                }
            }

            return false;
        }

        private bool IsShortestDistanceInRange(Coordinate firstPoint, Coordinate secondPoint, FieldOfViewMapItem fieldOfViewMapItem)
        {
            // Either endpoint within reach settles it; otherwise the point of the line nearest the
            // camera is tested.
            bool result = IsDistanceInRange(firstPoint, fieldOfViewMapItem.Location, fieldOfViewMapItem.Distance);
            if (!result)
            {
                result = IsDistanceInRange(secondPoint, fieldOfViewMapItem.Location, fieldOfViewMapItem.Distance);
            }

            if (!result)
            {
                Coordinate pointFromLine = new Coordinate();
                var a = (firstPoint.Longitude - secondPoint.Longitude);

                // Equal longitudes would make the slope below divide by zero, so that case is
                // answered true without a distance test.
                if (a == 0)
                    return true;

                // Treats latitude as y and longitude as x, writing the line through the two points
                // as lat = b * lon + c.
                var b = (firstPoint.Latitude - secondPoint.Latitude) / (firstPoint.Longitude - secondPoint.Longitude);

                var c = (firstPoint.Longitude * secondPoint.Latitude - secondPoint.Longitude * firstPoint.Latitude) / (firstPoint.Longitude - secondPoint.Longitude);

                // d is the camera's vertical offset from the line scaled by 1 / (1 + b²); moving
                // b*d in longitude and -d in latitude lands on the perpendicular foot.
                var d = (fieldOfViewMapItem.Location.Latitude - b * fieldOfViewMapItem.Location.Longitude - c) / (1 + Math.Pow(b, 2));

                pointFromLine.Longitude = fieldOfViewMapItem.Location.Longitude + b * d;
                pointFromLine.Latitude = fieldOfViewMapItem.Location.Latitude - d;

                result = IsDistanceInRange(pointFromLine, fieldOfViewMapItem.Location, fieldOfViewMapItem.Distance);
            }

            return result;
        }

        private List<Segment> GetSegmentFromItemInReach(MapObject mapObject)
        {
            // Non-shapes and shapes not flagged as blocking yield null instead of an empty list.
            if (mapObject == null || mapObject is MOShape && !(mapObject as MOShape).BlockFieldOfView)
            {
                return null;
            }

            MOShape moShape = mapObject as MOShape;
            if (moShape == null)
            {
                return null;
            }

            var pairList = new List<Segment>();
            Point? rectCenterPosition = m_mapEngine.CoordinateToPixel(new Coordinate(moShape.Latitude, moShape.Longitude));
            // Points hold longitude in X and latitude in Y. Each one is converted to pixels and
            // rotated around the shape's centre pixel by the shape's Rotation, so the edges match
            // what is drawn on screen.
            for (int i = 0; i < moShape.Points.Count - 1; i++)
            {
                var shapePoint = new Coordinate(moShape.Points[i].Y, moShape.Points[i].X);
                Point pixelShapePoint = m_mapEngine.CoordinateToPixel(shapePoint).Value;
                pixelShapePoint = GeoTools.GetRotatedPoint(pixelShapePoint, rectCenterPosition.Value, moShape.Rotation);

                var shapePointNext = new Coordinate(moShape.Points[i + 1].Y, moShape.Points[i + 1].X);
                Point pixelShapePointNext = m_mapEngine.CoordinateToPixel(shapePointNext).Value;
                pixelShapePointNext = GeoTools.GetRotatedPoint(pixelShapePointNext, rectCenterPosition.Value, moShape.Rotation);
                var pair = new Segment(pixelShapePoint, pixelShapePointNext);
                pairList.Add(pair);
            }

            // n points give n - 1 edges from consecutive pairs. Closed shapes with more than two
            // points also get the last-to-first edge, so a four-point polygon yields 4 edges,
            // while a polyline or a two-point shape gets no closing edge.
            if (moShape.Points.Count > 2)
            {
                var polygon = moShape as MOPolygon;
                if (polygon == null || !polygon.IsPolyline)
                {
                    var firstShapePoint = new Coordinate(moShape.Points[0].Y, moShape.Points[0].X);
                    Point pixelPointFirst = m_mapEngine.CoordinateToPixel(firstShapePoint).Value;
                    pixelPointFirst = GeoTools.GetRotatedPoint(pixelPointFirst, rectCenterPosition.Value, moShape.Rotation);

                    var lastShapePoint = new Coordinate(moShape.Points[moShape.Points.Count - 1].Y, moShape.Points[moShape.Points.Count - 1].X);
                    Point pixelPointLast = m_mapEngine.CoordinateToPixel(lastShapePoint).Value;
                    pixelPointLast = GeoTools.GetRotatedPoint(pixelPointLast, rectCenterPosition.Value, moShape.Rotation);

                    var lastFirstpair = new Segment(pixelPointFirst, pixelPointLast);
                    pairList.Add(lastFirstpair);
                }
            }

            return pairList;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The length arrives in pixels and is stored in meters. For example, with a scale of 2
        /// pixels per meter, 100 pixels become 50 m.
        /// </summary>
        internal void SetLength(double distance)
        {
            var distanceConv = ComputeCurrentDistanceFromPixelToMeters(distance);
            m_fieldOfViewMapItem.Distance = distanceConv;
            UpdateFieldOfView();
        }

        /// <summary>
        /// With a workspace, an engine and a map host, the outline is rebuilt with obstacles;
        /// otherwise only the plain figure is refreshed.
        /// </summary>
        internal void UpdateFieldOfView()
        {
            if (m_workspace != null && m_mapEngine != null)
            {
                var mapHost = m_fieldOfViewMapItem.MapHost;
                if (mapHost != null && m_fieldOfViewMapItem != null)
                {
                    IBOMap map = mapHost.GetMap();

                    // On geolocated maps the wedge's size is compared with the visible area. For
                    // example, a wedge 0.0005 degrees wide in a view 0.1 degrees wide is a ratio
                    // of 0.005, below 0.01, so it is drawn without any obstacle search.
                    if (map != null && map.GeoLocalized)
                    {
                        var fovDistance = m_fieldOfViewMapItem.Distance;

                        var scaleFactor = map.ScaleFactor;

                        var topLeftLocation = mapHost.ViewArea.TopLeft;
                        var bottomRightLocation = mapHost.ViewArea.BottomRight;

                        var viewWindowWidthInCoordinate = bottomRightLocation.Longitude - topLeftLocation.Longitude;
                        var viewWindowHeightInCoordinate = bottomRightLocation.Latitude - topLeftLocation.Latitude;

                        var fovWidthInCoordinate = (fovDistance * scaleFactor / (MeterToCoordConversion * Math.Cos(m_fieldOfViewMapItem.Location.Latitude)));
                        var fovHeightInCoordinate = (fovDistance * scaleFactor / MeterToCoordConversion);

                        //We don't refresh the field of view window has it would create the appearance of a flickering effect
                        if ((Math.Abs(fovWidthInCoordinate / viewWindowWidthInCoordinate) < 0.01) || (Math.Abs(fovHeightInCoordinate / viewWindowHeightInCoordinate) < 0.01))
                        {
                            // An empty list still goes through ComputeNewFov, which then draws an
                            // unobstructed sector.
                            RefreshFovWithMapItemps(new List<IMapObject>());
                            return;
                        }
                    }

                    // Only shapes whose views are inside the visible area are considered as
                    // obstacles.
                    var allControls = mapHost.GetViews();
                    var filteredControls = new List<IMapObject>();
                    foreach (var item in allControls)
                    {
                        if(item.InViewArea && item.MapObject is MOShape)
                            filteredControls.Add(item.MapObject);
                    }
                    RefreshFovWithMapItemps(filteredControls);
                }
                else
                {
                    RefreshFieldOfView();
                }
            }
            else
            {
                RefreshFieldOfView();
            }
        }

        private Point GetArcPointToDisplay(double distance)
        {
            var offset = m_fieldOfViewMapItem.AngleOfView / m_fieldOfViewMapItem.Zoom;

            return new Point(Math.Cos(offset * Math.PI / 180) * distance,
               Math.Sin(offset * Math.PI / 180) * distance);
        }


        private void ComputeNewFov(List<Segment> segments)
        {
            // Traces the outline polygon in pixels around the camera, writes it into the path
            // relative to the camera, and does nothing without an engine or when the camera's
            // position has no pixel.
            if (m_mapEngine != null)
            {
                var auxCenter = m_mapEngine.CoordinateToPixel(new Coordinate(m_fieldOfViewMapItem.Latitude,
                   m_fieldOfViewMapItem.Longitude));
                if (auxCenter == null)
                {
                    return;
                }
                var firstPoint = auxCenter.Value;

                // The sector's bounding angles in pixel space. For example, Angle 0 and
                // AngleOfView 60 give 240 to 300.
                double minAngle = 270 - m_fieldOfViewMapItem.AngleOfView / 2 - Angle;
                double maxAngle = 270 + m_fieldOfViewMapItem.AngleOfView / 2 - Angle;

                //If it's zoomed we reduce the segment to stop at the zoomed angle
                if (m_fieldOfViewMapItem.Zoom > 1 && m_fieldOfViewMapItem.AngleOfView > m_fieldOfViewMapItem.Zoom)
                {
                    // The sector is narrowed around its middle to AngleOfView / Zoom. For example,
                    // 60 at zoom 2 turns 240..300 into 255..285.
                    var middle = (minAngle + maxAngle) / 2;
                    var zoomedAngleOfView = m_fieldOfViewMapItem.AngleOfView / m_fieldOfViewMapItem.Zoom;
                    minAngle = middle - zoomedAngleOfView / 2;
                    maxAngle = middle + zoomedAngleOfView / 2;
                }

                // The reach in pixels, after the MaxDistance cap.
                var distance = ComputeCurrentDistance();

                // Every edge and sample ray starts from this horizontal segment of reach length
                // and is rotated by its angle minus 180.
                var minPoint = new Point(firstPoint.X + distance, firstPoint.Y);
                var minSegment = new Segment(firstPoint, minPoint);

                var minSegmentToView = new Segment(firstPoint, minPoint);
                minSegmentToView.Rotate(minAngle - 180);

                var maxPoint = new Point(firstPoint.X + distance, firstPoint.Y);
                var maxSegment = new Segment(firstPoint, maxPoint);
                maxSegment.Rotate(maxAngle - 180);

                // The sort origin for GetFovPoints, a quarter turn before minAngle, kept above
                // -180.
                var maxStart = minAngle - 90;
                if (maxStart < -180)
                {
                    maxStart += 360;
                }

                var pointList = new List<Point>();
                var firstArcList = new List<Segment>();

                var approximateHorizon = new List<Point>();
                var secondArcList = new List<Segment>();

                int i = 0;

                // One sample per whole degree across the sector. Consecutive samples form
                // firstArcList, the chords that follow the reach circle.
                for (var j = minAngle; j <= maxAngle; j++)
                {
                    Segment segment = new Segment(minSegment.PointA, minSegment.PointB);
                    segment.Rotate(j - 180);
                    pointList.Add(segment.PointB);

                    if (i > 0 && i < pointList.Count)
                    {
                        firstArcList.Add(new Segment(pointList[i - 1], pointList[i]));
                    }

                    // Every 45th sample and the last ones become the corners of a coarse horizon.
                    // For example, 240..300 keeps samples 0, 45, 59 and 60, plus the exact end
                    // point added after the loop.
                    if (i % 45 == 0 || j + 1 >= maxAngle)
                    {
                        approximateHorizon.Add(segment.PointB);
                    }

                    i++;
                }

                var maxSegmentToView = new Segment(minSegment.PointA, minSegment.PointB);
                maxSegmentToView.Rotate(maxAngle - 180);
                approximateHorizon.Add(maxSegmentToView.PointB);

                // Each coarse chord is pushed out to twice the reach, so the fan of triangles from
                // the camera through these chords covers the whole sector even though straight
                // chords cut inside the arc.
                for (int j = 0; j < approximateHorizon.Count - 1; j++)
                {
                    Point firstPointHorizon = MultiplySegmentBy(2, new Segment(minSegment.PointA, approximateHorizon[j])).PointB;
                    Point secondPointHorizon = MultiplySegmentBy(2, new Segment(minSegment.PointA, approximateHorizon[j + 1])).PointB;

                    secondArcList.Add(new Segment(firstPointHorizon, secondPointHorizon));
                }

                // firstArcList acts as the rim for crossing tests and secondArcList as the
                // coverage triangles.
                var arc = GetFovPoints(segments, firstArcList, secondArcList, minSegment.PointA, minSegmentToView, maxSegment, maxStart, distance);

                // Reuses the existing geometry and figure when there is one, so the path keeps the
                // same transform.
                if (!(m_path.Data is PathGeometry))
                {
                    m_path.Data = new PathGeometry();
                }

                var pathGeometry = (PathGeometry)m_path.Data;
                var pf = pathGeometry.Figures.Count > 0 ? pathGeometry.Figures.FirstOrDefault() : new PathFigure();
                if (pf == null) pf = new PathFigure();

                pf.StartPoint = new Point(0, 0);
                pf.IsClosed = true;
                //create a PathSegmentCollection object
                PathSegmentCollection pcol = new PathSegmentCollection();
                var arcCount = arc.Count;
                var arcFlag = false;

                for (var index = 0; index < arcCount; ++index)
                {
                    var arcPoint = arc[index];

                    // Points with NaN coordinates are skipped instead of breaking the figure.
                    if (double.IsNaN(arcPoint.X) || double.IsNaN(arcPoint.Y))
                        continue;

                    var isLargeArc = false;
                    PathSegment pSeg;
                    var previousPoint = index > 0 ? arc[index - 1] : new Point(double.NaN, double.NaN);
                    double distanceBetweenPoints = 0;

                    // Two consecutive points within 0.1 pixel of the same distance from the camera
                    // are treated as lying on the reach circle, so the stretch between them can be
                    // an arc.
                    if (!double.IsNaN(previousPoint.X))
                    {
                        var pointToCenter = new Segment(minSegment.PointA, arcPoint);
                        var previousPointToCenter = new Segment(minSegment.PointA, previousPoint);
                        var distanceOfArcPoint = pointToCenter.GetLength();
                        var distanceOfPreviousPoint = previousPointToCenter.GetLength();

                        if (Math.Abs(distanceOfArcPoint - distanceOfPreviousPoint) < 0.1)
                        {
                            distanceBetweenPoints = (new Segment(arcPoint, previousPoint)).GetLength();
                        }

                        // Their angles from the sort origin decide whether the arc between them
                        // has to be the large one, more than 180 degrees apart.
                        var newAngle = GetAngleFromStartAngle(pointToCenter, maxStart);
                        var previousAngle = GetAngleFromStartAngle(previousPointToCenter, maxStart);
                        isLargeArc = Math.Abs(newAngle - previousAngle) > 180;
                    }

                    // The first point is always reached by a straight line from the camera. After
                    // an arc, the next step is always a line, so two rim stretches are never
                    // joined by back-to-back arcs.
                    if (index != 0 && !distanceBetweenPoints.Equals(0) && !arcFlag)
                    {
                        pSeg = new ArcSegment
                        {
                            Point = new Point(arcPoint.X - minSegment.PointA.X, arcPoint.Y - minSegment.PointA.Y),
                            SweepDirection = SweepDirection.Counterclockwise,
                            IsLargeArc = isLargeArc,
                            Size = new Size(Math.Abs(distance), Math.Abs(distance))
                        };

                        arcFlag = true;
                    }
                    else
                    {
                        // Points are stored relative to the camera because the figure starts at
                        // (0,0) and the translate transform moves it to the item's centre.
                        pSeg = new LineSegment
                        {
                            Point = new Point(arcPoint.X - minSegment.PointA.X, arcPoint.Y - minSegment.PointA.Y)
                        };

                        arcFlag = false;
                    }

                    pcol.Add(pSeg);
                }
                //Assign the PathSegmentCollection to PathFigure
                pf.Segments = pcol;
                pathGeometry.Figures.Clear();
                pathGeometry.Figures.Add(pf);
                // Apply the transform to be able to reset from zero after a click or a drag.
                UpdateTransformGroup();
                // The points are already in final screen orientation, so the rotation is zeroed
                // after UpdateTransformGroup has set it and only the translation applies.
                m_rtArc.Angle = 0;
                m_ellipseGeometry.RadiusX = distance;
                m_ellipseGeometry.RadiusY = distance;

                RefreshArcPoints();
                InvalidateVisual();
            }
        }

        /// <summary>
        /// The points used to build the FoV are found from 1 to 90 degrees and then referred to on the real angle.
        /// The points from the fov are the intersections between the horizon and the FoV
        /// </summary>
        /// <param name="segments">The segments of line, one by Polygon</param>
        /// <param name="startSegment">The 'start' side of the FoV</param> 
        /// <param name="startAngle">The angle of the 'start' side of the FoV</param>
        /// <param name="endAngle">The angle of the 'end' side of the FoV</param> 
        /// <returns>The FoV points</returns>
        private List<Point> GetFovPointsFromAngles(List<Segment> segments, Segment startSegment, double startAngle, double endAngle)
        {
            List<Point> fovPoints = new List<Point>();
            // Samples whole-degree steps from startAngle, skipping exact multiples of 90. For each
            // ray it keeps the nearest obstacle hit, and rays that hit nothing add no point.
            for (double i = startAngle; i < endAngle; i++)
            {
                if (i % 90 != 0)
                {
                    var tempSegment = new Segment(startSegment.PointA, startSegment.PointB);

                    tempSegment.Rotate(i - 180);

                    Point temporaryPoint = new Point();
                    double minLength = double.MaxValue;

                    bool intersectionFound = false;

                    foreach (var segment in segments)
                    {
                        try
                        {
                            Point intersectionPoint;
                            if (segment.GetIntersectionPoint(tempSegment, out intersectionPoint))
                            {
                                Segment startPointToIntersect = new Segment(startSegment.PointA, intersectionPoint);
                                var length = startPointToIntersect.GetLength();

                                if (length < minLength)
                                {
                                    minLength = length;
                                    temporaryPoint = intersectionPoint;
                                    intersectionFound = true;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (intersectionFound)
                    {
                        fovPoints.Add(temporaryPoint);
                    }
                }
            }

            return fovPoints;
        }

        private static List<Point> GetFovPoints(List<Segment> segments, List<Segment> horizon, List<Segment> approximateHorizon, Point originPoint, Segment startSegment, Segment endSegment, double startAngle, double distance)
        {
            List<Point> fovPoints = new List<Point>();

            // The two sector edges end at their nearest obstacle hit, or at full reach when the
            // hit point comes back NaN.
            var closestPointStartAngle = GetClosestPointFromOrigin(startSegment, segments);
            var closestPointMaxAngle = GetClosestPointFromOrigin(endSegment, segments);
            fovPoints.Add(!double.IsNaN(closestPointStartAngle.X) ? closestPointStartAngle : startSegment.PointB);
            fovPoints.Add(!double.IsNaN(closestPointMaxAngle.X) ? closestPointMaxAngle : endSegment.PointB);

            // We only wish to add ordered and unique points, so we use a Hash Set.
            HashSet<Point> rangeAndViewPoints = new HashSet<Point>();
            foreach (var segment in segments)
            {
                // An obstacle endpoint counts only when it is within reach and inside one of the
                // coverage triangles.
                bool pointAInRange = new Segment(originPoint, segment.PointA).GetLength() <= distance;
                bool pointBInRange = new Segment(originPoint, segment.PointB).GetLength() <= distance;

                bool pointAInView = pointAInRange && IsPointInOneOfTriangles(segment.PointA, approximateHorizon, originPoint);
                bool pointBInView = pointBInRange && IsPointInOneOfTriangles(segment.PointB, approximateHorizon, originPoint);

                if (pointAInView)
                {
                    var segmentConverted = new Segment(startSegment.PointA, segment.PointA);
                    var segmentConvertedLen = segmentConverted.GetLength();
                    var factor = distance / segmentConvertedLen;
                    Segment transformed = MultiplySegmentBy(factor, segmentConverted);
                    // Alongside the corner itself, two points on the rim in the same direction are
                    // added, rotated by plus and minus 0.01 around the camera, so the outline can
                    // run from the rim to the corner on either side.
                    Point respectPointPlus = GeoTools.GetRotatedPoint(transformed.PointB, originPoint, 0.01);
                    Point respectPointMinus = GeoTools.GetRotatedPoint(transformed.PointB, originPoint, -0.01);

                    rangeAndViewPoints.Add(respectPointPlus);
                    rangeAndViewPoints.Add(segment.PointA);
                    rangeAndViewPoints.Add(respectPointMinus);
                }

                if (pointBInView)
                {
                    var segmentConverted = new Segment(startSegment.PointA, segment.PointB);
                    var segmentConvertedLen = segmentConverted.GetLength();
                    var factor = distance / segmentConvertedLen;
                    Segment transformed = MultiplySegmentBy(factor, segmentConverted);
                    Point respectPointPlus = GeoTools.GetRotatedPoint(transformed.PointB, originPoint, 0.01);
                    Point respectPointMinus = GeoTools.GetRotatedPoint(transformed.PointB, originPoint, -0.01);

                    rangeAndViewPoints.Add(respectPointPlus);
                    rangeAndViewPoints.Add(segment.PointB);
                    rangeAndViewPoints.Add(respectPointMinus);
                }
            }

            foreach (var segment in segments)
            {
                // Crossings of an obstacle edge with the rim chords, where an obstacle runs out of
                // the sector.
                foreach (var intersection in GetIntersectionPoints(segment, horizon))
                {
                    rangeAndViewPoints.Add(intersection);
                }

                //This computation is needed because we need to find the angles on the outside corners created by two Segments and the fov.
                GetIntersectionPoints(segment, segments.Except(new List<Segment> { segment })).ForEach(
                    point =>
                    {
                        // Crossings between two obstacle edges are kept only when they are within
                        // reach and in view.
                        if ((new Segment(originPoint, point).GetLength() <= distance) &&
                           IsPointInOneOfTriangles(point, approximateHorizon, originPoint))
                        {
                            rangeAndViewPoints.Add(point);
                        }
                    });
            }

            // Each candidate is replaced by the nearest obstacle hit on the ray from the camera to
            // it, so points hidden behind a closer obstacle are pulled in to where the view stops.
            foreach (Point point in rangeAndViewPoints)
            {
                var closestPoint = GetClosestPointFromOrigin(new Segment(startSegment.PointA, point), segments);
                fovPoints.Add(!double.IsNaN(closestPoint.X) ? closestPoint : point);
            }

            //Order the list of Point so that we can create the polygon
            fovPoints = fovPoints.OrderBy(p =>
                GetAngleFromStartAngle(new Segment(startSegment.PointA, p), startAngle)).ToList();
            return fovPoints;
        }

        private static bool IsPointInOneOfTriangles(Point point, List<Segment> segments, Point origin)
        {
            // Stops at the first containing triangle; an empty list gives false.
            bool isInside = false;
            foreach (var segment in segments)
            {
                isInside = IsPointInTriangle(point, origin, segment.PointA, segment.PointB);
                if (isInside)
                {
                    break;
                }
            }

            return isInside;
        }

        private static double GetAngleFromStartAngle(Segment segment, double startAngle)
        {
            // Folds the angle into roughly -0.005..359.995 relative to startAngle. For example, a
            // rotation of 10 with start 20 gives -10 + 360 = 350, while a point only 0.001 before
            // the start stays at -0.001 and sorts first instead of last.
            double result = segment.GetRotationFromVerticalAxis() - startAngle;
            if (result < -0.005)
            {
                result += 360;
            }
            else if (result > 359.995)
            {
                result -= 360;
            }

            return result;
        }

        /// <summary>
        /// Multiplies a segment by a factor by changing the length of segment (originPoint, segment) where originPoint is segment.PointA.
        /// </summary>
        /// <param name="factor">Factor by which the segment will be multiplied.</param>
        /// <param name="segment">Transfored segment.</param>
        /// <returns></returns>
        private static Segment MultiplySegmentBy(double factor, Segment segment)
        {
            // Scales PointB away from PointA; a null segment yields an all-NaN segment, which
            // callers can filter out.
            if (segment == null)
            {
                return new Segment(new Point(double.NaN, double.NaN), new Point(double.NaN, double.NaN));
            }

            // Example: A(0,0), B(3,4) and factor 2 give (6,8); the segment keeps its start and
            // direction.
            var x = (segment.PointB.X - segment.PointA.X) * factor + segment.PointA.X;
            var y = (segment.PointB.Y - segment.PointA.Y) * factor + segment.PointA.Y;
            var point = new Point(x, y);

            return new Segment(segment.PointA, point);
        }

        private static double Sign(Point p1, Point p2, Point p3)
        {
            // Cross product of p1 - p3 and p2 - p3: its sign gives the winding of the three
            // points, and it is zero when they are collinear.
            return (p1.X - p3.X) * (p2.Y - p3.Y) - (p2.X - p3.X) * (p1.Y - p3.Y);
        }

        /// <summary>
        /// Determine if a point located in a triangle (point, v1, v2).
        /// </summary>
        /// <param name="pt">Position of a point.</param>
        /// <param name="v1">First point position of a triangle.</param>
        /// <param name="v2">Second point position of a triangle.</param>
        /// <param name="v3">Third point position of a triangle.</param>
        /// <returns>A boolean value if the point is in one of the triangle.</returns>
        private static bool IsPointInTriangle(Point pt, Point v1, Point v2, Point v3)
        {
            bool b1, b2, b3;

            // Inside when all three edge tests agree, whichever way the triangle winds. For
            // example, triangle (0,0), (10,0), (0,10) gives values 20, 60 and 20 for point (2,2),
            // so it is inside, but gives 200, -300 and a third value for (20,20), so it is
            // outside.
            b1 = Sign(pt, v1, v2) < 0.0;
            b2 = Sign(pt, v2, v3) < 0.0;
            b3 = Sign(pt, v3, v1) < 0.0;

            return ((b1 == b2) && (b2 == b3));
        }

        private static Point GetClosestPointFromOrigin(Segment originSegment, List<Segment> segments)
        {
            // Returns a NaN point when nothing intersects, including for an empty list; callers
            // test X for NaN.
            Point closestPointFromOrigin = new Point(double.NaN, double.NaN);
            double minLength = double.MaxValue;
            foreach (var segment in segments)
            {
                try
                {
                    Point intersectionPoint;
                    if (segment.GetIntersectionPoint(originSegment, out intersectionPoint))
                    {
                        Segment startPointToIntersect = new Segment(originSegment.PointA, intersectionPoint);
                        var length = startPointToIntersect.GetLength();

                        // Distance is measured from the segment's PointA, the camera in every call
                        // here.
                        if (length < minLength)
                        {
                            minLength = length;
                            closestPointFromOrigin = intersectionPoint;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return closestPointFromOrigin;
        }

        private static List<Point> GetIntersectionPoints(Segment originalSegment, IEnumerable<Segment> otherSegments)
        {
            // Every hit is returned, duplicates included; a failing test for one segment is
            // skipped.
            var intersectionPoints = new List<Point>();
            foreach (var segment in otherSegments)
            {
                try
                {
                    Point intersectionPoint;
                    if (segment.GetIntersectionPoint(originalSegment, out intersectionPoint))
                    {
                        intersectionPoints.Add(intersectionPoint);
                    }
                }
                catch (Exception)
                {
                }
            }

            return intersectionPoints;
        }

        #endregion Public Methods

        #region Private Methods

        private double ComputeCurrentDistanceFromPixelToMeters(double distance)
        {
            // The engine's scale is in pixels per meter at the item's latitude, so dividing gives
            // meters.
            double currentRatio = ComputerCurrentRatio();
            return distance / currentRatio;
        }

        private double ComputeCurrentDistance()
        {
            if (m_mapEngine != null)
            {
                // Distance is capped at MaxDistance before scaling. For example, Distance 80,
                // MaxDistance 50 and a scale of 2 give 100 pixels.
                double maxDistance = m_fieldOfViewMapItem.MaxDistance;

                double currentDistance = m_fieldOfViewMapItem.Distance;
                if (currentDistance > maxDistance)
                {
                    currentDistance = maxDistance;
                }

                double currentRatio = ComputerCurrentRatio();

                return currentDistance * currentRatio;
            }

            return 0;
        }

        private double ComputerCurrentRatio()
        {
            if (m_mapEngine != null)
            {
                // The scale is taken at the camera's latitude; without an engine it is 0.
                return m_mapEngine.GetScale(m_fieldOfViewMapItem.Latitude);
            }

            return 0;
        }

        #endregion

        internal void UpdateFieldOfViewVisibility(bool showFieldOfView)
        {
            // Collapsed rather than Hidden, so the adorner takes no layout space while off.
            Visibility = showFieldOfView ? Visibility.Visible : Visibility.Collapsed;
            UpdateThumbsVisibility();
        }

        internal void UpdateThumbsVisibility()
        {
            var boolToVisibility = new BooleanToVisibilityConverter();
            if (m_fieldOfViewMapItem != null)
            {
                // Thumbs show only in designer mode, while selected and while the adorner itself
                // is visible; the converter maps false to Collapsed.
                var visibility = (Visibility)boolToVisibility.Convert(m_fieldOfViewMapItem.IsInDesignerMode && IsSelected && Visibility == Visibility.Visible, typeof(bool), null, null);
                foreach (var thumb in m_fieldOfViewArcThumbs)
                {
                    thumb.Visibility = visibility;
                }
            }
        }

        #region Private Methods

        private void Init()
        {
            // Privilege and feature availability are read once at construction; later changes are
            // not picked up by this instance.
            m_hasPrivilege = m_proxy.SecurityManager.IsPrivilegeGranted(
                (Guid)Privilege.BasicPtzOperations
            );
            IsLicenseValid =
                FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(
                    new[]
                    {
                        "39889E92-6622-44E2-B08D-3D7C3FC50D03"
                    }
               );
        }

        private void UpdateFovBrush()
        {
            // Starts from the fixed brush so a missing map item is drawn as fixed.
            m_fovBrush = s_fovBrushFixed;

            if (m_fieldOfViewMapItem != null)
            {
                bool isFixed = m_fieldOfViewMapItem.IsFixed;

                // Fixed cameras outside designer mode ignore hit testing, so mouse input goes
                // through to the map underneath.
                IsHitTestVisible = !isFixed || m_fieldOfViewMapItem.IsInDesignerMode;

                if (!isFixed)
                {
                    m_fovBrush = s_fovBrushMobile;
                }
            }
        }

        private FieldOfViewArcThumb BuildArcThumbAdorner(ArcPointLocation thumbLocation)
        {
            FieldOfViewArcThumb fieldOfViewArcThumb = null;
            // Start and end thumbs attach to the map item; the middle thumb also gets this adorner
            // so it can act on it. An unknown location yields null.
            switch (thumbLocation)
            {
                case ArcPointLocation.Start:
                    fieldOfViewArcThumb = new FieldOfViewArcThumbStart()
                    {
                        Cursor = Cursors.SizeAll,
                        AnchorPointThumbSize = 7,
                        ThumbLocation = thumbLocation
                    };
                    ((FieldOfViewArcThumbStart)fieldOfViewArcThumb).SetAdornedElement(m_fieldOfViewMapItem);
                    break;

                case ArcPointLocation.Middle:
                    fieldOfViewArcThumb = new FieldOfViewArcThumbMiddle()
                    {
                        Cursor = Cursors.SizeAll,
                        AnchorPointThumbSize = 7,
                        ThumbLocation = thumbLocation
                    };
                    ((FieldOfViewArcThumbMiddle)fieldOfViewArcThumb).SetFieldOfViewAdorner(this, m_fieldOfViewMapItem);

                    break;

                case ArcPointLocation.End:
                    fieldOfViewArcThumb = new FieldOfViewArcThumbEnd()
                    {
                        Cursor = Cursors.SizeAll,
                        AnchorPointThumbSize = 7,
                        ThumbLocation = thumbLocation
                    };
                    ((FieldOfViewArcThumbEnd)fieldOfViewArcThumb).SetAdornedElement(m_fieldOfViewMapItem);
                    break;
            }

            // Thumbs are tracked only in designer mode. If no adorner layer is found, the thumb is
            // kept but has no presenter, and UpdateThumbsPosition then finds nothing to update.
            if (m_fieldOfViewMapItem != null && m_fieldOfViewMapItem.IsInDesignerMode && fieldOfViewArcThumb != null)
            {
                m_fieldOfViewArcThumbs.Add(fieldOfViewArcThumb);
                var adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer != null)
                {
                    var acp = new AdornerContentPresenter(this, fieldOfViewArcThumb);
                    adornerLayer.Add(acp);
                    m_fieldOfViewArcThumbsPresenter.Add(acp);
                }
            }

            return fieldOfViewArcThumb;
        }

        /// <summary>
        /// Convert point location to degrees of angle.
        /// </summary>
        /// <param name="originLocation">The origin point of the arc.</param>
        /// <param name="pointLocation">The relative position of the points.</param>
        /// <returns>The relative angle for this FoV's point location.</returns>
        private double ConvertPointLocationToDegrees(Point originLocation, Point pointLocation)
        {
            double dx = (pointLocation.X - originLocation.X);
            double dy = (pointLocation.Y - originLocation.Y);
            // Atan2 gives -180..180 measured from the +x axis. Since y grows downward on screen,
            // positive angles turn clockwise; for example, dx 0 and dy 10 give 90, pointing down.
            return Math.Atan2(dy, dx) * 180 / Math.PI;
        }

        /// <summary>
        /// Convert a point location to degrees, using the FieldOfViewAdorner center to do so.
        /// </summary>
        /// <param name="pointLocation">The point to convert.</param>
        private double ConvertPointLocationToDegreesRelativeToMapItem(Point pointLocation)
        {
            // The field of view adorner center is always in the middle of the adorner space.
            var originLocation = new Point(m_fieldOfViewMapItem.ActualWidth / 2, m_fieldOfViewMapItem.ActualHeight / 2);
            // Uses the item's actual size, so it matches the centre used by OnRender and
            // GetArcPoint.
            return ConvertPointLocationToDegrees(originLocation, pointLocation);
        }

        /// <summary>
        /// Create a field of view.
        /// </summary>
        private void CreateFieldOfView()
        {
            m_path = new Path();

            UpdateFovBrush();

            m_path.Stroke = Brushes.Black;
            m_path.StrokeThickness = 0.3;

            m_pathGeometry = new PathGeometry { };
            PathFigure pf = new PathFigure() { };
            pf.StartPoint = new Point(0, 0);
            pf.IsClosed = true;
            // The figure is built with the raw Distance and full AngleOfView; the
            // UpdateFieldOfView call at the end recomputes it with pixel distances and the current
            // state.
            var endAngle = m_fieldOfViewMapItem.AngleOfView;

            m_lineSegment = new LineSegment()
            {
                Point = new Point(m_fieldOfViewMapItem.Distance, 0)
            };
            // Clockwise sweep from the end of the line at angle 0 to AngleOfView; for example, 60
            // degrees with Distance 100 ends at (50, 86.6).
            m_arcSegment = new ArcSegment()
            {
                IsLargeArc = (endAngle) >= 180,
                Point = new Point(Math.Cos(endAngle * Math.PI / 180) * m_fieldOfViewMapItem.Distance,
                                    Math.Sin(endAngle * Math.PI / 180) * m_fieldOfViewMapItem.Distance),
                Size = new Size(m_fieldOfViewMapItem.Distance, m_fieldOfViewMapItem.Distance),
                SweepDirection = SweepDirection.Clockwise
            };

            pf.Segments.Add(m_lineSegment);
            pf.Segments.Add(m_arcSegment);
            m_pathGeometry.Figures.Add(pf);
            m_path.Data = m_pathGeometry;
            // The transform goes on the geometry, so both the drawn outline and the clip in
            // OnRender use it.
            TransformGroup transformGroup = CreateTransformGroup();
            m_path.Data.Transform = transformGroup;

            // The map item receives the same Path object this adorner keeps editing.
            m_fieldOfViewMapItem.FieldOfView = m_path;
            m_pathPen = new Pen(m_path.Stroke, m_path.StrokeThickness);
            // The pen is fixed from the stroke at creation; later Stroke changes on the path would
            // not reach OnRender.
            m_ellipseGeometry = new EllipseGeometry(new Point(m_fieldOfViewMapItem.Width / 2, m_fieldOfViewMapItem.Height / 2), m_fieldOfViewMapItem.Distance, m_fieldOfViewMapItem.Distance);
            UpdateFieldOfView();
        }

        /// <summary>
        /// Creates a transform group made of a translate and a rotation transform.
        /// </summary>
        /// <returns>The new transform group.</returns>
        private TransformGroup CreateTransformGroup()
        {
            // Rotation is applied before translation, so the figure turns about the camera at its
            // own origin and is then moved to the item's centre; in the other order it would turn
            // about the element's corner.
            var transformGroup = new TransformGroup();
            m_tranlateTransform = new TranslateTransform();
            m_tranlateTransform.X = m_fieldOfViewMapItem.Width / 2;
            m_tranlateTransform.Y = m_fieldOfViewMapItem.Height / 2;
            m_rtArc = new RotateTransform();
            // Same start-edge rotation as RefreshFieldOfView: 270 puts angle 0 at screen up, and
            // subtracting half the view angle centres the sector on Angle.
            m_rtArc.Angle = (270 + Angle - m_fieldOfViewMapItem.AngleOfView / 2) % 360;
            transformGroup.Children.Add(m_rtArc);
            transformGroup.Children.Add(m_tranlateTransform);
            return transformGroup;
        }

        private void UpdateTransformGroup()
        {
            // Does nothing until CreateTransformGroup has built both transforms.
            if (m_tranlateTransform == null || m_rtArc == null)
            {
                return;
            }

            m_tranlateTransform.X = m_fieldOfViewMapItem.Width / 2;
            m_tranlateTransform.Y = m_fieldOfViewMapItem.Height / 2;
            m_rtArc.Angle = (270 + Angle - m_fieldOfViewMapItem.AngleOfView / 2) % 360;
        }

        private Point GetArcPoint(ArcPointLocation arcPointLocation)
        {
            double arcPointAngle = 0;
            switch (arcPointLocation)
            {
                case ArcPointLocation.Start:
                    // For example, Angle 0 and AngleOfView 60 place start, middle and end at 240,
                    // 270 and 300 degrees.
                    arcPointAngle = (270 + (Angle - (m_fieldOfViewMapItem.AngleOfView / 2))) % 360;
                    break;

                case ArcPointLocation.Middle:
                    arcPointAngle = (270 + Angle + 0) % 360;
                    break;

                case ArcPointLocation.End:
                    arcPointAngle = (270 + Angle + (m_fieldOfViewMapItem.AngleOfView / 2)) % 360;
                    break;
            }

            //We place the thumbs at the middle of the wall depending on the angle.
            double arcPointAngleInRadians = (arcPointAngle) * Math.PI / 180;

            // With radius 100 and a 200 by 200 item, the middle point at 270 degrees is (0 + 100,
            // -100 + 100) = (100, 0), and the start at 240 degrees is about (50, 13.4).
            var radius = ComputeCurrentDistance();

            double x = Math.Cos(arcPointAngleInRadians) * radius;
            double y = Math.Sin(arcPointAngleInRadians) * radius;

            x += m_fieldOfViewMapItem.ActualWidth / 2;
            y += m_fieldOfViewMapItem.ActualHeight / 2;
            return new Point(x, y);
        }

        private List<Point> GetArcPoints()
        {
            var startPoint = GetArcPoint(ArcPointLocation.Start);
            var middlePoint = GetArcPoint(ArcPointLocation.Middle);
            var endPoint = GetArcPoint(ArcPointLocation.End);

            return new List<Point> { startPoint, middlePoint, endPoint };
        }

        private void InitThumbs()
        {
            // Any earlier presenters are forgotten first; the thumbs themselves are built only
            // once the path exists.
            m_visualChildren = new VisualCollection(this);
            m_fieldOfViewArcThumbsPresenter.Clear();
            if (m_path != null)
            {
                // One thumb per ArcPointLocation value, in enum order.
                List<ArcPointLocation> list = Enum.GetValues(typeof(ArcPointLocation)).Cast<ArcPointLocation>().ToList();
                foreach (var location in list)
                {
                    BuildArcThumbAdorner(location);
                }

                UpdateThumbsVisibility();
            }
        }

        private void RefreshArcPoints()
        {
            // Replaces the list, so ArrangeOverride always reads a complete set of three.
            m_arcPoints = GetArcPoints();
        }

        private void UpdateFromCoordinates(double pan, double tilt, double zoom)
        {
            // In designer mode the live pan is stored but the drawn wedge is left as designed.
            if (m_fieldOfViewMapItem.IsInDesignerMode)
            {
                m_fieldOfViewMapItem.Pan = pan;
                return;
            }

            // Update pan
            Angle = (360 + pan + m_fieldOfViewMapItem.Offset - m_fieldOfViewMapItem.HardwareOffset) % 360;

            if (m_isLastUpdateByUser)
            {
                // When the user's drag produced a non-zero tilt but the camera reports 0, the
                // drag's tilt sign is flipped and resent once.
                if (tilt.Equals(0) && !m_tilt.Equals(0))
                {
                    m_tilt *= -1;
                    OnPtzChanged();
                }

                m_isLastUpdateByUser = false;
            }

            // Update tilt
            m_fieldOfViewMapItem.IsReversed = tilt < 0;
            // A negative tilt marks a reversed mount; the stored tilt is the magnitude capped at
            // 90.
            m_fieldOfViewMapItem.Tilt = Math.Abs(tilt) > 90 ? 90 : Math.Abs(tilt);

            var angleInRadians = Math.Abs(m_fieldOfViewMapItem.Tilt * Math.PI / 180);
            // Ground reach is altitude times tan(90° - tilt). For example, altitude 10 and tilt 45
            // give 10 m, and tilt 90 gives 0. Small tilts give very long reaches, which the cap
            // below limits to MaxDistance.
            var tiltDistance = m_fieldOfViewMapItem.Altitude * Math.Tan(Math.PI / 2 - angleInRadians); // in meters

            // Check we don't exceed our max fov's distance
            if (tiltDistance > m_fieldOfViewMapItem.MaxDistance)
            {
                tiltDistance = m_fieldOfViewMapItem.MaxDistance;
            }

            m_fieldOfViewMapItem.Distance = tiltDistance;

            // Update zoom
            var zoomValue = 1.0;
            // A reported zoom of 0 is treated as 1, since the drawing code divides AngleOfView by
            // Zoom.
            if (!zoom.Equals(0))
            {
                zoomValue = zoom;
            }

            m_fieldOfViewMapItem.Pan = pan;
            m_fieldOfViewMapItem.Zoom = zoomValue;

            UpdateFieldOfView();
        }

        #endregion
    }
}

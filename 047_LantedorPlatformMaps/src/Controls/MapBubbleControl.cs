/*
 * Shows a WPF bubble on a supplied Canvas, kept beside one map object by turning geographic
 * coordinates into pixels through the map engine. The constructor puts the bubble on the canvas
 * and hooks the per-frame Rendering event. Attach supplies the engine, the item's coordinate and
 * its size, and hooks the pan and zoom end events. On each frame RefreshBubbleOffset writes
 * Canvas.Left and Canvas.Top, taken either from the natural offset for the current Position or,
 * once IsMoved is set, from a stored moved coordinate or pixel; from time to time
 * AdjustBubblePosition picks a Position that keeps the bubble on screen. Unpinning or dragging
 * records a moved location that CheckBounds clamps into the canvas or map bounds, and Dispose
 * undoes every subscription the class made.
 */
using System;
using System.Collections.Generic;
using System.Data.Spatial;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Items;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Maps.Controls
{
    /// <summary>
    /// Bubble control
    /// </summary>
    public sealed class MapBubbleControl : BubbleControl, IDisposable
    {
        // ReSharper disable once InconsistentNaming
        /// <summary>
        /// DependencyProperty used to get or set the pin state of the bubble.
        /// </summary>
        public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register("IsPinned",
            typeof(bool), typeof(MapBubbleControl), new PropertyMetadata(true, OnIsPinnedPropertyChanged));

        /// <summary>
        /// DependencyProperty used to get or set if the bubble is being resized.
        /// </summary>
        public static readonly DependencyProperty IsResizingProperty = DependencyProperty.Register("IsResizing",
            typeof(bool), typeof(MapBubbleControl), new PropertyMetadata(false, OnIsResizedOrMovedPropertyChanged));

        /// <summary>
        /// DependencyProperty used to get or set if the bubble is being moved.
        /// </summary>
        public static readonly DependencyProperty IsMovingProperty = DependencyProperty.Register("IsMoving",
            typeof(bool), typeof(MapBubbleControl), new PropertyMetadata(false, OnIsMovingPropertyChanged));

        /// <summary>
        /// DependencyProperty used to get or set if the bubble is moved.
        /// </summary>
        public static readonly DependencyProperty IsMovedProperty = DependencyProperty.Register("IsMoved",
            typeof(bool), typeof(MapBubbleControl), new PropertyMetadata(false, OnIsResizedOrMovedPropertyChanged));
        /// <summary>
        /// DependencyProperty used to get or set the FrameworkElement for the <see cref="MapBubbleControl"/>.
        /// This will be used to determine the position and the size of the bubble
        /// </summary>
        public static readonly DependencyProperty TargetElementProperty = DependencyProperty.Register("TargetElement",
            typeof(FrameworkElement), typeof(MapBubbleControl), new PropertyMetadata(null));

        /// <summary>
        /// Seconds the auto-hide timer waits between ticks; Show uses it to build the
        /// DispatcherTimer.
        /// </summary>
        private const int AutoHideDuration = 10;
        /// <summary>
        /// Height in pixels of a top band the bubble must not cover; CheckBounds keeps the bubble's
        /// top below it, and AdjustBubblePosition counts it when judging room above the item.
        /// </summary>
        private const double TopBorderHeight = 24;
        /// <summary>
        /// Centre of the bounding box of the polygon's corners, set by GetCentroidOffset and read
        /// by SortCornersClockwise as the pivot for its angles.
        /// </summary>
        private Point m_intersectPoint;
        /// <summary>
        /// Null until Attach gets an instance with a MapEngine; many methods do nothing, or return
        /// a zero point, while it is null.
        /// </summary>
        private IMapEngine m_mapEngine;
        /// <summary>
        /// Kept so that CheckBounds can cast it to IMapHost and get the map for the item-bounds
        /// calculation.
        /// </summary>
        private IMapInstance m_mapInstance;
        /// <summary>
        /// Coordinate of the attached map item; it is the anchor for the natural offset and the
        /// fallback when a moved location projects to NaN.
        /// </summary>
        private Coordinate m_location;
        /// <summary>
        /// Item width and height in pixels from Attach; CalculateOffset uses half of each to push
        /// the bubble clear of the item.
        /// </summary>
        private double m_width;
        private double m_height;
        /// <summary>
        /// Canvas that owns the bubble, given once in the constructor; the bubble adds itself to it
        /// and removes itself on Dispose.
        /// </summary>
        private readonly Canvas m_canvas;
        /// <summary>
        /// Counts rendered frames so that the costlier AdjustBubblePosition runs only when the
        /// count reaches 30.
        /// </summary>
        private int m_frameCounter;
        private bool m_isDisposed;
        /// <summary>
        /// Built on the first Show(true) and cleared on Dispose; mouse enter and leave pause and
        /// restart it.
        /// </summary>
        private DispatcherTimer m_autoHideTimer;
        /// <summary>
        /// Flag from the last Show call that tells the mouse handlers whether the timer should be
        /// paused and restarted.
        /// </summary>
        private bool m_autoHide;
        /// <summary>
        /// Object view whose notification the timer tick hides; Attach(IMapInstance,
        /// IMapObjectView) takes bounds and location from its own view argument, not from this
        /// field.
        /// </summary>
        private readonly IMapObjectView m_view;
        /// <summary>
        /// Geographic location of a moved bubble; a pinned, moved bubble is drawn at the pixel this
        /// projects to, so it follows pans and zooms.
        /// </summary>
        private Coordinate m_movedLocation;
        private Point m_movedLocationPixel;
        /// <summary>
        /// Set once IsResizing becomes true; nothing in this class clears it, so IsDirty stays true
        /// after the first resize.
        /// </summary>
        private bool m_hasBeenResized;
        /// <summary>
        /// Stops a second Attach from hooking EndPan and EndZoom again; later calls still replace
        /// the stored engine, location and size.
        /// </summary>
        private bool m_isMapEngineSubscribed;
        /// <summary>
        /// Together with the null check, keeps Show from building the timer and hooking its Tick
        /// more than once.
        /// </summary>
        private bool m_isTimerSubscribed;
        /// <summary>
        /// Pixels held back from the canvas size when capping the content's MaxWidth and MaxHeight
        /// for an unpinned bubble.
        /// </summary>
        private const double SafetyMargin = 8;

        /// <summary>
        /// Gets the coordinate location for the Moved Bubble
        /// </summary>
        public Coordinate MovedCoordinateLocation
        {
            // The raw stored coordinate; setting it does not move the bubble until the next
            // refresh reads it.
            get { return m_movedLocation; }
            set { m_movedLocation = value; }
        }

        /// <summary>
        /// Gets the pixel location for the Moved Bubble
        /// </summary>
        public Point MovedPixelLocation
        {
            // The raw stored pixel; for a pinned, moved bubble that is not being dragged,
            // RefreshBubbleOffset replaces it with the projection of MovedCoordinateLocation on
            // each frame.
            get { return m_movedLocationPixel; }
            set { m_movedLocationPixel = value; }
        }

        /// <summary>
        /// Gets or sets if the bubble is pinned
        /// </summary>
        public bool IsPinned
        {
            // Defaults to true; every change, in either direction, runs OnIsPinnedChanged, which
            // marks the bubble as moved.
            get { return (bool) GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }
        /// <summary>
        /// Gets or sets if the bubble is being resized
        /// </summary>
        public bool IsResizing
        {
            get { return (bool) GetValue(IsResizingProperty); }
            set { SetValue(IsResizingProperty, value); }
        }
        /// <summary>
        /// Gets or sets if the bubble is being moved
        /// </summary>
        public bool IsMoving
        {
            get { return (bool)GetValue(IsMovingProperty); }
            set { SetValue(IsMovingProperty, value); }
        }
        /// <summary>
        /// Gets or sets if the bubble has been moved
        /// </summary>
        public bool IsMoved
        {
            get { return (bool)GetValue(IsMovedProperty); }
            set { SetValue(IsMovedProperty, value); }
        }
        /// <summary>
        /// Gets if the bubble is dirty
        /// </summary>
        public bool IsDirty => IsMoved || !IsPinned || m_hasBeenResized;

        /// <summary>
        /// Gets or sets the current offset from the bubble's natural position.
        /// </summary>
        public Point MovedOffset
        {
            get
            {
                // Before any move, or with no engine, this gives the computed natural offset;
                // after a move it gives the stored pixel.
                return (IsMoved && m_mapEngine != null) ? m_movedLocationPixel : CalculateOffset();
            }
            set
            {
                // With no engine the value is dropped, so the getter keeps computing the natural
                // offset.
                if (m_mapEngine != null)
                    this.m_movedLocationPixel = value;
                // Only an unpinned bubble is repositioned at once; a pinned one is placed from
                // m_movedLocation on the next frame, so setting only this pixel does not move it.
                if (!IsPinned)
                    RefreshBubbleOffset();
            }
        }

        /// <summary>
        /// get/set the targetElement that will be used in the calculation of the bubble offset in Pin Mode.
        /// </summary>
        public FrameworkElement TargetElement
        {
            get { return (FrameworkElement) GetValue(TargetElementProperty); }
            set { SetValue(TargetElementProperty, value); }
        }

        /// <summary>
        /// Constructor of <see cref="MapBubbleControl"/>
        /// </summary>
        public MapBubbleControl(IMapObjectView view, Canvas canvas)
        {
            // A default style is looked up under the BubbleControl type key; when none exists the
            // cast yields null and Style is cleared.
            Name = "MapBubbleControl";
            //Code added to support MergeWorkflow : User can apply a custom style for the BubbleControl.     
            var defaultStyle = Application.Current.TryFindResource(typeof (BubbleControl));
            Style = defaultStyle as Style;

            // These must be set before the canvas insertion below, since the per-frame handler and
            // the timer tick use them.
            m_canvas = canvas;
            m_view = view;

            // The bubble shows up as soon as it is built, but it is positioned only once Attach
            // supplies an engine, because RefreshBubbleOffset does nothing without one.
            m_canvas.Children.Add(this);

            // Rendering is a static event raised once per frame, so it holds a reference to the
            // bubble until Dispose removes the handler.
            CompositionTarget.Rendering += OnCompositionTargetRendering;
        }
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Frees the handlers now and stops the finalizer, so the cleanup runs once.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose method handling unmanaged and managed resources
        /// </summary>
        /// <param name="disposing">true if should dispose managed ressources</param>
        private void Dispose(bool disposing)
        {
            // Guards against repeated calls; a second Dispose does nothing.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // Removing the static Rendering handler first stops per-frame work and lets
                    // the bubble be collected.
                    CompositionTarget.Rendering -= OnCompositionTargetRendering;
                    // Release Managed Resources
                    if (m_mapEngine != null)
                    {
                        // Removed without checking m_isMapEngineSubscribed; removing a handler
                        // that was never added has no effect.
                        m_mapEngine.EndPan -= OnMapEngineEndPan;
                        m_mapEngine.EndZoom -= OnMapEngineEndZoom;
                    }
                    // The timer is dropped without Stop, only its Tick handler is removed, so a
                    // tick still pending no longer reaches the view.
                    if (m_autoHideTimer != null)
                    {
                        m_autoHideTimer.Tick -= OnAutoHideTimerTick;
                        m_autoHideTimer = null;
                    }

                    // Takes the bubble out of the visual tree it joined in the constructor.
                    m_canvas.Children.Remove(this);

                    // Clears animation, content and target so that they no longer keep their
                    // objects alive through this control.
                    IsAnimated = false;
                    BubbleContent = null;

                    TargetElement = null;
                }

                //Release unmanaged Resources
                m_mapEngine = null;
                // The finalizer path reaches only this part, so it touches no WPF object from the
                // finalizer thread.
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        ~MapBubbleControl()
        {
            // Passes false so that only the engine reference is cleared, without event or
            // visual-tree work.
            Dispose(false);
        }

        /// <summary>
        /// Repositions the bubble to the mouse location
        /// </summary>
        /// <param name="e">event argument</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // The base handler runs first so that any behaviour BubbleControl has on enter happens
            // before the bubble is raised.
            base.OnMouseEnter(e);

            // Lifts the hovered bubble above its sibling bubbles on the same panel.
            BringToFront(this);

            // Pauses the countdown while the pointer is over the bubble, so it is not hidden while
            // in use.
            if (m_autoHide && m_autoHideTimer != null)
                m_autoHideTimer.Stop();
        }
        /// <summary>
        /// Handles auto-hide when the mouse leaves the bubble
        /// </summary>
        /// <param name="e">event argument</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // The base handler runs first, then the countdown restarts.
            base.OnMouseLeave(e);

            // Start on a stopped DispatcherTimer begins a full new interval, so the bubble gets
            // the whole 10 seconds after the pointer leaves.
            if (m_autoHide && m_autoHideTimer != null)
                m_autoHideTimer.Start();
        }
        /// <summary>
        /// the bubble follows the target as the map moves/resizes
        /// </summary>
        /// <param name="sender">the <see cref="CompositionTarget"/></param>
        /// <param name="eventArgs">the args</param>
        private void OnCompositionTargetRendering(object sender, EventArgs eventArgs)
        {
            // While the user resizes a bubble that has not been moved, it is placed at its natural
            // offset on each frame and skips the position check.
            if (IsResizing && !IsMoved)
            {
                RefreshBubbleOffset();
                return;
            }

            // An unpinned bubble, or a moved one being resized, is left where it is on the canvas.
            if (!IsPinned || IsResizing)
                return;

            //at the 30 frame mark we already update the bubble offset on each frame.
            //if it's smaller than the threshold, we calculate the new offset.
            if (m_frameCounter == 30 && !IsMoved)
            {
                // Runs the edge check only when the count reaches 30 and the bubble has not been
                // moved, then starts the count again from 0.
                AdjustBubblePosition();
                m_frameCounter = 0;
            }
            else
            {
                // Moved bubbles fall into this branch, so the count keeps rising instead of
                // starting over.
                m_frameCounter++;
            }

            // Pinned bubbles are placed on each frame, so they follow the map while it pans or
            // zooms.
            RefreshBubbleOffset();
        }
        private static void OnIsResizedOrMovedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // One static callback serves both IsResizing and IsMoved; the instance method reads
            // both flags instead of the changed property.
            var bubble = d as MapBubbleControl;
            if (bubble != null)
                bubble.OnIsResizedOrIsMovedChanged();
        }

        private static void OnIsMovingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bubble = d as MapBubbleControl;
            if (bubble != null)
                bubble.OnIsMovingChanged();
        }
        private static void OnIsPinnedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bubble = d as MapBubbleControl;
            if (bubble != null)
                bubble.OnIsPinnedChanged();
        }
        /// <summary>
        /// Handles IsResizing and IsMoved changes together: a moved bubble loses its arrow, since
        /// it no longer points at the item, and any resize is remembered for IsDirty.
        /// </summary>
        private void OnIsResizedOrIsMovedChanged()
        {
            // ArrowSize 0 hides the pointer once the bubble is away from its natural spot.
            if (IsMoved)
            {
                ArrowSize = 0;
                IsMoved = true;
            }

            // m_hasBeenResized is only ever set here, never cleared.
            if (IsResizing)
                m_hasBeenResized = true;
        }

        private void OnIsMovingChanged()
        {
            // Kept so that the last good coordinate can be restored if the new one cannot be
            // projected back.
            var tempCoordinates = m_movedLocation;
            // Runs when dragging starts and when it ends, turning the bubble's current canvas
            // corner into a coordinate and then back into a pixel; this needs m_mapEngine to be
            // set.
            m_movedLocation = m_mapEngine.PixelToCoordinate(new Point(Canvas.GetLeft(this), Canvas.GetTop(this)));
            m_movedLocationPixel = m_mapEngine.CoordinateToPixel(m_movedLocation) ?? new Point();

            // A NaN pixel from the round trip means the coordinate cannot be shown; the code keeps
            // the raw canvas corner and the earlier coordinate.
            if (double.IsNaN(m_movedLocationPixel.X) || double.IsNaN(m_movedLocationPixel.Y))
            {
                m_movedLocationPixel = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                m_movedLocation = tempCoordinates;
            }
        }

        private void OnIsPinnedChanged()
        {
            if (m_mapEngine != null)
            {
                // Pinning or unpinning with an engine present always marks the bubble as moved and
                // hides its arrow, so from then on it is placed from stored values.
                ArrowSize = 0;
                IsMoved = true;

                // NaN Canvas.Left or Top happens before the first placement or after ResetOffset;
                // the stored moved pixel then becomes the starting spot.
                if (double.IsNaN(Canvas.GetLeft(this)) || double.IsNaN(Canvas.GetTop(this)))
                {
                    //Most-likely this is the first time, or it has been reset : set its position
                    SetValue(Canvas.LeftProperty, m_movedLocationPixel.X);
                    SetValue(Canvas.TopProperty, m_movedLocationPixel.Y);
                }

                // Turns the current canvas corner into a coordinate and back into a pixel, so that
                // both stored forms agree before the bubble is redrawn.
                m_movedLocation = m_mapEngine.PixelToCoordinate(new Point(Canvas.GetLeft(this), Canvas.GetTop(this)));
                m_movedLocationPixel = m_mapEngine.CoordinateToPixel(m_movedLocation) ?? new Point();

                // If the corner cannot be projected back, the bubble goes to the item's own
                // location, e.g. after it was dragged to a spot that maps to no coordinate.
                if (double.IsNaN(m_movedLocationPixel.X) || double.IsNaN(m_movedLocationPixel.Y))
                {
                    m_movedLocation = m_location;
                    m_movedLocationPixel = m_mapEngine.CoordinateToPixel(m_movedLocation) ?? new Point();
                }

                // Puts the bubble at the stored spot at once rather than waiting for a frame,
                // which an unpinned bubble would never get.
                RefreshBubbleOffset();
            }

            // Runs even with no engine; CheckBounds then returns early unless IsMoved is already
            // true.
            CheckBounds();
        }

        private void OnMapEngineEndPan(object sender, PanningEventArgs e)
        {
            // An unpinned bubble keeps its screen pixel during a pan, so its coordinate is taken
            // again from where it now sits over the map.
            if (!IsPinned && m_mapEngine != null)
                m_movedLocation = m_mapEngine.PixelToCoordinate(new Point(Canvas.GetLeft(this), Canvas.GetTop(this)));
        }

        private void OnMapEngineEndZoom(object sender, EventArgs e)
        {
            // After a zoom an unpinned bubble keeps its pixel and gets a fresh coordinate; a
            // pinned one follows its coordinate and is only clamped into bounds.
            if (!IsPinned)
            {
                if (m_mapEngine != null)
                {
                    // Both stored forms are taken from the live canvas corner so that they match
                    // the new zoom level.
                    m_movedLocationPixel = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                    m_movedLocation = m_mapEngine.PixelToCoordinate(m_movedLocationPixel);
                }
            }
            else
               CheckBounds();
        }

        /// <summary>
        /// Attaches the bubble to a map.  Used when constructed by the designer, for example by PTZ Shapes.
        /// </summary>
        /// <param name="mapInstance">map instance</param>
        /// <param name="view">the object view</param>
        public void Attach(IMapInstance mapInstance, IMapObjectView view)
        {
            // TargetElement is null when the view is not a FrameworkElement; GetCentroidOffset
            // then finds no polygon and uses the item's own location.
            TargetElement = view as FrameworkElement;
            // The view's bounds give the item size that keeps the natural offsets clear of the
            // item.
            var bounds = view.GetBounds();
            Attach(mapInstance, view.Location, bounds.Width, bounds.Height);
        }

        /// <summary>
        /// Performs the actual attach.  Used when constructed by the designer, for example by PTZ Shapes.
        /// </summary>
        /// <param name="mapInstance">map instance</param>
        /// <param name="location">coordinate location</param>
        /// <param name="width">width of the bubble </param>
        /// <param name="height">height of the bubble</param>
        public void Attach(IMapInstance mapInstance, Coordinate location, double width, double height)
        {
            // A null instance, or one with no engine, leaves the bubble unattached, and later
            // refreshes do nothing.
            m_mapEngine = mapInstance?.MapEngine;
            m_mapInstance = mapInstance;
            m_location = location;
            m_width = width;
            m_height = height;

            // Handlers are added once; with no engine nothing is hooked, so a later Attach with an
            // engine can still hook them.
            if (m_mapEngine == null || m_isMapEngineSubscribed)
                return;

            // Set before hooking so that the guard above holds for any later call.
            m_isMapEngineSubscribed = true;
            m_mapEngine.EndPan += OnMapEngineEndPan;
            m_mapEngine.EndZoom += OnMapEngineEndZoom;
        }

        /// <summary>
        /// Updates the bubble coordinate bounds in case the map has been resized
        /// </summary>
        public void UpdateBubbleBounds()
        {
            // Takes the live canvas corner as the moved pixel and coordinate before clamping; an
            // engine from Attach is needed since it is called without a null check.
            this.m_movedLocationPixel = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
            this.m_movedLocation = this.m_mapEngine.PixelToCoordinate(this.m_movedLocationPixel);
            CheckBounds();
        }

        /// <summary>
        /// Assures that the bubble and it's content does not overlap the map bounds
        /// </summary>
        public void CheckBounds()
        {
            // Only moved bubbles are clamped, and never during a resize, so natural placement and
            // live resizing are left alone.
            if (this.IsResizing || !IsMoved)
            {
                return;
            }

            bool offsetChanged = false;
            Point testOffset;

            // An unpinned bubble is clamped to its parent canvas in pixels; a pinned one is
            // clamped to the map item bounds.
            if (!IsPinned)
            {
                //Client
                var parentCanvas = VisualTreeHelper.GetParent(this) as Canvas;
                // Starts from the stored pixel when moved with an engine, otherwise from the
                // natural offset.
                testOffset = MovedOffset;

                if (parentCanvas != null)
                {
                    if (BubbleContent != null)
                    {
                        // Caps the content so that it fits the canvas less the margin, and less
                        // the top band in height, letting the clamp below succeed in most cases.
                        BubbleContent.MaxWidth = parentCanvas.ActualWidth - SafetyMargin;
                        BubbleContent.MaxHeight = parentCanvas.ActualHeight - TopBorderHeight - SafetyMargin;
                    }

                    //We ignore the top bar, default position
                    if (testOffset.X < 0)
                    {
                        // X goes into [0, canvas width − bubble width]; e.g. canvas 800×600,
                        // bubble 200×100, offset (700, 10) becomes X 600 and, just below, Y 24.
                        testOffset.X = 0;
                        offsetChanged = true;
                    }
                    else if (testOffset.X + ActualWidth > parentCanvas.ActualWidth)
                    {
                        testOffset.X = parentCanvas.ActualWidth - ActualWidth;
                        offsetChanged = true;
                    }

                    // Y goes into [TopBorderHeight, canvas height − bubble height], so the top
                    // band stays clear.
                    if (testOffset.Y < TopBorderHeight)
                    {
                        testOffset.Y = TopBorderHeight;
                        offsetChanged = true;
                    }
                    else if (testOffset.Y + ActualHeight > parentCanvas.ActualHeight)
                    {
                        testOffset.Y = parentCanvas.ActualHeight - ActualHeight;
                        offsetChanged = true;
                    }
                }
            }
            else
            {
                // A pinned bubble needs an engine to turn its coordinate into a pixel, so it is
                // left as is without one.
                if (!IsMoved || m_mapEngine == null)
                {
                    return;
                }

                // Bounds come from the host's map; an instance that is not an IMapHost gets no
                // clamping.
                var mapHost = m_mapInstance as IMapHost;
                if (mapHost == null)
                {
                    return;
                }

                // Gives no rectangle in some cases, and then nothing is clamped.
                var boundingRectangle = MapsHelper.CalculateItemBounds(m_mapEngine, mapHost.GetMap());

                if (boundingRectangle == null)
                {
                    return;
                }

                // Starts from the pixel of the stored coordinate, or from MovedOffset when the
                // engine can give no pixel.
                testOffset = m_mapEngine.CoordinateToPixel(m_movedLocation) ?? MovedOffset;
                // Corners 0 and 2 of the bounds are read as the top-left and bottom-right pixel
                // corners in the comparisons below.
                var mapBounds = boundingRectangle.Bounds;
                var topLeft = mapBounds[0];
                var bottomRight = mapBounds[2];

                if (BubbleContent != null)
                {
                    // Width and height of the bounds, less the top band for height; a NaN result
                    // leaves the content's existing limit in place.
                    var maxWidth = bottomRight.X - topLeft.X;
                    var maxHeight = bottomRight.Y - topLeft.Y - TopBorderHeight;

                    if (!double.IsNaN(maxWidth))
                    {
                        BubbleContent.MaxWidth = maxWidth;
                    }

                    if (!double.IsNaN(maxHeight))
                    {
                        BubbleContent.MaxHeight = maxHeight;
                    }
                }

                // X goes into [left, right − bubble width], checking the left edge first, so a
                // bubble wider than the bounds ends up left-aligned only when it starts past the
                // left edge.
                if (testOffset.X < topLeft.X)
                {
                    testOffset.X = topLeft.X;
                    offsetChanged = true;
                }
                else if (testOffset.X > bottomRight.X - ActualWidth)
                {
                    testOffset.X = bottomRight.X - ActualWidth;
                    offsetChanged = true;
                }

                // Y goes into [top + TopBorderHeight, bottom − bubble height].
                if (testOffset.Y < topLeft.Y + TopBorderHeight)
                {
                    testOffset.Y = topLeft.Y + TopBorderHeight;
                    offsetChanged = true;
                }
                else if (testOffset.Y > bottomRight.Y - ActualHeight)
                {
                    testOffset.Y = bottomRight.Y - ActualHeight;
                    offsetChanged = true;
                }
            }

            // Both stored forms are written only when a clamp happened, so a bubble already in
            // bounds keeps its exact coordinate.
            if (offsetChanged)
            {
                // The setter stores the pixel and redraws an unpinned bubble right away.
                MovedOffset = testOffset;
                // The coordinate is taken again from the clamped pixel; without this a pinned
                // bubble would jump back out of bounds on the next frame.
                m_movedLocation = m_mapEngine.PixelToCoordinate(MovedOffset);
            }
        }

        /// <summary>
        /// Hides the current bubble
        /// </summary>
        public void Hide()
        {
            // Stopping the timer means no tick arrives while the bubble is hidden.
            if (m_autoHideTimer != null)
                m_autoHideTimer.Stop();

            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Displays the bubble
        /// </summary>
        /// <param name="autoHide">auto-hide when true</param>
        /// <remarks>When using UserControl like PTZ Shape we must first ensure the shape is on the MapEngine.</remarks>
        public void Show(bool autoHide = true)
        {
            // Content that is a UserControl with a background passes that brush to Highlight;
            // other content leaves Highlight unchanged.
            var bubbleControlContent = BubbleContent as UserControl;
            if (bubbleControlContent != null &&
                bubbleControlContent.Background != null)
            {
                Highlight = bubbleControlContent.Background;
            }

            // Remembered so that the mouse handlers know whether to pause and restart the
            // countdown.
            m_autoHide = autoHide;

            if (autoHide)
            {
                // The timer is built and its Tick hooked only on the first auto-hide Show, so
                // repeated calls never stack handlers.
                if (m_autoHideTimer == null && !m_isTimerSubscribed)
                {
                    m_isTimerSubscribed = true;
                    m_autoHideTimer = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromSeconds(AutoHideDuration)
                    };
                    m_autoHideTimer.Tick += OnAutoHideTimerTick;
                }

                // Stop then Start restarts the full interval, so each Show gives a fresh 10
                // seconds.
                m_autoHideTimer.Stop();
                m_autoHideTimer.Start();
            }

            // Visibility is set last, whatever the autoHide value.
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Creates a shallow copy of the bubble.
        /// </summary>
        public MapBubbleControl Copy()
        {
            // MemberwiseClone copies fields by reference and runs no constructor, so the copy
            // shares the canvas, view, engine and timer and is neither added to the canvas nor
            // hooked to Rendering.
            return (MapBubbleControl)MemberwiseClone();
        }

        private void OnAutoHideTimerTick(object sender, EventArgs e)
        {
            // The tick hides the view's notification and clears the map object's fields; the timer
            // keeps ticking every interval until something calls Stop.
            m_view.HideNotification();
            m_view.MapObject.Fields = null;
        }
        /// <summary>
        /// Updates the offset and position through a dispatcher.
        /// </summary>
        /// <param name="priority">priority of the command</param>
        public void RefreshOffsetAndPosition(DispatcherPriority priority)
        {
            // Queues the update on the dispatcher at the given priority and returns at once; the
            // repositioning happens later.
            Dispatcher.BeginInvoke(priority, new Action(RefreshOffsetAndPosition));
        }

        /// <summary>
        /// resets the offset and makes the bubble return to the default position.
        /// </summary>
        public void ResetOffset()
        {
            // NaN marks the position as unset; OnIsPinnedChanged treats that as a first placement,
            // and the next refresh with an engine writes real values again.
            SetValue(Canvas.LeftProperty, double.NaN);
            SetValue(Canvas.TopProperty, double.NaN);
        }

        /// <summary>
        /// Update the position of the bubble according to the side of the map item and select
        /// the corresponding arrow
        /// </summary>
        public void AdjustBubblePosition()
        {
            try
            {
                // Does nothing until the engine reports a loaded map; a NullReferenceException
                // during this check also just ends the call.
                if (m_mapEngine == null || !m_mapEngine.IsMapLoaded)
                    return;
            }
            catch (NullReferenceException)
            {
                return;
            }

            // The item pixel is moved up 15 pixels and the map's bottom-right pixel is moved left
            // and up by the same amount, which leaves a small margin inside the view.
            var topLeft = m_mapEngine.CoordinateToPixel(m_location) ?? new Point();
            var bottomRight = m_mapEngine.CoordinateToPixel(m_mapEngine.GetLatLngBounds().BottomRight) ?? new Point();

            // Fixed 15-pixel margin applied to both reference points below.
            var bubbleHeightOffset = 15;
            topLeft.Y -= bubbleHeightOffset;

            bottomRight.X -= bubbleHeightOffset;
            bottomRight.Y -= bubbleHeightOffset;

            // A NaN item pixel means the item cannot be shown at this view, so the bubble is
            // hidden until a later pass finds it again.
            if (double.IsNaN(topLeft.X) || double.IsNaN(topLeft.Y))
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            //Show bubble at the top, in the middle.
            var bubblePosition = new Point(topLeft.X, topLeft.Y - (m_height / 2) - ActualHeight);

            // Candidate spot: directly above the item, one half item height plus the bubble's
            // height above its pixel.
            Visibility = Visibility.Visible;

            var testableBorderHeight = TopBorderHeight;

            var goingRight = false;
            var goingDown = false;

            // Once CenterOnItem is chosen no later pass moves the bubble off it here.
            if (Position == BubblePosition.CenterOnItem)
            {
                return;
            }

            //if we are top-left or left or bottom-left, we consider going down or to the right Arrow
            if (Position == BubblePosition.TopLeft || Position == BubblePosition.Left || Position == BubblePosition.BottomLeft)
            {
                //bubble will go off screen, we need to change its position
                if (bubblePosition.X - (ActualWidth / 2) < 0 && !(bubblePosition.X + (ActualWidth / 2) > bottomRight.X))
                {
                    // The bubble sticks out past the left edge but not the right, so a horizontal
                    // flip is noted; the final switch reads it.
                    goingRight = true;
                }

                // When the right half fits, corner placements on the left become centred ones;
                // Left is not changed here.
                if (bubblePosition.X + (ActualWidth / 2) < bottomRight.X)
                {
                    if (Position == BubblePosition.TopLeft)
                        Position = BubblePosition.TopCenter;
                    else if (Position == BubblePosition.BottomLeft)
                        Position = BubblePosition.BottomCenter;
                }
            }
            //if we end up not moving within the x axis, we go for up or down
            if (Position == BubblePosition.TopLeft || Position == BubblePosition.TopCenter || Position == BubblePosition.TopRight)
            {
                // goingDown is set when the bubble top would cross the top band yet there is room
                // for the bubble below the item within the lower edge.
                if (bubblePosition.Y - testableBorderHeight < 0 &&
                    (bubblePosition.Y) - testableBorderHeight + (2 * (ActualHeight + testableBorderHeight)) + m_height < bottomRight.Y)
                {
                    // Flips down only when the bubble is fully above the top or would not reach
                    // down to the item.
                    if (bubblePosition.Y + testableBorderHeight <= 0 ||
                        !((bubblePosition.Y) - testableBorderHeight + m_height + ActualHeight > topLeft.Y))
                    {
                        goingDown = true;
                    }
                }

                // Horizontal step for top placements: overflow on the left moves TopLeft to
                // TopCenter and TopCenter to TopRight, if the right side still fits.
                if (bubblePosition.X - (ActualWidth / 2) < 0)
                {
                    if (Position == BubblePosition.TopLeft && bubblePosition.X + (ActualWidth / 2) < bottomRight.X)
                        Position = BubblePosition.TopCenter;
                    else if (Position == BubblePosition.TopCenter &&
                            bubblePosition.X + (ActualWidth / 2) < bottomRight.X)
                        Position = BubblePosition.TopRight;
                }
                else if (bubblePosition.X + (ActualWidth / 2) > bottomRight.X)
                {
                    // Overflow on the right steps the other way; e.g. item X 700, bubble width 200
                    // and right edge 785 give 800 > 785, so TopRight becomes TopCenter.
                    if (Position == BubblePosition.TopRight)
                        Position = BubblePosition.TopCenter;
                    else if (Position == BubblePosition.TopCenter)
                        Position = BubblePosition.TopLeft;
                }
                //Safe check, in this case, this may happen when the user zooms a lot, with the top-middle position
                // we are not able to go anywhere else it seems
                else if (m_height + ActualHeight + TopBorderHeight > topLeft.Y &&
                        bubblePosition.Y - testableBorderHeight < 0 &&
                        bubblePosition.Y - testableBorderHeight + (ActualHeight + testableBorderHeight) + m_height > bottomRight.Y &&
                        !goingDown)
                {
                    // With no room above or below, the bubble is laid over the item with no arrow;
                    // that state lasts until Position is changed from outside.
                    Position = BubblePosition.CenterOnItem;
                    ArrowSize = 0;
                }
            }

            //if we are top-right or right or bottom-right, we consider going up or to the left
            if (Position == BubblePosition.TopRight || Position == BubblePosition.Right || Position == BubblePosition.BottomRight)
            {
                // Overflow on the right with room on the left notes the same flag as the left
                // branch; the final switch swaps Right and Left variants.
                if (bubblePosition.X + (ActualWidth / 2) > bottomRight.X && !((bubblePosition.X - (ActualWidth / 2)) < 0))
                {
                    goingRight = true;
                }

                //no left-right movement? we will go for default in this case
                if (topLeft.X > (ActualWidth / 2))
                {
                    // If the item is more than half a bubble width from the left edge, TopRight
                    // and BottomRight fall back to their centred forms.
                    if (Position == BubblePosition.TopRight)
                        Position = BubblePosition.TopCenter;
                    else if (Position == BubblePosition.BottomRight)
                        Position = BubblePosition.BottomCenter;
                }
            }
            //if we are at the bottom-left, bottom-center and bottom-right and we need to move up
            if (Position == BubblePosition.BottomLeft || Position == BubblePosition.BottomCenter || Position == BubblePosition.BottomRight)
            {
                // A bottom placement that would run past the item row below flags a vertical swap,
                // unless the room test points the other way.
                if (bubblePosition.Y + testableBorderHeight > 0 &&
                    (bubblePosition.Y + testableBorderHeight + m_height + (ActualHeight + testableBorderHeight) > topLeft.Y))
                {
                    if (bubblePosition.Y - testableBorderHeight >= 0 ||
                            !((bubblePosition.Y) - testableBorderHeight + (2 * (ActualHeight + testableBorderHeight)) + m_height < bottomRight.Y))
                    {
                        goingDown = true;
                    }
                }

                // Bottom placements use twice the bubble width as the room test when moving toward
                // the right.
                if (bubblePosition.X - (ActualWidth / 2) < 0)
                {
                    if (Position == BubblePosition.BottomLeft &&
                        bubblePosition.X + (2 * ActualWidth) < bottomRight.X)
                    {
                        Position = BubblePosition.BottomCenter;
                    }
                    else if (Position == BubblePosition.BottomCenter &&
                            bubblePosition.X + (2 * ActualWidth) < bottomRight.X)
                    {
                        Position = BubblePosition.BottomRight;
                    }
                }
                else if (bubblePosition.X + (ActualWidth / 2) > bottomRight.X)
                {
                    // Overflow on the right steps BottomRight to BottomCenter and BottomCenter to
                    // BottomLeft.
                    if (Position == BubblePosition.BottomRight)
                        Position = BubblePosition.BottomCenter;
                    else if (Position == BubblePosition.BottomCenter)
                        Position = BubblePosition.BottomLeft;
                }
            }

            // The flips start from the Position chosen above; if neither flag is set it is written
            // back unchanged.
            var position = Position;

            //we change the position depending on the calculation we did over it's movement
            if (goingRight)
            {
                // Swaps each left variant with its right one; TopCenter and BottomCenter have no
                // case and stay as they are.
                switch (Position)
                {
                    case BubblePosition.TopRight:
                        position = (BubblePosition.TopLeft);
                        break;

                    case BubblePosition.Right:
                        position = (BubblePosition.Left);
                        break;

                    case BubblePosition.Left:
                        position = (BubblePosition.Right);
                        break;

                    case BubblePosition.TopLeft:
                        position = (BubblePosition.TopRight);
                        break;

                    case BubblePosition.BottomLeft:
                        position = BubblePosition.BottomRight;
                        break;

                    case BubblePosition.BottomRight:
                        position = BubblePosition.BottomLeft;
                        break;
                }
            }
            // Both switches read Position, not the running result, so when both flags match, the
            // vertical swap replaces the horizontal one rather than adding to it.
            if (goingDown)
            {
                switch (Position)
                {
                    case BubblePosition.TopRight:
                        position = BubblePosition.BottomRight;
                        break;

                    case BubblePosition.TopLeft:
                        position = BubblePosition.BottomLeft;
                        break;

                    case BubblePosition.BottomRight:
                        position = BubblePosition.TopRight;
                        break;

                    case BubblePosition.BottomLeft:
                        position = BubblePosition.TopLeft;
                        break;

                    case BubblePosition.TopCenter:
                        position = BubblePosition.BottomCenter;
                        break;

                    case BubblePosition.BottomCenter:
                        position = BubblePosition.TopCenter;
                        break;
                }
            }
            // Setting Position changes which branch CalculateOffset takes on the next refresh.
            Position = position;
        }

        /// <summary>
        /// Puts the element one z-index above its highest sibling; e.g. siblings at 0, 3 and 5 give
        /// it 6. With no siblings it keeps its own z-index, and repeated calls do not raise it
        /// further.
        /// </summary>
        private void BringToFront(FrameworkElement element)
        {
            // Find the parent panel
            var parent = element?.Parent as Panel;

            // An element not hosted in a Panel is left as it is.
            if (parent == null)
            {
                return;
            }

            // Find the maximum z-index
            var maxZ = parent.Children.OfType<UIElement>()
            .Where(x => !Equals(x, element))
            .Select(Panel.GetZIndex)
            .DefaultIfEmpty(Panel.GetZIndex(element) - 1)
            .Max();

            // Set the element's z-index
            Panel.SetZIndex(element,maxZ + 1);
        }

        /// <summary>
        /// Updates the offset of this bubble based on the position/size of its attached map object.
        /// </summary>
        private void RefreshBubbleOffset()
        {
            // Does nothing until Attach has supplied an engine.
            if (m_mapEngine != null)
            {
                if (IsMoved)
                {
                    // Unpinned or dragged bubbles stay at their stored pixel.
                    var offsetPoint = m_movedLocationPixel;
                    // A pinned bubble not being dragged is drawn at the projection of its
                    // coordinate, which makes it follow the map.
                    if (IsPinned && !IsMoving)
                    {
                        offsetPoint = m_mapEngine.CoordinateToPixel(m_movedLocation) ?? new Point();
                    }

                    // If the moved spot cannot be projected, the bubble goes back to the item's
                    // pixel, and that pixel is stored as its new moved spot.
                    if (double.IsNaN(offsetPoint.X) || double.IsNaN(offsetPoint.Y))
                    {
                        m_movedLocationPixel = m_mapEngine.CoordinateToPixel(m_location) ?? new Point();
                        offsetPoint = m_movedLocationPixel;
                    }

                    // Canvas.Left and Top are the only placement output; the bubble must be a
                    // child of a Canvas for them to act.
                    SetValue(Canvas.LeftProperty, offsetPoint.X);
                    SetValue(Canvas.TopProperty, offsetPoint.Y);
                }
                else
                {
                    // Bubbles that have not been moved are always placed at the offset for the
                    // current Position.
                    var offsetPoint = CalculateOffset();

                    SetValue(Canvas.LeftProperty, offsetPoint.X);
                    SetValue(Canvas.TopProperty, offsetPoint.Y);
                }
            }
        }

        /// <summary>
        /// Runs the edge check first so that the offset is computed for the Position it settles on.
        /// </summary>
        private void RefreshOffsetAndPosition()
        {
            AdjustBubblePosition();
            RefreshBubbleOffset();
        }

        /// <summary>
        /// Generate a relative pixel based on the selected bubble position
        /// </summary>
        /// <returns></returns>
        private Point CalculateOffset()
        {
            // With no engine, or with a Position value not handled below, the result is (0, 0).
            var offsetPoint = new Point(0, 0);

            if (m_mapEngine == null)
            {
                return offsetPoint;
            }

            // A null projection becomes (0, 0), so an item that cannot be shown puts the bubble
            // near the canvas origin.
            var mapItemLocation = m_mapEngine.CoordinateToPixel(m_location) ?? new Point();

            // Non-null only for shape items, whose alarm field changes the vertical gap for
            // centred placements.
            var shapeItem = m_view as ShapeItem;

            // The item pixel is taken as the centre of an m_width × m_height box, with a 2-pixel
            // gap added between bubble and box.
            switch (Position)
            {
                case BubblePosition.TopLeft:
                    {
                        var pixelLocation = mapItemLocation;
                        // Example: item at (400, 300), bubble 200×100, item 40×20 gives (400 − 200
                        // − 2 − 20, 300 − 102 − 10) = (178, 188).
                        offsetPoint = new Point(pixelLocation.X - ActualWidth - 2 - m_width * 0.5,
                            pixelLocation.Y - (ActualHeight + 2) - m_height * 0.5);
                    }
                    break;

                case BubblePosition.TopCenter:
                    {
                        var pixelLocation = mapItemLocation;
                        pixelLocation.Offset(m_width * 0.5, 0);
                        // A ShapeItem with no associated alarm (Guid.Empty) drops the half-height
                        // term, so its bubble sits m_height/2 lower; with the example numbers X is
                        // 300 either way.
                        if (shapeItem != null && shapeItem.CurrentlyAssociatedAlarm == Guid.Empty)
                            //For alarm, remove the width of the targeted element since the green die associated to the alarm overlaps the shape
                            offsetPoint = new Point(pixelLocation.X - (ActualWidth + m_width) * 0.5, pixelLocation.Y - (ActualHeight + 2));
                        else
                            offsetPoint = new Point(pixelLocation.X - (ActualWidth + m_width) * 0.5,
                            pixelLocation.Y - (ActualHeight + 2) - m_height * 0.5);
                    }
                    break;

                case BubblePosition.TopRight:
                    {
                        var pixelLocation = mapItemLocation;
                        pixelLocation.Offset(0, 0);
                        // Starts 2 pixels right of the item box; with the example numbers this
                        // gives (422, 188).
                        offsetPoint = new Point(pixelLocation.X + 2 + m_width * 0.5, pixelLocation.Y - (ActualHeight + 2) - m_height * 0.5);
                    }
                    break;

                case BubblePosition.Left:
                    {
                        var pixelLocation = mapItemLocation;
                        // Vertically centred on the item pixel: Y = 300 − 50 = 250 in the example.
                        offsetPoint = new Point(pixelLocation.X - (ActualWidth + 2) - m_width * 0.5, pixelLocation.Y - ActualHeight * 0.5);
                    }
                    break;

                case BubblePosition.Right:
                    {
                        var pixelLocation = mapItemLocation;
                        pixelLocation.Offset(0, 0);
                        // Right of the item box and vertically centred: (422, 250) in the example.
                        offsetPoint = new Point(pixelLocation.X + 2 + m_width * 0.5, pixelLocation.Y - ActualHeight * 0.5);
                    }
                    break;

                case BubblePosition.BottomLeft:
                    {
                        var pixelLocation = mapItemLocation;
                        pixelLocation.Offset(0, 0);
                        // Below the item centre by half its height, left of the box.
                        offsetPoint = new Point(pixelLocation.X - (ActualWidth + 2) - m_width * 0.5, pixelLocation.Y + m_height * 0.5);
                    }
                    break;

                case BubblePosition.BottomCenter:
                    {
                        var pixelLocation = mapItemLocation;
                        // Centred horizontally, as the half width added here cancels the one
                        // subtracted below: X = item X − bubble width / 2.
                        pixelLocation.Offset(m_width * 0.5, 0);
                        //For alarm, remove the width of the targeted element since the green die associated to the alarm overlaps the shape
                        if (shapeItem != null && shapeItem.CurrentlyAssociatedAlarm == Guid.Empty)
                            offsetPoint = new Point(pixelLocation.X - (ActualWidth + m_width) * 0.5, pixelLocation.Y);
                        else
                            offsetPoint = new Point(pixelLocation.X - (ActualWidth + m_width) * 0.5, pixelLocation.Y + m_height * 0.5);
                    }
                    break;

                case BubblePosition.BottomRight:
                    {
                        var pixelLocation = mapItemLocation;
                        pixelLocation.Offset(0, 0);
                        // Below and right of the item box.
                        offsetPoint = new Point(pixelLocation.X + 2 + m_width * 0.5, pixelLocation.Y + m_height * 0.5);
                    }
                    break;

                case BubblePosition.CenterOnItem:
                    // Laid over the centre of the target polygon, or at the item pixel when the
                    // target is not one.
                    offsetPoint = GetCentroidOffset(mapItemLocation);
                    break;
            }

            // The caller writes this straight to Canvas.Left and Top.
            return offsetPoint;
        }

        /// <summary>
        /// Finds the polygon's centroid with DbGeometry and returns a spot that puts the bubble's
        /// bottom centre on it; any target that is not a PolygonShapeItem gets the item pixel back
        /// unchanged.
        /// </summary>
        private Point GetCentroidOffset(Point mapItemLocation)
        {
            // TargetElement is set by Attach(IMapInstance, IMapObjectView) or from outside.
            var element = TargetElement as PolygonShapeItem;
            Point point;

            if (element != null)
            {
                var sb = new StringBuilder();
                // A copy, so that the sort below does not reorder the element's own Points.
                var corners = new List<Point>(element.Points);

                // Min and max of each axis give the corner bounding box; an empty Points
                // collection makes Max throw here.
                var topY = corners.Select(k => k.Y).Max();
                var botY = corners.Select(k => k.Y).Min();

                var leftY = corners.Select(k => k.X).Min();
                // The midpoint of the X range, despite the variable name; with centerY it gives
                // the box centre.
                var rightY = ((corners.Select(k => k.X).Max() - leftY) / 2) + leftY;
                var centerY = ((topY - botY) / 2) + botY;

                // Stored in a field because SortCornersClockwise, used as a Comparison, can only
                // reach the pivot this way.
                m_intersectPoint = new Point(rightY, centerY);

                // Two corners make a line, not a polygon, so the bubble is centred above the
                // midpoint of the two ends.
                if (corners.Count == 2)
                {
                    // Y is passed first and X second to Coordinate, the same order used for the
                    // centroid below.
                    var tempOffset = m_mapEngine.CoordinateToPixel(new Coordinate(m_intersectPoint.Y, m_intersectPoint.X));
                    var offset = tempOffset ?? new Point();
                    // Moves up by the bubble height and left by half its width, so the bubble's
                    // bottom centre sits on the point.
                    offset.Offset(-ActualWidth / 2, -ActualHeight);
                    return offset;
                }
                // Builds the closed ring of edges, with the last edge joining the last corner back
                // to the first.
                var tempLines = new List<LineGeometry>();

                for (var i = 0; i < corners.Count; i++)
                {
                    if (i + 1 < corners.Count)
                    {
                        var firstPoint = corners[i];
                        var secondPoint = corners[i + 1];

                        tempLines.Add(new LineGeometry(firstPoint, secondPoint));
                    }
                    else
                    {
                        // Closing edge; a polygon of n corners gets n edges.
                        tempLines.Add(new LineGeometry(corners[i], corners[0]));
                    }
                }

                // Set when the ring crosses itself or repeats a corner; either case would give
                // DbGeometry an invalid ring.
                var lineIsIntersect = false;
                foreach (var item in tempLines)
                {
                    if (lineIsIntersect)
                    {
                        break;
                    }
                    foreach (var subItem in tempLines)
                    {
                        // Only edges sharing no endpoint are tested, since neighbouring edges
                        // always touch at their shared corner.
                        if (item.StartPoint != subItem.StartPoint &&
                                item.EndPoint != subItem.EndPoint &&
                                item.StartPoint != subItem.StartPoint &&
                                item.StartPoint != subItem.EndPoint &&
                                item.EndPoint != subItem.StartPoint &&
                                item.EndPoint != subItem.EndPoint)
                        {
                            // One crossing is enough; the break ends the inner loop and the flag
                            // ends the outer one.
                            if (IsIntersecting(item.StartPoint, item.EndPoint, subItem.StartPoint, subItem.EndPoint))
                            {
                                lineIsIntersect = true;
                                break;
                            }
                        }
                    }
                }

                // Looks for any corner that occurs twice; the first match of each corner is
                // itself, which skipOne passes over.
                foreach (var corner in corners)
                {
                    if (lineIsIntersect)
                    {
                        break;
                    }
                    // Reset for each corner, so only a second equal point sets the flag.
                    var skipOne = true;
                    foreach (var subCorner in corners)
                    {
                        if (corner.Equals(subCorner))
                        {
                            if (skipOne)
                            {
                                skipOne = false;
                                continue;
                            }
                            lineIsIntersect = true;
                            break;
                        }
                    }
                }

                if (lineIsIntersect)
                {
                    // Reorders the corners by angle around the box centre, which turns a
                    // star-shaped self-crossing ring into a simple one.
                    corners.Sort(SortCornersClockwise);
                }

                // Duplicates are dropped for the text, and the first corner is added again below
                // to close the ring.
                var list = corners.Distinct();
                list.ForEach(item =>
                {
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1},", item.X, item.Y));
                });

                // Invariant culture keeps '.' as the decimal mark; e.g. a unit square gives "0 0,1
                // 0,1 1,0 1,0 0".
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1}", corners[0].X, corners[0].Y));

                try
                {
                    // Parses Well-Known Text with the default SRID of DbGeography (4326); the
                    // resulting centroid of the unit square would be (0.5, 0.5).
                    var points = DbGeometry.PolygonFromText(string.Format("POLYGON(({0}))", sb), DbGeography.DefaultCoordinateSystemId);
                    // A null centroid coordinate is read as 0.
                    var pointCenter = new Point(points.Centroid.XCoordinate ?? 0, points.Centroid.YCoordinate ?? 0);
                    var tempOffset = m_mapEngine.CoordinateToPixel(new Coordinate(pointCenter.Y, pointCenter.X));
                    var offset = tempOffset ?? new Point();

                    // Same shift as the two-corner case: bottom centre of the bubble on the
                    // centroid.
                    offset.Offset(-ActualWidth / 2, -ActualHeight);

                    point = offset;
                }
                catch (Exception)
                {
                    // Any parse or projection error puts the bubble at the canvas origin instead
                    // of throwing from the render loop.
                    point = new Point(0, 0);
                }
            }
            else
            {
                // Non-polygon targets use the item's projected location as is.
                return mapItemLocation;
            }
            return point;
        }

        /// <summary>
        /// Tests whether segments AB and CD meet, endpoints included, by solving A + r(B − A) = C +
        /// s(D − C) for r and s.
        /// </summary>
        bool IsIntersecting(Point a, Point b, Point c, Point d)
        {
            // Cross product of the two directions; zero means the segments are parallel.
            var denominator = ((b.X - a.X) * (d.Y - c.Y)) - ((b.Y - a.Y) * (d.X - c.X));
            var numerator1 = ((a.Y - c.Y) * (d.X - c.X)) - ((a.X - c.X) * (d.Y - c.Y));
            var numerator2 = ((a.Y - c.Y) * (b.X - a.X)) - ((a.X - c.X) * (b.Y - a.Y));

            // Parallel segments count only when both numerators are zero as well, that is, when
            // they lie on one line.
            if (denominator == 0)
                return numerator1 == 0 && numerator2 == 0;

            // Example: A(0,0), B(2,2), C(0,2), D(2,0) give denominator −8 and both numerators −4,
            // so r = s = 0.5 and they cross at (1,1).
            var r = numerator1 / denominator;
            var s = numerator2 / denominator;

            // Both parameters must lie in [0, 1] for the hit to lie on both segments.
            return (r >= 0 && r <= 1) && (s >= 0 && s <= 1);
        }

        /// <summary>
        /// Sort the given points starting at the centroid going clockwise 
        /// </summary>
        /// <param name="a">first point</param>
        /// <param name="b">second point</param>
        public int SortCornersClockwise(Point a, Point b)
        {
            // Angles come from Atan2 around m_intersectPoint, so GetCentroidOffset must set that
            // point before this comparer runs.
            var angle1 = Math.Atan2(a.Y - m_intersectPoint.Y, a.X - m_intersectPoint.X);
            var angle2 = Math.Atan2(b.Y - m_intersectPoint.Y, b.X - m_intersectPoint.X);

            // Sorts by ascending angle in (−π, π]; e.g. around (1,1), point (2,1) at 0 comes
            // before (1,2) at π/2.
            if (angle1 < angle2)
                return -1;

            // Equal angles give 0, so corners on the same ray from the centre keep no set order
            // between them.
            return angle2 < angle1 ? 1 : 0;
        }
    }
}

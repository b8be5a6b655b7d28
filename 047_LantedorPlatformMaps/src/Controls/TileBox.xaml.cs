using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;
using Point = System.Windows.Point;

namespace Lantedor.Platform.Maps.Controls
{
    ///<summary>
    /// Provides a container that contains a tile and it manages the resizing and moving of the tile.
    /// It is used to provide an autonomous experience with media displays.
    ///</summary>
    public partial class TileBox : UserControl, IDisposable
    {
        #region Events

        ///<summary>
        /// Event raised when request is made to close the tile
        ///</summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// Event raised when request is made to open the tile.
        /// </summary>
        public event EventHandler OpenRequested;

        ///<summary>
        /// Event raised when request is made to re-position the tile when drag event received.
        ///</summary>
        public event MouseEventHandler DragRequested;

        /// <summary>
        /// Event raised when mouse has released and the drag has ended
        /// </summary>
        public event MouseEventHandler DragEnded;

        /// <summary>
        /// Event raised when request is made to pin tile
        /// </summary>
        public event EventHandler PinRequested;

        /// <summary>
        /// Event raised when request is made to resize tile.
        /// </summary>
        public event EventHandler ResizeRequested;

        /// <summary>
        /// Event raised when mouse begins to interact with the tile
        /// </summary>
        public event EventHandler MouseOverRequested;

        /// <summary>
        /// Event raised when mouse is no longer interacting with the tile
        /// </summary>
        public event EventHandler MouseLeaveRequested;

        /// <summary>
        /// Raised when the top panel height changes.
        /// </summary>
        public event EventHandler TopPanelHeightChanged;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TileBox"/> class.
        /// </summary>
        public TileBox()
        {
            // Selection is turned off on the tile state here. Initialize later hands this same
            // state object to the tile.
            InitializeComponent();
            m_state.CanSelect = false;
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases unmanages resources and optionally managed resource.
        /// </summary>
        /// <param name="disposing"><c>true</c> if managed resources will be released</param>
        /// <remarks>This method is called by public <see cref="Dispose"/> method.</remarks>
        protected virtual void Dispose(bool disposing)
        {
            // With disposing false, as from the finalizer, the tile is left alone. Setting Tile to
            // null makes a second Dispose call do nothing.
            if ( disposing && Tile != null )
            {
                Tile.Dispose();
                Tile = null;
            }
        }

        /// <summary>
        /// Release all unmanages resources.
        /// </summary>
        public void Dispose()
        {
            // Release unmanaged resources and optionally dispose managed object. 
            Dispose(true);
            // After explicit disposal the finalizer is skipped. It would only call Dispose(false),
            // which touches nothing.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~TileBox()
        {
            Dispose(false);
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Dependency property that identifies the <see cref="ContentGroup"/> property.
        /// </summary>
        public static readonly DependencyProperty ContentGroupProperty =
            DependencyProperty.Register(nameof(ContentGroup), typeof(ITileContentGroup), typeof(TileBox), new PropertyMetadata(null, OnPropertyContentGroupChanged));

        /// <summary>
        /// Dependency property that identifies the <see cref="IsPinned"/> property.
        /// </summary>
        public static readonly DependencyProperty IsPinnedProperty =
            DependencyProperty.Register(nameof(IsPinned), typeof(bool), typeof(TileBox), new PropertyMetadata(false));

        /// <summary>
        /// Dependency property that identifies the <see cref="ShouldKeepAspectRatio"/> property.
        /// </summary>
        public static readonly DependencyProperty ShouldKeepAspectRatioProperty =
            DependencyProperty.Register(nameof(ShouldKeepAspectRatio), typeof(bool), typeof(TileBox), new PropertyMetadata(true));

        /// <summary>
        /// Dependency property that identifies the TopPanelHeight property.
        /// </summary>
        public static readonly DependencyProperty TopPanelHeightProperty =
            DependencyProperty.Register("TopPanelHeight", typeof(double), typeof(TileBox), new PropertyMetadata(default(double), OnTopPanelHeightPropertyChanged));

        /// <summary>
        /// Dependency property that identifies the <see cref="IsMouseOverCamera"/> property.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverCameraProperty =
            DependencyProperty.Register("IsMouseOverCamera", typeof(bool), typeof(TileBox), new PropertyMetadata(false));

        #endregion

        #region Properties

        #region Private Member Variable

        /// <summary>
        /// These match the size the XAML gives the tile, and ResetSettings restores them.
        /// </summary>
        private const int InitialTileWidth = 320;
        private const int InitialTileHeight = 240;
        /// <summary>
        /// Set by a left-button press on the top panel or an edge thumb, and cleared on button-up.
        /// Mouse moves are forwarded only while it is set.
        /// </summary>
        private bool m_isDragging;
        /// <summary>
        /// Set after the first forwarded move and cleared only by ResetSettings. It decides whether
        /// resizing uses DragDelta changes or raw mouse positions.
        /// </summary>
        private bool m_hasBeenMoved;
        private readonly TileState m_state = new TileState(true);

        #endregion

        /// <summary>
        /// Gets flag indicating if horizontal resize is being done.
        /// </summary>
        public bool IsResizingLeft { get; set; }

        /// <summary>
        /// Gets flag indicating if vertical resize is being done.
        /// </summary>
        public bool IsResizingTop { get; set; }

        /// <summary>
        /// Gets flag indicating shape is being moved.
        /// </summary>
        public bool IsMoving { get; set; }

        /// <summary>
        /// Gets or sets a boolean indicating whether the mouse is hovering over the camera
        /// </summary>
        public bool IsMouseOverCamera
        {
            get { return (bool)GetValue(IsMouseOverCameraProperty); }
            set { SetValue(IsMouseOverCameraProperty, value); }
        }

        /// <summary>
        /// Gets or sets mouse click position
        /// </summary>
        public Point MouseClickPosition { get; set; }

        /// <summary>
        /// Gets or sets the difference in height or width when resizing is done on the canvas
        /// </summary>
        public Point CanvasChange { get; set; }

        /// <summary>
        /// Gets or sets flag inidating whether the Tile should be pinned or not.
        /// Pinned determined that state of the tile will persist even when mouse
        /// moves out of the tile.
        /// </summary>
        public bool IsPinned
        {
            get { return (bool)GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Tile Content group.
        /// </summary>
        public ITileContentGroup ContentGroup
        {
            get { return (ITileContentGroup)GetValue(ContentGroupProperty); }
            set { SetValue(ContentGroupProperty, value); }
        }

        /// <summary>
        /// Gets or sets flag indicating if aspect ratio should be maintained.
        /// </summary>
        public bool ShouldKeepAspectRatio
        {
            get { return (bool)GetValue(ShouldKeepAspectRatioProperty); }
            set { SetValue(ShouldKeepAspectRatioProperty, value); }
        }

        /// <summary>
        /// Gets the tile's state
        /// </summary>
        public ITileState State => m_state;

        /// <summary>
        /// Gets the <see cref="Workspace"/> 
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the view associated with the TileBox
        /// </summary> 
        public IMapObjectView View { get; private set; }

        /// <summary>
        /// Get the CameraId of the camera in our TileGroup. This helps us match a TileBox with a MultiCameraEventTrigger, so
        /// we can keep the camera on our tilebox if the trigger is pressed. If the tilegroup doesn't have a camera, we 
        /// assign Guid.Empty as of now.
        /// </summary>
        public Guid CameraId
        {
            get
            {
                Guid cameraId = Guid.Empty;

                if (View is Items.Camera camera)
                {
                    cameraId = camera.EntityId;
                }

                return cameraId;
            }
        }

        #endregion

        #region Handlers

        private static void OnPropertyContentGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileBox self = d as TileBox;
            self?.OnContentGroupChanged();
        }

        private static void OnTopPanelHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileBox self = d as TileBox;
            self?.OnTopPanelHeightChanged();
        }

        private void OnCloseRequested(object sender, EventArgs e)
        {
            if (CloseRequested != null)
            {
                CloseRequested(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mode and start point are recorded on mouse enter, before any drag begins, because the
        /// unmoved resize path measures from MouseClickPosition. Positions are relative to the
        /// window, because GetPosition is given null.
        /// </summary>
        private void OnRightThumbDragMouseEnter(object sender, MouseEventArgs e)
        {
            ((System.Windows.Controls.Primitives.Thumb)sender).Cursor = Cursors.SizeNWSE;
            IsResizingLeft = false;
            IsResizingTop = false;
            MouseClickPosition = e.GetPosition(null);
            e.Handled = true;
        }

        private void OnLeftThumbDragMouseEnter(object sender, MouseEventArgs e)
        {
            ((System.Windows.Controls.Primitives.Thumb)sender).Cursor = Cursors.SizeNESW;
            IsResizingLeft = true;
            IsResizingTop = false;
            MouseClickPosition = e.GetPosition(null);
            e.Handled = true;
        }

        private void OnTopThumbDragMouseEnter(object sender, MouseEventArgs e)
        {
            ((System.Windows.Controls.Primitives.Thumb)sender).Cursor = Cursors.SizeNWSE;
            IsResizingTop = true;
            IsResizingLeft = false;
            MouseClickPosition = e.GetPosition(null);
            e.Handled = true;
        }

        /// <summary>
        /// The DragCompletedEventArgs are passed on as the event arguments, so handlers receive
        /// drag data, not EventArgs.Empty.
        /// </summary>
        private void OnThumbDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (ResizeRequested != null)
            {
                ResizeRequested(this, e);
            }
            ((System.Windows.Controls.Primitives.Thumb)sender).Cursor = null;
            e.Handled = true;
        }

        /// <summary>
        /// ResizeRequested is raised before the tile is resized, so handlers see the old tile size.
        /// With aspect ratio kept, CanvasChange uses the vertical change on both axes.
        /// </summary>
        private void OnThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var end = Mouse.GetPosition(null);
            if (ShouldKeepAspectRatio)
            {
                CanvasChange = new Point(e.VerticalChange, e.VerticalChange);
            }
            else
            {
                CanvasChange = new Point(e.HorizontalChange, e.VerticalChange);
            }

            if (ResizeRequested != null)
            {
                ResizeRequested(this, e);
            }
            if (m_hasBeenMoved)
            {
                ResizeTileBox(e.VerticalChange, e.HorizontalChange);
            }
            else
            {
                // No movement since the last recorded point. Returning here also leaves
                // MouseClickPosition as it was.
                if (end == MouseClickPosition)
                {
                    return;
                }
                // On this path only the direction test picks the sign; the vertical distance gives
                // the size. Each thumb counts a different direction as growth.
                var positiveResize = false;
                if (IsResizingLeft)
                {
                    if (end.X < MouseClickPosition.X || end.Y > MouseClickPosition.Y)
                    {
                        positiveResize = true;
                    }
                }
                else if (IsResizingTop)
                {
                    if (end.X < MouseClickPosition.X || end.Y < MouseClickPosition.Y)
                    {
                        positiveResize = true;
                    }
                }
                else if (end.X > MouseClickPosition.X || end.Y > MouseClickPosition.Y)
                {
                    positiveResize = true;
                }
                // Example: on the left thumb the mouse moves from (100,200) to (96,197). end.X is
                // less, so the resize is positive, and ResizeTileBox turns the vertical delta of
                // -3 into +3.
                ResizeTileBox(end.Y - MouseClickPosition.Y, end.X - MouseClickPosition.X, positiveResize);
            }
            // Each delta is measured from the previous event, not from where the drag started.
            MouseClickPosition = end;

            e.Handled = true;
        }

        private void OnPinRequested(object sender, EventArgs e)
        {
            // The pin state flips before PinRequested is raised, so handlers read the new value.
            IsPinned = !IsPinned;
            if (PinRequested != null)
            {
                PinRequested(this, EventArgs.Empty);
            }
        }

        private void OnTileBoxMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MouseClickPosition = e.GetPosition(null);
            // Capture keeps move and up events arriving after the pointer leaves the control.
            CaptureMouse();
            m_isDragging = true;
            e.Handled = true;
        }

        private void OnTileBoxMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var self = sender as UserControl;
            if (self == null)
            {
                return;
            }
            // DragEnded fires only if at least one move was forwarded since the button went down.
            if (IsMoving)
            {
                IsMoving = false;
                DragEnded?.Invoke(this, e);
            }

            self.ReleaseMouseCapture();
            m_isDragging = false;
            e.Handled = true;
        }

        private void OnTileBoxMouseMove(object sender, MouseEventArgs e)
        {
            if (!m_isDragging)
            {
                return;
            }

            // IsMoving and m_hasBeenMoved change only when a DragRequested handler is attached.
            // Without one, the box never counts as moved.
            if (e.LeftButton == MouseButtonState.Pressed &&
                DragRequested != null)
            {
                IsMoving = true;
                if (sender is UserControl)
                {
                    DragRequested(this, e);
                    m_hasBeenMoved = true;
                }
            }
            e.Handled = true;
        }

        private void OnTileBoxMouseEnter(object sender, MouseEventArgs e)
        {
            if (MouseOverRequested != null)
            {
                MouseOverRequested(sender, EventArgs.Empty);
            }
            // The fade starts from the current opacity, so a fade that is still running continues
            // without a jump. Fade-in takes 0.2 s; fade-out takes 1 s.
            LaunchAnimation(m_topPanel, OpacityProperty, m_topPanel.Opacity, 1, 0.2);
            e.Handled = true;
        }

        private void OnTileBoxOnMouseLeave(object sender, MouseEventArgs e)
        {
            if (MouseLeaveRequested != null)
            {
                MouseLeaveRequested(sender, EventArgs.Empty);
            }
            LaunchAnimation(m_topPanel, OpacityProperty, m_topPanel.Opacity, 0, 1);
            e.Handled = true;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the <see cref="TileBox"/>
        /// </summary>
        /// <param name="workspace"></param>
        public void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Workspace = workspace;
            // The state is initialized with the workspace before the tile is given it.
            m_state.Initialize(Workspace);
            Tile.Initialize(Workspace);
            Tile.State = m_state;
        }

        /// <summary>
        /// Reset the tilebox to its default size.
        /// Called when the camera settings are modified so the tilebox
        /// no longer matches the source's aspect ratio
        /// </summary>
        public void ResetSettings()
        {
            IsPinned = false;
            // Clearing this sends the next resize back through the mouse-position path.
            m_hasBeenMoved = false;
            Tile.Width = InitialTileWidth;
            Tile.Height = InitialTileHeight;
        }

        /// <summary>
        /// Associates this tile to a map view
        /// </summary>
        /// <param name="view">The view this tile should be associated with</param>
        public void AssociateView(IMapObjectView view)
        {
            View = view;
        }


        /// <summary>
        /// Resize tile to fit in size if they are bigger than the size
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void ResizeToFit(double width, double height)
        {
            // Resize needed
            if (Tile.Width <= width && Tile.Height <= height)
                return;

            // Scale
            double targetHeight = Math.Min(height, Tile.ActualHeight * (width / Tile.ActualWidth));
            double diff = targetHeight - Tile.ActualHeight;
            // Scales by the height difference while keeping the current ratio. Example: actual
            // 320×240 with height 180 and width 320 gives diff -60 and width 320 + (-60)(320/240) = 240.
            Tile.Width = Tile.ActualWidth + diff * (Tile.ActualWidth / Tile.ActualHeight);
            Tile.Height = targetHeight;
        }

        private void ResizeTileBox(double verticalDelta, double horizontalDelta, bool isPositive = true)
        {
            // Before any move, isPositive sets the sign and the delta only gives the size.
            if (!m_hasBeenMoved)
            {
                if (isPositive)
                {
                    verticalDelta = Math.Abs(verticalDelta);
                }
                else
                {
                    verticalDelta = Math.Abs(verticalDelta) * -1;
                }
            }

            // Subtract so that when mouse resizes towards the direction to make the tile smaller it does
            var height = Tile.ActualHeight + verticalDelta;

            // After moving, a top-edge drag upward gives a negative change, so it is subtracted to
            // make the tile taller.
            if (IsResizingTop && m_hasBeenMoved)
            {
                height = Tile.ActualHeight - verticalDelta;
            }

            if (ShouldKeepAspectRatio)
            {
                // The new height must fit both the tile's and this box's limits. The width is then
                // derived from the current ratio and checked the same way. If either check fails,
                // neither size changes. Example: 320×240 growing to 250 gives width 320 +
                // 10(320/240) ≈ 333.3.
                if (height >= Tile.MinHeight &&
                        height <= Tile.MaxHeight &&
                        height >= MinHeight &&
                        height <= MaxHeight)
                {
                    double actual = Tile.ActualHeight;
                    double currentheight = height < 0 ? 0 : height;

                    var diff = currentheight - actual;
                    double adjustedWidth = Tile.ActualWidth + diff * (Tile.ActualWidth / Tile.ActualHeight);

                    if (adjustedWidth >= Tile.MinWidth &&
                        adjustedWidth <= Tile.MaxWidth &&
                        adjustedWidth >= MinWidth &&
                        adjustedWidth <= MaxWidth)
                    {
                        Tile.Height = currentheight;
                        Tile.Width = adjustedWidth < 0 ? 0 : adjustedWidth;
                    }
                }
            }

            else
            {
                // Without aspect ratio each axis is checked and applied on its own, so one can
                // change while the other is rejected.
                var width = Tile.ActualWidth + horizontalDelta;
                if (width >= Tile.MinWidth &&
                           width <= Tile.MaxWidth &&
                           width >= MinWidth &&
                           width <= MaxWidth)
                {
                    Tile.Width = width;
                }

                if (height >= Tile.MinHeight &&
                           height <= Tile.MaxHeight &&
                           height >= MinHeight &&
                           height <= MaxHeight)
                {
                    Tile.Height = height;
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Launches a DoubleAnimation on a given property and control.
        /// </summary>
        /// <param name="control">The control we want to animate.</param>
        /// <param name="propertyToAnimate">The control's property we want to animate.</param>
        /// <param name="fromValue">The initial value of the control property we want to animate.</param>
        /// <param name="toValue">The final value.</param>
        /// <param name="durationInSecond">The duration of our animation in seconds.</param>
        private void LaunchAnimation(UIElement control, DependencyProperty propertyToAnimate, double fromValue, double toValue, double durationInSecond)
        {
            if (control == null) { return; }

            DoubleAnimation animationFadeIn = new DoubleAnimation(fromValue, toValue, new Duration(TimeSpan.FromSeconds(durationInSecond)));
            // SnapshotAndReplace starts the new animation from the current animated value and
            // replaces any running clock.
            control.ApplyAnimationClock(propertyToAnimate, animationFadeIn.CreateClock(), HandoffBehavior.SnapshotAndReplace);
        }

        #endregion

        #region Event Handlers
 
        private void OnContentGroupChanged()
        {
            m_state.Content = ContentGroup;
        }

        private void OnTopPanelHeightChanged()
        {
            TopPanelHeightChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        private void OnTileBoxLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again if the control re-enters the visual tree, which raises
            // OpenRequested each time.
            OpenRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Lantedor.Platform.Maps.Layers.Visual
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;

    using Lantedor.Mapping.Controls;
    using Lantedor.Mapping.Interface;
    using Lantedor.Mapping.Interface.Layers;
    using Lantedor.Platform.Maps.Configuration.Layers.Settings;
    using Lantedor.Platform.Maps.Layers.Controls;
    using Lantedor.Windows.Controls;
    using Lantedor.Windows.Data.Converters;

    /// <summary>
    /// Layer rendering overlay objetc
    /// </summary>
    public class KmlLayer : MapVisualsLayer
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public KmlLayer()
            : base()
        {
            // Initialize later sets this back to false. Until Initialize runs, clicks reach the
            // layer through its own mouse overrides; after that, they arrive through the map
            // engine's mouse events.
            this.IsHitTestVisible = true;
            this.VisibilityMode = LayerVisibilityMode.Always;
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// On MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMapEngineMouseUp(object sender, MapMouseEventArgs e)
        {
            // A hidden layer never opens a popup, even though it still receives the engine's mouse
            // events.
            if (this.IsVisible == false)
            {
                return;
            }

            // Verifies if we are in drag and drop mode, if yes then we do not show the popup
            if (m_isMoving == true)
            {
                return;
            }

            // Do not show identity popup on Right Clic Mouse
            if (e.MouseButton != null)
            {
                // A null MouseButton means the button is unknown, and the popup is still shown.
                if (e.MouseButton.Value == MouseButton.Right)
                {
                    return;
                }
            }

            // Clear the popup since we are about to show new popup
            if (m_popupIdentity != null)
            {
                // Closing raises Closed, and its handler clears IsIdentityPopupOpened.
                // ShowIdentityPopup returns early while that flag is true.
                m_popupIdentity.IsOpen = false;
            }

            // The position is relative to this layer, which is the same space that
            // PointHitTestParameters and the popup placement use.
            Point point = Mouse.GetPosition(this);

            // Always do the HitTest on the Visual Root.
            VisualTreeHelper.HitTest(this,
                                        new HitTestFilterCallback(HitTestFilter),
                                        new HitTestResultCallback(HitTestCallback),
                                        new PointHitTestParameters(point));
        }

        /// <summary>
        /// Each press starts a new click. A later move with the left button held turns it into a
        /// drag, and the release then shows no popup.
        /// </summary>
        private void OnMapEngineMouseDown(object sender, HandledEventArgs handledEventArgs)
        {
            m_isMoving = false;
        }

        private void OnMapEngineMouseMove(object sender, MapMouseEventArgs e)
        {
            // This reads the current button state rather than anything carried by the event.
            if (m_isMoving == false
                && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                m_isMoving = true;
            }
        }

        /// <summary>
        /// Hidden elements and their whole subtrees are skipped, so a collapsed shape cannot open a
        /// popup.
        /// </summary>
        private HitTestFilterBehavior HitTestFilter(DependencyObject target)
        {
            var reference = target as UIElement;
            if (reference != null && reference.IsVisible == false)
            {
                return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
            }

            return HitTestFilterBehavior.Continue;
        }

        private HitTestResultBehavior HitTestCallback(HitTestResult result)
        {
            if (result != null
                && IsVisible == true)
            {
                var identity = result.VisualHit as IVisualIdentity;
                // Unnamed shapes are passed over, and the hit test continues to the elements
                // beneath them. Only the first named shape opens a popup, because Stop ends the
                // walk.
                if (identity != null
                    && string.IsNullOrEmpty(identity.Name) == false)
                {
                    Point point = Mouse.GetPosition(this);
                    // The zero-size rectangle anchors the popup exactly at the cursor.
                    var placement = new Rect(point.X, point.Y, 0, 0);
                    ShowIdentityPopup(identity, placement);

                    return HitTestResultBehavior.Stop;
                }
            }

            return HitTestResultBehavior.Continue;
        }

        private void OnIdentityPopupClosed(object sender, EventArgs e)
        {
            // The flag is static, so it is shared by every KmlLayer instance.
            KmlLayer.IsIdentityPopupOpened = false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clear the layer
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // The Visibility binding is removed as well, so the layer no longer follows any
            // MapLayer's IsActive.
            this.ClearBinding();
        }

        /// <summary>
        /// Initialize layer
        /// </summary>
        /// <param name="mapEngine">mapEngine object</param>
        public override void Initialize(IMapEngine mapEngine)
        {
            base.Initialize(mapEngine);

            this.IsHitTestVisible = false;
            // This resets the shared static flag for all KmlLayer instances, not only this one.
            IsIdentityPopupOpened = false;

            // With a null engine no mouse handler is attached, so popups can only come from the
            // layer's own overrides.
            if (mapEngine != null)
            {
                mapEngine.MouseUp += OnMapEngineMouseUp;
                mapEngine.MouseDown += OnMapEngineMouseDown;
                mapEngine.MouseMove += OnMapEngineMouseMove;
            }
        }

        /// <summary>
        /// Set a behavior when a layer is shown or not
        /// </summary>
        /// <param name="mapLayer">The kml layer</param>
        public void MakeBinding(MapLayer mapLayer)
        {
            // Only one MapLayer drives visibility at a time; any earlier binding is dropped first.
            this.ClearBinding();
            BindingOperations.ClearBinding(this, UIElement.VisibilityProperty);
            // Visibility follows mapLayer.IsActive through the converter.
            Binding binding = new Binding("IsActive") { Source = mapLayer, Converter = new BoolToVisibilityConverter() };
            BindingOperations.SetBinding(this, UIElement.VisibilityProperty, binding);
        }

        /// <summary>
        /// Clear the binding
        /// </summary>
        public void ClearBinding()
        {
            BindingOperations.ClearBinding(this, UIElement.VisibilityProperty);
        }
        #endregion

        /// <summary>
        /// On mouse left button down
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // This mirrors OnMapEngineMouseDown for input that reaches the layer directly.
            m_isMoving = false;
        }

        /// <summary>
        /// On Mouse Move
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (m_isMoving == false
                && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                m_isMoving = true;
            }
        }

        /// <summary>
        /// On Mouse Left button up
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (this.IsVisible == false)
            {
                return;
            }

            // Verifies if we are in drag and drop mode, if yes then we do not show the popup
            if (m_isMoving == true)
            {
                return;
            }

            // Clear the popup since we are about to show new popup
            if (m_popupIdentity != null)
            {
                m_popupIdentity.IsOpen = false;
            }

            Point point = Mouse.GetPosition(this);

            // Always do the HitTest on the Visual Root.
            VisualTreeHelper.HitTest(this,
                                        new HitTestFilterCallback(HitTestFilter),
                                        new HitTestResultCallback(HitTestCallback),
                                        new PointHitTestParameters(point));
        }

        /// <summary>
        /// Show the identity popup
        /// </summary>
        /// <param name="identity">The identity to use to show the popup information</param>
        /// <param name="placement">The rectangl for placement</param>
        private void ShowIdentityPopup(IVisualIdentity identity, Rect placement)
        {
            // While any KmlLayer reports an open popup, new clicks are ignored until it is closed
            // or hidden.
            if (IsIdentityPopupOpened == true)
            {
                return;
            }

            KmlLayer.IsIdentityPopupOpened = true;

            // One marker control is created and reused for every popup of this layer.
            if (m_markerCtl == null)
            {
                m_markerCtl = new MarkerIdentityCtl();
            }

            m_markerCtl.MarkerName = identity.Name;
            m_markerCtl.MarkerDescription = identity.Description;

            m_markerCtl.Hiden += OnIdentityPopupHiden;

            if (m_popupIdentity == null)
            {
                // The popup is created once. Closed is therefore subscribed only once, and later
                // calls just move and reopen it.
                m_popupIdentity = new BubblePopup
                {
                    BubbleContent = m_markerCtl,
                    HorizontalOffset = 0.0,
                    VerticalOffset = 0.0,
                    IsAutoOffset = false,
                    DesiredPosition = BubblePosition.North,
                    Placement = PlacementMode.Relative,
                    IsArrowVisible = false,

                    // We need to set the binding for the Top and Left Properties to handle the Map Zoom
                    PlacementTarget = this,
                };

                m_popupIdentity.Closed += OnIdentityPopupClosed;
            }

            if (m_popupIdentity != null)
            {
                // The placement is refreshed on each show, relative to this layer.
                m_popupIdentity.PlacementRectangle = placement;
                m_popupIdentity.IsOpen = true;
            }
        }

        /// <summary>
        /// On identity popup hidden
        /// </summary>
        private void OnIdentityPopupHiden()
        {
            // m_popupIdentity is not null here, because Hiden is only subscribed in
            // ShowIdentityPopup, which creates the popup in the same call.
            m_popupIdentity.IsOpen = false;
            KmlLayer.IsIdentityPopupOpened = false;
        }

        /// <summary>
        /// Dispose resources.
        /// </summary>
        /// <param name="disposing">True when called explicitly.</param>
        protected override void Dispose(bool disposing)
        {
            // Engine handlers are detached before base.Dispose runs.
            if (disposing && this.MapEngine != null)
            {
                this.MapEngine.MouseUp -= OnMapEngineMouseUp;
                this.MapEngine.MouseDown -= OnMapEngineMouseDown;
                this.MapEngine.MouseMove -= OnMapEngineMouseMove;
            }

            base.Dispose(disposing);
            if (disposing)
            {
                // Clear also removes the Visibility binding.
                this.Clear();

                if (m_markerCtl != null)
                {
                    m_markerCtl.Hiden -= OnIdentityPopupHiden;
                }

                if (m_popupIdentity != null)
                {
                    m_popupIdentity.Closed -= this.OnIdentityPopupClosed;
                }
            }
        }

        #region Properties

        /// <summary>
        /// True if the identity popup for the KML layer is opened
        /// </summary>
        public static bool IsIdentityPopupOpened { get; set; }

        #endregion
        #region Data members

        /// <summary>
        /// Popup to show the identity information for the kml layers
        /// </summary>
        private BubblePopup m_popupIdentity;

        /// <summary>
        /// Control for the identity popup
        /// </summary>
        private MarkerIdentityCtl m_markerCtl;

        /// <summary>
        /// This is true once the mouse has moved with the left button held since the last press.
        /// </summary>
        private bool m_isMoving;
        #endregion
    }
}

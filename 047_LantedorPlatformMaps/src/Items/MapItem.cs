/*
 * Base WPF control for an item drawn on a map canvas: it holds a geographic position (latitude,
 * longitude and an optional relative size in coordinate units), turns it into a pixel rectangle
 * through the map engine, places itself on the canvas, and writes its state back into a map
 * object. The usual cycle is Initialize, then MeasurePosition to compute the desired rectangle and
 * the in-view flag, then Reposition to apply it; OnInvalidated runs both after
 * SynchronizeMapObject copies values from the bound map object. Mouse releases are collected by a
 * 50 ms input timer and resolved after 200 ms into a single, right or double click, while drags
 * are handed to the map engine. Two dispatcher timers drive a blinking opacity animation, and
 * ApplyVisibility fades the item in when it is in the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geolocation;
using Lantedor.Geometry;
using Lantedor.Mapping.Controls;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Utils;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// Subclasses supply Type and CreateMapObject and override the virtual hooks (click, drag,
    /// hover, measure and fill) to change behavior, while the positioning, input and animation flow
    /// stays here.
    /// </summary>
    public abstract class MapItem : ContentControl, IMapItem, IRotatable
    {
        public static readonly DependencyProperty IgnoreIsSelectedChangedProperty = DependencyProperty.Register("IgnoreIsSelectedChanged", typeof(bool), typeof(MapItem), new PropertyMetadata(false));

        public static readonly DependencyProperty IsBubbleVisibleProperty = DependencyProperty.Register("IsBubbleVisible", typeof(bool), typeof(MapItem), new PropertyMetadata(false));

        /// <summary>
        /// The change callback only forwards to an empty private handler, so setting this property
        /// has no side effect beyond the stored value; its getter does feed EnableMouseInputs and
        /// the mouse handlers.
        /// </summary>
        public static readonly DependencyProperty IsInDesignerModeProperty = DependencyProperty.Register("IsInDesignerMode", typeof(bool), typeof(MapItem), new PropertyMetadata(false, OnPropertyIsInDesignerModeChanged));

        /// <summary>
        /// Every change calls the virtual OnIsSelectedChanged, so subclasses react to selection
        /// without registering their own callback.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(MapItem), new PropertyMetadata(false, OnIsSelectedPropertyChanged));

        /// <summary>
        /// KeepBubbleOpen also blocks HideTile: while it is true, HideTile never asks the host to
        /// close the tile.
        /// </summary>
        public static readonly DependencyProperty KeepBubbleOpenProperty = DependencyProperty.Register("KeepBubbleOpen", typeof(bool), typeof(MapItem), new PropertyMetadata(false, OnKeepBubbleOpenPropertyChanged));

        /// <summary>
        /// Latitude and Longitude are the item's anchor; MeasurePosition treats them as the center
        /// of the relative-size rectangle and the change callbacks forward to virtual hooks that do
        /// nothing here.
        /// </summary>
        public static readonly DependencyProperty LatitudeProperty = DependencyProperty.Register("Latitude", typeof(double), typeof(MapItem), new PropertyMetadata(0d, OnPropertyLatitudeChanged));

        public static readonly DependencyProperty LongitudeProperty = DependencyProperty.Register("Longitude", typeof(double), typeof(MapItem), new PropertyMetadata(0d, OnPropertyLongitudeChanged));

        /// <summary>
        /// Minimum on-screen size in pixels, applied by Init as MinWidth and MinHeight to every
        /// item that is not an IPolygonItem.
        /// </summary>
        public readonly Point MinSize = new Point(16, 16);

        /// <summary>
        /// NaN (the default) means no geographic height: MeasurePosition then takes the height from
        /// the control's measured size instead of from coordinates.
        /// </summary>
        public static readonly DependencyProperty RelativeHeightProperty = DependencyProperty.Register("RelativeHeight", typeof(double), typeof(MapItem), new PropertyMetadata(double.NaN, OnPropertyRelativeSizeChanged));

        /// <summary>
        /// NaN (the default) means no geographic width: MeasurePosition then takes the width from
        /// the control's measured size and centers the item horizontally on its longitude.
        /// </summary>
        public static readonly DependencyProperty RelativeWidthProperty = DependencyProperty.Register("RelativeWidth", typeof(double), typeof(MapItem), new PropertyMetadata(double.NaN, OnPropertyRelativeSizeChanged));

        /// <summary>
        /// Each change rebuilds RenderTransform as a single RotateTransform through
        /// UpdateRenderTransform and raises Modified.
        /// </summary>
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double), typeof(MapItem), new PropertyMetadata(0.0, OnPropertyRotationChanged));

        /// <summary>
        /// Scale has no change callback, so setting it does not alter rendering here; it is only
        /// stored and filled from the map object.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(Point), typeof(MapItem), new PropertyMetadata(new Point(1, 1)));

        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string), typeof(MapItem), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Set to true by a style trigger added in OnApplyTemplate while IsMouseOver is true; its
        /// change callback turns that into HandleMouseEnter or HandleMouseLeave.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverShapeProperty = DependencyProperty.Register("IsMouseOverShape", typeof(bool), typeof(MapItem), new PropertyMetadata(false, OnPropertyIsMouseOverShape));

        /// <summary>
        /// Ticks every 300 ms while a blink is running; each tick calls Animate for one fade cycle.
        /// </summary>
        protected DispatcherTimer m_animateTimer;

        /// <summary>
        /// Number of fade cycles done in the current blink burst; Animate resets it to 0 after 4,
        /// and IsAnimating treats any non-zero value as running.
        /// </summary>
        protected int m_animationCount;

        /// <summary>
        /// Ticks every 60 s and restarts the blink timer, so a started animation repeats as a burst
        /// of blinks once a minute until StopAnimation.
        /// </summary>
        protected DispatcherTimer m_refreshAnimationTimer;

        /// <summary>
        /// Cached adorner layer; only a non-null result is kept, so a lookup that finds no layer is
        /// retried on the next access of Layer.
        /// </summary>
        private AdornerLayer m_adornmentLayer;
        /// <summary>
        /// Opacity captured before a fade-in so the animation ends at the item's previous opacity
        /// rather than at 1.
        /// </summary>
        private double m_currentOpacity = 1.0;

        /// <summary>
        /// Created in Initialize only when EnableMouseInputs is true; OnMouseUp ignores all input
        /// while it is null.
        /// </summary>
        private DispatcherTimer m_inputsTimer;

        /// <summary>
        /// Releases counted inside the current 200 ms click window: 1 resolves as a single click, 2
        /// as a double click, and OnInputsTimerTick resets it afterwards.
        /// </summary>
        private int m_clickCount;

        /// <summary>
        /// Marks that the last counted release was the right button, which decides between right
        /// click and left click when the window closes.
        /// </summary>
        private bool m_isRightClick;

        /// <summary>
        /// Map view area recorded on left press; a left release is only counted as a click when the
        /// view area is still the same.
        /// </summary>
        private LatLngRectangle m_mouseDownViewArea = LatLngRectangle.Empty;

        private IMapObject m_mapObject;

        private IMapEngine m_mapEngine;

        private IMapInstance m_mapInstance;

        /// <summary>
        /// Time elapsed in the click window, in 50 ms steps added by each input timer tick.
        /// </summary>
        private int m_milliseconds;

        /// <summary>
        /// Keeps OnApplyTemplate from wrapping the style in another hover trigger each time a
        /// template is applied.
        /// </summary>
        protected bool m_templateApplied;

        /// <summary>
        /// Pixel rectangle computed by MeasurePosition and applied by Reposition; Rect.Empty when
        /// the last measure found no valid position.
        /// </summary>
        private Rect m_desiredPosition = Rect.Empty;

        /// <summary>
        /// Last non-zero rendered size, used by MeasurePosition as a fallback when measuring yields
        /// a zero width or height.
        /// </summary>
        private Size m_lastSize;

        /// <summary>
        /// Press point relative to the item, set on left press and cleared on release or when a
        /// drag starts; OnMouseMove uses it to detect the drag threshold.
        /// </summary>
        private Point? m_mouseDownPosition;       

        protected MapItem()
        {
            // Items built without a map object get a fresh identity; items built from a map object
            // take its Guid in SynchronizeMapObject.
            UniqueId = Guid.NewGuid();
            // SkipToAppNext stops inherited property values and resource lookups from the visual
            // tree above the item, so the item's look does not depend on the host it is placed in.
            InheritanceBehavior = InheritanceBehavior.SkipToAppNext;
            // Items start collapsed and only become visible through ApplyVisibility once they are
            // loaded and in the view.
            Visibility = Visibility.Collapsed;
            Init();
        }

        protected MapItem(IMapObject mapObject, bool signalReadyOnLoad = true)
        {
            m_mapObject = mapObject;
            InheritanceBehavior = InheritanceBehavior.SkipToAppNext;
            // Centering the render origin makes Rotation turn the item around its middle, matching
            // the center used by GetRotatedBounds.
            RenderTransformOrigin = new Point(0.5, 0.5);
            Visibility = Visibility.Collapsed;
            Init();
            if (mapObject != null)
            {
                // Copies the object's id, position, rotation, scale, relative size and z-index so
                // the control starts with the stored state.
                SynchronizeMapObject();
            }
            else
            {
                UniqueId = Guid.NewGuid();
                Scale = new Point(1, 1);
            }
            if (signalReadyOnLoad)
            {
                // With signalReadyOnLoad the ItemReady event fires once on first load; callers
                // that pass false must call SignalReady themselves if they need it.
                Loaded += OnMapItemLoaded;
            }
        }        

        Visibility Lantedor.Platform.Interfaces.Maps.IMapObjectView.Visibility
        {
            get
            {
                return Visibility;
            }
            set
            {
                Visibility = value;
            }
        }

        #region Properties

        public abstract Guid Type { get; }

        public virtual bool CanRotate => true;

        public bool InViewArea { get; private set; }

        /// <summary>
        /// Pixel rectangle from the last MeasurePosition; Rect.Empty if that measure was skipped or
        /// failed.
        /// </summary>
        public Rect DesiredPosition => m_desiredPosition;

        public int DisplayPriority { get; set; }

        public Heading Heading
        {
            get
            {
                return default(Heading);
            }
            set
            {
            }
        }

        public Guid Id => UniqueId;

        public bool IgnoreIsSelectedChanged
        {
            get
            {
                return (bool)GetValue(IgnoreIsSelectedChangedProperty);
            }
            set
            {
                SetValue(IgnoreIsSelectedChangedProperty, value);
            }
        }

        public bool IsActive { get; set; }

        public bool IsBubbleVisible
        {
            get
            {
                return (bool)GetValue(IsBubbleVisibleProperty);
            }
            set
            {
                SetValue(IsBubbleVisibleProperty, value);
            }
        }

        public bool IsEvent => true;

        public virtual bool IsFixedRatio => false;

        public virtual bool IsFixedSize => false;

        public bool IsInDesignerMode
        {
            get
            {
                return (bool)GetValue(IsInDesignerModeProperty);
            }
            private set
            {
                SetValue(IsInDesignerModeProperty, value);
            }
        }

        public virtual bool CanEdit => true;

        public bool IsClustered { get; set; }

        /// <summary>
        /// True only after a measure or reposition found the item placeable and in view;
        /// MeasurePosition clears it first.
        /// </summary>
        public bool IsPositionValid { get; private set; }

        public virtual bool IsSelectable => true;

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        public bool KeepBubbleOpen
        {
            get
            {
                return (bool)GetValue(KeepBubbleOpenProperty);
            }
            set
            {
                SetValue(KeepBubbleOpenProperty, value);
            }
        }

        public double Latitude
        {
            get
            {
                return (double)GetValue(LatitudeProperty);
            }
            set
            {
                SetValue(LatitudeProperty, value);
            }
        }

        public bool IsMouseOverShape
        {
            get
            {
                return (bool)GetValue(IsMouseOverShapeProperty);
            }
            set
            {
                SetValue(IsMouseOverShapeProperty, value);
            }
        }

        public virtual Guid LayerId => DefaultMapLayers.DefaultId;

        public Coordinate Location => new Coordinate(Latitude, Longitude);

        public double Longitude
        {
            get
            {
                return (double)GetValue(LongitudeProperty);
            }
            set
            {
                SetValue(LongitudeProperty, value);
            }
        }

        public Guid? Map { get; internal set; }

        public IMapEngine MapEngine => m_mapEngine;

        public IMapHost MapHost => m_mapInstance as IMapHost;

        public IMapInstance MapInstance
        {
            get
            {
                return m_mapInstance;
            }
            protected set
            {
                m_mapInstance = value;
            }
        }

        public IMapObject MapObject => m_mapObject;

        public IDatastoreProxy Proxy { get; private set; }

        public double RelativeHeight
        {
            get
            {
                return (double)GetValue(RelativeHeightProperty);
            }
            set
            {
                SetValue(RelativeHeightProperty, value);
            }
        }

        public double RelativeWidth
        {
            get
            {
                return (double)GetValue(RelativeWidthProperty);
            }
            set
            {
                SetValue(RelativeWidthProperty, value);
            }
        }

        public double Rotation
        {
            get
            {
                return (double)GetValue(RotationProperty);
            }
            set
            {
                SetValue(RotationProperty, value);
            }
        }

        public Point Scale
        {
            get
            {
                return (Point)GetValue(ScaleProperty);
            }
            set
            {
                SetValue(ScaleProperty, value);
            }
        }

        public virtual bool SupportsIdentity => true;

        public string ToolTipText
        {
            get
            {
                return (string)GetValue(ToolTipTextProperty);
            }
            set
            {
                SetValue(ToolTipTextProperty, value);
            }
        }

        public Guid UniqueId { get; set; }

        public virtual bool UseDefaultBounds => true;

        public Visual Visual => this;

        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Defaults to false in designer mode, which makes Initialize skip the input timer and so
        /// turns off click handling in OnMouseUp.
        /// </summary>
        protected virtual bool EnableMouseInputs => !IsInDesignerMode;

        /// <summary>
        /// Counts as animating while a burst is in progress or while the minute timer waits for the
        /// next burst, which keeps StartAnimation from starting a second loop.
        /// </summary>
        protected bool IsAnimating => m_animationCount != 0 || (m_refreshAnimationTimer?.IsEnabled ?? false);

        /// <summary>
        /// Looked up lazily because AdornerLayer.GetAdornerLayer needs the item to be in a visual
        /// tree with an adorner decorator above it.
        /// </summary>
        protected AdornerLayer Layer => m_adornmentLayer ?? (m_adornmentLayer = AdornerLayer.GetAdornerLayer(this));

        /// <summary>
        /// Target opacity after StopAnimation and the upper bound used by Animate (with at least
        /// 0.5 as the blink start).
        /// </summary>
        protected virtual double DesiredOpacity => 1.0;

        public virtual List<Guid> RelatedItemIds => new List<Guid>();

        #endregion Properties

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, event handlers are detached, style and template cleared and timer
        /// references dropped; both paths release the engine and map instance references.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Loaded -= OnLoaded;
                SizeChanged -= OnSizeChanged;
                Style = null;
                Template = null;
                if (m_refreshAnimationTimer != null)
                {
                    m_refreshAnimationTimer.Tick -= OnRefreshAnimationTimer;
                    m_refreshAnimationTimer = null;
                }
                if (m_animateTimer != null)
                {
                    m_animateTimer.Tick -= OnAnimateTimerTick;
                    m_animateTimer = null;
                }
                if (m_inputsTimer != null)
                {
                    m_inputsTimer.Tick -= OnInputsTimerTick;
                    m_inputsTimer = null;
                }
            }
            m_mapEngine = null;
            m_mapInstance = null;
        }

        ~MapItem()
        {
            Dispose(false);
        }
        #endregion Dispose

        #region "Events"

        /// <summary>
        /// Zero sizes are ignored so a collapsed or not yet laid out item does not overwrite the
        /// last usable size.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (sizeChangedEventArgs.NewSize.Width > 0 && sizeChangedEventArgs.NewSize.Height > 0)
            {
                m_lastSize = sizeChangedEventArgs.NewSize;
            }
        }

        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapItem mapObject)
            {
                mapObject.OnIsSelectedChanged();
            }
        }

        /// <summary>
        /// Only EntityMapItem instances forward this change; for other item types the callback does
        /// nothing.
        /// </summary>
        private static void OnKeepBubbleOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EntityMapItem mapObject)
            {
                mapObject.OnKeepBubbleOpenChanged();
            }
        }

        private static void OnPropertyIsInDesignerModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapItem mapObject)
            {
                mapObject.OnIsInDesignerModeChanged();
            }
        }

        private static void OnPropertyLatitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapItem mapObject)
            {
                mapObject.OnLatitudeChanged();
            }
        }

        private static void OnPropertyLongitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapItem mapObject)
            {
                mapObject.OnLongitudeChanged();
            }
        }

        private static void OnPropertyRelativeSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapItem mapObject)
            {
                mapObject.OnRelativeSizeChanged();
            }
        }

        private static void OnPropertyRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapItem mapObject)
            {
                mapObject.OnRotationChanged();
            }
        }

        private void OnAnimateTimerTick(object sender, EventArgs e)
        {
            Animate();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            OnLoaded();
        }
        #endregion

        #region Virtuals/Abstracts

        protected abstract IMapObject CreateMapObject();

        public event EventHandler ItemReady;

        public event EventHandler Modified;        

        #endregion Virtuals/Abstracts

        #region "Event Methods"

        /// <summary>
        /// Raised after every position, size or rotation change applied by this class so listeners
        /// can redraw or persist the item.
        /// </summary>
        protected void OnModified()
        {
            if (Modified != null)
            {
                Modified(this, new EventArgs());
            }
        }

        private void OnIsInDesignerModeChanged()
        {
        }

        protected virtual void OnIsSelectedChanged()
        {
        }

        protected virtual void OnTransitionFadeOutCompleted(object sender, EventArgs eventArgs)
        {
        }

        private void OnKeepBubbleOpenChanged()
        {
        }

        /// <summary>
        /// Runs only on the first Loaded event: it records an explicit Width and Height as the last
        /// size, raises ItemReady, then unsubscribes itself.
        /// </summary>
        private void OnMapItemLoaded(object sender, EventArgs routedEventArgs)
        {
            if (Width > 0 && Height > 0)
            {
                m_lastSize = new Size(Width, Height);
            }

            if (sender is MapItem mapObject)
            {
                SignalReady();
                mapObject.Loaded -= OnMapItemLoaded;
            }
        }

        /// <summary>
        /// Starts the next blink burst; the 60 s timer is not stopped here, so bursts keep
        /// repeating until StopAnimation.
        /// </summary>
        private void OnRefreshAnimationTimer(object sender, EventArgs e)
        {
            m_animateTimer?.Start();
        }

        protected virtual void OnRelativeSizeChanged()
        {

        }

        private void OnRotationChanged()
        {
            UpdateRenderTransform();
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Returns null when no engine has been set through Initialize, so callers must handle a
        /// missing pixel.
        /// </summary>
        public Point? CoordinateToPixel(Coordinate coordinate)
        {
            Point? retVal = null;

            if (m_mapEngine != null)
            {
                retVal = m_mapEngine.CoordinateToPixel(coordinate);
            }
            return retVal;
        }

        /// <summary>
        /// Returns Coordinate.Empty when no engine is set.
        /// </summary>
        public Coordinate PixelToCoordinate(Point pt)
        {
            var retVal = Coordinate.Empty;

            if (m_mapEngine != null)
            {
                retVal = m_mapEngine.PixelToCoordinate(pt);
            }
            return retVal;
        }

        /// <summary>
        /// Builds a link such as entityguid:&lt;guid text&gt;; ExtractEntityGuid reads the same
        /// form back.
        /// </summary>
        public static Uri CreateEntityLink(Guid entityGuid)
        {
            return new Uri("entityguid:" + entityGuid);
        }

        public static Color Darken(Color color, float percentage)
        {
            return InterpolateColors(color, Colors.Black, percentage);
        }

        /// <summary>
        /// Reads the guid from the path part of an entityguid link; any other scheme or text that
        /// is not a guid returns Guid.Empty.
        /// </summary>
        public static Guid ExtractEntityGuid(Uri link)
        {
            if (link.Scheme == "entityguid" && Guid.TryParse(link.AbsolutePath, out var entityGuid))
            {
                return entityGuid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Linear mix per channel, alpha included: 0 gives color1 and 1 gives color2. For example
        /// Darken of (255,200,100,0) by 0.25 gives R 200*0.75 = 150, G 75, B 0 and alpha 255 (black
        /// has full alpha). Percentages outside 0 to 1 can push a channel past 0..255, where
        /// Convert.ToByte throws OverflowException.
        /// </summary>
        public static Color InterpolateColors(Color color1, Color color2, float percentage)
        {
            var a = color1.A / 255.0;
            var r = color1.R / 255.0;
            var g = color1.G / 255.0;
            var b = color1.B / 255.0;
            var a2 = color2.A / 255.0;
            var r2 = color2.R / 255.0;
            var g2 = color2.G / 255.0;
            var b2 = color2.B / 255.0;
            var newA = Convert.ToByte((a + ((a2 - a) * percentage)) * 255);
            var newR = Convert.ToByte((r + ((r2 - r) * percentage)) * 255);
            var newG = Convert.ToByte((g + ((g2 - g) * percentage)) * 255);
            var newB = Convert.ToByte((b + ((b2 - b) * percentage)) * 255);
            return Color.FromArgb(newA, newR, newG, newB);
        }

        /// <summary>
        /// Callable from any thread: on the UI thread the update runs at once, otherwise it is
        /// queued with BeginInvoke and the call returns before the item has changed.
        /// </summary>
        public void Invalidate(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            Action invalidateAction = () => OnInvalidated(flags, isLocalUpdate);

            if (Dispatcher.CheckAccess())
            {
                invalidateAction();
            }
            else
            {
                Dispatcher.BeginInvoke(invalidateAction);
            }
        }

        /// <summary>
        /// Nothing is done when the item is already visible and in view; an item out of view is
        /// collapsed immediately with no fade.
        /// </summary>
        public virtual void ApplyVisibility()
        {
            if (InViewArea && Visibility == Visibility.Visible)
            {
                return;
            }

            if (!InViewArea)
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            // Cluster are very special and applying transparency animation will make it look ugly since
            // the item are moving anyway since the cluster is based on proximity.
            if (this is Cluster)
            {
                Visibility = InViewArea ? Visibility.Visible : Visibility.Collapsed;
                return;
            }
            // Fade-in from 0 to the current opacity over the default duration, held at the end
            // until the handler below clears it.
            m_currentOpacity = Opacity;
            Opacity = 0;
            Visibility = Visibility.Visible;

            var doubleAnimation = new DoubleAnimation
            {
                From = 0,
                To = m_currentOpacity,
                FillBehavior = FillBehavior.HoldEnd,
                Duration = new Duration(TimeSpan.FromMilliseconds(Constants.DefaultAnimationDurationInMilliseconds))
            };
            // InViewArea is checked again because it may have changed during the fade; removing
            // the animation clock then restoring the stored opacity lets later code set Opacity
            // directly.
            doubleAnimation.Completed += (object sender, EventArgs args) =>
            {
                Visibility = InViewArea ? Visibility.Visible : Visibility.Collapsed;
                this.ApplyAnimationClock(OpacityProperty, null);
                Opacity = m_currentOpacity;
            };
            Timeline.SetDesiredFrameRate(doubleAnimation, Constants.DefaultAnimationFrameRate);
            BeginAnimation(OpacityProperty, doubleAnimation);
        }

        public static Color Lighten(Color color, float percentage)
        {
            return InterpolateColors(color, Colors.White, percentage);
        }
        #endregion

        public virtual bool SupportsEvent(FieldsCollection fields)
        {
            return false;
        }

        public virtual bool ProcessEvent(FieldsCollection fields)
        {
            return true;
        }

        public virtual void ClearFields(FieldsCollection fields)
        {
            MapObject.Fields = null;
        }

        /// <summary>
        /// Uses Canvas.Left/Top and the explicit Width and Height, not the rendered size, so values
        /// are NaN until Reposition or a caller sets them.
        /// </summary>
        public virtual Rect GetBounds()
        {
            return new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), Width, Height);
        }

        /// <summary>
        /// Corners come back clockwise from top left. With rotation, each corner is turned around
        /// the rectangle's center by Rotation degrees; with CanRotate false or a zero angle, the
        /// plain corners are returned.
        /// </summary>
        public virtual List<Point> GetRotatedBounds()
        {
            var rect = GetBounds();
            if (CanRotate && Math.Abs(Rotation) > double.Epsilon)
            {
                var center = new Point((rect.X + rect.Width / 2), (rect.Y + rect.Height / 2));

                var topLeft = GeoTools.GetRotatedPoint(rect.TopLeft, center, Rotation);
                var bottomRight = GeoTools.GetRotatedPoint(rect.BottomRight, center, Rotation);
                var topRight = GeoTools.GetRotatedPoint(rect.TopRight, center, Rotation);
                var bottomLeft = GeoTools.GetRotatedPoint(rect.BottomLeft, center, Rotation);

                return new List<Point> { topLeft, topRight, bottomRight, bottomLeft };
            }
            return new List<Point> { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft };
        }

        /// <summary>
        /// The tile stays open while KeepBubbleOpen is true or when the item has no IMapHost.
        /// </summary>
        public virtual void HideTile(bool shouldKeepBubblesOpen = false)
        {
            if (!KeepBubbleOpen && MapHost != null)
            {
                MapHost.HideTile(this, shouldKeepBubblesOpen);
            }
        }

        public virtual void HideAllNotification()
        {
            if (MapHost != null)
            {
                MapHost.HideNotification(this);
            }
        }

        /// <summary>
        /// Unlike HideAllNotification, this keeps the notification when the host reports an alarm
        /// notification for this item.
        /// </summary>
        public virtual void HideNotification()
        {
            if (MapHost != null && !MapHost.HasAlarmNotification(this))
            {
                MapHost.HideNotification(this);
            }
        }

        /// <summary>
        /// An instance that is not an IMapHost is treated as the designer: the item then accepts
        /// drops and, through EnableMouseInputs, gets no input timer. Designer mode is set before
        /// the engine overload runs because that overload reads EnableMouseInputs.
        /// </summary>
        public virtual void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            m_mapInstance = mapInstance;
            IsInDesignerMode = !(mapInstance is IMapHost);
            AllowDrop = IsInDesignerMode;
            Initialize(workspace, mapInstance.MapEngine);
        }

        /// <summary>
        /// Workspace must be non-null because its Proxy is read at once. The item is marked in view
        /// but stays collapsed until ApplyVisibility, and Update(null) then gives subclasses a
        /// first refresh.
        /// </summary>
        public void Initialize(IWorkspace workspace, IMapEngine mapEngine)
        {
            Workspace = workspace;
            Proxy = workspace.Proxy;
            m_mapEngine = mapEngine;
            InViewArea = true;
            Visibility = Visibility.Collapsed;
            if (EnableMouseInputs)
            {
                m_inputsTimer = new DispatcherTimer(DispatcherPriority.Input);
                m_inputsTimer.Tick += OnInputsTimerTick;
                // 50 ms steps let OnInputsTimerTick count up to the 200 ms click window.
                m_inputsTimer.Interval = TimeSpan.FromMilliseconds(50);
            }
            Update(null);
        }

        /// <summary>
        /// Wraps the existing style in a derived one that sets IsMouseOverShape while IsMouseOver
        /// is true; when the trigger stops applying, the property falls back to false, which raises
        /// HandleMouseLeave.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (!m_templateApplied)
            {
                var style = Style != null ? new Style(Style.TargetType, Style) : new Style();
                var setter = new Setter
                {
                    Property = IsMouseOverShapeProperty,
                    Value = true
                };
                var trigger = new Trigger
                {
                    Property = IsMouseOverProperty,
                    Value = true
                };
                trigger.Setters.Add(setter);
                style.Triggers.Add(trigger);
                Style = style;
                m_templateApplied = true;
            }
        }

        /// <summary>
        /// The window opens at the first counted release and is not restarted by later ones, so two
        /// releases within about 200 ms of each other give a double click; after 4 ticks the count
        /// is resolved and reset.
        /// </summary>
        private void OnInputsTimerTick(object sender, EventArgs e)
        {
            m_milliseconds += 50;
            if (m_milliseconds >= 200)
            {
                m_inputsTimer?.Stop();

                // A single right release goes to the host's right-click handler with a synthesized
                // mouse-down; a single left release selects the item through HandleSingleClick.
                if (m_clickCount == 1)
                {
                    if (m_isRightClick)
                    {
                        var mouseButtonEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Right)
                        {
                            RoutedEvent = Mouse.MouseDownEvent,
                            Source = this
                        };
                        ((MapHost)MapHost)?.OnMouseRightClick(mouseButtonEventArgs);
                        m_isRightClick = false;
                    }
                    else
                    {
                        HandleSingleClick();
                    }
                }
                else if (m_clickCount == 2)
                {
                    // When no subclass handles the double click, a synthesized left-down (or
                    // right, after a right release) with ClickCount forced to 2 is forwarded to
                    // the map engine so the map reacts as to a double click on its surface.
                    if (!HandleDoubleClick())
                    {
                        var click = MouseButton.Left;

                        if (m_isRightClick)
                        {
                            click = MouseButton.Right;
                            m_isRightClick = false;
                        }

                        var mouseButtonEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, click)
                        {
                            RoutedEvent = MouseLeftButtonDownEvent,
                            Source = this
                        };

                        // ClickCount has no public setter on MouseButtonEventArgs, so it is set by
                        // reflection; if the property is not found, the event is forwarded with
                        // its default count.
                        var prop = typeof(MouseButtonEventArgs).GetProperty("ClickCount");
                        if (prop != null)
                        {
                            prop.SetValue(mouseButtonEventArgs, 2);
                        }

                        ((MapHost)MapHost).MapEngine.ForwardEvent(mouseButtonEventArgs);
                    }
                }
                m_clickCount = 0;
                m_milliseconds = 0;
            }
        }

        /// <summary>
        /// Returns false when there is no host, letting overrides tell whether selection happened.
        /// </summary>
        protected virtual bool HandleSingleClick()
        {
            if (MapHost != null)
            {
                MapHost.SelectItem(this);
                return true;
            }
            return false;
        }

        protected virtual bool HandleDoubleClick(){
            return false;
        }

        protected virtual bool HandleDrag()
        {
            return false;
        }

        protected virtual bool HandleMouseEnter()
        {
            return false;
        }

        protected virtual bool HandleMouseLeave()
        {
            return false;
        }

        /// <summary>
        /// Outside designer mode the press point and view area are recorded, the mouse captured so
        /// the release reaches this item, and a MapItemMouseButtonEventArgs copy raised as
        /// MouseDown. The type check keeps that copy, if it comes back here, from being recorded
        /// and raised again.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!IsInDesignerMode && !(e is MapItemMouseButtonEventArgs))
            {
                m_mouseDownPosition = e.GetPosition(this);
                CaptureMouse();
                m_mouseDownViewArea = MapEngine?.GetViewArea() ?? LatLngRectangle.Empty;

                var mouseButtonEventArgs = new MapItemMouseButtonEventArgs(e, Mouse.MouseDownEvent);
                RaiseEvent(mouseButtonEventArgs);
                e.Handled = true;
            }
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Input is ignored when no input timer exists (designer mode or before Initialize). Left
        /// and right releases are counted into the same click window and the timer is started only
        /// if it is not already running.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Inputs timer will send the event to the MapEngine. 
            // If it's NULL or the map has been moved between mouse down and mouse up, then we ignore the event
            if (m_inputsTimer != null)
            {
                var mapBounds = MapEngine?.GetViewArea() ?? LatLngRectangle.Empty;
                // A left release is compared against the view area recorded on left mouse down. If
                // the map was panned or zoomed in between, the press was a map gesture, so it is not
                // counted as a click.
                if (e.ChangedButton == MouseButton.Left && m_mouseDownViewArea != mapBounds)
                {
                    return;
                }

                if (e.ChangedButton == MouseButton.Left)
                {
                    // A left release after a right one starts a fresh count, so right then left is
                    // one left click, not a double click.
                    if (m_isRightClick)
                    {
                        m_clickCount = 0;
                        m_isRightClick = false;
                    }
                    m_clickCount++;
                    ReleaseMouseCapture();
                    m_mouseDownPosition = null;
                    OnMouseLeftButtonUp(e);
                }

                else if (e.ChangedButton == MouseButton.Right)
                {
                    // A right release after one left release starts a fresh count, so left then
                    // right resolves as a right click.
                    if (!m_isRightClick && m_clickCount == 1)
                    {
                        m_clickCount = 0;
                    }
                    m_clickCount++;
                    m_isRightClick = true;
                }

                if (!m_inputsTimer.IsEnabled)
                {
                    m_inputsTimer.Start();
                }
            }
        }

        /// <summary>
        /// Marked handled and rerouted so WPF's own double-click does not travel further; double
        /// clicks are resolved by the input timer instead.
        /// </summary>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            e.Handled = true;
            OnMouseDoubleClick(e);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {  
            base.OnMouseDoubleClick(e);
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only moves with the left button held matter for drag detection or forwarding.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
   
            if (m_mouseDownPosition != null)
            {
                // Check the distance between 'mouse down' and 'current mouse position'
                // If it's big enough to be considered a 'drag', we should then
                // call the virtual method 'HandleDrag' so that the Map can receive
                // the event and move in drag-mode.
                var point = e.GetPosition(this);
                var delta1 = Math.Abs(point.X - m_mouseDownPosition.Value.X);
                var delta2 = Math.Abs(point.Y - m_mouseDownPosition.Value.Y);
                // Both axes must pass the system drag distance, so a move far along one axis but
                // not the other is still not a drag.
                if (delta1 >= SystemParameters.MinimumHorizontalDragDistance && delta2 >= SystemParameters.MinimumVerticalDragDistance)
                {
                    // We clearly ignore the 'MapItem' in drag mode as we do a raw passthrough
                    // to the mapengine of the mouse so we want to restore the state in which the
                    // map item was before routing any events
                    m_inputsTimer?.Stop();

                    if (!HandleDrag() && !IsInDesignerMode && MapEngine != null)
                    {
                        var mouseButtonEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                        {
                            RoutedEvent = Mouse.PreviewMouseDownEvent
                        };

                        // A preview then normal mouse-down is raised on the map so the map engine
                        // starts its own drag as if the press had happened on the map itself.
                        MapEngine.RaiseEventOnMap(mouseButtonEventArgs);
                        mouseButtonEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                        {
                            RoutedEvent = Mouse.MouseDownEvent
                        };
                        MapEngine.RaiseEventOnMap(mouseButtonEventArgs);
                    }

                    // Pending click state is cleared so the release that ends the drag is not
                    // treated as part of a click.
                    m_clickCount = 0;
                    m_milliseconds = 0;
                    m_mouseDownPosition = null;
                    return;
                }
            } 
            else if (!IsInDesignerMode && !e.Handled && MapEngine != null)
            {
                // Hover moves without a recorded press go straight to the map when nothing else
                // handled them.
                MapEngine.RaiseEventOnMap(e);
            }
        }

        public virtual void SelectAdorners(bool adornersSelected)
        {
        }

        /// <summary>
        /// Reuses the bound map object or asks the subclass for a new one; only serializable
        /// objects are initialized with the existing owner, filled and serialized into Data, others
        /// come back unchanged and null stays null.
        /// </summary>
        public IMapObject ToMapObject(Guid mapId, List<Point> points)
        {
            var obj = m_mapObject ?? CreateMapObject();
            if (obj != null && obj.IsSerializable)
            {
                obj.Initialize(Workspace, m_mapObject?.Owner);
                FillMapObject(obj, points);
                var data = obj.Serialize(mapId);
                obj.Data = data;
            }
            return obj;
        }

        /// <summary>
        /// Same as the overload with points, except the object is initialized with no owner and
        /// filled without points.
        /// </summary>
        public IMapObject ToMapObject(Guid mapId)
        {
            var obj = m_mapObject ?? CreateMapObject();
            if (obj != null && obj.IsSerializable)
            {
                obj.Initialize(Workspace, null);
                FillMapObject(obj);
                var data = obj.Serialize(mapId);
                obj.Data = data;
            }
            return obj;
        }

        /// <summary>
        /// By default the points are ignored; subclasses with shape geometry override this to store
        /// them.
        /// </summary>
        protected virtual void FillMapObject(IMapObject obj, List<Point> points)
        {
            FillMapObject(obj);
        }

        /// <summary>
        /// Rotation and scale are read from the current RenderTransform, not from the Rotation and
        /// Scale properties: a lone RotateTransform supplies the angle, a TransformGroup supplies
        /// its first rotation and scale, and a scale with a zero axis is stored as (1,1).
        /// </summary>
        protected virtual void FillMapObject(IMapObject obj)
        {
            if (obj is MapObject mapObject)
            {
                mapObject.Id = UniqueId;
            }
            obj.Longitude = Longitude;
            obj.Latitude = Latitude;
            obj.RelativeHeight = RelativeHeight;
            obj.RelativeWidth = RelativeWidth;

            double rotationAngle = 0;
            Point scale = new Point(1, 1);

            if (RenderTransform is RotateTransform rotateTransform)
            {
                rotationAngle = rotateTransform.Angle;
            }
            else if (RenderTransform is TransformGroup transformGroup)
            {
                var rotateTransfo = transformGroup.Children.OfType<RotateTransform>().FirstOrDefault();
                if (rotateTransfo != null)
                {
                    rotationAngle = rotateTransfo.Angle;
                }

                var scaleTransfo = transformGroup.Children.FirstOrDefault(c => c is ScaleTransform) as ScaleTransform;
                if (scaleTransfo != null &&
                    Math.Abs(scaleTransfo.ScaleX) > double.Epsilon &&
                    Math.Abs(scaleTransfo.ScaleY) > double.Epsilon)
                {
                    scale = new Point(scaleTransfo.ScaleX, scaleTransfo.ScaleY);
                }
            }
            obj.Scale = scale;
            obj.Rotation = rotationAngle;
            obj.ZIndex = Panel.GetZIndex(this);
        }

        public virtual bool IsUpdateRequired(EventUpdateData updateData)
        {
            return false;
        }

        public virtual IEnumerable<PrefetchQueryData> Prefetch()
        {
            return null;
        }

        public virtual IEnumerable<PrefetchQueryData> PrefetchExtended(IDatastoreProxy proxy)
        {
            return null;
        }

        /// <summary>
        /// Measures with the item's own position and relative size; call Reposition afterwards to
        /// apply the result.
        /// </summary>
        public void MeasurePosition(IMapEngine mapEngine)
        {
            MeasurePosition(mapEngine, Latitude, Longitude, RelativeHeight, RelativeWidth);
        }

        /// <summary>
        /// Converts the geographic rectangle into m_desiredPosition and updates InViewArea and
        /// IsPositionValid; it changes no layout itself. Example: latitude 45, longitude -73,
        /// relative height 0.02 and width 0.04 give corners (45.01, -73.02) and (44.99, -72.98),
        /// whose pixel positions form the rectangle.
        /// </summary>
        public virtual void MeasurePosition(IMapEngine mapEngine, double latitude, double longitude, double relativeHeight, double relativeWidth)
        {
            // We cannot place the object on the map if we do not have the reference
            if (mapEngine == null)
            {
                return;
            }

            // Before we do any measure, we always keep a reference the last valid position - We need it to determine
            // if the next position is valid, or use this as best effort/estimate.
            var previousAcceptedSize = m_lastSize;
            // The desired size from the previous measure is the fallback only when both stored
            // dimensions are zero or less.
            if (previousAcceptedSize.Width <= 0 && previousAcceptedSize.Height <= 0)
            {
                previousAcceptedSize = m_desiredPosition.Size;
            }

            m_desiredPosition = Rect.Empty;
            IsPositionValid = false;
            // A NaN relative height or width means that dimension is taken from the measured
            // control size; it is set to 0 so both corners fall on the anchor along that axis.
            var calculateWidth = double.IsNaN(relativeHeight);
            var calculateHeight = double.IsNaN(relativeWidth);

            if (calculateWidth)
            {
                relativeHeight = 0;
            }

            if (calculateHeight)
            {
                relativeWidth = 0;
            }

            var topLeftCoordinate = new Coordinate(latitude + relativeHeight / 2, longitude - relativeWidth / 2);
            var bottomRightCoordinate = new Coordinate(latitude - relativeHeight / 2, longitude + relativeWidth / 2);
            var viewArea = mapEngine.GetLatLngBounds();
            var miscoords = new LatLngRectangle(topLeftCoordinate, bottomRightCoordinate);

            // Because we may not reposition anyway when panning occur, we should avoid
            // testing InViewArea. We will compute just before we actually reposition.
            var inViewArea = true;
            // The view-area test is skipped while panning and whenever a dimension comes from
            // layout, so such items are never rejected as out of view here.
            if (!mapEngine.IsPanning && !calculateWidth && !calculateHeight)
            {
                // Check if the miscoords (area for which the item is responsible) is contained 
                // in the current map view area. For small items we could check if the just the center is contained ?
                // Maybe. but it's easier to just take the bounds of the item to determine if it's visible before the map is moved.
                inViewArea &= viewArea.IntersectWith(miscoords);
            }

            var topLeft = mapEngine.CoordinateToPixel(new Coordinate(latitude, longitude));
            var topLeftOnScreen = mapEngine.CoordinateToPixel(topLeftCoordinate);
            var bottomRightOnScreen = mapEngine.CoordinateToPixel(bottomRightCoordinate);
            // Any conversion that yields null or NaN, or an item out of view, leaves
            // m_desiredPosition empty so Reposition will hide or skip it.
            if (IsValid(topLeft) && IsValid(topLeftOnScreen) && IsValid(bottomRightOnScreen) && inViewArea)
            {
                var y = topLeftOnScreen.Value.Y;
                var x = topLeftOnScreen.Value.X;
                var height = Math.Abs(bottomRightOnScreen.Value.Y - topLeftOnScreen.Value.Y);
                var width = Math.Abs(bottomRightOnScreen.Value.X - topLeftOnScreen.Value.X);

                if (calculateWidth || calculateHeight)
                {
                    // Measuring with infinite space returns the size the content wants; it is
                    // skipped when the subclass says the current measure is still valid.
                    if (!DetermineIsMeasureValid())
                    {
                        Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    }

                    var desiredSize = GetDesiredSize();

                    if (calculateWidth)
                    {
                        height = desiredSize.Height;
                        // If there was an issue with the measure and we still got 0 height, we should fallback
                        // to the overriden manual height calculation method or to the as-is size of the item.
                        if (height == 0 && previousAcceptedSize.Height > 0)
                        {
                            height = previousAcceptedSize.Height;
                        }
                    }

                    if (calculateHeight)
                    {
                        width = desiredSize.Width;
                        // If there was an issue with the measure and we still got 0 width, we should fallback
                        // to the overriden manual height calculation method or to the as-is size of the item.
                        if (width == 0 && previousAcceptedSize.Width > 0)
                        {
                            width = previousAcceptedSize.Width;
                        }
                    }
                }

                var maxHeight = MaxHeight;
                var minHeight = MinHeight;
                var distanceToTop = 0.0;

                // The minimum clamp shifts the rectangle by half the missing size so the enlarged
                // item stays centered. Example: a measured width of 10 with MinWidth 16 gives
                // distanceToLeft (10 - 16) / 2 = -3.
                if (!double.IsInfinity(maxHeight) && height > maxHeight)
                {
                    distanceToTop = topLeft.Value.Y - maxHeight / 2;
                    y = 0;
                }
                else if (!double.IsInfinity(minHeight) && height < minHeight)
                {
                    distanceToTop = (height - minHeight) / 2;
                }

                var maxWidth = MaxWidth;
                var minWidth = MinWidth;
                var distanceToLeft = 0.0;

                if (!double.IsInfinity(maxWidth) && width > maxWidth)
                {
                    distanceToLeft = (width - maxWidth) / 2;
                }
                else if (!double.IsInfinity(minWidth) && width < minWidth)
                {
                    distanceToLeft = (width - minWidth) / 2;
                }

                // adjust to coordinate is the center of the item
                if (calculateWidth)
                {
                    distanceToTop -= height / 2;
                }

                if (calculateHeight)
                {
                    distanceToLeft -= width / 2;
                }

                m_desiredPosition = new Rect(x + distanceToLeft, y + distanceToTop, width, height);
                OnModified();
            }

            // During panning the previous InViewArea is kept, because the pan may be followed by
            // another measure before repositioning.
            InViewArea = mapEngine.IsPanning ? InViewArea : inViewArea;
            IsPositionValid = InViewArea;

            //Apply visibility only if we don't have a mapobject (if we have, visibility will be apply in repositioning after updating the bubble position)
            if (MapObject == null)
            {
                ApplyVisibility();
            }
        }

        public void Reposition()
        {
            if (m_mapEngine != null)
            {
                Reposition(m_mapEngine);
            }
        }

        public virtual void Reposition(IMapEngine mapEngine)
        {
            // We cannot place the object on the map if we do not have the reference
            if (mapEngine == null)
            {
                return;
            }
            Reposition(mapEngine, Latitude, Longitude, RelativeHeight, RelativeWidth);
        }

        /// <summary>
        /// Items on a layer that is not displayed close their notification and tile and keep their
        /// current placement. Otherwise a finite desired rectangle is applied to the canvas;
        /// without one, items bound to a map object are collapsed and their tile and notification
        /// closed, while unbound items are left as they are.
        /// </summary>
        public virtual void Reposition(IMapEngine mapEngine, double latitude, double longitude, double relativeHeight, double relativeWidth)
        {
            if (MapHost is MapHost mapHost && mapHost.LayerManager != null)
            {
                if (mapHost.LayerManager.GetLayer(LayerId) is MapVisualsLayer layer && !layer.IsDisplayed)
                {
                    mapHost.HideNotification(this);
                    HideTile(true);
                    return;
                }
            }

            if (!m_desiredPosition.IsEmpty && !double.IsInfinity(m_desiredPosition.X) && !double.IsNaN(m_desiredPosition.X) && !double.IsInfinity(m_desiredPosition.Y) && !double.IsNaN(m_desiredPosition.Y))
            {
                Canvas.SetTop(this, m_desiredPosition.Y);
                Canvas.SetLeft(this, m_desiredPosition.X);
                Height = m_desiredPosition.Height;
                Width = m_desiredPosition.Width;
                OnModified();
                InViewArea = true;
                IsPositionValid = true;
            }
            else
            {
                //Hiding it if we don't have a valid position.
                if (MapObject != null)
                {
                    InViewArea = false;
                    IsPositionValid = false;
                    Visibility = Visibility.Collapsed;
                    MapHost?.HideNotification(this);
                    HideTile(true);
                }
            }
        }

        /// <summary>
        /// Places the item at an explicit pixel position without measuring and without touching its
        /// size.
        /// </summary>
        public void Reposition(double left, double top)
        {
            Canvas.SetTop(this, top);
            Canvas.SetLeft(this, left);
            OnModified();
            InViewArea = true;
            IsPositionValid = true;
        }

        public void SetPosition()
        {
            SetPosition(m_mapEngine);
        }

        /// <summary>
        /// Writes the item's on-screen rectangle back to geographic coordinates through MapsHelper.
        /// Layout is forced first when the measure is stale, and an explicit Width or Height stands
        /// in for a zero rendered size. An unset Canvas.Left or Canvas.Top reads as NaN.
        /// </summary>
        public virtual void SetPosition(IMapEngine mapEngine)
        {
            if (mapEngine == null)
            {
                return;
            }

            if (!IsMeasureValid)
            {
                UpdateLayout();
            }

            var width = (ActualWidth == 0 && !double.IsNaN(Width)) ? Width : ActualWidth;
            var height = (ActualHeight == 0 && !double.IsNaN(Height)) ? Height : ActualHeight;

            var pos = new Point((double)GetValue(Canvas.LeftProperty), (double)GetValue(Canvas.TopProperty));
            
            var objectRectangle = new Rect(pos.X, pos.Y, width, height);
            SetPosition(mapEngine, new PointCollection { objectRectangle.TopLeft, objectRectangle.BottomRight });
        }

        public virtual void SetPosition(IMapEngine mapEngine, PointCollection points)
        {
            MapsHelper.SetPosition(this, points, mapEngine);
        }

        public virtual void Update(EventUpdateData updateData)
        {
        }

        /// <summary>
        /// Each call runs one fade from max(0.5, DesiredOpacity) to 0 and back over 150 ms each
        /// way, matching the 300 ms timer. On the call after the fourth cycle the count resets, the
        /// blink timer stops and the 60 s timer takes over.
        /// </summary>
        protected virtual void Animate()
        {
            if (m_animationCount == 4)
            {
                m_animationCount = 0;
                m_refreshAnimationTimer?.Start();
                m_animateTimer?.Stop();
            }
            else
            {
                m_animationCount++;
                var doubleAnimation = new DoubleAnimation
                {
                    From = Math.Max(0.5,DesiredOpacity),
                    To = 0,
                    FillBehavior = FillBehavior.HoldEnd,
                    Duration = new Duration(TimeSpan.FromMilliseconds(150)),
                    AutoReverse = true
                };

                Timeline.SetDesiredFrameRate(doubleAnimation, 20);
                BeginAnimation(OpacityProperty, doubleAnimation);               
            }
        }

        protected internal virtual IList<Control> AppendContextMenuItems()
        {
            return null;
        }

        protected virtual bool DetermineIsMeasureValid()
        {
            return IsMeasureValid;
        }

        protected virtual Size GetDesiredSize()
        {
            return DesiredSize;
        }

        /// <summary>
        /// Also called from both constructors; the null checks keep the timers from being created
        /// twice if a subclass calls it again.
        /// </summary>
        protected virtual void Init()
        {
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;

            if (!(this is IPolygonItem))
            {
                MinHeight = MinSize.Y;
                MinWidth = MinSize.X;
            }

            if (m_animateTimer == null)
            {
                m_animateTimer = new DispatcherTimer(DispatcherPriority.Input) {Interval = TimeSpan.FromMilliseconds(300)};
                m_animateTimer.Tick += OnAnimateTimerTick;
            }
            if (m_refreshAnimationTimer == null)
            {
                // Interval between blink bursts once a burst of four fades has finished.
                m_refreshAnimationTimer = new DispatcherTimer(DispatcherPriority.Input) {Interval = TimeSpan.FromSeconds(60)};
                m_refreshAnimationTimer.Tick += OnRefreshAnimationTimer;
            }
        }

        /// <summary>
        /// Runs on every Loaded event, so an item removed and re-added refreshes and reapplies its
        /// visibility each time.
        /// </summary>
        protected virtual void OnLoaded()
        {
            Update(null);
            ApplyVisibility();
        }

        protected virtual void OnLatitudeChanged()
        {
        }

        protected virtual void OnLongitudeChanged()
        {
        }

        private static void OnPropertyIsMouseOverShape(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapItem mapObject)
            {
                mapObject.OnIsMouseOverShapeChanged();
            }
        }

        private void OnIsMouseOverShapeChanged()
        {
            if (IsMouseOverShape)
            {
                HandleMouseEnter();
            }
            else
            {
                HandleMouseLeave();
            }
        }

        public virtual void OnTileOpened()
        {
        }

        public virtual void OnTileClosing(CancelEventArgs e)
        {
        }

        public virtual void OnTileClosed()
        {
        }

        /// <summary>
        /// Returns the rendered rectangle's corners as geographic points, clockwise from top left,
        /// with X holding longitude and Y latitude; the list is empty when no engine is set.
        /// </summary>
        public virtual List<Point> GetPoints()
        {
            var points = new List<Point>();
            
            var left = (double)GetValue(Canvas.LeftProperty);
            var top = (double)GetValue(Canvas.TopProperty);
            var pos = new Point(left, top);

            var rectangle = new Rect(pos.X, pos.Y, ActualWidth == 0 ? Width : ActualWidth, ActualHeight == 0 ? Height : ActualHeight);

            if (m_mapEngine != null)
            {
                var topLeft = m_mapEngine.PixelToCoordinate(rectangle.TopLeft);
                var topRight = m_mapEngine.PixelToCoordinate(rectangle.TopRight);
                var bottomRight = m_mapEngine.PixelToCoordinate(rectangle.BottomRight);
                var bottomLeft = m_mapEngine.PixelToCoordinate(rectangle.BottomLeft);

                points.Add(new Point(topLeft.Longitude, topLeft.Latitude));
                points.Add(new Point(topRight.Longitude, topRight.Latitude));
                points.Add(new Point(bottomRight.Longitude, bottomRight.Latitude));
                points.Add(new Point(bottomLeft.Longitude, bottomLeft.Latitude));
            }

            return points;
        }

        protected void SignalReady()
        {
            if (ItemReady != null)
            {
                ItemReady(this, new EventArgs());
            }
        }

        /// <summary>
        /// Starts a burst at once and then every 300 ms; calls while a burst or the minute wait is
        /// running do nothing.
        /// </summary>
        protected void StartAnimation()
        {
            if (!IsAnimating)
            {
                Animate();
                m_animateTimer?.Start();
            }
        }

        /// <summary>
        /// Removes the running opacity animation and sets DesiredOpacity so the item does not stay
        /// half faded.
        /// </summary>
        protected void StopAnimation()
        {
            m_refreshAnimationTimer?.Stop();
            m_animateTimer?.Stop();
            ApplyAnimationClock(OpacityProperty, null);
            Opacity = DesiredOpacity;
            m_animationCount = 0;
        }

        /// <summary>
        /// Values are always re-read from the map object, but measuring and repositioning only
        /// happen when the flags include Position or Size.
        /// </summary>
        protected virtual void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            SynchronizeMapObject();
            if (flags.HasFlag(MapObjectValidFlags.Position) || flags.HasFlag(MapObjectValidFlags.Size))
            {
                MeasurePosition(m_mapEngine);
                Reposition();
            }
        }

        /// <summary>
        /// When the item already has adorners, this adorner is removed first so adding it again
        /// does not duplicate it. Nothing happens without an adorner layer.
        /// </summary>
        protected void AddAdorner(Adorner adorner)
        {
            if (Layer != null && adorner != null)
            {
                if (Layer.GetAdorners(this) != null)
                {
                    Layer.Remove(adorner);
                }
                Layer.Add(adorner);
            }
        }

        protected void RemoveAdorners()
        {
            if (Layer != null)
            {
                // GetAdorners returns an array, so removing adorners while looping over it is
                // allowed; it is null when the item has none.
                var adorners = Layer.GetAdorners(this);
                if (adorners != null)
                {
                    foreach (var adorner in adorners)
                    {
                        Layer.Remove(adorner);
                    }
                }
            }
        }

        /// <summary>
        /// A point counts as usable only when present and neither coordinate is NaN; infinite
        /// values pass this check.
        /// </summary>
        private bool IsValid(Point? pt)
        {
            return pt != null && !double.IsNaN(pt.Value.X) && !double.IsNaN(pt.Value.Y);
        }

        /// <summary>
        /// Setting Rotation and the position properties here fires their change callbacks, so a
        /// sync also rebuilds the rotate transform and raises Modified.
        /// </summary>
        private void SynchronizeMapObject()
        {
            if (m_mapObject != null)
            {
                UniqueId = m_mapObject.Guid;
                Longitude = m_mapObject.Longitude;
                Latitude = m_mapObject.Latitude;
                Rotation = m_mapObject.Rotation;
                // A stored scale of (0,0) is read as unset and replaced by (1,1) so the item does
                // not render with zero size.
                Scale = m_mapObject.Scale != new Point(0, 0) ? m_mapObject.Scale : new Point(1, 1);
                SynchronizeRelativeSize(m_mapObject);
                Panel.SetZIndex(this, m_mapObject.ZIndex);
            }
        }


        /// <summary>
        /// Copies the relative size from the bound map object; overrides can compute the size
        /// differently.
        /// </summary>
        protected virtual void SynchronizeRelativeSize(IMapObject mapObject)
        {
            RelativeHeight = m_mapObject.RelativeHeight;
            RelativeWidth = m_mapObject.RelativeWidth;
        }

        /// <summary>
        /// Any other transform, such as a group with scaling, is replaced by this single rotation.
        /// </summary>
        private void UpdateRenderTransform()
        {
            RenderTransform = new RotateTransform(Rotation);
            OnModified();
        }

        #region IMapObjectView        

        double Lantedor.Platform.Interfaces.Maps.IMapObjectView.ActualHeight => ActualHeight;

        double Lantedor.Platform.Interfaces.Maps.IMapObjectView.ActualWidth => ActualWidth;

        #endregion IMapObjectView
    }
}

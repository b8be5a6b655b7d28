using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Ctus;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Media;
using Lantedor.Platform.Controls.Menu;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Controls.Menu;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Enumerations;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Toolbox.Common.Extensions;
using Lantedor.Toolbox.Common.Primitives;
using Lantedor.Toolbox.Wpf.Controls;
using Lantedor.Toolbox.Wpf.Extensions;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Converters;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// Base class for map shapes
    /// </summary>
    public abstract class ShapeItem : LinksItem, IAlarmSupport
    {
        #region Fields

        //Field of view
        public static readonly DependencyProperty BlockFieldOfViewProperty = DependencyProperty.Register(nameof(BlockFieldOfView), typeof(bool), typeof(ShapeItem), new PropertyMetadata(false));

        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register(nameof(Shape), typeof(Shape), typeof(ShapeItem), new PropertyMetadata(null, OnPropertyShapeChanged));

        /// <summary>
        /// A change of Points calls the virtual OnPointsChanged. ItemStateColors below has no
        /// callback, so replacing it does not recolour the shape until UpdateState runs.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(nameof(Points), typeof(List<Point>), typeof(ShapeItem), new PropertyMetadata(null, OnPropertyPointsChanged));

        public static readonly DependencyProperty ItemStateColorsProperty = DependencyProperty.Register(nameof(ItemStateColors), typeof(List<MapItemStateColor>), typeof(ShapeItem), new PropertyMetadata());

        /// <summary>
        /// Every change runs OnStateChanged, but only Acknowledged has an effect.
        /// </summary>
        public static readonly DependencyProperty AlarmStateProperty = DependencyProperty.Register(nameof(AlarmState), typeof(AlarmState), typeof(ShapeItem), new PropertyMetadata(AlarmState.None, OnPropertyAlarmStateChanged));

        /// <summary>
        /// Default style of a Netero shape
        /// </summary>
        public static ShapeDefaultStyle ShapeDefaultStyle = new ShapeDefaultStyle(ShapeDefaultStyle.DefaultFill, 0.6, ShapeDefaultStyle.DefaultStroke, 1);

        /// <summary>
        /// Time when we started displaying the current alarm
        /// </summary>
        private DateTime CurrentAlarmTriggerTime = DateTime.MinValue;

        /// <summary>
        /// Id of the current alarm instance
        /// </summary>
        private int m_currentAlarmInstanceId = -1;

        /// <summary>
        /// Entities linked to this item
        /// </summary>
        protected List<Guid> m_linkedEntities;

        /// <summary>
        /// Indicate that we displayed a notification
        /// </summary>
        private bool m_hasMouseEnterNotification;

        /// <summary>
        /// Time before a notification is removed when we have a mouse leave
        /// </summary>
        private DispatcherTimer m_notificationTimer;

        /// <summary>
        /// The alarm guid associated to the shape
        /// </summary>
        private Guid m_associatedAlarm;
        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="moShape"></param>
        /// <param name="shape"></param>
        protected ShapeItem(MOShape moShape, Shape shape) : base(moShape)
        {
            if (moShape != null)
            {
                this.BlockFieldOfView = moShape.BlockFieldOfView;
                this.Background = moShape.Background;
                this.BorderBrush = moShape.BorderBrush;
                this.BorderThickness = moShape.BorderThickness;
                // A missing link becomes Guid.Empty, which the rest of the class treats as an
                // unlinked shape.
                this.EntityId = moShape.Link.GetValueOrDefault();
                this.Opacity = moShape.Opacity;
                // The points are copied, so changing this list does not change the map object's
                // list. A null list becomes an empty one.
                this.Points = moShape.Points != null ? moShape.Points.ToList() : new List<Point>();
                // The same list instance is shared with the map object, not copied.
                this.ItemStateColors = moShape.StateColors;
            }
            else
            {
                this.Background = ShapeDefaultStyle.Fill;
                this.BorderBrush = ShapeDefaultStyle.Stroke;
                this.BorderThickness = new Thickness(ShapeDefaultStyle.StrokeThickness);
                this.Opacity = ShapeDefaultStyle.Opacity;
                this.Points = new List<Point>();
                this.ItemStateColors = new List<MapItemStateColor>();
            }

            // Setting Shape runs OnShapeChanged, which binds the shape to the properties assigned
            // above and makes it the content. InitializeShape then subscribes to its size changes.
            this.Shape = shape;
            InitializeShape(moShape);

            // The entity id is cached for the state, prefetch and linked entity lookups.
            m_entityId = EntityId;
            this.InitTimer();
        }

        /// <summary>
        /// Static constructor. Initialize the proper style key for WPF to dispatch to the good style (xaml)
        /// </summary>
        static ShapeItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShapeItem), new FrameworkPropertyMetadata(typeof(ShapeItem)));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get/Set Is field of view needs to block
        /// </summary>
        public bool BlockFieldOfView
        {
            get { return (bool)this.GetValue(BlockFieldOfViewProperty); }
            set { this.SetValue(BlockFieldOfViewProperty, value); }
        }

        /// <summary>
        /// Gets related entities linked to this shape
        /// </summary>
        public override IList<Guid> LinkedEntities
        {
            get { return m_linkedEntities; }
        }

        /// <summary>
        /// Determines whether a notification can be displayed when there's a mouse enter on the shape.
        /// </summary>
        /// <value>
        /// <c>true</c> if notification should be displayed, otherwise, <c>false</c>.
        /// Default is <c>false</c>
        /// </value>
        public virtual bool ShowNotificationOnMouseOver
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the supported entities for this map item
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes
        {
            get { return new List<EntityType> { EntityType.Device, EntityType.IntrusionArea, EntityType.Alarm, EntityType.EntranceArea, EntityType.MapNavigationLinkItem}; }
        }

        /// <summary>
        /// Get/Set colors depending on states
        /// </summary>
        public List<MapItemStateColor> ItemStateColors
        {
            get { return (List<MapItemStateColor>)this.GetValue(ItemStateColorsProperty); }
            set { this.SetValue(ItemStateColorsProperty, value); }
        }

        /// <summary>
        /// Gets/Set the sketch shape
        /// </summary>
        public Shape Shape
        {
            get { return (Shape)this.GetValue(ShapeProperty); }
            set { this.SetValue(ShapeProperty, value); }
        }

        /// <summary>
        /// Save all the points that makes up the Net Item. Used to persist informations of the shape.
        /// </summary>
        public List<Point> Points
        {
            get { return (List<Point>)this.GetValue(PointsProperty); }
            set { this.SetValue(PointsProperty, value); }
        }

        /// <summary>
        /// Is true when the MapItem supports an entity identifier
        /// </summary>
        public override bool SupportsIdentity
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the temporary state of alarm.
        /// </summary>
        /// <value>The temporary state of alarm.</value>
        public AlarmState AlarmState
        {
            get { return (AlarmState)GetValue(AlarmStateProperty); }
            set { SetValue(AlarmStateProperty, value); }
        }

        /// <summary>
        /// Indicates if the shape correspond to an alarm
        /// </summary>
        public bool IsAlarmShape
        {
            // The entity manager is queried on every call. The result is false without a proxy or
            // when the link is not an alarm.
            get { return Proxy != null && Proxy.EntityManager.GetEntity<IBOAlarm>(EntityId) != null; }
        }

        /// <summary>
        /// Gets the desired Opacity if there's no Link and no Alarm attached
        /// In the context of a shape we'll have more precise evaluation of the desired opacity
        /// </summary>
        protected override double DesiredOpacity => (MapObject as MOShape)?.Opacity ?? base.DesiredOpacity;

        /// <summary>
        /// Gets or sets the currently associated alarm.
        /// Can return empty guid if no alarm is associated. not all shapes suppport alarm, (ex : Areas)
        /// </summary>
        public Guid CurrentlyAssociatedAlarm
        {
            // For a shape linked directly to an alarm entity, the getter always returns EntityId
            // and the setter's value is ignored. Because of this, ResetAlarmState does not clear
            // the alarm of an alarm shape. For other shapes the stored field is returned, and it
            // is Guid.Empty when no alarm is tracked.
            get => IsAlarmShape ? EntityId : m_associatedAlarm;
            set => m_associatedAlarm = value;
        }

        #endregion
        
        #region Events

        /// <summary>
        /// Event raised when the size of the shape is changed
        /// </summary>
        public event SizeChangedEventHandler ItemSizeChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the shape from the map object
        /// </summary>
        /// <param name="moShape">The map object of the shape</param>
        protected virtual void InitializeShape(MOShape moShape)
        {
            if (Shape == null)
            {
                return;
            }

            Shape.SizeChanged += OnShapeSizeChanged;
        }

        /// <summary>
        /// Initialize the notification timer
        /// </summary>
        private void InitTimer()
        {
            if (m_notificationTimer == null)
            {
                // Input priority makes the tick run at the same dispatcher priority as user input.
                m_notificationTimer = new DispatcherTimer(DispatcherPriority.Input) { Interval = TimeSpan.FromSeconds(5) };
                m_notificationTimer.Tick += OnNotificationTimerTick;
            }
        }

        /// <summary>
        /// Called when the notification timer ticks
        /// </summary>
        /// <param name="sender">Object that called that method</param>
        /// <param name="e">Empty arguments as we don't care</param>
        private void OnNotificationTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped first so it fires only once per mouse leave.
            m_notificationTimer.Stop();
            // The conditions are checked again at tick time. The notification is kept if an alarm
            // notification has appeared meanwhile, monitoring stopped, or the shape lost its link.
            if (m_hasMouseEnterNotification && MapHost != null && MapHost.IsMonitoring && !MapHost.HasAlarmNotification(this) && EntityId != Guid.Empty)
            {
                MapHost.HideNotification(this);
                m_hasMouseEnterNotification = false;
            }
        }

        /// <summary>
        /// Called when the alarm state changed
        /// </summary>
        /// <param name="d">change source</param>
        /// <param name="e">income values</param>
        private static void OnPropertyAlarmStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShapeItem)?.OnStateChanged();
        }

        /// <summary>
        /// Gets called when OnPropertyAlarmStateChanged is called
        /// </summary>
        private void OnStateChanged()
        {
            // UpdateState runs while AlarmState is still Acknowledged, so the background is
            // recomputed before the reset. ResetAlarmState then sets AlarmState to None, which
            // re-enters this handler but matches nothing. IsSelected is cleared last, once tile
            // and notification are gone.
            if (this.AlarmState == AlarmState.Acknowledged)
            {
                HideTile(false);
                HideNotification();
                this.UpdateState();
                this.ResetAlarmState();
                this.IsSelected = false;
            }
        }

        /// <summary>
        /// Called when the points are changed
        /// </summary>
        /// <param name="d">change source</param>
        /// <param name="e">income values</param>
        private static void OnPropertyPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShapeItem)?.OnPointsChanged();
        }

        /// <summary>
        /// Called when the shape is changed
        /// </summary>
        /// <param name="d">change source</param>
        /// <param name="e">income values</param>
        private static void OnPropertyShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShapeItem)?.OnShapeChanged();
        }
        
        /// <summary>
        /// IRoutable. Determines whether an update is required or not based on the passed update data.
        /// </summary>
        /// <param name="updateData">The update data.</param>
        /// <returns>Returns <see cref="bool" />.</returns>
        public override bool IsUpdateRequired(EventUpdateData updateData)
        {
            bool updateRequired = base.IsUpdateRequired(updateData);
            if (updateData.EntityGuid == m_entityId)
            {
                // Visual changes count only for this shape's own entity. Other entities rely on
                // the base class check.
                updateRequired |= updateData.ValidFlag.HasFlag(ValidFlags.EntityVisuals);
            }
            return updateRequired;
        }

        /// <summary>
        /// IRoutable. Update the item from the entity in memory.
        /// </summary>
        /// <param name="updateData">The update data.</param>
        public override void Update(EventUpdateData updateData)
        {
            base.Update(updateData);
            UpdateState();
            UpdateLinkedEntities();
        }

        /// <summary>
        /// Applies the visibility.
        /// </summary>
        public override void ApplyVisibility()
        {
            // Alarm shapes are collapsed when this feature is unavailable. The same feature key
            // also gates the context menu on right click.
            if (this.IsAlarmShape && !Lantedor.Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable("39889E92-6622-44E2-B08D-3D7C3FC50D03"))
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                base.ApplyVisibility();
            }
        }

        /// <summary>
        /// Updates item state
        /// </summary>
        private void UpdateState()
        {
            // UpdateBackground dereferences Proxy and casts MapObject to MOShape, so both are
            // checked here. In designer mode the stored background is kept and no state colour is
            // applied.
            if (Proxy != null && !IsInDesignerMode && this.MapObject is MOShape)
            {
                UpdateBackground();
            }
        }

        /// <summary>
        /// Called when an alarm acknowledged
        /// </summary>
        public void DeactivateAlarm()
        {
            // Only the alarm fields and state are cleared. The background is not recomputed here.
            ResetAlarmState();
        }

        /// <summary>
        /// Updates the background
        /// </summary>
        private void UpdateBackground()
        {
            var currentColor = this.Background as SolidColorBrush;
            // If an alarm is active, the alarm's colour wins over the state colours. Flashing is
            // stopped first when the colour changes, so that it restarts with the new brush.
            // StartAnimation is called even when no alarm guid is set or the alarm entity is not
            // found.
            if (AlarmState.IsActive())
            {
                if (CurrentlyAssociatedAlarm != Guid.Empty)
                {
                    var alarm = Proxy.EntityManager.GetEntity<IBOAlarm>(CurrentlyAssociatedAlarm);
                    if (alarm != null)
                    {
                        var newColor = new SolidColorBrush(alarm.AlarmColor);
                        if (currentColor != null && !newColor.Color.Equals(currentColor.Color))
                        {
                            StopAnimation();
                        }

                        this.Background = newColor;
                    }
                }

                StartAnimation();
            }
            else
            {
                // The colour comes from the configured state colours, with the map object's stored
                // background passed as the fallback. The animation is stopped only when both
                // brushes are solid and their colours differ.
                var shapeColor = ItemColorHelper.GetShapeColor(Proxy, m_entityId, this.ItemStateColors, ((MOShape)MapObject).Background) as SolidColorBrush;
                if (shapeColor != null && currentColor != null && !shapeColor.Color.Equals(currentColor.Color))
                {
                    StopAnimation();
                }

                this.Background = shapeColor;

                // A tripped intrusion area flashes even without an alarm event. Any other state
                // stops the flashing.
                var intrusionArea = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(m_entityId);
                if (intrusionArea != null && intrusionArea.AlarmState == IntrusionAlarmState.Tripped)
                {
                    StartAnimation();
                }
                else
                {
                    StopAnimation();
                }
            }
        }

        /// <summary>
        /// Updates the linked entities.
        /// </summary>
        private void UpdateLinkedEntities()
        {
            if (Proxy == null || m_entityId == Guid.Empty || IsInDesignerMode)
            {
                return;
            }

            m_linkedEntities = MapsHelper.GetLinkedEntities(Proxy, m_entityId);
        }

        /// <summary>
        /// Clears the alarm state
        /// </summary>
        private void ResetAlarmState()
        {
            // These sentinel values let the next alarm with any trigger time and instance id be
            // accepted. AlarmState is set last because its change callback runs at once and may
            // read the other fields.
            CurrentAlarmTriggerTime = DateTime.MinValue;
            CurrentlyAssociatedAlarm = Guid.Empty;
            m_currentAlarmInstanceId = -1;
            AlarmState = AlarmState.None;
        }

        /// <summary>
        /// Happens when the entity id is changed
        /// </summary>
        protected override void OnEntityIdChanged()
        {
            // An active alarm belongs to the previous entity, so it is cleared and the flashing
            // stopped before the base class handles the new id.
            if (Proxy != null && AlarmState.IsActive())
            {
                ResetAlarmState();
                StopAnimation();
                UpdateState();
            }

            base.OnEntityIdChanged();

            bool isTileMonitored = false;
            if (!IsInDesignerMode)
            {
                if (MapHost != null && MapHost.Monitoring != null && MapHost.IsMonitoring)
                {
                    // Tile needs to be updated
                    isTileMonitored = MapHost.HasTile(this);
                    MapHost.UpdateEntityMonitorFilter();
                    if (MapHost.HasNotification(this))
                    {
                        MapHost.HideNotification(this);
                    }

                    MapHost.Monitoring.UpdateAlarmsNotifications();
                }

                UpdateLinkedEntities();
            }

            //Update the tile in case we are monitored.
            if (this.Workspace != null && isTileMonitored)
            {
                var builder = ((Lantedor.Workspace.IWorkspace)this.Workspace).Services.Get<ITileContentBuilderService>();
                if(MapHost != null && builder != null)
                {
                    // The old tile is hidden first, then one built for the new EntityId is shown
                    // in its place.
                    MapHost.HideTile(this, false);
                    var tiles = builder.Build(EntityId);
                    MapHost.DisplayTile(this, tiles, false);
                }
            }
        }

        /// <summary>
        /// Happens when Invalidated is called on the item
        /// </summary>
        /// <param name="flags">The flags.</param>
        protected override void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            var shape = MapObject as MOShape;
            if (shape != null)
            {
                this.BlockFieldOfView = shape.BlockFieldOfView;
                this.BorderBrush = shape.BorderBrush;
                this.BorderThickness = shape.BorderThickness;
                EntityId = shape.Link.GetValueOrDefault();
                this.Opacity = shape.Opacity;
                this.Points = shape.Points != null ? shape.Points.ToList() : new List<Point>();
                this.ItemStateColors = shape.StateColors;
                EntityId = shape.Link.GetValueOrDefault();

                // At runtime the background is derived from entity and alarm state by UpdateState.
                // Copying the stored brush outside designer mode would overwrite the live colour
                // until the next update.
                if (IsInDesignerMode)
                {
                    this.Background = shape.Background;
                }

                UpdateState();
            }
            base.OnInvalidated(flags, isLocalUpdate);
        }

        #region Interaction

        /// <summary>
        /// Happens when the item is double clicked on.
        /// </summary>
        protected override bool HandleDoubleClick()
        {
            if (EntityId != Guid.Empty && MapHost != null && !IsInDesignerMode)
            {
                // An active alarm takes priority, and the double click opens that alarm.
                if (this.AlarmState.IsActive())
                {
                    AlarmSupportHelper.DisplayActiveAlarm(Workspace, this.CurrentlyAssociatedAlarm);
                    return true;
                }

                // An alarm shape without an active alarm returns false, so the double click is
                // left unhandled rather than opening the alarm entity.
                if (this.IsAlarmShape)
                {
                    return false;
                }

                MapHost.DisplayEntity(EntityId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Happens when we need to handle a single click. Shows or Hide a tile.
        /// </summary>
        protected override bool HandleSingleClick()
        {
            var handled = base.HandleSingleClick();

            // When the item has links, the base click handling stands alone, and no tile, alarm
            // handling or map navigation happens here.
            if(Links.Count == 0) // Links have priority on tiles on click
            {
                var builder = ((Lantedor.Workspace.IWorkspace)this.Workspace).Services.Get<ITileContentBuilderService>();

                if (MapHost != null && m_entityId != Guid.Empty && builder != null)
                {
                    // Alarm shapes and shapes with an active alarm hand the whole click to the
                    // alarm helper and skip navigation and tiles.
                    if (this.IsAlarmShape || this.AlarmState.IsActive())
                    {
                        return AlarmSupportHelper.HandleAlarmSingleClick(this, this.Workspace, this.CurrentlyAssociatedAlarm, this.AlarmState);
                    }

                    // If item belongs to a child map, go navigate to it.
                    var area = Proxy.EntityManager.GetEntity<IBOArea>(EntityId);
                    if (area != null && area.Map != Guid.Empty)
                    {
                        var map = Proxy.EntityManager.GetEntity<IBOMap>(area.Map);
                        if (map != null)
                        {
                            // Navigation happens only when the area's map differs from the map
                            // currently shown. Otherwise the click falls through to the tile
                            // logic.
                            var mapId = MapsHelper.GetMapId(Proxy, MapInstance.MapId);
                            if (map != null && map.EntityGuid != mapId)
                            {
                                // Set a flag that helps determine if map navigation was done "internally" or through Links in the map item
                                MapHost.RequestedNavigationFromMapItem = true;
                                MapInstance.MapId = map.EntityGuid;
                                handled = true;
                                return handled;
                            }
                        }
                    }

                    // The selection state decides the outcome: a selected item shows its tile and
                    // an unselected one hides it.
                    if (IsSelected)
                    {
                        var tiles = builder.Build(EntityId);
                        if (tiles != null)
                        {
                            MapHost.DisplayTile(this, tiles, true);
                            handled = true;
                        }
                    }
                    else
                    {
                        MapHost.HideTile(this, false);
                        handled = true;
                    }
                }
            }

            return handled;
        }

        /// <summary>
        /// Happens when the item is under the mouse.
        /// </summary>
        protected override bool HandleMouseEnter()
        {
            if (MapHost != null && MapHost.IsMonitoring && EntityId != Guid.Empty)
            {
                // Alarm shapes and shapes with an active alarm only get the hand cursor. Alarm
                // notifications are managed elsewhere.
                if (this.IsAlarmShape || this.AlarmState.IsActive())
                {
                    Cursor = Cursors.Hand;
                    return true;
                }

                // A hover notification is shown only when none exists and no alarm notification is
                // shown. The flag records that this hover created it, so the timer hides only that
                // kind.
                if (!MapHost.HasNotification(this))
                {
                    Cursor = Cursors.Hand;

                    if (MapHost.IsMonitoring && !MapHost.HasAlarmNotification(this))
                    {
                        MapHost.DisplayNotification(this, EntityId, true);
                        m_hasMouseEnterNotification = true;
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Happens when the item Mouse Leave event is called
        /// </summary>
        protected override bool HandleMouseLeave()
        {
            Cursor = Cursors.Arrow;

            if (m_hasMouseEnterNotification)
            {
                // The notification is not removed at once; the timer hides it 5 seconds after the
                // mouse leaves.
                m_notificationTimer.Start();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when the mouse right button is down on the shape
        /// </summary>
        /// <param name="e">Mouse right button events arguments</param>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // The context menu is built at the click's map coordinate, only for linked shapes and
            // only when the feature is available.
            if (EntityId != Guid.Empty && Lantedor.Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable("39889E92-6622-44E2-B08D-3D7C3FC50D03"))
            {
                var pos = e.GetPosition(MapInstance as IInputElement);
                Coordinate coor = MapInstance.PixelToCoordinate(pos);

                IList<Control> items = MapsHelper.BuildMenuItems(this.Workspace, MapInstance, this, EntityId, coor);

                if (items.Count > 0)
                {
                    ContextMenu context = new ContextMenu();

                    foreach (Control item in items)
                    {
                        context.Items.Add(item);
                    }

                    ContextMenuHelper.HideUselessSeparators(context);
                    ContextMenu = context;

                    // Hiding separators can leave nothing visible. The menu is opened, and the
                    // event marked handled, only when items remain.
                    if (context.Items.Count > 0)
                    {
                        context.IsOpen = true;
                        e.Handled = true;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Called when the ContextMenu should be updated
        /// </summary>
        /// <returns>The additional items to add to the ContextMenu</returns>
        protected internal override IList<Control> AppendContextMenuItems()
        {
            // The base class may return null, so a fresh list is used in that case.
            IList<Control> parentItems = base.AppendContextMenuItems() ?? new List<Control>();
            if (Workspace == null)
                return parentItems;

            var entityType = GetEntityType();
            if (entityType == EntityType.IntrusionArea && !IsInDesignerMode && HasIntrusionAreaPrivileges())
            {
                var intrusionAreaMenu = new MenuItem
                {
                    Icon = new Image { Source = ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.IntrusionArea) },
                    Header = TLanguage.GetString(5001)
                };

                var disarmItem = new WorkspaceCommandMenuItem { Parameter = EntityId };
                disarmItem.Initialize(Workspace, Epsilon.Common.Interfaces.Commands.WorkspaceCommands.IntrusionAreaDisarm);
                disarmItem.IsInputGestureTextDisplayed = false;
                disarmItem.Scope = CommandScope.MenuItem;
                intrusionAreaMenu.Items.Add(disarmItem);

                var armingItem = new WorkspaceCommandMenuItem { Parameter = EntityId };
                armingItem.Initialize(Workspace, Epsilon.Common.Interfaces.Commands.WorkspaceCommands.IntrusionAreaPerimeterArm);
                armingItem.IsInputGestureTextDisplayed = false;
                armingItem.Scope = CommandScope.MenuItem;
                intrusionAreaMenu.Items.Add(armingItem);

                var masterArmItem = new WorkspaceCommandMenuItem { Parameter = EntityId };
                masterArmItem.Initialize(Workspace, Epsilon.Common.Interfaces.Commands.WorkspaceCommands.IntrusionAreaMasterArm);
                masterArmItem.IsInputGestureTextDisplayed = false;
                masterArmItem.Scope = CommandScope.MenuItem;
                intrusionAreaMenu.Items.Add(masterArmItem);

                var acknowledgeItem = new WorkspaceCommandMenuItem { Parameter = EntityId };
                acknowledgeItem.Initialize(Workspace, Epsilon.Common.Interfaces.Commands.WorkspaceCommands.IntrusionAreaAckAlarm);
                acknowledgeItem.IsInputGestureTextDisplayed = false;
                acknowledgeItem.Scope = CommandScope.MenuItem;
                intrusionAreaMenu.Items.Add(acknowledgeItem);

                var silenceItem = new WorkspaceCommandMenuItem { Parameter = EntityId };
                silenceItem.Initialize(Workspace, Epsilon.Common.Interfaces.Commands.WorkspaceCommands.IntrusionAreaSilenceAlarm);
                silenceItem.IsInputGestureTextDisplayed = false;
                silenceItem.Scope = CommandScope.MenuItem;
                intrusionAreaMenu.Items.Add(silenceItem);

                var triggerItem = new WorkspaceCommandMenuItem { Parameter = EntityId };
                triggerItem.Initialize(Workspace, Epsilon.Common.Interfaces.Commands.WorkspaceCommands.IntrusionAreaTriggerAlarm);
                triggerItem.IsInputGestureTextDisplayed = false;
                triggerItem.Scope = CommandScope.MenuItem;
                intrusionAreaMenu.Items.Add(triggerItem);

                parentItems.Add(new Separator());
                parentItems.Add(intrusionAreaMenu);
            }
            // Handle map items with multipole linked maps -> add menu item for each possible current linked map
            else if (entityType == EntityType.MapNavigationLinkItem && MapInstance != null)
            {
                /* The user can navigate from map (device/ map item) to other maps. In the case of multiple links, we will offer the possibility to directly navigating 
                 * to one of the potential child maps (directly from the map item).
                 * Valid cases occurs when:
                 *  -  There are multiple links to other maps from a device or mapObject or 
                 *  -  There are link to other maps and with a established hierarchy on the map tab.
                 */

                // Generate menu item only for those having a valid child map
                foreach (Uri link in Links)
                {
                    // Each link yields at most one menu item, and only links that lead to a
                    // different, existing map are offered.
                    Guid entityGuid = MapItem.ExtractEntityGuid(link);
                    if (EntityHasValidMap(entityGuid))
                    {
                        // Entity has a valid map -> Create menu item
                        MapNavigateToLinkMenuItem navigate = new MapNavigateToLinkMenuItem(Workspace, MapInstance, entityGuid);
                        navigate.NavigateToMap += OnNavigateToMap;
                        parentItems.Add(navigate);
                    }
                }
            }

            return parentItems;
        }

        /// <summary>
        /// Fills the Map Object
        /// </summary>
        /// <param name="obj">MapObject</param>
        /// <param name="points">Points of the shape</param>
        protected override void FillMapObject(IMapObject obj, List<Point> points)
        {
            base.FillMapObject(obj);
            var shape = obj as MOShape;
            if (shape != null)
            {
                shape.BlockFieldOfView = this.BlockFieldOfView;
                shape.Background = this.Background;
                shape.BorderBrush = this.BorderBrush;
                shape.BorderThickness = this.BorderThickness;
                shape.Opacity = this.Opacity;
                // The points passed in are saved, and these may differ from the Points property.
                // They are copied, so later edits to the caller's list do not reach the map
                // object.
                shape.Points = points != null ? points.ToList() : new List<Point>();
                shape.StateColors = this.ItemStateColors;
                // The link is cleared first so that an unlinked shape is saved as null rather than
                // Guid.Empty.
                shape.Link = null;
                if (EntityId != Guid.Empty)
                {
                    shape.Link = EntityId;
                }
            }
        }

        /// <summary>
        /// Fills the Map Object
        /// </summary>
        /// <param name="obj">MapObject</param>
        protected override void FillMapObject(IMapObject obj)
        {
            // The points come from GetPoints, not from the Points property.
            FillMapObject(obj, GetPoints());
        }

        /// <summary>
        /// Initializes the MapItem.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            // Both values are zero here, so Initialize skips Reposition unless a derived class
            // sets both to non-zero.
            RelativeHeight = 0;
            RelativeWidth = 0;
        }

        #region Binding

        /// <summary>
        /// Sets the bindings.
        /// </summary>
        protected virtual void SetBindings(Shape shape)
        {
            // These bindings are two way, so the shape's size, fill and stroke follow the item's
            // properties and changes on the shape flow back.
            var heightBinding = new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(HeightProperty.Name),
                Mode = BindingMode.TwoWay
            };
            shape.SetBinding(HeightProperty, heightBinding);

            var widthBinding = new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(WidthProperty.Name),
                Mode = BindingMode.TwoWay
            };
            shape.SetBinding(WidthProperty, widthBinding);

            var backgroundBinding = new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(Control.BackgroundProperty.Name),
                Mode = BindingMode.TwoWay
            };
            shape.SetBinding(Shape.FillProperty, backgroundBinding);

            var borderBrushBinding = new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(Control.BorderBrushProperty.Name),
                Mode = BindingMode.TwoWay
            };
            shape.SetBinding(Shape.StrokeProperty, borderBrushBinding);

            var borderThicknessBinding = new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(Control.BorderThicknessProperty.Name),
                Mode = BindingMode.TwoWay,
                Converter = new ThicknessToDoubleConverter()
            };
            shape.SetBinding(Shape.StrokeThicknessProperty, borderThicknessBinding);
        }

        #endregion

        /// <summary>
        /// Called when the shape size is changed
        /// </summary>
        /// <param name="sender">Object that called that method</param>
        /// <param name="e">Empty arguments as we don't care</param>
        private void OnShapeSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ItemSizeChanged != null)
            {
                ItemSizeChanged(this, e);
            }
        }

        /// <summary>
        /// Called when the Points are changed
        /// </summary>
        protected virtual void OnPointsChanged()
        {
        }

        /// <summary>
        /// Called when the shape is changed
        /// </summary>
        private void OnShapeChanged()
        {
            // The bindings are applied each time Shape is assigned, before the shape becomes the
            // control's content.
            SetBindings(this.Shape);
            this.Content = Shape;
        }

        /// <summary>
        /// Override this to performs item disposition (event unsubscriptions, etc).
        /// </summary>
        /// <param name="disposing">Indicate if disposition is needed</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Handlers are detached so the timer and the shape no longer call back into a disposed
            // item.
            if (disposing)
            {
                if (m_notificationTimer != null)
                {
                    m_notificationTimer.Tick -= this.OnNotificationTimerTick;
                    m_notificationTimer = null;
                }
                if (Shape != null)
                {
                    Shape.SizeChanged -= this.OnShapeSizeChanged;
                }
            }
        }

        /// <summary>
        /// Initialize the map item
        /// </summary>
        public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);

            // Repositioning needs both relative sizes; if either is zero the step is skipped.
            if (this.RelativeWidth != 0 && this.RelativeHeight != 0)
            {
                this.Reposition(this.MapEngine);
            }

            // The colour is set from the current state once workspace and map are known. Before
            // this, the constructor leaves the stored or default brush.
            this.UpdateState();
        }

        /// <summary>
        /// Returns whether or not the shape should be initialized with the specified field collection.
        /// </summary>
        /// <param name="fields">The fields collection to validate.</param>
        /// <returns>A boolean value that indicates whether or not the item is contained in the specified fields collection.</returns>
        public override bool SupportsEvent(FieldsCollection fields)
        {
            if (fields == null || Workspace == null)
            {
                return false;
            }

            if (EntityId.Equals(Guid.Empty))
            {
                return false;
            }

            var alarmGuid = fields.GetValueOrDefault<Guid>("AlarmGuid");
            var alarm = Proxy.EntityManager.GetEntity<IBOAlarm>(alarmGuid);
            // This is compared with m_currentAlarmInstanceId in the condition below. That lets
            // later events of the tracked alarm instance match even when the other tests fail.
            // ResetAlarmState puts the stored id back to -1.
            var alarmInstanceId = fields.GetValueOrDefault<int>("AlarmInstanceID");

            //Add a condition to validate if the shape IS the alarm.
            if ((MapHost != null && alarm != null && EntityId == alarmGuid) ||
                // This map item is the AlarmSource or ...
                MapFieldsCollectionHelper.IsAttachedToAlarm(Workspace, EntityId, fields) ||
                MapFieldsCollectionHelper.IsSourceOf(EntityId, fields) ||
                // ... event was just triggered for the current alarm and is not attached to another alarm
                alarmInstanceId == m_currentAlarmInstanceId)
            {
                // AlarmState is overwritten only when the event names an alarm. Events matched
                // only through source or attachment leave the current state as it is. Setting
                // Acknowledged here fires OnStateChanged, which hides the tile and notification
                // and resets the state to None.
                if (alarmGuid != Guid.Empty)
                {
                    this.AlarmState = fields.GetValueOrDefault<AlarmState>("AlarmState");
                }

                // Only an event with a strictly later trigger time replaces the tracked alarm, and
                // only while the state is active. CurrentAlarmTriggerTime starts at
                // DateTime.MinValue, so the first active alarm with any real time is taken. An
                // older or equal event can still change AlarmState above but leaves the tracked
                // alarm, instance id and colour unchanged.
                if (CurrentAlarmTriggerTime < fields.GetValueOrDefault<DateTime>("AlarmTriggerTime") && this.AlarmState.IsActive())
                {
                    CurrentlyAssociatedAlarm = alarmGuid;
                    m_currentAlarmInstanceId = alarmInstanceId;
                    CurrentAlarmTriggerTime = fields.GetValueOrDefault<DateTime>("AlarmTriggerTime");
                    UpdateState();
                }
                // True is returned for any match in the condition above, even when neither the
                // state nor the tracked alarm changed.
                return true;
            }

            // This fallback match and the one below report the event as relevant but never change
            // the alarm state. m_linkedEntities stays null until UpdateLinkedEntities has run with
            // a proxy and a link, and then these checks fail.
            var sourceEntityGuid = fields.GetValueOrDefault<Guid>("SourceEntityGuid");
            if (sourceEntityGuid != Guid.Empty && m_linkedEntities != null && m_linkedEntities.Contains(sourceEntityGuid))
            {
                return true;
            }

            var controllerGuid = fields.GetValueOrDefault<Guid>("AccessControlUnitGuid");
            if (controllerGuid != Guid.Empty && m_linkedEntities != null && m_linkedEntities.Contains(controllerGuid))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shape inherit this function but doesn't overrides it because they don't support event updates.
        /// Returns whether or not the shape has been impacted by the event described with the specified field collection.
        /// </summary>
        /// <param name="fields">The fields collection containing the event description.</param>
        /// <returns>A boolean value that indicates whether or not the item has been impacted by the event.</returns>
        public override bool ProcessEvent(FieldsCollection fields)
        {
            // Shapes never report being affected by an event here. Alarm handling goes through
            // SupportsEvent.
            return false;
        }

        /// <summary>
        /// Called when entity(ies) of the item should be cached.
        /// </summary>
        public override IEnumerable<PrefetchQueryData> Prefetch()
        {
            List<PrefetchQueryData> queryData = null;

            if (m_entityId != Guid.Empty)
            {
                // Nothing is prefetched for an unlinked shape, and the method then returns null
                // rather than an empty sequence.
                queryData = new List<PrefetchQueryData> { new PrefetchQueryData(m_entityId, (ValidFlags)132129) };
            }

            return queryData;
        }

        /// <summary>
        /// Determined, based on the privileges applied to the current user, if the user has privileged rights on the associated intrusion area
        /// </summary>
        /// <returns>True is the user has privileges to control the associated intrusion area</returns>
        private bool HasIntrusionAreaPrivileges()
        {
            if (Workspace == null) { return false; }

            // Any one of these four privileges is enough to show the whole intrusion area submenu.
            return Workspace.Privileges.HasPrivilege(EntityId, Privilege.ArmDisarmIntrusionArea) ||
                Workspace.Privileges.HasPrivilege(EntityId, Privilege.TriggerIntrusionAlarm) ||
                Workspace.Privileges.HasPrivilege(EntityId, Privilege.AckIntrusionAlarm) ||
                Workspace.Privileges.HasPrivilege(EntityId, Privilege.SilenceIntrusionAlarm);
        }

        /// <summary>
        /// Called when navigation to a linked map is requested from the menu
        /// </summary>
        private void OnNavigateToMap(object sender, EventArgs<Guid> args)
        {
            Guid mapGuid = args.Data;
            if (EntityHasValidMap(mapGuid))
            {
                // Set a flag that helps determine if map navigation was done "internally" or through Links in the map item (navigation helps with tiles and states)
                MapHost.RequestedNavigationFromMapItem = true;
                MapHost.MapId = mapGuid;
            }
        }

        /// <summary>
        /// Determines if entity has a valid child map. Works only with entity that implement IBOSupportMaps interface, other interface return false.
        /// </summary>
        /// <param name="entityGuid">Guid of the entity</param>
        /// <returns>True if the entityGuid param points to a GUID of a map</returns>
        private bool EntityHasValidMap(Guid entityGuid)
        {
            // Entities that do not implement IBOSupportMaps return null here and so never count as
            // having a map.
            var entity = Proxy.EntityManager.GetEntity<IBOSupportMaps>(entityGuid);
            if (entity == null)
            {
                return false;
            }

            // The entity's map must exist and must not be the map already displayed. This keeps
            // navigation items from pointing at the current map.
            return Proxy.EntityManager.GetEntity<IBOMap>(entity.Map) != null && entityGuid != MapHost.MapId;
        }
        #endregion
    }
}

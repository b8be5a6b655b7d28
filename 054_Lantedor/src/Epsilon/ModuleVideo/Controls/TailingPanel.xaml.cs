using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common.Macros;
using Lantedor.VideoSurveillance.Interfaces;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Extensions;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.DatastoreProxy;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Entities;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Windows.Controls;
using System.IO;
using System.Text;
using Lantedor.Sentinel.Resources;
using Lantedor.Themes;

namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    /// <summary>
    /// Interaction logic for TailingPanel.xaml.
    /// </summary>
    public partial class TailingPanel : UserControl, IDisposable
    {
        /// <summary>
        /// Identifies the CreateElementType dependency property.
        /// </summary>
        public static readonly DependencyProperty CreateElementTypeProperty = DependencyProperty.Register(
            "CreateElementType", typeof(Type), typeof(TailingPanel), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the CurrentEntityGuid dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentEntityGuidProperty = DependencyProperty.Register(
            "CurrentEntityGuid", typeof(Guid), typeof(TailingPanel), new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Identifies the IsEditable dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
            "IsEditable", typeof(bool), typeof(TailingPanel), new PropertyMetadata(false, OnIsEditablePropertyChanged));

        /// <summary>
        /// Identifies the PanelHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty PanelHeightProperty = DependencyProperty.Register(
            "PanelHeight", typeof(double), typeof(TailingPanel), new PropertyMetadata(960d));

        /// <summary>
        /// Identifies the PanelWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty PanelWidthProperty = DependencyProperty.Register(
            "PanelWidth", typeof(double), typeof(TailingPanel), new PropertyMetadata(1280d));

        /// <summary>
        /// Identifies the PanelRatio dependency property.
        /// </summary>
        public static readonly DependencyProperty PanelRatioProperty = DependencyProperty.Register(
            "PanelRatio", typeof(double), typeof(TailingPanel), new PropertyMetadata(4d/3d, OnPanelRatioPropertyChanged));

        /// <summary>
        /// Identifies the SelectedZone dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedZoneProperty = DependencyProperty.Register(
            "SelectedZone", typeof(FrameworkElement), typeof(TailingPanel), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the SurfaceBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty SurfaceBackgroundProperty = DependencyProperty.Register(
            "SurfaceBackground", typeof(Brush), typeof(TailingPanel), new PropertyMetadata(null));

        private bool m_isDragging;
        private bool m_isDragReady;

        /// <summary>
        /// In read only, the use cannot Draw new elements in the surface editor, move existing elements,
        /// or show the Tail Box.
        /// </summary>
        private bool m_isReadOnly;

        private Point m_mouseDownPosition;

        private FrameworkElement m_tailingBoxZone;

        private readonly List<TailingZone> m_zones;

        /// <summary>
        /// Initializes a new instance of the <see cref="TailingPanel"/> class.
        /// </summary>
        public TailingPanel()
        {
            InitializeComponent();
            m_zones = new List<TailingZone>();
            // Width changes are followed through a property descriptor so the surface is resized
            // to the ratio whenever the laid-out width changes.
            var dpd = DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(TailingPanel));
            if (dpd != null)
                dpd.AddValueChanged(this, OnActualWidthPropertyChanged);
        }

        #region Events

        /// <summary>
        /// Fires when an entity has been selected.
        /// </summary>
        public event EventHandler<EntitySelectedEventArgs> EntitySelected;

        /// <summary>
        /// Fires when the TailingPanel is modified.
        /// </summary>
        public event EventHandler Modified;

        /// <summary>
        /// Fires when the zone selection changed.
        /// </summary>
        public event EventHandler SelectedZoneChanged;

        /// <summary>
        /// Fires when the selected zone entities changed.
        /// </summary>
        public event EventHandler SelectedZoneEntitiesChanged;

        /// <summary>
        /// Fires when the surface shape has changed to a new shape.
        /// </summary>
        public event EventHandler SurfaceCreateElementTypeChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the Zones was created or imported from an XML
        /// </summary>
        public bool IsNewZone { get; set; }

        /// <summary>
        /// Gets or sets the creation shape type.
        /// </summary>
        /// <value>The shape.</value>
        public Type CreateElementType
        {
            get { return (Type)GetValue(CreateElementTypeProperty); }
            set { SetValue(CreateElementTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the guid of the current entity being edited.
        /// </summary>
        /// <value>The current entity guid.</value>
        public Guid CurrentEntityGuid
        {
            get { return (Guid)GetValue(CurrentEntityGuidProperty); }
            set { SetValue(CurrentEntityGuidProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is editable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        /// <summary>
        /// Sets a value indicating if the control is readonly
        /// </summary>
        public bool IsReadOnly
        {
            set
            {
                // Read-only also forces IsEditable to the opposite value; there is no getter, and
                // setting IsEditable directly does not change m_isReadOnly.
                m_isReadOnly = value;
                IsEditable = !value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the panel.
        /// </summary>
        /// <value>The height of the panel.</value>
        public double PanelHeight
        {
            get { return (double)GetValue(PanelHeightProperty); }
            set { SetValue(PanelHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the panel.
        /// </summary>
        /// <value>The width of the panel.</value>
        public double PanelWidth
        {
            get { return (double)GetValue(PanelWidthProperty); }
            set { SetValue(PanelWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ratio.
        /// </summary>
        /// <value>The ratio.</value>
        public double PanelRatio
        {
            get { return (double)GetValue(PanelRatioProperty); }
            set { SetValue(PanelRatioProperty, value); }
        }

        /// <summary>
        /// Gets or sets the datastore proxy.
        /// </summary>
        /// <value>The proxy.</value>
        public IDatastoreProxy Proxy { get; set; }

        /// <summary>
        /// Gets or sets the selected zone.
        /// </summary>
        /// <value>The selected zone.</value>
        public FrameworkElement SelectedZone
        {
            get { return (FrameworkElement)GetValue(SelectedZoneProperty); }
            set { SetValue(SelectedZoneProperty, value); }
        }

        /// <summary>
        /// Gets or sets the surface background.
        /// </summary>
        /// <value>The surface background.</value>
        public Brush SurfaceBackground
        {
            get { return (Brush)GetValue(SurfaceBackgroundProperty); }
            set { SetValue(SurfaceBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets the surface editor holding the zone regions.
        /// </summary>
        /// <value>The surface editor.</value>
        public TailingSurfaceEditor SurfaceEditor
        {
            get { return m_surfaceEditor; }
        }

        /// <summary>
        /// Gets the list of entity type that can be tailed.
        /// </summary>
        public List<EntityType> TailableEntityTypes
        {
            get
            {
                // A new list is built on each call, so changing it has no effect on which entity
                // types can be dropped.
                return new List<EntityType>
                {
                    EntityType.Camera,
                    EntityType.Area,
                    EntityType.Door,
                    EntityType.Elevator,
                    EntityType.Floor
                };
            }
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the list of the links of each tailing zone.
        /// </summary>
        public IList<Guid> ZoneEntities
        {
            get
            {
                // Links are concatenated across zones, so an entity linked by two zones appears
                // twice.
                var list = new List<Guid>();
                foreach (var zone in m_zones)
                {
                    list.AddRange(zone.LinkIds);
                }
                return list;
            }
        }

        /// <summary>
        /// Gets the list of Tailing Zone.
        /// </summary>
        public List<TailingZone> Zones
        {
            // A copy is returned so callers cannot add or remove zones without going through the
            // panel.
            get { return new List<TailingZone>(m_zones); }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            m_zones.Clear();

            m_tailingBox.Clear();
            m_surfaceEditor.Clear();
            m_tailingBoxZone = null;
        }

        /// <summary>
        /// Deletes the given entities from the selected zone.
        /// </summary>
        /// <param name="guids">The guids.</param>
        public void DeleteEntitiesFromZone(List<Guid> guids)
        {
            if (SelectedZone != null)
            {
                var zone = m_zones.Find(z => Equals(z.Item, SelectedZone));
                if (zone != null)
                {
                    foreach (var guid in guids)
                    {
                        zone.LinkIds.Remove(guid);
                    }

                    // When the last link is removed the zone gets the undefined mask again.
                    if (zone.LinkIds.Count < 1)
                        SelectedZone.OpacityMask = (ImageBrush)FindResource("UndefinedBrush");

                    OnSelectedZoneEntitiesChanged();
                    OnModified();
                }
            }
        }

        /// <summary>
        /// Deletes the selected zone.
        /// </summary>
        public void DeleteSelectedZone()
        {
            if (SelectedZone != null)
            {
                var zone = m_zones.Find(zone1 => zone1.Item.Equals(SelectedZone));
                m_zones.Remove(zone);
                m_surfaceEditor.Children.Remove(SelectedZone);
                SelectedZone = null;
                OnSelectedZoneChanged();
                OnModified();
            }
        }

        /// <summary>
        /// Gets the selected zone entities.
        /// </summary>
        /// <returns>The list of guids of the entities linked to the selected zone.</returns>
        public List<Guid> GetSelectedZoneEntities()
        {
            // The returned list is the zone's own link list, not a copy; changing it changes the
            // zone.
            var guids = SelectedZone != null && m_zones.Any(zone => zone.Item.Equals(SelectedZone))
                    ? m_zones.First(zone => zone.Item.Equals(SelectedZone)).LinkIds
                    : new List<Guid>();
            return guids;
        }

        /// <summary>
        /// Sets the selected zone entities.
        /// </summary>
        /// <param name="guids">The guids.</param>
        public void SetSelectedZoneEntities(IEnumerable<Guid> guids)
        {
            if (SelectedZone != null && m_zones.Any(zone => zone.Item.Equals(SelectedZone)))
            {
                var zone = m_zones.First(z => z.Item.Equals(SelectedZone));
                zone.LinkIds.Clear();
                // Empty guids are dropped, and the existing links are replaced, not merged.
                // Modified is raised even when no zone is selected.
                foreach (var guid in guids.Where(id => id != Guid.Empty))
                {
                    zone.LinkIds.Add(guid);
                }
                if (zone.LinkIds.Count == 0)
                    SelectedZone.OpacityMask = (ImageBrush)FindResource("UndefinedBrush");
                else
                    SelectedZone.OpacityMask = null;
            }
            OnModified();
        }

        /// <summary>
        /// Gets the visual tracking XML.
        /// </summary>
        /// <returns>VisualTrackingXml.</returns>
        public VisualTrackingXml GetVisalTrackingXml()
        {
            var visualTrackingXml = new VisualTrackingXml();
            foreach (var zone in m_zones)
            {
                // Zone geometry is stored together with the current panel size, which is also
                // written as the original canvas size so coordinates can be rescaled when loaded
                // on a panel of another size.
                zone.UpdateZoneXml(PanelWidth, PanelHeight);
                visualTrackingXml.TrackingZones.Add(zone.ZoneXml);
            }

            visualTrackingXml.OriginalCanvasWidth = PanelWidth;
            visualTrackingXml.OriginalCanvasHeight = PanelHeight;

            return visualTrackingXml;
        }

        /// <summary>
        /// initializes the Tailing Panel.
        /// </summary>
        public void Initialize(IWorkspace workspace, bool isEditable)
        {
            Workspace = workspace;
            Proxy = workspace.Proxy;
            IsEditable = isEditable;
            m_tailingBox.Initialize(workspace);
        }

        /// <summary>
        /// Called when the user has changed the size of the container.
        /// </summary>
        /// <remarks>
        /// Determines what the new size will be depending on what the ratio value.
        /// </remarks>
        public void SetSurfaceSizeRatio()
        {
            m_surfaceEditor.SetSizeRatio(ActualWidth);
        }

        /// <summary>
        /// Updates zone regions with visualTrackingXml.
        /// </summary>
        /// <param name="visualTrackingXml">The visual tracking XML.</param>
        public void Update(VisualTrackingXml visualTrackingXml)
        {
            // Update always starts from an empty surface, so a null argument just clears the
            // panel.
            Clear();

            if (visualTrackingXml != null)
            {
                // One bad zone stops the rest of the loop. Zones added before the failure stay on
                // the surface, and a warning is shown.
                try
                {
                    foreach (var zoneXml in visualTrackingXml.TrackingZones)
                    {
                        var query = new EntityGuidQuery();
                        foreach (var id in zoneXml.LinkIds)
                            query.AddQuery(id);

                        // Each saved zone runs its own query for its links.
                        var fetchLinkedEntities = Proxy.EntityManager.ExecuteEntityQuery(query);

                        var zone = new TailingZone(zoneXml, PanelWidth, PanelHeight);
                        // In edit mode every saved zone is restored even when none of its links
                        // resolve, so the operator can fix it. In view mode a zone is only shown
                        // if the query finds at least one of its linked entities.
                        if (IsEditable)
                        {
                            AddZone(zone);
                            m_surfaceEditor.Children.Add(zone.Item);
                        }
                        else
                        {
                            if (fetchLinkedEntities.ResultCount > 0)
                            {
                                AddZone(zone);
                                m_surfaceEditor.Children.Add(zone.Item);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    EmoMessageBox.Show(TLanguage.GetString(9479), string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                }
            }

            // The tailing box contents are prepared only when at least one restored zone has
            // links.
            if (ZoneEntities.Count > 0)
            {
                m_tailingBox.PrepareContents(ZoneEntities);
            }
        }

        /// <summary>
        /// Updates the video content for the preview region of the tailing box.
        /// </summary>
        /// <param name="content">The new video content.</param>
        public void UpdateVideoContent(IVideoContent content)
        {
            m_tailingBox.UpdateVideoContent(content);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the entity to zone.
        /// </summary>
        /// <param name="guid">The entity GUID.</param>
        private void AddEntityToZone(Guid guid)
        {
            var zone = m_zones.SingleOrDefault(z => z.Item.Equals(SelectedZone));
            // Nothing happens when no zone is selected, the guid is already linked, or the guid is
            // the entity being edited, so an entity cannot be linked to itself.
            if (SelectedZone != null && zone != null && !zone.LinkIds.Contains(guid) && CurrentEntityGuid != guid)
            {
                zone.LinkIds.Add(guid);
                SelectedZone.OpacityMask = null;
                OnSelectedZoneEntitiesChanged();
            }
        }

        /// <summary>
        /// Adds the zone.
        /// </summary>
        /// <param name="item">The item.</param>
        private void AddZone(FrameworkElement item)
        {
            AddZone(item, new List<Guid>());
        }

        /// <summary>
        /// Adds the zone.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="entitiesIds">The entities ids.</param>
        private void AddZone(FrameworkElement item, List<Guid> entitiesIds)
        {
            AddZone(new TailingZone(item, entitiesIds));
            // IsNewZone is set when a zone is built from an element here; the selection handler
            // clears it again right after raising SelectedZoneChanged, so it is true only while
            // that event is handled.
            IsNewZone = true;
        }

        /// <summary>
        /// Adds the zone.
        /// </summary>
        /// <param name="zone">The zone.</param>
        private void AddZone(TailingZone zone)
        {
            // A zone without links gets the undefined mask so it looks unassigned; adding a link
            // clears the mask.
            if (zone.LinkIds == null || zone.LinkIds.Count == 0)
            {
                zone.Item.OpacityMask = (ImageBrush)FindResource("UndefinedBrush");
            }
            m_zones.Add(zone);
        }

        /// <summary>
        /// Called when the <see cref="PanelRatio"/> has changed.
        /// </summary>
        private void OnPanelRatioChanged()
        {
            // Height follows width divided by the ratio. Example: width 1280 and ratio 4/3 give
            // height 960, the default. A ratio or width of zero or less leaves the height
            // unchanged.
            if (PanelRatio > 0 && PanelWidth > 0)
            {
                PanelHeight = PanelWidth / PanelRatio;
            }
        }

        /// <summary>
        /// Updates the tailing box.
        /// </summary>
        private void UpdateTailingBox()
        {
            if (m_tailingBoxZone == null || !m_zones.Any(z => z.Item.Equals(m_tailingBoxZone)))
                return;
            var entityItems = m_zones.First(z => z.Item.Equals(m_tailingBoxZone)).LinkIds.Select(guid => new EntityItem(Proxy, guid)).ToList();

            m_tailingBox.SetEntities(entityItems);
        }

        /// <summary>
        /// Tries to open the tailing points in the tailing box.
        /// </summary>
        private void OpenTailingBox()
        {
            if (m_tailingBoxZone == null)
                return;
            // The box is rebuilt only when it belongs to another zone or is closed, so repeated
            // hover and tooltip events over the same open zone do not reopen it.
            if (!Equals(m_tailingBox.DirectParentElement, m_tailingBoxZone) || !m_tailingBox.IsOpen)
            {
                m_tailingBox.IsOpen = false;
                m_tailingBox.DirectParentElement = m_tailingBoxZone;
                UpdateTailingBox();

                m_tailingBox.PrepareOpen();

            }
        }

        /// <summary>
        /// Raises the <see cref="Modified"/> event.
        /// </summary>
        private void OnModified()
        {
            if (Modified != null)
                Modified(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="SelectedZoneChanged"/>  event.
        /// </summary>
        private void OnSelectedZoneChanged()
        {
            if (SelectedZoneChanged != null)
                SelectedZoneChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="SelectedZoneEntitiesChanged" /> event
        /// </summary>
        private void OnSelectedZoneEntitiesChanged()
        {
            if (SelectedZoneEntitiesChanged != null)
                SelectedZoneEntitiesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises EntitySelected event
        /// </summary>
        /// <param name="entityGuid">GUID of the entity selected.</param>
        private void RaiseEntitySelected(Guid entityGuid)
        {
            if (EntitySelected != null)
                EntitySelected(this, new EntitySelectedEventArgs(entityGuid));
        }
        #endregion

        #region Surface editing operations

        #region Dragging operations

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Copy is allowed if at least one dropped entity is of a tailable type and is not the
            // entity being edited; the single-entity form is checked first and the list form only
            // when there is no single entity.
            e.Effects = DragDropEffects.None;
            if (!IsEditable)
            {
                e.Handled = true;
                return;
            }

            var singleEntity = e.Data.GetFirstEntityItem();
            var multipleEntities = e.Data.GetListEntityItems();

            if (singleEntity != null && singleEntity.Guid != CurrentEntityGuid)
            {
                if (TailableEntityTypes.Contains(singleEntity.Type))
                {
                    e.Effects = DragDropEffects.Copy;
                }
            }
            else if (multipleEntities != null)
            {
                foreach (var entityItem in multipleEntities)
                {
                    if (entityItem.Guid != CurrentEntityGuid)
                    {
                        if (TailableEntityTypes.Contains(entityItem.Type))
                        {
                            e.Effects = DragDropEffects.Copy;
                        }
                    }
                }
            }

            e.Handled = true;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (!IsEditable)
                return;
            base.OnDragOver(e);
            // Drag-over repeats the drag-enter check so the allowed effect stays correct while
            // moving.
            OnDragEnter(e);
        }

        private void OnEntityDropped(object sender, DragEventArgs e)
        {
            if (IsEditable)
            {
                var entityItems = e.Data.GetListEntityItems();
                var singleEntity = e.Data.GetFirstEntityItem();

                if (singleEntity != null)
                {
                    BuildShapeSurfaceEditor(new List<IEntityItem> { singleEntity }, e);
                }
                else if (entityItems != null)
                {
                    BuildShapeSurfaceEditor(entityItems.ToList(), e);
                }
            }
        }

        private void BuildShapeSurfaceEditor(List<IEntityItem> entityItems, DragEventArgs e)
        {
            var canvasChild = SurfaceEditor.FindCanvasChild(e.Source as DependencyObject);
            if (canvasChild == null)
            {
                var rect = new Rectangle();

                var mousePosition = e.GetPosition(SurfaceEditor);
                SurfaceEditor.SetCanvasLeft(rect, mousePosition.X);
                SurfaceEditor.SetCanvasTop(rect, mousePosition.Y);
                rect.RenderTransformOrigin = new Point(0.5, 0.5);
                // A zone created by dropping entities onto empty space is a rectangle a quarter of
                // the panel wide and half as tall, with its top-left corner at the drop point.
                // Example: a 1280 wide panel gives a 320 by 160 rectangle.
                rect.Width = PanelWidth / 4.0;
                rect.Height = rect.Width / 2;

                SurfaceEditor.Children.Add(rect);
                // The zone is registered before it is selected so the selection handler does not
                // register it again with no links.
                AddZone(rect, entityItems.Select(item => item.Guid).ToList());

                SurfaceEditor.SelectedItem = rect;
            }
            else
            {
                // Dropping onto an existing zone selects it and adds each entity to it;
                // AddEntityToZone skips duplicates and the entity being edited.
                SurfaceEditor.SelectedItem = canvasChild;

                foreach (var entityItem in entityItems)
                {
                    AddEntityToZone(entityItem.Guid);
                }
            }

            // Any pending shape creation is cancelled after a drop so the next click does not draw
            // a new shape.
            SurfaceEditor.CreateElementType = null;
            e.Handled = true;
            OnModified();
        }
        #endregion

        #region Surface event handlers

        private void OnMouseEnterZone(object sender, MouseEventArgs e)
        {
            // Hovering a shape records it as the current zone even when read-only, so clicks and
            // hovering can still find its links; only the hand cursor and tooltip reset are
            // skipped.
            var shape = SurfaceEditor.FindCanvasChild(e.Device.Target as DependencyObject) as Shape;

            if (shape != null)
            {
                m_tailingBoxZone = shape;
                if (m_isReadOnly)
                    return;
                m_surfaceEditor.ToolTip = string.Empty;
                Cursor = Cursors.Hand;
            }
        }

        private void OnMouseLeaveZone(object sender, MouseEventArgs e)
        {
            m_tailingBoxZone = null;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The editable-property handler sets the editor tooltip to null while the panel is
            // editable, and this exits early in that case, so hovering opens the tailing box only
            // when the panel is not editable.
            if (SurfaceEditor.ToolTip == null)
                return;

            var shape = SurfaceEditor.FindCanvasChild(e.Device.Target as DependencyObject) as Shape;

            if (shape != null && shape != m_tailingBoxZone)
            {
                m_tailingBoxZone = shape;
                OpenTailingBox();
            }
        }

        private void OnMouseLeftButtonDownZone(object sender, MouseEventArgs e)
        {
            if (m_isReadOnly)
                return;

            if (m_tailingBoxZone == null)
            {
                var shape = SurfaceEditor.FindCanvasChild(e.Device.Target as DependencyObject) as Shape;

                if (shape != null)
                {
                    m_tailingBoxZone = shape;
                    if (!m_isReadOnly)
                    {
                        m_surfaceEditor.ToolTip = string.Empty;
                        Cursor = Cursors.Hand;
                    }
                }
            }

            // The press position is recorded and the zone captures the mouse so later moves and
            // the release still reach this control when the pointer leaves the shape. The capture
            // is released in the button-up handler.
            if (!m_isDragReady && m_tailingBoxZone != null)
            {
                m_isDragReady = true;
                m_mouseDownPosition = e.GetPosition(this);
                m_tailingBoxZone.CaptureMouse();
            }
        }

        private void OnMouseLeftButtonUpZone(object sender, MouseEventArgs e)
        {
            if (m_tailingBoxZone == null)
            {
                return;
            }

            // In read-only mode a click selects the zone and raises SelectedZoneChanged; it does
            // not open the tailing box or raise EntitySelected. This branch also returns before
            // m_isDragReady is reset, but the button-down handler exits early in read-only mode,
            // so no drag was armed.
            if (m_isReadOnly)
            {
                SelectedZone = m_tailingBoxZone;
                OnSelectedZoneChanged();
                return;
            }

            m_isDragReady = false;
            m_tailingBoxZone.ReleaseMouseCapture();

            // The box is closed before it is reassigned to this zone so it never shows the
            // previous zone's entities.
            m_tailingBox.IsOpen = false;

            m_tailingBox.DirectParentElement = m_tailingBoxZone;
            UpdateTailingBox();
            // A zone with several links opens the tailing box so the user can choose one; a zone
            // with exactly one link selects that entity straight away; a zone with no links does
            // nothing.
            if (m_tailingBox.EntityItems.Count > 1)
            {
                m_tailingBox.IsOpen = true;
            }
            else if (m_tailingBox.EntityItems.Count == 1)
            {
                RaiseEntitySelected(m_tailingBox.EntityItems[0].Guid);
            }
        }

        private void OnMouseMoveZone(object sender, MouseEventArgs e)
        {
            // m_isDragging stops a nested drag from starting while DoDragDrop is still running,
            // and m_isDragReady is only set by a left-button press on a zone.
            if (m_isDragging || !m_isDragReady)
                return;

            if (m_tailingBoxZone == null)
                return;
            var entityItems = new List<EntityItem>();
            List<Guid> guids = null;
            var zone = m_zones.SingleOrDefault(z => z.Item.Equals(m_tailingBoxZone));
            if (zone != null)
            {
                guids = zone.LinkIds;
                entityItems = zone.LinkIds.Select(guid => new EntityItem(Proxy, guid)).ToList();
            }

            // The tailing box entities are refreshed on every preview move while a drag is armed,
            // before the distance test, so they follow the zone under the pressed button.
            m_tailingBox.SetEntities(entityItems);
            var position = e.GetPosition(this);
            // A drag to a video tile only starts once the pointer has moved at least 8 units on
            // either axis from the press point; smaller moves stay a click. Example: pressing at
            // (100, 100) and moving to (107, 100) does not start a drag, moving to (108, 100)
            // does.
            if (Math.Abs(m_mouseDownPosition.X - position.X) >= 8d ||
                Math.Abs(m_mouseDownPosition.Y - position.Y) >= 8d)
            {
                if (guids != null)
                {
                    try
                    {
                        // get the service
                        var service = Workspace.Services.Get<ITileContentBuilderService>();

                        if (service != null)
                        {
                            // build the drag object
                            object dataToDrag = null;
                            // With exactly one linked entity a draggable object is built for it;
                            // with zero or several, a list of video tile groups is built instead,
                            // skipping entities the service returns null for. A zone with no links
                            // therefore drags an empty list.
                            if (guids.Count != 1)
                            {
                                var listGroup = new List<ITileContentGroup>();
                                foreach (var guid in guids)
                                {
                                    //this call will fail for unsupported entities
                                    var entityGroup = service.Build(guid, ContentTypes.Video);
                                    if (entityGroup != null)
                                        listGroup.Add(entityGroup);
                                }
                                dataToDrag = listGroup;
                            }
                            else
                            {
                                dataToDrag = service.BuildDraggableObject(guids[0], this);
                            }

                            if (dataToDrag != null)
                            {
                                // AllowDrop is turned off during DoDragDrop so the panel does not
                                // accept its own drag; the finally block turns it back on and
                                // resets both drag flags even if building or dragging throws.
                                AllowDrop = false;
                                m_isDragging = true;
                                DragDrop.DoDragDrop(this, dataToDrag, DragDropEffects.Copy);
                            }
                        }
                    }
                    finally
                    {
                        AllowDrop = true;
                        m_isDragReady = false;
                        m_isDragging = false;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the selection has changed from the <see cref="m_surfaceEditor"/>.
        /// </summary>
        private void OnSelectedZoneChanged(object sender, EventArgs e)
        {
            // A shape newly drawn in the editor reaches the panel only through selection, so it is
            // registered here with no links.
            if (SelectedZone != null && m_zones.All(zone => !zone.Item.Equals(SelectedZone)))
            {
                AddZone(SelectedZone);
            }
            OnSelectedZoneChanged();
            IsNewZone = false;
        }

        /// <summary>
        /// Called when the shape of the <see cref="m_surfaceEditor"/> has change.
        /// </summary>
        private void OnSurfaceCreateElementTypeChanged(object sender, EventArgs e)
        {
            if (SurfaceCreateElementTypeChanged != null)
                SurfaceCreateElementTypeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when modification has happened from the <see cref="m_surfaceEditor"/>.
        /// </summary>
        private void OnSurfaceModified(object sender, EventArgs e)
        {
            OnModified();
        }

        private void OnTooltipOpeningZone(object sender, ToolTipEventArgs e)
        {
            OpenTailingBox();
            e.Handled = true;
            base.OnToolTipOpening(e);
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Called when an entity of the <see cref="m_tailingBox"/> is clicked.
        /// </summary>
        private void OnTailingBoxEntityClicked(object sender, EventArgs e)
        {
            if (m_tailingBox.SelectedEntity != Guid.Empty)
                RaiseEntitySelected(m_tailingBox.SelectedEntity);
        }

        /// <summary>
        /// Fires when we can determine if deleting a zone is allowed or not
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The raised event arguments</param>
        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deleting depends on the ControlBehavior read-only flag, not on m_isReadOnly, so the
            // two can disagree.
            bool isReadOnly = ControlBehavior.GetIsReadOnly(this);
            e.CanExecute = (!isReadOnly) && SelectedZone != null;
        }

        /// <summary>
        /// Fires when the delete command is invoked
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The raised event arguments</param>
        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteSelectedZone();
        }
        #endregion

        #region Property changed handlers

        private static void OnIsEditablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as TailingPanel;
            if (panel != null)
            {
                panel.IsEditable = panel.IsEditable;
                if (panel.IsEditable)
                {
                    // A transparent background makes the whole editor surface hit-testable for
                    // drawing and dropping; a null background lets mouse events fall through empty
                    // areas.
                    panel.SurfaceBackground = Brushes.Transparent;
                    panel.SurfaceEditor.ToolTip = null;

                }
                else
                {
                    panel.SurfaceBackground = null;
                }
            }
        }

        private static void OnPanelRatioPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as TailingPanel;
            if (panel != null) panel.OnPanelRatioChanged();
        }

        /// <summary>
        /// Called when the <see cref="FrameworkElement.ActualWidthProperty"/>  has changed.
        /// </summary>
        private void OnActualWidthPropertyChanged(object sender, EventArgs e)
        {
            SetSurfaceSizeRatio();
        }

        /// <summary>
        /// Called when the <see cref="UIElement.IsVisibleProperty"/> has changed.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Selection is cleared when the panel is hidden so a hidden zone is not left selected.
            if (!IsVisible)
            {
                m_surfaceEditor.SelectedItem = null;
            }
        }

        #endregion

        /// <summary>
        /// Disposes all resources.
        /// </summary>
        public void Dispose()
        {
            if (m_surfaceEditor != null)
            {
                m_surfaceEditor.Dispose();
                m_surfaceEditor = null;
            }
            if (m_tailingBox != null)
            {
                m_tailingBox.Dispose();
                m_tailingBox = null;
            }

            // The width listener added in the constructor is removed here;
            // DependencyPropertyDescriptor value-changed handlers otherwise keep the panel
            // referenced.
            var dpd = DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(TailingPanel));
            if (dpd != null)
                dpd.RemoveValueChanged(this, OnActualWidthPropertyChanged);
        }

        /// <summary>
        /// Selected item has been deleted
        /// </summary>
        /// <param name="sender"> sender of the event</param>
        /// <param name="e">arguments </param>
        private void OnSelectedItemDeleted(object sender, ElementEventArgs e)
        {
            DeleteSelectedZone();
        }

        /// <summary>
        /// Paste the item
        /// </summary>
        /// <param name="sender"> sender of the event</param>
        /// <param name="e">arguments</param>
        private void OnItemPasting(object sender, StringEventArgs e)
        {
            try
            {
                // The paste is loaded with XamlReader only after IsShapeXaml accepts it, so text
                // naming any other kind of object is ignored instead of being instantiated. Any
                // exception while checking or loading is swallowed, so a paste that is not
                // well-formed XAML does nothing.
                if (!IsShapeXaml(e.String))
                    return;

                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(e.String)))
                {
                    var frameworkElement = System.Windows.Markup.XamlReader.Load(stream) as FrameworkElement;

                    if (frameworkElement != null)
                    {
                        // We are copying and pasting inside the tailing box we need a new guid
                        var guid = Guid.NewGuid();
                        // The pasted element gets a fresh Tag guid so it is not taken for the
                        // element it was copied from.
                        frameworkElement.Tag = guid;

                        // The zone is registered before the element joins the editor and is
                        // selected, so the selection-changed handler finds it already in m_zones
                        // and does not add it a second time. A pasted zone starts with no links
                        // and so gets the undefined mask.
                        AddZone(new TailingZone(frameworkElement));
                        SurfaceEditor.Children.Add(frameworkElement);
                        SurfaceEditor.ClearSelections(true);
                        SurfaceEditor.SelectItem(frameworkElement);
                        // set the left and top
                        SurfaceEditor.SetCanvasLeft(frameworkElement, 0);
                        SurfaceEditor.SetCanvasTop(frameworkElement, 0);
                        frameworkElement.UpdateLayout();
                        // Clearing the dragged element keeps the editor from treating the
                        // just-pasted element as one being moved by the mouse.
                        SurfaceEditor.ElementBeingDragged = null;
                        OnModified();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks that the given XAML only describes a shape with its brushes, geometries, transforms and values.
        /// </summary>
        /// <param name="xaml">The XAML text.</param>
        /// <returns><c>true</c> if every object of the XAML is of a shape-related type.</returns>
        private static bool IsShapeXaml(string xaml)
        {
            // Pasted text is walked node by node before it is loaded; every object it would create
            // must be a shape, a freezable (brushes, geometries, transforms), a markup extension,
            // a value type or a string, otherwise nothing is loaded. An object whose type the WPF
            // schema cannot resolve also rejects the paste.
            using (var reader = new System.Xaml.XamlXmlReader(new StringReader(xaml), System.Windows.Markup.XamlReader.GetWpfSchemaContext()))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != System.Xaml.XamlNodeType.StartObject)
                        continue;

                    var type = reader.Type == null ? null : reader.Type.UnderlyingType;
                    if (type == null)
                        return false;

                    if (!(typeof(Shape).IsAssignableFrom(type) ||
                          typeof(Freezable).IsAssignableFrom(type) ||
                          typeof(System.Windows.Markup.MarkupExtension).IsAssignableFrom(type) ||
                          type.IsValueType ||
                          type == typeof(string)))
                        return false;
                }
            }
            return true;
        }
        #endregion
    }
}

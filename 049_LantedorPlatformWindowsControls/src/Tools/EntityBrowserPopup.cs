using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Workspace.Engine.Settings;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Entities;

namespace Lantedor.Platform.Windows.Controls.Tools
{
    /// <summary>
    /// Popup that is shown by the EntitySearchTool. It contains an entity browser for picking entities to add to the map.
    /// </summary>
    public partial class EntityBrowserPopup : Popup, IDisposable
    {
        #region Fields

        /// <summary>
        /// Identifies the title property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(EntityBrowserPopup), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the IsPinned property.
        /// </summary>
        public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register("IsPinned", typeof(bool), typeof(EntityBrowserPopup), new PropertyMetadata(false, OnIsPinnedPropertyChanged));

        /// <summary>
        /// Set only by Initialize. ApplyTool does nothing while this is null, so pinning has no
        /// effect before Initialize runs.
        /// </summary>
        private Designer m_designer;

        #endregion

        /// <summary>
        /// Gets or sets the title for the popup. This is the text displayed in the header.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this popup is pinned. While pinned, selection on the map doesn't close the popup and its content
        /// is displayed in a regular content control rather than the popup.
        /// </summary>
        public bool IsPinned
        {
            get { return (bool)GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the inner <see cref="EntityBrowser"/> is allowing multiple selection.
        /// </summary>
        public bool IsAllowMultipleSelection
        {
            // After Dispose the browser is null, so this reads false and the setter is ignored.
            get { return m_browser != null && m_browser.IsAllowMultipleSelection; }
            set
            {
                if (m_browser != null)
                    m_browser.IsAllowMultipleSelection = value;
            }
        }

        /// <summary>
        /// Event raised when dragging starts. This is useful when dragging actions cannot get information about where it started.
        /// </summary>
        public event EventHandler DragStarting;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBrowserPopup"/> class.
        /// </summary>
        public EntityBrowserPopup()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Dispose can be called more than once: the browser is nulled after the first call, so
            // later calls do nothing.
            if (m_browser != null)
            {
                UnsubscribeEntityBrowser();
                m_browser.Dispose();
                m_browser = null;
            }
        }

        /// <inheritdoc />
        protected override void OnClosed(EventArgs e)
        {
            // Reset the offsets
            HorizontalOffset = 0;
            // Offsets go back to zero so the next OnOpened measures from the default placement,
            // not from the previous shift.
            VerticalOffset = 0;
            base.OnClosed(e);
        }

        /// <inheritdoc />
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            // Unpin the popup if it's pinned when opening it.
            if (IsPinned)
                IsPinned = false;

            // The popup's left edge is compared with the target's left edge. If the popup landed
            // further right, it is pulled back by the gap and then moved 15 right for the arrow
            // strip. For example, a target at X=100 and the popup at X=300 give an offset of
            // -200+15 = -185.
            UIElement placementTarget = PlacementTarget;
            if (placementTarget != null)
            {
                Point target = placementTarget.PointToScreen(new Point(0, 0));
                Point current = Child.PointToScreen(new Point(0, 0));
                if (current.X > target.X)
                {
                    HorizontalOffset = -(current.X - target.X) + 15; //15 for the path to arrow
                    UpdatePathArrow(target.Y - current.Y);
                }
            }
        }

        /// <summary>
        /// A drag entering the surface closes the popup unless it is pinned.
        /// </summary>
        private void OnEntityBrowserEntityDragEnter(object sender, EntityDragEnterEventArgs e)
        {
            if (!IsPinned)
                IsOpen = false;
        }

        private void OnEntityBrowserEntityDropped(object sender, EntityDroppedEventArgs e)
        {
            IsOpen = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Opens to the right of the target, which matches the arrow drawn on the popup's left
            // edge.
            Placement = PlacementMode.Right;
        }

        /// <summary>
        /// Initializes the contained entity browser with the given parameters.
        /// </summary>
        /// <param name="workspace">The current Security Center workspace.</param>
        /// <param name="entityTypes">Collection of entity types that the user can browse in the entity browser.</param>
        /// <param name="designer">The designer instance.</param>
        public void Initialize(IWorkspace workspace, IList<EntityType> entityTypes, Designer designer)
        {
            Initialize(workspace, new EntityTypeCollection(entityTypes), designer);
        }

        /// <summary>
        /// Initializes the contained entity browser with the given parameters.
        /// </summary>
        /// <param name="workspace">The current Security Center workspace.</param>
        /// <param name="entityTypeCollection">Collection of entity/subtypes that the user can browse in the entity browser.</param>
        /// <param name="designer">The designer instance.</param>
        public void Initialize(IWorkspace workspace, IEntityTypeCollection entityTypeCollection, Designer designer)
        {
            // Order matters: the workspace goes in first, then the type lists. AutoDetermineMode
            // and Refresh run only after the lists are filled, and handlers are attached last.
            m_designer = designer;
            m_browser.Initialize(workspace);
            
            // Copy the browsable entity/subtypes.
            m_browser.EntityTypes.Clear();
            m_browser.EntityTypes.AddRange(entityTypeCollection);

            // Every browsable type is also selectable. Subtypes from all types go into one flat
            // list.
            m_browser.SelectableEntityTypes.Clear();
            m_browser.SelectableEntitySubTypes.Clear();
            foreach (var entityType in entityTypeCollection)
            {
                // Copy the selectable entity/subtypes.
                m_browser.SelectableEntityTypes.Add(entityType);
                
                var entitySubTypes = entityTypeCollection[entityType];
                foreach (byte entitySubType in entitySubTypes)
                {
                    m_browser.SelectableEntitySubTypes.Add(entitySubType);
                }
            }
            
            m_browser.AutoDetermineMode();
            m_browser.Refresh();
            
            SubscribeEntityBrowser();
        }

        /// <summary>
        /// Shows the browser content in the designer when pinned, or in the popup otherwise.
        /// </summary>
        public void ApplyTool()
        {
            // Nothing happens until Initialize has supplied a designer.
            if (m_designer == null)
                return;

            // Show the content in the designer
            if (IsPinned)
            {
                // A WPF element can have only one parent, so the content is detached from the
                // popup before the designer takes it.
                m_innerContainer.Child = null;
                m_designer.BrowserContent = m_innerContent;
                IsOpen = false;
                return;
            }
            // Same rule in reverse: the designer releases the content before the popup border
            // takes it back.
            m_designer.BrowserContent = null;
            m_innerContainer.Child = m_innerContent;
            IsOpen = true;
        }

        /// <summary>
        /// The return value becomes the drag data. An EntityItem or an IEntityItem sequence is
        /// wrapped in a DataObject and the drag goes ahead. Any other source cancels the drag and
        /// is returned unchanged.
        /// </summary>
        private object OnEntityBrowserBeforeDrag(object source, out bool isCancelled)
        {
            // Here we don't want the default drag/drop to happen
            // Hence why we set isCancelled to true and we implement our own drag/drop approach

            isCancelled = true;
            if (source is EntityItem || source is IEnumerable<IEntityItem>)
            {   
                isCancelled = false;
                var data = new DataObject();

                // A single item is stored under two keys: the IEntityItem type and the Guid type.
                if (source is EntityItem)
                {
                    var id = ((IEntityItem)source).Guid;
                    data.SetData(typeof(IEntityItem), source);
                    data.SetData(typeof(Guid), id);                    
                }
                
                if (source is IEnumerable<IEntityItem>)
                {
                    // A sequence is stored under IEnumerable<IEntityItem> and, as a materialized
                    // List<Guid>, under its ids. A source that is both a single item and a
                    // sequence gets all four formats.
                    var ids = (source as IEnumerable<IEntityItem>).Select(entityItem => entityItem.Guid).ToList();
                    var entities = source as IEnumerable<IEntityItem>;
                    data.SetData(typeof (IEnumerable<IEntityItem>), entities);
                    data.SetData(typeof (List<Guid>), ids);
                }

                
                // Raised with null event args before the data is returned.
                if (DragStarting != null)
                    DragStarting(this, null);

                return data;
            }

            return source;
        }

        private void SubscribeEntityBrowser()
        {
            if (m_browser != null)
            {
                m_browser.BeforeDrag += OnEntityBrowserBeforeDrag;
                m_browser.EntityDragEnter += OnEntityBrowserEntityDragEnter;
                m_browser.EntityDropped += OnEntityBrowserEntityDropped;
            }
        }

        private void UnsubscribeEntityBrowser()
        {
            if (m_browser != null)
            {
                m_browser.BeforeDrag -= OnEntityBrowserBeforeDrag;
                m_browser.EntityDragEnter -= OnEntityBrowserEntityDragEnter;
                m_browser.EntityDropped -= OnEntityBrowserEntityDropped;
            }
        }

        /// <summary>
        /// Draws the popup outline: a rectangle with rounded corners starting 10 in from the left,
        /// plus a triangle whose tip is at x=0. The XAML's 15 left margin keeps the content clear
        /// of this strip. Uses the rendered size, so the shape is only correct after m_body has
        /// been laid out.
        /// </summary>
        private void UpdatePathArrow(double offset)
        {
            var placementTarget = PlacementTarget as FrameworkElement;

            if (m_body == null || placementTarget == null || m_pathFigure == null)
                return;

            // Clamped at zero so the arrow never points above the popup's top edge.
            if (offset < 0)
                offset = 0;

            double w = m_body.ActualWidth;
            double h = m_body.ActualHeight;

            // The arrow tip is level with the middle of the target. For example, an offset of 20
            // with a target height of 30 gives a tip at y=35.
            var heightMid = offset + placementTarget.ActualHeight / 2;

            // This becomes the top-left corner radius, capped at 6. A tip at y=35 gives 25, which
            // is capped to 6; a tip at y=12 gives 2, so the corner tightens as the arrow nears the
            // top.
            var factor = heightMid - 10; //10 == 2 x 5 (Ellipse offset)
            if (heightMid - 10 >= 6) //6 is the ellipse width (watch the ellpise x and y attributes
                factor = 6;

            //H == Horizontal V==Vertical
            m_pathFigure.StartPoint = new Point(10 + factor, 0);
            // Clockwise from the top edge: the corners use radius 6, the arrow base runs from
            // heightMid-10 to heightMid+10 at x=10, and the last arc closes back to the start
            // point.
            m_pathFigure.Segments = new PathSegmentCollection(11)
            {
                new LineSegment(new Point(w-6, 0), true),
                new ArcSegment(new Point(w, 6), new Size(6, 6), 45, false, SweepDirection.Clockwise, true),
                new LineSegment(new Point(w, h-6), true),
                new ArcSegment(new Point(w-6, h), new Size(6, 6), 45, false, SweepDirection.Clockwise, true),
                new LineSegment(new Point(16, h), true),
                new ArcSegment(new Point(10, h - 6), new Size(6, 6), 45, false, SweepDirection.Clockwise, true),
                new LineSegment(new Point(10, heightMid+10), true),
                new LineSegment(new Point(0, heightMid), true),
                new LineSegment(new Point(10, heightMid-10), true),
                new LineSegment(new Point(10, factor), true),
                new ArcSegment(new Point(10 + factor, 0), new Size(factor, factor), 45, false, SweepDirection.Clockwise, true)
            };
        }

        private void OnIsPinnedChanged()
        {
            ApplyTool();
        }

        private void OnPinClick(object sender, RoutedEventArgs e)
        {
            IsPinned = !IsPinned;
        }

        /// <summary>
        /// Any change to IsPinned moves the content, including the unpin done in OnOpened and the
        /// toggle in OnPinClick.
        /// </summary>
        private static void OnIsPinnedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tool = sender as EntityBrowserPopup;
            if (tool != null)
                tool.OnIsPinnedChanged();
        }
    }
}

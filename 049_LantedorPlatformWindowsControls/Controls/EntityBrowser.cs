// Written from its callers in 049 (EntityBrowserPopup and its XAML, EntityBrowserDragDropManager,
// EntityBrowserDefaultMenuProvider).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Common.Interfaces.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Browser of the Directory's entities: a list of the items of its view (a tree shown with
    /// indentation), with selection, check boxes and drag and drop between items.
    /// </summary>
    public class EntityBrowser : UserControl, IDisposable, IEntityBrowser
    {
        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="AreOfflineEntitiesShown"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AreOfflineEntitiesShownProperty =
            DependencyProperty.Register("AreOfflineEntitiesShown", typeof(bool), typeof(EntityBrowser),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAreOfflineEntitiesShownChanged));

        /// <summary>
        /// Identifies the <see cref="CanFilterOfflineEntities"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanFilterOfflineEntitiesProperty =
            DependencyProperty.Register("CanFilterOfflineEntities", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="Sorting"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortingProperty =
            DependencyProperty.Register("Sorting", typeof(EntityBrowserSorting), typeof(EntityBrowser),
                new FrameworkPropertyMetadata(EntityBrowserSorting.Name, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSortingChanged));

        /// <summary>
        /// Identifies the <see cref="IsAllowMultipleSelection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAllowMultipleSelectionProperty =
            DependencyProperty.Register("IsAllowMultipleSelection", typeof(bool), typeof(EntityBrowser),
                new PropertyMetadata(false, OnIsAllowMultipleSelectionChanged));

        #endregion

        #region Fields

        private readonly EntityBrowserPresenter m_presenter = new EntityBrowserPresenter();
        private readonly ListBox m_listBox;
        private readonly ObservableCollection<EntityType> m_selectableEntityTypes = new ObservableCollection<EntityType>();
        private readonly ObservableCollection<byte> m_selectableEntitySubTypes = new ObservableCollection<byte>();
        private Point m_dragStartPoint;
        private bool m_isDragging;
        private bool m_isDisposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBrowser"/> class.
        /// </summary>
        public EntityBrowser()
        {
            // An item's check box was clicked: its IsChecked binding has changed the checked items.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                if (e.OriginalSource is CheckBox)
                {
                    CheckedItemsChanged?.Invoke(this, EventArgs.Empty);
                }
            }));
            m_listBox = new ListBox
            {
                ItemsSource = m_presenter.VisibleItems,
                ItemTemplate = CreateItemTemplate(),
                SelectionMode = SelectionMode.Single,
                AllowDrop = true
            };
            ScrollViewer.SetHorizontalScrollBarVisibility(m_listBox, ScrollBarVisibility.Auto);
            ScrollViewer.SetVerticalScrollBarVisibility(m_listBox, ScrollBarVisibility.Auto);

            m_listBox.SelectionChanged += OnListBoxSelectionChanged;
            m_listBox.PreviewMouseLeftButtonDown += OnListBoxPreviewMouseLeftButtonDown;
            m_listBox.PreviewMouseMove += OnListBoxPreviewMouseMove;
            m_listBox.DragEnter += OnListBoxDragEnter;
            m_listBox.DragOver += OnListBoxDragOver;
            m_listBox.DragLeave += OnListBoxDragLeave;
            m_listBox.Drop += OnListBoxDrop;

            Content = m_listBox;

            CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, (sender, e) => Refresh(), (sender, e) => e.CanExecute = m_presenter.Provider != null));
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised before a drag starts; the handler gives the data to drag or cancels the drag.
        /// </summary>
        public event BeforeDragEventHandler BeforeDrag;

        /// <summary>
        /// Raised when dragged items enter the browser.
        /// </summary>
        public event EventHandler<EntityDragEnterEventArgs> EntityDragEnter;

        /// <summary>
        /// Raised when dragged items move over the browser.
        /// </summary>
        public event EventHandler<EntityDragOverEventArgs> EntityDragOver;

        /// <summary>
        /// Raised when dragged items leave the browser.
        /// </summary>
        public event EventHandler EntityDragLeave;

        /// <summary>
        /// Raised when items are dropped on the browser.
        /// </summary>
        public event EventHandler<EntityDroppedEventArgs> EntityDropped;

        /// <summary>
        /// Raised when the selection changes.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Raised when the user checks or unchecks an item.
        /// </summary>
        public event EventHandler CheckedItemsChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the view that builds the items.
        /// </summary>
        public EntityBrowserView Provider => m_presenter.Provider;

        /// <summary>
        /// Gets or sets the type of the view.
        /// </summary>
        public Type ViewType
        {
            get => m_presenter.ViewType;
            set => m_presenter.ViewType = value;
        }

        /// <summary>
        /// Gets the entity types browsed.
        /// </summary>
        public EntityTypeCollection EntityTypes => m_presenter.EntityTypes;

        /// <summary>
        /// Gets the role types the roles shown are limited to; every role is shown when empty.
        /// </summary>
        public List<Guid> RoleTypes => m_presenter.RoleTypes;

        /// <summary>
        /// Gets the entity types that can be selected.
        /// </summary>
        public ObservableCollection<EntityType> SelectableEntityTypes => m_selectableEntityTypes;

        /// <summary>
        /// Gets the entity subtypes that can be selected.
        /// </summary>
        public ObservableCollection<byte> SelectableEntitySubTypes => m_selectableEntitySubTypes;

        /// <summary>
        /// Gets the selected items.
        /// </summary>
        public List<BrowserItem> SelectedItems => m_listBox.SelectedItems.OfType<BrowserItem>().ToList();

        /// <summary>The entities whose items are checked, at any depth (054's restore wizard picks cameras and archivers so).</summary>
        public List<Guid> CheckedItems => CheckedBrowserItems(m_presenter.RootItems).Select(item => item.Guid).Distinct().ToList();

        private static IEnumerable<BrowserItem> CheckedBrowserItems(IEnumerable<BrowserItem> items)
        {
            foreach (var item in items)
            {
                if (item.IsChecked)
                    yield return item;
                foreach (var child in CheckedBrowserItems(item.Children))
                    yield return child;
            }
        }

        /// <summary>True when the items show check boxes; whether checking an item checks its children, and whether
        /// checking all of an item's children checks it (the browser's host reads them).</summary>
        public bool IsCheckable { get; set; }
        public bool AutoCheckChildren { get; set; }
        public bool AutoCheckParent { get; set; }

        /// <summary>The entities of the unchecked items under a checked one (left out of what the checked item stands for).</summary>
        public List<Guid> ExcludedCheckedItems => CheckedBrowserItems(m_presenter.RootItems)
            .SelectMany(item => AllBrowserItems(item.Children)).Where(item => !item.IsChecked).Select(item => item.Guid).Distinct().ToList();

        private static IEnumerable<BrowserItem> AllBrowserItems(IEnumerable<BrowserItem> items)
        {
            foreach (var item in items)
            {
                yield return item;
                foreach (var child in AllBrowserItems(item.Children))
                    yield return child;
            }
        }

        /// <summary>Checks the items of these entities among those listed.</summary>
        public void BeginCheckItems(IEnumerable<Guid> entities)
        {
            var checkedEntities = new HashSet<Guid>(entities);
            foreach (var item in AllBrowserItems(m_presenter.RootItems))
                if (checkedEntities.Contains(item.Guid))
                    item.IsChecked = true;
        }

        /// <summary>
        /// Gets the entity of the first selected item, or Guid.Empty.
        /// </summary>
        public Guid SelectedEntity => (m_listBox.SelectedItem as BrowserItem)?.Guid ?? Guid.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether offline entities are shown.
        /// </summary>
        public bool AreOfflineEntitiesShown
        {
            get => (bool)GetValue(AreOfflineEntitiesShownProperty);
            set => SetValue(AreOfflineEntitiesShownProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the browser can hide offline entities.
        /// </summary>
        public bool CanFilterOfflineEntities
        {
            get => (bool)GetValue(CanFilterOfflineEntitiesProperty);
            set => SetValue(CanFilterOfflineEntitiesProperty, value);
        }

        /// <summary>
        /// Gets or sets how siblings are ordered.
        /// </summary>
        public EntityBrowserSorting Sorting
        {
            get => (EntityBrowserSorting)GetValue(SortingProperty);
            set => SetValue(SortingProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether several items can be selected.
        /// </summary>
        public bool IsAllowMultipleSelection
        {
            get => (bool)GetValue(IsAllowMultipleSelectionProperty);
            set => SetValue(IsAllowMultipleSelectionProperty, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gives the browser its workspace.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            m_presenter.Initialize(workspace);
        }

        /// <summary>
        /// Chooses the view from the browsed types when none is set: a tree when every browsed
        /// type has a place in the hierarchy, a partition tree for partitions alone, else a flat
        /// list.
        /// </summary>
        public void AutoDetermineMode()
        {
            if (ViewType != null)
            {
                return;
            }

            List<EntityType> types = EntityTypes.ToList();
            if (types.Count > 0 && types.All(type => type == EntityType.Partition || type == EntityType.SystemConfiguration))
            {
                ViewType = typeof(EntityBrowserPartitionView);
            }
            else if (types.Count > 0 && types.All(type => GlobalTypes.HierarchichalEntityTypes.Contains(type) || type == EntityType.SystemConfiguration))
            {
                ViewType = typeof(EntityBrowserHierarchicalView);
            }
            else
            {
                ViewType = typeof(EntityBrowserFlatView);
            }
        }

        /// <summary>False to leave out the entities a federation or a synchronisation role keeps (040's troubleshooter filter).</summary>
        public bool AllowSynchronizedEntities { get; set; } = true;

        /// <summary>Rebuilds the items with no filter.</summary>
        public void ClearFilter()
        {
            Refresh();
        }

        /// <summary>Selects the item of that entity; Guid.Empty, or an entity not listed, selects none.</summary>
        public void SelectEntity(Guid entityGuid)
        {
            m_listBox.SelectedItem = m_listBox.Items.OfType<BrowserItem>().FirstOrDefault(item => entityGuid != Guid.Empty && item.Guid == entityGuid);
        }

        /// <summary>Lists these entities (those the Directory knows) instead of what a query finds.</summary>
        public void InsertEntities(IEnumerable<Guid> entities)
        {
            IWorkspace workspace = m_presenter.Workspace;
            m_presenter.SetRootItems(entities
                .Select(guid => workspace.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(guid))
                .Where(entity => entity != null)
                .Select(entity => new BrowserItem(workspace, m_presenter, entity)));
            m_presenter.InvalidateVisibleItems();
        }

        /// <summary>
        /// Rebuilds the items.
        /// </summary>
        public void Refresh()
        {
            if (m_isDisposed)
            {
                return;
            }

            m_presenter.Refresh(null, null, null);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (m_isDisposed)
            {
                return;
            }

            m_isDisposed = true;
            m_listBox.SelectionChanged -= OnListBoxSelectionChanged;
            m_listBox.PreviewMouseLeftButtonDown -= OnListBoxPreviewMouseLeftButtonDown;
            m_listBox.PreviewMouseMove -= OnListBoxPreviewMouseMove;
            m_listBox.DragEnter -= OnListBoxDragEnter;
            m_listBox.DragOver -= OnListBoxDragOver;
            m_listBox.DragLeave -= OnListBoxDragLeave;
            m_listBox.Drop -= OnListBoxDrop;
            m_presenter.RootItems.Clear();
        }

        private static DataTemplate CreateItemTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetBinding(FrameworkElement.MarginProperty, new Binding("Depth") { Converter = new DepthToMarginConverter() });

            var expander = new FrameworkElementFactory(typeof(ToggleButton));
            expander.SetValue(FrameworkElement.WidthProperty, 14.0);
            expander.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay });
            expander.SetBinding(UIElement.VisibilityProperty, new Binding("Children.Count") { Converter = new CountToVisibilityConverter() });
            panel.AppendChild(expander);

            var check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Mode = BindingMode.TwoWay });
            check.SetBinding(UIElement.IsEnabledProperty, new Binding("IsCheckable"));
            check.SetBinding(UIElement.VisibilityProperty, new Binding("IsCheckable") { Converter = new BooleanToVisibilityConverter() });
            panel.AppendChild(check);

            var icon = new FrameworkElementFactory(typeof(Image));
            icon.SetValue(FrameworkElement.WidthProperty, 16.0);
            icon.SetValue(FrameworkElement.HeightProperty, 16.0);
            icon.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 4, 0));
            icon.SetBinding(Image.SourceProperty, new Binding("Icon"));
            panel.AppendChild(icon);

            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            text.SetBinding(TextBlock.FontWeightProperty, new Binding("IsHighlighted") { Converter = new HighlightToFontWeightConverter() });
            panel.AppendChild(text);

            return new DataTemplate(typeof(BrowserItem)) { VisualTree = panel };
        }

        private static void OnAreOfflineEntitiesShownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var browser = (EntityBrowser)d;
            browser.Refresh();
        }

        private static void OnSortingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var browser = (EntityBrowser)d;
            browser.m_presenter.Sorting = (EntityBrowserSorting)e.NewValue;
            browser.Refresh();
        }

        private static void OnIsAllowMultipleSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var browser = (EntityBrowser)d;
            browser.m_listBox.SelectionMode = (bool)e.NewValue ? SelectionMode.Extended : SelectionMode.Single;
        }

        private void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items that the view does not let the user pick are taken out of the selection.
            EntityBrowserView provider = Provider;
            foreach (BrowserItem item in e.AddedItems.OfType<BrowserItem>().ToList())
            {
                bool selectable = (provider == null || provider.IsSelectable(item))
                                  && (m_selectableEntityTypes.Count == 0 || m_selectableEntityTypes.Contains(item.Type));
                if (!selectable)
                {
                    m_listBox.SelectedItems.Remove(item);
                }
            }

            SelectionChanged?.Invoke(this, e);
        }

        private void OnListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_dragStartPoint = e.GetPosition(m_listBox);
        }

        private void OnListBoxPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (m_isDragging || e.LeftButton != MouseButtonState.Pressed || m_listBox.SelectedItems.Count == 0)
            {
                return;
            }

            Vector moved = e.GetPosition(m_listBox) - m_dragStartPoint;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            List<BrowserItem> items = SelectedItems;
            object source = items.Count == 1 ? (object)items[0] : items;

            // Without a handler there is nothing that knows what to do with a drop.
            BeforeDragEventHandler beforeDrag = BeforeDrag;
            if (beforeDrag == null)
            {
                return;
            }

            object data = beforeDrag(source, out bool cancel);
            if (cancel || data == null)
            {
                return;
            }

            m_isDragging = true;
            try
            {
                DragDrop.DoDragDrop(m_listBox, ToDataObject(data), DragDropEffects.Move | DragDropEffects.Copy);
            }
            finally
            {
                m_isDragging = false;
            }
        }

        private void OnListBoxDragEnter(object sender, DragEventArgs e)
        {
            var args = new EntityDragEnterEventArgs(GetDraggedItems(e.Data), GetItemUnderPointer(e.OriginalSource), e);
            EntityDragEnter?.Invoke(this, args);
            e.Effects = args.Effects;
            e.Handled = true;
        }

        private void OnListBoxDragOver(object sender, DragEventArgs e)
        {
            var args = new EntityDragOverEventArgs(GetDraggedItems(e.Data), GetItemUnderPointer(e.OriginalSource), e);
            EntityDragOver?.Invoke(this, args);
            e.Effects = args.Effects;
            e.Handled = true;
        }

        private void OnListBoxDragLeave(object sender, DragEventArgs e)
        {
            EntityDragLeave?.Invoke(this, EventArgs.Empty);
        }

        private void OnListBoxDrop(object sender, DragEventArgs e)
        {
            var args = new EntityDroppedEventArgs(GetDraggedItems(e.Data), GetItemUnderPointer(e.OriginalSource), e);
            EntityDropped?.Invoke(this, args);
            e.Effects = args.Effects;
            e.Handled = true;
        }

        /// <summary>
        /// Stores dragged items under their base type, so a drop finds them whatever the kind of
        /// item.
        /// </summary>
        private static IDataObject ToDataObject(object data)
        {
            if (data is IDataObject dataObject)
            {
                return dataObject;
            }

            var result = new DataObject();
            if (data is BrowserItem item)
            {
                result.SetData(typeof(BrowserItem), item);
            }
            else if (data is List<BrowserItem> items)
            {
                result.SetData(typeof(List<BrowserItem>), items);
            }
            else
            {
                result.SetData(data.GetType(), data);
            }

            return result;
        }

        private static List<BrowserItem> GetDraggedItems(IDataObject data)
        {
            if (data == null)
            {
                return new List<BrowserItem>();
            }

            if (data.GetDataPresent(typeof(BrowserItem)))
            {
                return new List<BrowserItem> { (BrowserItem)data.GetData(typeof(BrowserItem)) };
            }

            if (data.GetDataPresent(typeof(List<BrowserItem>)))
            {
                return new List<BrowserItem>((List<BrowserItem>)data.GetData(typeof(List<BrowserItem>)));
            }

            if (data.GetDataPresent(typeof(IEnumerable<IEntityItem>)))
            {
                return ((IEnumerable<IEntityItem>)data.GetData(typeof(IEnumerable<IEntityItem>))).OfType<BrowserItem>().ToList();
            }

            if (data.GetDataPresent(typeof(IEntityItem)) && data.GetData(typeof(IEntityItem)) is BrowserItem entityItem)
            {
                return new List<BrowserItem> { entityItem };
            }

            return new List<BrowserItem>();
        }

        private static BrowserItem GetItemUnderPointer(object originalSource)
        {
            for (var element = originalSource as DependencyObject; element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (element is ListBoxItem listBoxItem)
                {
                    return listBoxItem.DataContext as BrowserItem;
                }

                if (!(element is Visual))
                {
                    break;
                }
            }

            return null;
        }

        #endregion

        #region Converters

        /// <summary>
        /// Indents an item by its depth in the tree.
        /// </summary>
        private sealed class DepthToMarginConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return new Thickness(value is int depth ? depth * 16 : 0, 0, 0, 0);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Shows the expander of items that have children.
        /// </summary>
        private sealed class CountToVisibilityConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is int count && count > 0 ? Visibility.Visible : Visibility.Hidden;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Shows a highlighted drop target in bold.
        /// </summary>
        private sealed class HighlightToFontWeightConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is bool highlighted && highlighted ? FontWeights.Bold : FontWeights.Normal;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        /// <summary>The entity type 039's and 054's pickers name as the browser's default; kept only (what the browser does
        /// with it is not in the checkout).</summary>
        public EntityType DefaultEntityType { get; set; }

        /// <summary>Rebuilds the items (054's restore wizard); the presenter builds them on the caller's thread either way.</summary>
        public void Refresh(bool async)
        {
            Refresh();
        }

        /// <summary>The loaded items (expanded children included) that show this entity (039's hardware pickers expand them).</summary>
        public IList<BrowserItem> GetItem(Guid entityGuid)
        {
            return AllBrowserItems(m_presenter.RootItems).Where(item => item.Guid == entityGuid).ToList();
        }

        /// <summary>Selects the items of these entities (the first only when one item at a time may be selected).</summary>
        public void SelectEntities(IEnumerable<Guid> entities)
        {
            var wanted = new HashSet<Guid>(entities);
            if (m_listBox.SelectionMode == SelectionMode.Single)
            {
                SelectEntity(wanted.FirstOrDefault());
                return;
            }
            m_listBox.SelectedItems.Clear();
            foreach (var item in m_listBox.Items.OfType<BrowserItem>().Where(item => wanted.Contains(item.Guid)))
                m_listBox.SelectedItems.Add(item);
        }
    }
}

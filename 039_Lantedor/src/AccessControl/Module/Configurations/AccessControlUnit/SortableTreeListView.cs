/*
 * Extends a tree list view with column-header click sorting, direction glyphs on headers, a filter
 * predicate and column width clamping. A click on a SortableGridViewColumn header that has a
 * SortPropertyName calls Sort. Unless UseDefaultSorting is set, Sort replaces the sort description
 * on the default collection view. It also swaps header templates looked up by key in the
 * application resources, reapplies FilterCriteria and raises ListSorted; the click path
 * additionally raises ListSortingChange. m_lastSortedOnColumn and m_lastDirection carry the
 * current sort between clicks and are replayed when ItemsSource changes. The column marked as
 * default sort column is applied on initialization and whenever AllowSorting changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using Lantedor.Windows.Controls;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
    /// <summary>
    /// Provides a TreeListView that supports sorting.
    /// </summary>
    internal class SortableTreeListView : Lantedor.Windows.Controls.TreeListView.TreeListView
    {
        /// <summary>
        /// Defaults to true; any change clears the current sort and reapplies the default sort
        /// column, and while false header clicks are ignored.
        /// </summary>
        public static readonly DependencyProperty AllowSortingProperty;
        /// <summary>
        /// Resource key of the template given to a column that loses the sort; the default empty
        /// string makes Sort clear that column's template to null instead.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderNotSortedTemplateProperty;
        /// <summary>
        /// Resource keys, looked up in s_resources, for the template shown on the sorted column in
        /// each direction; an empty key clears the template.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderSortedAscendingTemplateProperty;
        public static readonly DependencyProperty ColumnHeaderSortedDescendingTemplateProperty;
        /// <summary>
        /// Predicate assigned to the collection view's Filter each time Sort runs, through
        /// Filter().
        /// </summary>
        public static readonly DependencyProperty FilterCriteriaProperty;

        /// <summary>
        /// Application-level resources captured once; every style and template key used by this
        /// control is looked up here.
        /// </summary>
        static readonly ResourceDictionary s_resources;
        /// <summary>
        /// Direction of the current sort; ClearSorting resets it to Ascending.
        /// </summary>
        ListSortDirection m_lastDirection;
        /// <summary>
        /// Column that currently carries the sort glyph; null means no column is shown as sorted,
        /// which makes the next header click sort ascending.
        /// </summary>
        SortableGridViewColumn m_lastSortedOnColumn;

        public bool AllowSorting
        {
            get
            {
                return (bool)GetValue(AllowSortingProperty);
            }

            set
            {
                SetValue(AllowSortingProperty, value);
            }
        }

        public string ColumnHeaderNotSortedTemplate
        {
            get
            {
                return (string)GetValue(ColumnHeaderNotSortedTemplateProperty);
            }

            set
            {
                SetValue(ColumnHeaderNotSortedTemplateProperty, value);
            }
        }

        public string ColumnHeaderSortedAscendingTemplate
        {
            get
            {
                return (string)GetValue(ColumnHeaderSortedAscendingTemplateProperty);
            }

            set
            {
                SetValue(ColumnHeaderSortedAscendingTemplateProperty, value);
            }
        }

        public string ColumnHeaderSortedDescendingTemplate
        {
            get
            {
                return (string)GetValue(ColumnHeaderSortedDescendingTemplateProperty);
            }

            set
            {
                SetValue(ColumnHeaderSortedDescendingTemplateProperty, value);
            }
        }

        public SortableGridViewColumn CurrentSortingColumn
        {
            get { return m_lastSortedOnColumn; }
        }

        public ListSortDirection CurrentSortingDirection
        {
            get { return m_lastDirection; }
        }

        public Predicate<object> FilterCriteria
        {
            get { return (Predicate<object>)GetValue(FilterCriteriaProperty); }
            set { SetValue(FilterCriteriaProperty, value); }
        }

        /// <summary>
        /// When true, Sort skips SortData, so the view's order is left alone while header
        /// templates, sort state, filter and events are still updated.
        /// </summary>
        public bool UseDefaultSorting { get; set; }

        /// <summary>
        /// Raised at the end of every Sort, whether it came from a click, the default column or an
        /// ItemsSource change.
        /// </summary>
        public event EventHandler ListSorted;
        /// <summary>
        /// Raised only after a header click, carrying the property name and the chosen direction.
        /// </summary>
        public event EventHandler<SortingEventArgs> ListSortingChange;

        /// <summary>
        /// Any exception while reading the application resources, including one caused by
        /// Application.Current being null, is swallowed here.
        /// </summary>
        static SortableTreeListView()
        {
            AllowSortingProperty = DependencyProperty.Register("AllowSorting",
                typeof(bool), typeof(SortableTreeListView),
                new PropertyMetadata(true, OnPropertyAllowSortingChanged));

            ColumnHeaderNotSortedTemplateProperty = DependencyProperty.Register("ColumnHeaderNotSortedTemplate",
                typeof(string), typeof(SortableTreeListView),
                new PropertyMetadata(string.Empty));

            ColumnHeaderSortedAscendingTemplateProperty = DependencyProperty.Register("ColumnHeaderSortedAscendingTemplate",
                typeof(string), typeof(SortableTreeListView),
                new PropertyMetadata("HeaderTemplateArrowUp"));

            ColumnHeaderSortedDescendingTemplateProperty = DependencyProperty.Register("ColumnHeaderSortedDescendingTemplate",
                typeof(string), typeof(SortableTreeListView),
                new PropertyMetadata("HeaderTemplateArrowDown"));

            FilterCriteriaProperty = DependencyProperty.Register("FilterCriteria", typeof(Predicate<object>), typeof(SortableTreeListView),
                new PropertyMetadata(null));

            try
            {
                s_resources = Application.Current.Resources;
            }
            catch { }
        }

        /// <summary>
        /// The thumb handler is registered with handledEventsToo set to true, so width clamping
        /// still runs after the header's own resize logic has marked the drag event handled.
        /// </summary>
        public SortableTreeListView()
        {
            Style = s_resources["PianoGlassTreeListView"] as Style;

            UseDefaultSorting = false;

            AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnThumDragDeltaEvent), true);
        }

        /// <summary>
        /// Removes the routed handlers added in the constructor and in OnInitialized.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                RemoveHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnThumDragDeltaEvent));
                RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnGridViewColumnHeaderClickedHandler));
            }
        }

        private static void OnPropertyAllowSortingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SortableTreeListView sortableListView = d as SortableTreeListView;
            if (sortableListView != null)
            {
                sortableListView.OnAllowSortingChanged();
            }
        }

        /// <summary>
        /// By this point properties set in markup, such as Columns, have been applied, so the
        /// default sort column can be found and sorted before base initialization completes.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnGridViewColumnHeaderClickedHandler));
            SortByDefaultSortColumn();

            base.OnInitialized(e);
        }

        /// <summary>
        /// Replays the last sort so a new items source appears in the same order with the same
        /// glyph; does nothing when no column was sorted.
        /// </summary>
        protected void OnItemsSourceChanged()
        {
            if (m_lastSortedOnColumn != null)
            {
                this.Sort(m_lastSortedOnColumn.SortPropertyName, m_lastDirection);
            }
        }

        /// <summary>
        /// Ctrl plus the numeric keypad Add key (Ctrl alone, no other modifiers) sizes every column
        /// to its content. A column already in auto mode (NaN) is first pinned to its ActualWidth,
        /// so resetting it to NaN is a real change that makes the layout measure it again.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
            {
                return;
            }

            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Add)
            {
                foreach (GridViewColumn column in this.Columns)
                {
                    if (double.IsNaN(column.Width))
                    {
                        column.Width = column.ActualWidth;
                    }

                    column.Width = double.NaN;
                }
                e.Handled = true;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // ItemsSource changes are detected here so the current sort can be reapplied to the
            // new view.
            if (e.Property == ItemsControl.ItemsSourceProperty)
            {
                OnItemsSourceChanged();
            }
        }

        private void OnAllowSortingChanged()
        {
            ClearSorting();
            SortByDefaultSortColumn();
        }

        /// <summary>
        /// First click, or a click on another column (compared case-insensitively by
        /// SortPropertyName), sorts ascending; a repeat click on the same column toggles. Example:
        /// click Name gives Ascending, Name again gives Descending, then Date gives Ascending.
        /// </summary>
        private void OnGridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            if (!AllowSorting)
            {
                return;
            }

            // The handler receives every button click bubbling through the control, so only clicks
            // originating on a column header are considered, and padding headers are skipped.
            if (e.OriginalSource is GridViewColumnHeader headerClicked)
            {
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding && headerClicked.Column is SortableGridViewColumn column)
                {
                    if (column != null)
                    {
                        if (string.IsNullOrEmpty(column.SortPropertyName))
                        {
                            return;
                        }

                        ListSortDirection direction;
                        if (m_lastSortedOnColumn == null || string.IsNullOrEmpty(m_lastSortedOnColumn.SortPropertyName) ||
                            !string.Equals(column.SortPropertyName, m_lastSortedOnColumn.SortPropertyName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            direction = ListSortDirection.Ascending;
                        }
                        else
                        {
                            direction = m_lastDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                        }

                        string sortBy = column.SortPropertyName;
                        Sort(sortBy, direction);
                        OnListSortingChange(sortBy, direction);
                    }
                }
            }
        }

        private void OnListSorted()
        {
            if (ListSorted != null)
            {
                ListSorted(this, EventArgs.Empty);
            }
        }

        private void OnListSortingChange(string sortBy, ListSortDirection direction)
        {
            if (ListSortingChange != null)
            {
                ListSortingChange(this, new SortingEventArgs(sortBy, direction));
            }
        }

        /// <summary>
        /// Runs on each drag step of a header gripper. If the resulting ActualWidth falls outside
        /// MinWidth..MaxWidth, Width is snapped to the violated bound; for example, with MinWidth
        /// 40, dragging to 25 sets Width to 40. Only SortableGridViewColumn columns are clamped.
        /// </summary>
        private void OnThumDragDeltaEvent(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;

            if (thumb != null)
            {
                GridViewColumnHeader gridViewColHeader = thumb.TemplatedParent as GridViewColumnHeader;

                if (gridViewColHeader != null)
                {
                    //limit column width to min and max size
                    SortableGridViewColumn column = gridViewColHeader.Column as SortableGridViewColumn;
                    if (column != null)
                    {
                        if (column.ActualWidth < column.MinWidth)
                        {
                            column.Width = column.MinWidth;
                        }
                        if (column.ActualWidth > column.MaxWidth)
                        {
                            column.Width = column.MaxWidth;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the applied sort.
        /// </summary>
        public virtual void ClearSorting()
        {
            // Uses the default view of ItemsSource when set, otherwise of Items, the same choice
            // Filter and SortData make. Exceptions from clearing the sort descriptions are
            // swallowed. The sorted column's template is set to null regardless of
            // ColumnHeaderNotSortedTemplate.
            ICollectionView view = this.ItemsSource != null ? CollectionViewSource.GetDefaultView(this.ItemsSource) : CollectionViewSource.GetDefaultView(this.Items);

            if (view != null)
            {
                try
                {
                    view.SortDescriptions.Clear();
                }
                catch { }
            }

            if (m_lastSortedOnColumn != null)
            {
                m_lastSortedOnColumn.HeaderTemplate = null;
                m_lastSortedOnColumn = null;
                m_lastDirection = ListSortDirection.Ascending;
            }
        }

        public virtual void Filter()
        {
            // A null FilterCriteria leaves whatever filter the view already has in place instead
            // of removing it.
            ICollectionView view = this.ItemsSource != null ? CollectionViewSource.GetDefaultView(this.ItemsSource) : CollectionViewSource.GetDefaultView(this.Items);

            if ((FilterCriteria != null) && (view != null))
            {
                view.Filter = FilterCriteria;
            }
        }

        /// <summary>
        /// Sorts the specified column.
        /// </summary>
        public virtual void Sort(string sortBy, ListSortDirection direction)
        {
            // The previous column receives the not-sorted template only when the sort moves to a
            // different column; the new column then gets the direction template. If sortBy matches
            // no sortable column, the old column still loses its glyph and m_lastSortedOnColumn
            // becomes null.
            if (!UseDefaultSorting)
            {
                SortData(sortBy, direction);
            }
            m_lastDirection = direction;
            SortableGridViewColumn newSortedColumn = FindColumn(sortBy);
            if (m_lastSortedOnColumn != null && newSortedColumn != m_lastSortedOnColumn)
            {
                if (!string.IsNullOrEmpty(ColumnHeaderNotSortedTemplate))
                {
                    m_lastSortedOnColumn.HeaderTemplate = s_resources[ColumnHeaderNotSortedTemplate] as DataTemplate;
                }
                else
                {
                    m_lastSortedOnColumn.HeaderTemplate = null;
                }
            }
            AssignProperHeaderTemplate(newSortedColumn, direction);
            m_lastSortedOnColumn = newSortedColumn;

            Filter();

            OnListSorted();
        }

        /// <summary>
        /// When no column was sorted yet, this also records the column and direction as the current
        /// sort. After Sort has set that state the branch does nothing.
        /// </summary>
        protected void AssignProperHeaderTemplate(SortableGridViewColumn column, ListSortDirection direction)
        {
            if (column != null)
            {
                if (direction == ListSortDirection.Ascending)
                {
                    if (!string.IsNullOrEmpty(ColumnHeaderSortedAscendingTemplate))
                    {
                        column.HeaderTemplate = s_resources[ColumnHeaderSortedAscendingTemplate] as DataTemplate;
                    }
                    else
                    {
                        column.HeaderTemplate = null;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(ColumnHeaderSortedDescendingTemplate))
                    {
                        column.HeaderTemplate = s_resources[ColumnHeaderSortedDescendingTemplate] as DataTemplate;
                    }
                    else
                    {
                        column.HeaderTemplate = null;
                    }
                }
            }

            if (m_lastSortedOnColumn == null)
            {
                m_lastSortedOnColumn = column;
                m_lastDirection = direction;
            }
        }

        /// <summary>
        /// Keeps a single sort description: the previous one is removed first, so sorting is never
        /// multi-level. An ArgumentException thrown by the view is caught and written to the
        /// console instead of propagating to the click handler.
        /// </summary>
        protected virtual void SortData(string sortBy, ListSortDirection direction)
        {
            ICollectionView view = this.ItemsSource != null ? CollectionViewSource.GetDefaultView(this.ItemsSource) : CollectionViewSource.GetDefaultView(this.Items);

            if (view != null)
            {
                try
                {
                    view.SortDescriptions.Clear();
                    SortDescription sortDescription = new SortDescription(sortBy, direction);
                    view.SortDescriptions.Add(sortDescription);
                    view.Refresh();
                }
                catch (ArgumentException ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Matches SortPropertyName exactly and case-sensitively, unlike the case-insensitive
        /// comparison used to decide whether a click toggles; returns the first match or null.
        /// </summary>
        private SortableGridViewColumn FindColumn(string sortBy)
        {
            foreach (GridViewColumn column in this.Columns)
            {
                SortableGridViewColumn sortableColumn = column as SortableGridViewColumn;
                if (sortableColumn != null && sortableColumn.SortPropertyName == sortBy)
                {
                    return sortableColumn;
                }
            }

            return null;
        }

        /// <summary>
        /// Gives every sortable column the sortable header container style. If several columns are
        /// flagged IsDefaultSortColumn, the last one wins, with its DefaultSortDirection.
        /// </summary>
        private void SortByDefaultSortColumn()
        {
            if (AllowSorting)
            {
                SortableGridViewColumn defaultSortcolumn = null;
                foreach (GridViewColumn column in this.Columns)
                {
                    SortableGridViewColumn sortableColumn = column as SortableGridViewColumn;
                    if (sortableColumn != null)
                    {
                        sortableColumn.HeaderContainerStyle = s_resources["SortableListViewHeaderStyle"] as Style;
                        if (sortableColumn.IsDefaultSortColumn)
                        {
                            defaultSortcolumn = sortableColumn;
                            m_lastDirection = sortableColumn.DefaultSortDirection;
                        }
                    }
                }

                if (defaultSortcolumn != null)
                {
                    // Recording the column before Sort makes Sort treat it as unchanged, so it
                    // skips giving it the not-sorted template.
                    m_lastSortedOnColumn = defaultSortcolumn;
                    Sort(defaultSortcolumn.SortPropertyName, m_lastDirection);
                    AssignProperHeaderTemplate(defaultSortcolumn, m_lastDirection);
                }
            }
        }
    }
}

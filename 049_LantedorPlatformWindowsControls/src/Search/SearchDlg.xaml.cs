/*
 * Hosts a modal search dialog that gets its filters from a SearchPresenter. It turns the applied
 * filters into search criteria and passes them back to the presenter, whose SearchCompleted event
 * fills the result grid and the paging controls. The presenter holds the query state: page,
 * provider, fields and results. The dialog rebuilds its columns on ProviderChanged and copies
 * column drags back into the presenter's field list. Confirming with OK or a double click copies
 * the id column of each selected row into SelectedGuidItems, and Cancel empties it. Dispose sets
 * the presenter to null, so many methods first return early in that case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Dialogs;
using Lantedor.Platform.Windows.Controls.Search.Fields;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Search
{
    /// <summary>
    /// Search dialog
    /// </summary>
    public partial class SearchDlg : WorkspaceWindow
    {
        #region Attributes

        /// <summary>
        /// Static, so one value is shared by every SearchDlg instance rather than held per dialog.
        /// </summary>
        public static Window OwnerWindow { get; set; }
        
        /// <summary>
        /// Set once in Dispose so that a second call skips the unsubscribing and the disposal of
        /// the presenter.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Filled by CollectSelectedItems when the dialog is confirmed and cleared on Cancel;
        /// SelectedGuidItems returns this same list object.
        /// </summary>
        private readonly List<Guid> m_selectedGuidItems = new List<Guid>();

        /// <summary>
        /// Starts true, matching the Extended mode the constructor applies through the property
        /// setter.
        /// </summary>
        private bool m_allowsMultipleSelection = true;

        /// <summary>
        /// Gets or sets a value indicating whether this instance allows multiple selection.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance allows multiple selection; otherwise, <c>false</c>.
        /// </value>
        public bool AllowsMultipleSelection
        {
            get
            {
                return m_allowsMultipleSelection;
            }
            set
            {
                // The flag and the list's SelectionMode are kept in step here, because
                // CollectSelectedItems and the selection and double-click handlers read
                // SelectedItems or SelectedItem depending on this flag.
                m_allowsMultipleSelection = value;
                if (m_allowsMultipleSelection)
                {
                    m_lstSearchResults.SelectionMode = SelectionMode.Extended;
                }
                else
                {
                    m_lstSearchResults.SelectionMode = SelectionMode.Single;
                }
            }
        }

        /// <summary>
        /// Gets presenter used to configure the search.
        /// </summary>
        public SearchPresenter Presenter
        {
            get
            {
                return m_presenter;
            }
        }

        /// <summary>
        /// Created with the dialog and set to null by Dispose, which is why many methods test it
        /// before use.
        /// </summary>
        private SearchPresenter m_presenter = new SearchPresenter();
        
        /// <summary>
        /// Return the list of Selected GUID
        /// </summary>
        public List<Guid> SelectedGuidItems
        {
            get
            {
                return m_selectedGuidItems;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// BeforeQueryLaunched event
        /// </summary>
        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched
        {
            add
            {
                // Handlers are attached directly to the presenter, which is the object that raises
                // this event.
                Presenter.BeforeQueryLaunched += value;
            }
            remove
            {
                Presenter.BeforeQueryLaunched -= value;
            }
        }

        /// <summary>
        /// FilterResults event
        /// </summary>
        public event EventHandler<EntityQueryCompletedEventArgs> FilterResults
        {
            add
            {
                // Forwarded the same way as BeforeQueryLaunched, so the presenter raises it.
                Presenter.FilterResults += value;
            }
            remove
            {
                Presenter.FilterResults -= value;
            }
        }
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SearchDlg(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
			// A null workspace is rejected before any initialization runs.
			if(workspace == null)
			{
				throw new ArgumentNullException();
			}
            
			Initialize(workspace);

            // Must run before the AllowsMultipleSelection assignment below, because that setter
            // writes to m_lstSearchResults, which InitializeComponent creates from the XAML.
            InitializeComponent();

            // The presenter gets the same workspace and is initialized before its events are
            // subscribed.
            m_presenter.Initialize(workspace);
            m_presenter.SearchCompleted += OnSearchCompleted;
            m_presenter.ProviderChanged += OnProviderChanged;

            // Assigned even though the field already defaults to true, so that the setter actually
            // puts the results list into Extended selection mode.
            AllowsMultipleSelection = true;

            //Set direction based on language
            FlowDirection = TLanguage.CultureFlowDirection;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Cleanup runs only once and only for explicit disposal; base.Dispose is still called
            // in every case.
            if(disposing && !m_isDisposed)
            {
                m_isDisposed = true;

                // Detaches the column-move handler that CreateGridFields attached to the current
                // view.
                GridView view = m_lstSearchResults.View as GridView;
                if(view != null && view.Columns != null)
                {
                    view.Columns.CollectionChanged -= OnSearchResultsCollectionChanged;
                }

                if(m_filters.Filters != null)
                {
                    // These are the filter objects InsertFilters subscribed to, so each
                    // LaunchReport handler is removed before the list is dropped.
                    foreach(FilterBase filter in m_filters.Filters)
                    {
                        filter.LaunchReport -= OnFilterLaunchReport;
                    }
                    m_filters.Filters = null;
                }
                if(m_presenter != null)
                {
                    m_presenter.SearchCompleted -= OnSearchCompleted;
                    m_presenter.ProviderChanged -= OnProviderChanged;
                    m_presenter.Dispose();
                    // With the presenter null, the guards in the other methods make later calls do
                    // nothing.
                    m_presenter = null;
                }
            }
            
            base.Dispose(disposing);
        }

        #endregion

        #region User actions events

        /// <summary>
        /// Cancel button clicked
        /// </summary>
        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            // Leaves SelectedGuidItems empty after Cancel.
            m_selectedGuidItems.Clear();
            e.Handled = true;
            Close();
        }

        /// <summary>
        /// Next button clicked
        /// </summary>
        private void OnButtonNextPageClicked(object sender, RoutedEventArgs e)
        {
            if (m_presenter == null)
            {
                return;
            }

            // Paging is ignored while the presenter reports a search in progress, so the page
            // number is not changed under a running query.
            if(!m_presenter.IsSearchActivated)
            {
                // The paging panel stays disabled until OnSearchCompleted re-enables it, so
                // further paging clicks are ignored until the search finishes.
                m_panelPaging.IsEnabled = false;
                m_presenter.Page++;
                Search();
            }
        }

        /// <summary>
        /// Event called when the OK button is clicked
        /// </summary>
        private void OnButtonOkClicked(object sender, RoutedEventArgs e)
        {
            // The ids are copied out of the list view's current selection before the dialog
            // closes.
            CollectSelectedItems();
            DialogResult = true;
            e.Handled = true;
            Close();
        }

        /// <summary>
        /// Previous button clicked
        /// </summary>
        private void OnButtonPreviousPageClicked(object sender, RoutedEventArgs e)
        {
            if (m_presenter == null)
            {
                return;
            }

            if(!m_presenter.IsSearchActivated)
            {
                m_panelPaging.IsEnabled = false;
                // Same flow as the next-page handler with the page decremented; the button's
                // enabled state comes from CanExecutePreviousPage in UpdatePagingCommandsState.
                m_presenter.Page--;
                Search();
            }
        }

        /// <summary>
        /// Event called when the search button is clicked
        /// </summary>
        private void OnButtonSearchClicked(object sender, RoutedEventArgs e)
        {
            if (m_presenter == null)
            {
                return;
            }

            // A search started from the button always restarts at page 1, for example after
            // browsing to page 3.
            m_presenter.Page = 1;
            Search();
        }

        /// <summary>
        /// Event called when the select columns button is clicked
        /// </summary>
		private void OnButtonSelectColumnsClicked(object sender, RoutedEventArgs e)
		{
			using(var dlg = new SearchFieldSelectionDlg())
			{
                dlg.Initialize(Workspace);
				// The selection dialog edits a copy, so the presenter's fields change only when
				// the user confirms and Synchronize applies the result.
				dlg.Fields = new List<IField>(Presenter.Fields);
				if(dlg.ShowDialog() == true)
				{
					Presenter.Fields.Synchronize(dlg.Fields);
					// Applies the new visibility and order to the existing columns.
					OnCollectionFieldsChanged();
				}
			}
		}
        
        /// <summary>
        /// Event called when the collection is changed.
        /// </summary>
        private void OnCollectionFieldsChanged()
        {
            // Get the view
            GridView view = m_lstSearchResults.View as GridView;
            if (view == null)
                return;

            // Becomes true once any matched column sits at an index that no longer fits its
            // field's place in Presenter.Fields.
            bool needsRebuild = false;

            // IField to be shown
            foreach (IField f in Presenter.Fields)
            {
                var field = f;
                // Columns are matched to fields by header text equal to the field title; a column
                // whose header matches no title is left untouched.
                foreach (GridViewColumn col in view.Columns.Where(col => col.Header.ToString().Equals(field.Title)))
                {
                    var column = col as SortableGridViewColumn;
                    if (column != null)
                    {
                        column.IsVisible = f.IsVisible;

                        // Each column is expected one slot after its field: field index 0 at
                        // column index 1, field index 2 at column 3; any mismatch asks for a
                        // rebuild.
                        needsRebuild = needsRebuild || view.Columns.IndexOf(column) != Presenter.Fields.IndexOf(field) + 1;
                    }
                }
            }

            if (needsRebuild)
            {
                // Detaches from the old view's columns before CreateGridFields builds a new view
                // and subscribes to its columns.
                view.Columns.CollectionChanged -= OnSearchResultsCollectionChanged;
                CreateGridFields();
            }
        }

        /// <summary>
        /// Handles the LaunchReport event of a filter.
        /// </summary>
        private void OnFilterLaunchReport(object sender, EventArgs e)
        {
            // Routed through the search button handler so that a filter-triggered search also
            // restarts at page 1; it is skipped while the search button is disabled.
            if (m_btnSearch.IsEnabled)
                OnButtonSearchClicked(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// Event called when an item of the search results list is double clicked
        /// </summary>
        private void OnListViewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            bool selectItem = false;

            // Extended mode checks SelectedItems and Single mode checks SelectedItem, matching the
            // mode set by AllowsMultipleSelection.
            if (AllowsMultipleSelection)
            {
                // If there is one or more item selected, confirm!
                if(m_lstSearchResults.SelectedItems.Count > 0)
                {
                    selectItem = true;
                }
            }
            else if(m_lstSearchResults.SelectedItem != null)
            {
                selectItem = true;
            }

            // A double click with a selection acts like OK: the ids are collected and the dialog
            // closes with a true result; with no selection nothing happens.
            if(selectItem)
            {
                CollectSelectedItems();
                DialogResult = true;
                e.Handled = true;
                Close();
            }
        }

        /// <summary>
        /// List view selected items changed
        /// </summary>
        private void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Multiple items selected?
            if (AllowsMultipleSelection)
            {
                // The select button is enabled exactly when the selection property for the current
                // mode is not empty.
                if(m_lstSearchResults.SelectedItems.Count > 0)
                {
                    m_btnSelect.IsEnabled = true;
                }
                else
                {
                    m_btnSelect.IsEnabled = false;
                }
            }
            else
            {
                // Single item selected?
                if(m_lstSearchResults.SelectedItem != null)
                {
                    m_btnSelect.IsEnabled = true;
                }
                else
                {
                    m_btnSelect.IsEnabled = false;
                }
            }
            
            // The item status label includes the selected count, so it is refreshed on every
            // selection change.
            UpdatePagingCommandsState();
        }

        /// <summary>
        /// Event called when the search provider is changed
        /// </summary>
        private void OnProviderChanged(object sender, EventArgs e)
        {
            // A different provider can bring different columns, so the grid view is rebuilt from
            // scratch.
            CreateGridFields();
        }

        /// <summary>
        /// Handles the SearchCompleted event of the Presenter control.
        /// </summary>
        private void OnSearchCompleted(object sender, EventArgs e)
        {
            // Results are bound first, then the paging buttons and labels are updated from the
            // presenter's new page and item count.
            UpdateDataListView();
            UpdatePagingCommandsState();
            if(m_lstSearchResults.Items != null && m_lstSearchResults.Items.Count > 0)
            {
                // Scrolling to the first item shows each new result set from its top rather than
                // at the previous scroll position.
                object firstItem = m_lstSearchResults.Items.GetItemAt(0);
                if(firstItem != null)
                {
                m_lstSearchResults.ScrollIntoView(firstItem);
            }
            }
            // Re-enables the panel that the next and previous handlers disable before starting a
            // page search.
            m_panelPaging.IsEnabled = true;
        }

        /// <summary>
        /// Event called when the search dialog is loaded
        /// </summary>
        private void OnSearchDialogLoaded(object sender, RoutedEventArgs e)
        {
            //Get the filters from the receiver
            InsertFilters();

            // Filters are inserted first because FillSearchFields reads them from m_filters, so
            // this first search already uses the applied ones.
            Search();
        }

        /// <summary>
        /// Handles the CollectionChanged event of the search results columns.
        /// </summary>
        private void OnSearchResultsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only moves are mirrored: a column move from index 1 to 3 removes the field at index
            // 1 of Presenter.Fields and inserts it again at index 3.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
            {
                IField movedField = Presenter.Fields[e.OldStartingIndex];
                Presenter.Fields.Remove(movedField);
                Presenter.Fields.Insert(e.NewStartingIndex, movedField);
            }
        }

        #endregion 

        #region Public methods

        /// <summary>
        /// Add an application to the filters.
        /// </summary>
        /// <param name="applicationType">Application to add</param>
        public void AddApplicationToFilters(ApplicationType applicationType)
        {
            if (m_presenter == null)
            {
                return;
            }

            // Forwarded to the presenter; this and the other public configuration methods do
            // nothing once the dialog is disposed.
            m_presenter.AddApplicationToFilters(applicationType);
        }

        /// <summary>
        /// Add entity owner type
        /// </summary>
        /// <param name="externalSystemType">External System Type</param>
        public void AddEntityOwnerType(ExternalSystemType externalSystemType)
        {
            if (m_presenter == null)
            {
                return;
            }

            m_presenter.AddEntityOwnerType(externalSystemType);
        }

        /// <summary>
        /// Add type to filter
        /// </summary>
        /// <param name="entityType">Entity Type</param>
        /// <param name="isSelected">Is Selected in filter</param>
        public void AddEntityTypeToFilters(EntityType entityType, bool isSelected)
        {
            if (m_presenter == null)
            {
                return;
            }

            m_presenter.AddEntityTypeToFilters(entityType, isSelected);
        }

        /// <summary>
        /// Add types to filter
        /// </summary>
        /// <param name="lstTypes">List of type</param>
        /// <param name="isSelected">Is Selected in filter</param>
        public void AddEntityTypeToFilters(IList<EntityType> lstTypes, bool isSelected)
        {
            if (m_presenter == null)
            {
                return;
            }

            m_presenter.AddEntityTypeToFilters(lstTypes, isSelected);
        }

        /// <summary>
        /// Add types collection to filter
        /// </summary>
        /// <param name="entityTypeCollection">A collection of entity type</param>
        /// <param name="isSelected">Is Selected in filter</param>
        public void AddEntityTypeToFilters(IEntityTypeCollection entityTypeCollection, bool isSelected)
        {
            if (m_presenter == null)
            {
                return;
            }

            m_presenter.AddEntityTypeToFilters(entityTypeCollection, isSelected);
        }

        /// <summary>
        /// AddRoleType
        /// </summary>
        /// <param name="roleTypeGuid">Guid role type</param>
        public void AddRoleType(Guid roleTypeGuid)
        {
            if (m_presenter == null)
            {
                return;
            }

            m_presenter.AddRoleType(roleTypeGuid);
        }

        /// <summary>
        /// SetExcludedItems
        /// </summary>
        /// <param name="excludedEntities">List Excluded entity guid</param>
        public void SetExcludedItems(IList<Guid> excludedEntities)
        {
            if (m_presenter == null)
            {
                return;
            }
            m_presenter.SetExcludedItems(excludedEntities);
        }

        /// <summary>
        /// SetExcludedItems
        /// </summary>
        /// <param name="excludedEntity">Excluded entity guid</param>
        public void SetExcludedItems(Guid excludedEntity)
        {
            // Wraps the single id in a list and calls the list overload, which also makes the
            // disposal check.
            SetExcludedItems(new List<Guid> { excludedEntity });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Clears and refills the shared selection list; in Single mode the one SelectedItem is
        /// wrapped in a list so both modes go through GetSelectedItemsIds.
        /// </summary>
        private void CollectSelectedItems()
        {
            m_selectedGuidItems.Clear();
            // Each selected item is cast to DataRowView, so the results list is expected to be
            // bound to rows of a data view.
            m_selectedGuidItems.AddRange(GetSelectedItemsIds(AllowsMultipleSelection ? 
                m_lstSearchResults.SelectedItems.Cast<DataRowView>().ToList() : 
                new List<DataRowView> { (DataRowView)m_lstSearchResults.SelectedItem }));
        }

        private List<Guid> GetSelectedItemsIds(List<DataRowView> items)
        {
            List<Guid> guids = new List<Guid>();
            try
            {
                // The id column name comes from the current provider, so ids are read from
                // whichever column that provider names.
                string guidParamName = m_presenter.Provider.IdColumnName;

                foreach (DataRowView item in items)
                {
                    // Rows whose table lacks the id column are skipped.
                    if (item.Row.Table.Columns.Contains(guidParamName))
                    {
                        // The cell is unboxed directly to Guid; any exception in this block is
                        // caught and discarded, so the method returns the ids gathered up to that
                        // point.
                        Guid extractedGuid = (Guid)item[guidParamName];
                        guids.Add(extractedGuid);
                    }
                }
            }
            catch (Exception) { }

            return guids;
        }

        /// <summary>
        /// Create the grid fields
        /// </summary>
        private void CreateGridFields()
        {
            if (m_presenter == null)
            {
                return;
            }

            // The factory chooses a view for the provider, passed as a SearchProviderBase, and
            // BuildView gets the dialog's Proxy before the view is attached to the list.
            var view = Views.SearchViewFactory.GetView(m_presenter.Provider as Search.Providers.SearchProviderBase);
            view.BuildView(this.Proxy);
            m_lstSearchResults.View = view;

            // Attached only after BuildView, so building the columns never reaches the handler;
            // later moves, such as dragging a header, are copied into Presenter.Fields.
            view.Columns.CollectionChanged += OnSearchResultsCollectionChanged;
		}

        /// <summary>
        /// GetCriteriaSearchList
        /// </summary>
        /// <returns> List of ISearchCriteria</returns>
        private List<ISearchCriteria> FillSearchFields()
        {
            var fields = new List<ISearchCriteria>();

            foreach (FilterBase filter in m_filters.Filters)
            {
                // Only filters flagged as applied become criteria; with none applied, an empty
                // list goes to the presenter.
                if (filter.IsApplied)
                {
                    var field = new CriteriaField(filter) { };
                    fields.Add(field);
                }
            }

            return fields;
        }

        /// <summary>
        /// Insert the filter class in the control
        /// </summary>
        private void InsertFilters()
        {
            if (m_presenter == null)
            {
                return;
            }

            List<FilterBase> filters = m_presenter.Filters;

            foreach (FilterBase filter in filters)
            {
                // Each filter's LaunchReport can start a search; Dispose removes these handlers
                // again.
                filter.LaunchReport += OnFilterLaunchReport;

                var entityFilter = filter as EntityFilter;
                if (entityFilter != null)
                {
                    // Advanced search is switched off on every entity filter shown in this dialog.
                    entityFilter.IsAdvancedSearchAvailable = false;
                }
            }

            // The control gets the presenter's own list, which FillSearchFields later reads back
            // through m_filters.
            m_filters.Filters = filters;
        }

        /// <summary>
        /// Search function
        /// </summary>
        private void Search()
        {
            if (m_presenter == null)
            {
                return;
            }

            // Disable search button until query is completed. It will be re-enabled when complete.
            m_btnSearch.IsEnabled = false;
            // Criteria are rebuilt from the filters on every search, so the current filter
            // settings are included.
            List<ISearchCriteria> fields = FillSearchFields();
            m_presenter.Search(fields);

            // Re-enabled as soon as the presenter's Search call returns; result display is handled
            // by OnSearchCompleted.
            m_btnSearch.IsEnabled = true;

            //Set direction based on language
            FlowDirection = TLanguage.CultureFlowDirection;
        }

        /// <summary>
        /// Update the result list view
        /// </summary>
        private void UpdateDataListView()
        {
            if (m_presenter == null)
            {
                return;
            }

            // Feed the new items to the list.
            m_lstSearchResults.ItemsSource = m_presenter.ResultItems;
            // After the collection is bound as ItemsSource, Refresh is called on it.
            m_presenter.ResultItems.Refresh();

            GridView view = m_lstSearchResults.View as GridView;

            if (view != null)
            {
                foreach (IField field in m_presenter.Fields)
                {
                    // Columns are found by header text equal to the field title; if several
                    // columns share a title, only the first is configured.
                    GridViewColumn column = (from x in view.Columns where x.Header.ToString() == field.Title select x).FirstOrDefault();

                    SortableGridViewColumn sortColumn = column as SortableGridViewColumn;

                    if (sortColumn != null)
                    {
                        // Sorting uses the field's Name as the property, while the header is
                        // matched on its Title.
                        sortColumn.SortPropertyName = field.Name;
                        if (field.Type == typeof (string))
                        {
                            // Natural sorting is turned on only for string fields, for example so
                            // that an item named 2 comes before one named 10; other types keep the
                            // column's existing setting.
                            sortColumn.UseNaturalSorting = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update the page paging Commands state
        /// </summary>
        private void UpdatePagingCommandsState()
        {
            if (m_presenter == null)
            {
                return;
            }

            m_btnNextPage.IsEnabled = m_presenter.CanExecuteNextPage;
            m_btnPreviousPage.IsEnabled = m_presenter.CanExecutePreviousPage;

            // The paging panel is hidden entirely when neither a previous nor a next page is
            // available.
            m_panelPaging.Visibility = m_presenter.CanExecutePreviousPage || m_presenter.CanExecuteNextPage
                ? Visibility.Visible
                : Visibility.Collapsed;

            // The page label joins a localized caption and the current page number with a space.
            m_lblPage.Content = TLanguage.GetString(249) + " " + m_presenter.Page;

            string itemStatus;
            // With a selection, the status text also gets the selected count as its second format
            // argument; otherwise only the item count is formatted.
            if (m_lstSearchResults.SelectedItems.Count > 0)
            {
                itemStatus = string.Format(TLanguage.GetString(5223), m_presenter.ItemsCount, m_lstSearchResults.SelectedItems.Count);
            }
            else
            {
                itemStatus = string.Format(TLanguage.GetString(4938), m_presenter.ItemsCount);
            }

            m_lblItems.Content = itemStatus;
        }

        #endregion 
    }
}

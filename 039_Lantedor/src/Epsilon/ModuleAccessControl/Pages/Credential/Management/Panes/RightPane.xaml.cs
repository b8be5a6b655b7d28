/*
 * Shows an entity page's search results either as a details report list or as tiles, and keeps the
 * presenter and the saved field layout in step with them. Initialize must run once with a non-null
 * workspace, presenter and field layout. It prepares converters and access-status trigger
 * bindings, subscribes to presenter refreshes and to view events, then loads the saved layout into
 * the report list while layout-change handling is suppressed. Selection changes in either view
 * rewrite Presenter.SelectedEntities with the key Guids of the selected rows. Column reordering,
 * column selection or sorting writes the layout back and refreshes the tiles. Dispose removes
 * these subscriptions and releases the details view.
 */
using Lantedor.AccessControl.Interfaces;
using Lantedor.AccessControl.Interfaces.Contents;
using Lantedor.Epsilon.Common.BusinessObjects.Common.Enumerations;
using Lantedor.Epsilon.Common.Interfaces.Contents;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Controls;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes.Commands;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes.Converters;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes.Properties;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.Columns;
using Lantedor.Synergis.Reporting.Commands;
using Lantedor.Synergis.Reporting.Containers;
using Lantedor.Synergis.Reporting.Converters;
using Lantedor.Synergis.Reporting.Controls;
using Lantedor.Synergis.Reporting.Sections;
using Lantedor.Synergis.Windows.Data.Layouts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management.Panes
{
    /// <summary>
    /// Interaction logic for RightPane.xaml
    /// </summary>
    public partial class RightPane : UserControl, IDisposable
    {
        /// <summary>
        /// Defaults to 2.0. No callback or coercion is registered here, so this code does not
        /// enforce the range of 1 to 2.
        /// </summary>
        public static readonly DependencyProperty CardSizeProperty =
            DependencyProperty.Register(nameof(CardSize), typeof(double), typeof(RightPane), new UIPropertyMetadata(2.0));

        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register(nameof(Presenter), typeof(EntityPagePresenter), typeof(RightPane));

        /// <summary>
        /// Defaults to Details. Each change goes through the static callback to OnViewTypeChanged,
        /// which refreshes the tiles and updates command availability.
        /// </summary>
        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register(nameof(ViewType), typeof(ViewType), typeof(RightPane),
                new PropertyMetadata(ViewType.Details, OnPropertyViewTypeChanged));

        /// <summary>
        /// Gets or sets the size ratio of the cards (it's between 1 and 2).
        /// </summary>
        public double CardSize
        {
            get { return (double)GetValue(CardSizeProperty); }
            set { SetValue(CardSizeProperty, value); }
        }

        /// <summary>
        /// Gets the current page presenter for the <see cref="CardholderPage" />
        /// </summary>
        /// <value>The page's presenter.</value>
        public EntityPagePresenter Presenter
        {
            get { return (EntityPagePresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Gets the type of the view (tiles or list).
        /// </summary>
        public ViewType ViewType
        {
            get { return (ViewType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }
        /// <summary>
        /// True only while InitializeFields runs, so layout events raised by loading the saved
        /// fields are not written back into m_page.
        /// </summary>
        private bool m_isInitializingFields;
        /// <summary>
        /// The field layout that the report columns are loaded from and saved to; it is null before
        /// Initialize and after Dispose.
        /// </summary>
        private FieldLayout m_page;

        /// <summary>
        /// Initializes a new instance of the <see cref="RightPane"/> class.
        /// </summary>
        public RightPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the event subscriptions and the views of the pane.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes every command binding on this control, including any declared in markup.
                CommandBindings.Clear();

                if (m_detailsView != null)
                {
                    m_detailsView.SelectionChanged -= OnCardholdersSelectionChanged;
                    m_detailsView.ReportItemDoubleClick -= OnReportItemDoubleClick;
                    m_detailsView.ReportContextMenuOpening -= OnReportContextMenuOpening;

                    var view = m_detailsView.ReportListView as ReportingListView;
                    if (view != null)
                    {
                        view.ColumnsOrderChanged -= OnCardholdersColumnsOrderChanged;
                        view.ColumnsSelectionChanged -= OnCardholdersColumnsSelectionChanged;
                        view.ListSorted -= OnCardholdersListSorted;
                    }

                    m_detailsView.Dispose();
                    // Nulled so that a second Dispose call skips this block.
                    m_detailsView = null;
                }

                // The tile view is only unsubscribed here, not disposed.
                if (m_cardView != null)
                {
                    m_cardView.SelectionChanged -= OnCardholdersSelectionChanged;
                }

                // Unsubscribes before Presenter is cleared below, because the handler has to be
                // removed from the same presenter instance it was added to.
                if (Presenter != null)
                {
                    Presenter.DataViewRefreshed -= OnPresenterDataViewRefreshed;
                }

                m_page = null;
                Presenter = null;
            }
        }

        /// <summary>
        /// Property <see cref="RightPane.ViewType"/> changed static callback.
        /// </summary>
        /// <param name="d">Dependency object.</param>
        /// <param name="e">Property changed event args.</param>
        private static void OnPropertyViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = d as RightPane;
            if (pane != null)
            {
                pane.OnViewTypeChanged();
            }
        }

        /// <summary>
        /// On click button More result to get the full list.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnButtonShowMoreResultClick(object sender, RoutedEventArgs e)
        {
            if (Presenter != null)
            {
                // Raises the current result cap to the maximum before running the search again.
                Presenter.CurrentMaximumResultCount = Presenter.MaximumResultCount;
                Presenter.Search(false);
            }
        }

        /// <summary>
        /// Select column command executed
        /// </summary>
        public void OnCommandSelectColumnsCanExecute(Lantedor.Workspace.Commands.EvaluateCommandEventArgs args)
        {
            // Column selection is always reported as available.
            args.CanExecute = true;
            args.Handled = true;
        }

        /// <summary>
        /// Select column command execution
        /// </summary>
        public void OnCommandSelectColumnsExecuted(Lantedor.Workspace.Commands.ExecuteCommandEventArgs args)
        {
            // Needs m_detailsView, which Dispose sets to null.
            m_detailsView.SelectColumns();
            args.Handled = true;
        }

        /// <summary>
        /// This handler and the two below all funnel column order, column selection and sort
        /// changes into OnFieldLayoutChanged.
        /// </summary>
        private void OnCardholdersColumnsOrderChanged(object sender, EventArgs e)
        {
            OnFieldLayoutChanged();
        }

        private void OnCardholdersColumnsSelectionChanged(object sender, EventArgs e)
        {
            OnFieldLayoutChanged();
        }

        private void OnCardholdersListSorted(object sender, EventArgs e)
        {
            OnFieldLayoutChanged();
        }

        private void OnCardholdersSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list is cleared and then refilled, so it mirrors the view exactly. Selecting
            // three rows leaves three Guids; clearing the selection leaves it empty.
            Presenter.SelectedEntities.Clear();

            foreach (var key in GetSelectedEntities())
            {
                Presenter.SelectedEntities.Add(key);
            }
        }
        private void OnFieldLayoutChanged()
        {
            //During initialization of the fields, skip processing the column changed.
            if (Workspace.ActiveMonitor.IsLoadingPages || m_isInitializingFields)
            {
                return;
            }
            // Saves the list's current fields together with the sort descriptions of the default
            // collection view over its items. This is skipped when there is no layout or the list
            // is not bound yet.
            if (m_page != null && m_detailsView.ReportListView.ItemsSource != null)
            {
                var sortDescriptions = CollectionViewSource.GetDefaultView(m_detailsView.ReportListView.ItemsSource).SortDescriptions;
                m_page.UpdateFields(m_detailsView.ReportListView.AvailableFields, sortDescriptions);
            }

            // Runs whether or not the layout was saved; RefreshCardView does nothing outside
            // Tiles.
            RefreshCardView();
        }

        private void OnItemMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (Presenter.CanModifyEntity)
            {
                // Passes Guid.Empty instead of a specific entity, and only when modification is
                // allowed.
                Presenter.OnModifyEntity(Guid.Empty);
            }
        }

        /// <summary>
        /// Callback on presenter data view refreshed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnPresenterDataViewRefreshed(object sender, EventArgs e)
        {
            RefreshCardView();
        }

        /// <summary>
        /// Refreshes the current list.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void OnRefresh(object sender, ExecutedRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                Presenter.Search();
            }
        }

        private void OnReportItemDoubleClick(IContent content)
        {
            // Stays Guid.Empty when the content is null or is not ICardholderContent, and that
            // value is still passed to OnModifyEntity.
            Guid entityGuid = Guid.Empty;
            if (content != null)
            {
                var cardholderContent = content as ICardholderContent;
                if (cardholderContent != null)
                {
                    entityGuid = cardholderContent.EntityGuid;
                }
            }

            //Only for modifying entities
            if ((Presenter != null) && Presenter.CanModifyEntity)
            {
                Presenter.OnModifyEntity(entityGuid);
            }

            if (ViewType == ViewType.Details)
            {
                //Unselect rows (result "double click item select 2 lines") when we modify the entities
                m_detailsView.SelectedItems.Clear();
            }
        }

        /// <summary>
        /// Report item context menu opening.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnReportContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The menu is made visible only when every part exists and the presenter reports that
            // it added items; otherwise its visibility is left as it was.
            if ((Presenter != null) && (m_detailsView != null) && (m_detailsView.ReportListView != null) && (m_detailsView.ReportListView.ContextMenu != null)
                && (Presenter.AddMenuItemsToExistingContextMenu(m_detailsView.ReportListView.ContextMenu)))
            {
                m_detailsView.ReportListView.ContextMenu.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Report item context menu opening.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnTilesContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if ((Presenter != null) && (m_cardView != null))
            {
                // A new menu is created on each opening, so items from an earlier opening never
                // accumulate.
                m_cardView.ContextMenu = new ContextMenu();
                if (Presenter.AddMenuItemsToExistingContextMenu(m_cardView.ContextMenu))
                {
                    m_cardView.ContextMenu.Visibility = Visibility.Visible;
                }
            }
        }

        private void OnViewTypeChanged()
        {
            RefreshCardView();
            if (Presenter != null)
            {
                Presenter.UpdateCommandAvailability();
            }
        }

        /// <summary>
        /// Retrieves the selected cardholder Guids.
        /// </summary>
        public List<Guid> GetSelectedEntities()
        {
            var entityGuidList = new List<Guid>();
            // Starts as an empty list, so any ViewType other than Details or Tiles returns an
            // empty result instead of failing.
            IList selectedItems = new List<DataRowView>();

            //Select data from the current view
            if (ViewType == ViewType.Details)
            {
                selectedItems = m_detailsView.SelectedItems;
            }
            else if (ViewType == ViewType.Tiles)
            {
                selectedItems = m_cardView.SelectedItems;
            }
            foreach (DataRowView selectedItem in selectedItems)
            {
                // Each selected item must be a DataRowView whose key column holds a Guid, or the
                // cast throws. Guids come out in the view's selection order.
                entityGuidList.Add((Guid)selectedItem[Presenter.KeyField]);
            }
            return entityGuidList;
        }

        /// <summary>
        /// Initialize the control
        /// </summary>
        public void Initialize(IWorkspace workspace, EntityPagePresenter presenter, FieldLayout page)
        {
            // These checks throw before any state is changed, so a failed call leaves the pane
            // uninitialized.
            Guard.ArgumentNotNull(workspace, nameof(workspace));
            Guard.ArgumentNotNull(presenter, nameof(presenter));
            Guard.ArgumentNotNull(page, nameof(page));

            Workspace = workspace;
            Presenter = presenter;
            m_page = page;
            
            InitializeConvertersAndStyles();
            Presenter.DataViewRefreshed += OnPresenterDataViewRefreshed;

            m_detailsView.Initialize(workspace, Presenter.Report);
            // The brackets make SelectedValue read the key column through the DataRowView indexer;
            // a key field named Id gives the path "[Id]".
            m_detailsView.ReportListView.SelectedValuePath = $"[{Presenter.KeyField}]";
            m_detailsView.SelectionChanged += OnCardholdersSelectionChanged;
            // Drag and drop is turned off for the details list.
            m_detailsView.EnableDragDrop = false;
            m_cardView.SelectionChanged += OnCardholdersSelectionChanged;

            // Binds list sorted event passing the fields that we want to update.
            var view = m_detailsView.ReportListView as ReportingListView;
            if (view != null)
            {
                view.ColumnsOrderChanged += OnCardholdersColumnsOrderChanged;
                view.ColumnsSelectionChanged += OnCardholdersColumnsSelectionChanged;
                view.ListSorted += OnCardholdersListSorted;

                // Layout events and field loading only happen when the report list is a
                // ReportingListView; otherwise the saved layout is never applied or updated.
                InitializeFields(view);
            }
        }

        /// <summary>
        /// Initialize the converters
        /// </summary>
        private void InitializeConvertersAndStyles()
        {
            // Skipped if the resource is missing or is of another type.
            var converter = Resources["CardholderRowToImageConverter"] as CardholderRowToImageConverter;
            if (converter != null)
            {
                converter.Initialize(Workspace);
            }

            var style = Resources["FireContainerStyle"] as Style;
            if (style != null)
            {
                var intToAccessStatusConverter = new IntToAccessStatusConverter();
                // A single binding, shared by every matched trigger, reads the presenter's
                // access-status column and converts its integer value to AccessStatus so it can
                // match the trigger values.
                var sourceBinding = new Binding(Presenter.AccessStatusField) {Converter = intToAccessStatusConverter};

                // Only data triggers whose Value is an AccessStatus, and only multi-trigger
                // conditions with AccessStatus values, are rebound; everything else in the style
                // is left as it is.
                foreach (var trigger in style.Triggers)
                {
                    var dataTrigger = trigger as DataTrigger;
                    var multiDataTrigger = trigger as MultiDataTrigger;
                    if (dataTrigger != null && dataTrigger.Value is AccessStatus)
                    {
                        dataTrigger.Binding = sourceBinding;
                    }
                    else if (multiDataTrigger != null && multiDataTrigger.Conditions != null)
                    {
                        foreach (Condition condition in multiDataTrigger.Conditions)
                        {
                            if (condition.Value is AccessStatus)
                            {
                                condition.Binding = sourceBinding;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changer field layout manually
        /// </summary>
        private void InitializeFields(ReportingListView reportingView)
        {
            try
            {
                // Set inside try, so the finally block clears it even if loading the fields
                // throws.
                m_isInitializingFields = true;
                if (m_page != null)
                {
                    // Applies the saved layout against the report's full field list.
                    reportingView.InitializeFields(m_page, m_detailsView.Report.Fields);
                }
            }
            finally
            {
                m_isInitializingFields = false;
            }
        }

        /// <summary>
        /// Refresh the card view
        /// </summary>
        private void RefreshCardView()
        {
            // Only the tile view is rebound; in Details this does nothing.
            if (ViewType == ViewType.Tiles)
            {
                // Rebind ItemsSource to update the view on a list change and to update itemtemplate on a height change.
                BindingExpression expression = m_cardView.GetBindingExpression(ItemsControl.ItemsSourceProperty);
                if (expression != null)
                {
                    expression.UpdateTarget();
                }
            }
        }
    }
}

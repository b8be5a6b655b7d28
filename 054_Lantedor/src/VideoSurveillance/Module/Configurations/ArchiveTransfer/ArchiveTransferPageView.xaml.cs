/*
 * Code-behind for a WPF page that lists archive transfer groups and forwards the user's actions to
 * an ArchiveTransferPagePresenter. Initialize must run before any command is used: it stores the
 * workspace and presenter, subscribes to the presenter's update event, hands the workspace to the
 * value converters, and groups the list by the temporary-transfer flag. The routed command
 * handlers work out whether each command is enabled from the list's current selection, then pass
 * the chosen items to the presenter. Sorting always puts the temporary-transfer flag first. When
 * the list is sorted by transfer status, refreshes after presenter updates are batched through a
 * two-second timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters;
using Lantedor.VideoSurveillance.Module.Resources;
using Lantedor.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Data;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    public partial class ArchiveTransferPageView : UserControl
    {
        /// <summary>
        /// The key is private and the setter goes through it, so only this class can assign
        /// Presenter, while bindings can still read it through the public dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey PresenterPropertyKey = DependencyProperty.RegisterReadOnly(nameof(Presenter), typeof(ArchiveTransferPagePresenter), typeof(ArchiveTransferPageView), null);
        /// <summary>
        /// Holds the column and direction the user last chose. Until the first sort, PropertyName
        /// is null, so presenter updates refresh the view at once instead of going through the
        /// timer.
        /// </summary>
        private SortDescription m_currentSorting;
        /// <summary>
        /// Debounces view refreshes while the list is sorted by transfer status, so a burst of
        /// status updates triggers one re-sort instead of many.
        /// </summary>
        private readonly DispatcherTimer m_sortTimer;

        public ArchiveTransferPagePresenter Presenter
        {
            get { return (ArchiveTransferPagePresenter)GetValue(PresenterPropertyKey.DependencyProperty); }
            private set { SetValue(PresenterPropertyKey, value); }
        }

        private IWorkspace Workspace { get; set; }

        #region Construction

        public ArchiveTransferPageView()
        {
            InitializeComponent();
            // A ContextMenu sits outside the page's visual tree, so it is given the page's name
            // scope; element names declared in the page can then be found from inside the menu.
            NameScope.SetNameScope(m_menuCreate, NameScope.GetNameScope(this));
            // This DispatcherTimer constructor starts the timer at once. The first tick stops it,
            // so after two seconds it stays idle until OnTransferGroupItemsUpdated starts it
            // again.
            m_sortTimer = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal, OnSortTimerTicked, Dispatcher);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Removing the handler when disposing drops the presenter event's reference to this view.
        /// Presenter may still be null if Initialize never ran, and UnsubsribePresenter checks for
        /// that.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubsribePresenter();
            }
        }

        #endregion

        #region Command

        private void OnButtonRestoreArchivesClicked(object sender, RoutedEventArgs e)
        {
            Presenter.RestoreArchives();
            e.Handled = true;
        }

        private void OnButtonManualBackupArchivesClicked(object sender, RoutedEventArgs e)
        {
            Presenter.ManualTransfer();
            e.Handled = true;
        }

        /// <summary>
        /// Marking the event handled stops the button's own context menu from opening on
        /// right-click. The create menu is opened only by the Add command.
        /// </summary>
        private void OnButtonStartContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }

        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Shows which create options apply, then opens the menu. Duplication is offered when there
        /// is more than one valid archiver, or exactly one together with any valid
        /// video-surveillance system or, failing that, a routing bridge. For example, one archiver,
        /// no surveillance system and two bridges makes it visible. With no archivers it stays
        /// collapsed.
        /// </summary>
        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var query = new ExternalSystemPageQuery();
            query.ExternalSystemTypes.Add(ExternalSystemType.Archiver);
            query.ValidFlag = ValidFlags.Valid;
            var queryResult = Workspace.Proxy.EntityManager.ExecuteEntityQuery(query);
            // Both items are reset to collapsed each time the menu opens, so nothing carries over
            // from an earlier opening. No branch below shows the consolidation item again.
            m_menuConsolidateArchives.Visibility = Visibility.Collapsed;
            m_menuDuplicateArchives.Visibility = Visibility.Collapsed;
            if (queryResult.ResultCount > 1)
            {
                m_menuDuplicateArchives.Visibility = Visibility.Visible;
            }
            else if (queryResult.ResultCount == 1)
            {
                var queryVms = new ExternalSystemPageQuery();
                queryVms.ExternalSystemTypes.Add(ExternalSystemType.LantedorVideoSurveillance);
                queryVms.ValidFlag = ValidFlags.Valid;
                var queryResultVms = Workspace.Proxy.EntityManager.ExecuteEntityQuery(queryVms);
                if (queryResultVms.ResultCount > 0)
                {
                    m_menuDuplicateArchives.Visibility = Visibility.Visible;
                }
                else
                {
                    var querySharedRoutingBridge = new ExternalSystemPageQuery();
                    querySharedRoutingBridge.ExternalSystemTypes.Add(ExternalSystemType.VideoSurveillanceRoutingBridge);
                    querySharedRoutingBridge.ValidFlag = ValidFlags.Valid;
                    var queryResultSharedRoutingBridge = Workspace.Proxy.EntityManager.ExecuteEntityQuery(querySharedRoutingBridge);
                    m_menuDuplicateArchives.Visibility = queryResultSharedRoutingBridge.ResultCount > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            // The edge-retrieval item is shown only when the system configuration entity exists
            // and its license enables edge recording. Otherwise it stays collapsed.
            var isEdgeRecordingEnabled = false;
            if ((Workspace != null) && (Workspace.Proxy != null))
            {
                var systemConfiguration = Workspace.Proxy.EntityManager.GetEntity<IBOSystemConfiguration>((Guid)Lantedor.Synergis.Common.Guids.SystemConfiguration);
                if (systemConfiguration != null)
                {
                    isEdgeRecordingEnabled = systemConfiguration.License.EdgeRecording;
                }
            }
            m_menuRetrieveFromEdge.Visibility = isEdgeRecordingEnabled ? Visibility.Visible : Visibility.Collapsed;

            // Opened from a button, the menu appears above that button. From any other source, it
            // appears at the mouse pointer.
            if (e.OriginalSource is Button)
            {
                m_menuCreate.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                m_menuCreate.PlacementTarget = e.OriginalSource as Button;
            }
            else
            {
                m_menuCreate.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                m_menuCreate.PlacementTarget = e.OriginalSource as FrameworkElement;
            }
            m_menuCreate.IsOpen = true;
            e.Handled = true;
        }

        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when at least one selected item can be deleted, even if other items in the
            // selection cannot. The null check covers queries that arrive before the list exists.
            if (m_lvTransferGroupItems != null && m_lvTransferGroupItems.SelectedItems.Count > 0 && m_lvTransferGroupItems.SelectedItems.Cast<TransferGroupItem>().Any(transferGroupItem => Presenter.CanDeleteTransferGroup(transferGroupItem)))
            {
                e.CanExecute = true;
            }

            e.Handled = true;
        }

        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a Yes answer deletes anything. No, Cancel or closing the box leaves the list
            // unchanged.
            if (EmoMessageBox.Show(TLanguage.GetString(Lantedor.VideoSurveillance.Module.Resources.Strings.ValidationArchiverTransferContentDelete), string.Empty, TLanguage.GetString(Lantedor.VideoSurveillance.Module.Resources.Strings.ConfirmDelete),
                TLanguage.GetString(Lantedor.Sentinel.Resources.Strings.Cancel), EmoMessageBoxImage.Question, EmoMessageBoxInput.YesNoCancel).Input
                == EmoMessageBoxInput.Yes)
            {
                // The selection is filtered again so items that cannot be deleted are skipped.
                // ToList takes a snapshot before the presenter changes the underlying collection.
                var toDelete = m_lvTransferGroupItems.SelectedItems.Cast<TransferGroupItem>().Where(item => Presenter.CanDeleteTransferGroup(item)).ToList();
                Presenter.RemoveTransferGroupItems(toDelete);
            }

            e.Handled = true;
        }

        private void OnCommandEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Relies on the presenter's SelectedTransferGroupItem, which the selection-changed
            // handler keeps set only while exactly one item is selected.
            e.CanExecute = m_lvTransferGroupItems.SelectedItems.Count == 1 && Presenter.CanEditTransferGroup(Presenter.SelectedTransferGroupItem);
            e.Handled = true;
        }

        private void OnCommandEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Presenter.EditTransferGroup((TransferGroupItem)m_lvTransferGroupItems.SelectedItem);
            e.Handled = true;
        }

        private void OnCommandShowDetailsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Details are available for a single selected item that either has at least one source
            // or is a temporary transfer. Unlike the other handlers, this one does not mark the
            // event handled.
            if (m_lvTransferGroupItems != null && m_lvTransferGroupItems.SelectedItems.Count == 1 && Presenter.SelectedTransferGroupItem != null)
            {
                if (Presenter.SelectedTransferGroupItem.Sources.Count > 0 || Presenter.SelectedTransferGroupItem.IsTemporaryTransfer)
                {
                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }

        private void OnCommandShowDetailsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Presenter.SelectedTransferGroupItem != null)
            {
                Presenter.ShowDetails(Presenter.SelectedTransferGroupItem);
            }
        }

        /// <summary>
        /// Enabled when any selected item can start and is not in the Error state. Execution does
        /// not check the Error state, so a selection mixing a startable error item with a startable
        /// healthy one passes both items to the presenter.
        /// </summary>
        private void OnCommandStartTransferCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (m_lvTransferGroupItems != null && m_lvTransferGroupItems.SelectedItems.Count > 0)
            {
                foreach (TransferGroupItem transferGroupItem in m_lvTransferGroupItems.SelectedItems)
                {
                    if (Presenter.CanStartTransfer(transferGroupItem) && transferGroupItem.TransferStatus.Status != TransferStateStatus.Error)
                    {
                        e.CanExecute = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sends only the items the presenter says can start; the rest of the selection is ignored.
        /// </summary>
        private void OnCommandStartTransferExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_lvTransferGroupItems != null && m_lvTransferGroupItems.SelectedItems.Count > 0)
            {
                var transferGroupItems = new List<TransferGroupItem>();
                foreach (TransferGroupItem transferGroupItem in m_lvTransferGroupItems.SelectedItems)
                {
                    if (Presenter.CanStartTransfer(transferGroupItem))
                    {
                        transferGroupItems.Add(transferGroupItem);
                    }
                }

                Presenter.StartTransfer(transferGroupItems);
            }
        }

        /// <summary>
        /// Same rule as for starting: any selected item that can stop and is not in Error enables
        /// the command.
        /// </summary>
        private void OnCommandStopTransferCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (m_lvTransferGroupItems != null && m_lvTransferGroupItems.SelectedItems.Count > 0)
            {
                foreach (TransferGroupItem transferGroupItem in m_lvTransferGroupItems.SelectedItems)
                {
                    if (Presenter.CanStopTransfer(transferGroupItem) && transferGroupItem.TransferStatus.Status != TransferStateStatus.Error)
                    {
                        e.CanExecute = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sends only the items the presenter says can stop.
        /// </summary>
        private void OnCommandStopTransferExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_lvTransferGroupItems != null && m_lvTransferGroupItems.SelectedItems.Count > 0)
            {
                var transferGroupItems = new List<TransferGroupItem>();
                foreach (TransferGroupItem transferGroupItem in m_lvTransferGroupItems.SelectedItems)
                {
                    if (Presenter.CanStopTransfer(transferGroupItem))
                    {
                        transferGroupItems.Add(transferGroupItem);
                    }
                }

                Presenter.StopTransfer(transferGroupItems);
            }
        }
        #endregion

        #region Private methods

        private void OnCreateBackupClick(object sender, RoutedEventArgs e)
        {
            AddTransferGroup(TransferGroupType.Backup);
        }

        private void OnCreateDuplicateArchivesClick(object sender, RoutedEventArgs e)
        {
            AddTransferGroup(TransferGroupType.Duplication);
        }

        private void OnCreateConsolidateArchivesClick(object sender, RoutedEventArgs e)
        {
            AddTransferGroup(TransferGroupType.Consolidation);
        }

        private void OnCreateEdgeTransferClick(object sender, RoutedEventArgs e)
        {
            AddTransferGroup(TransferGroupType.MediaGateway);
        }

        /// <summary>
        /// The sort is rebuilt with the temporary-transfer flag ascending first, so regular
        /// transfers (false) stay ahead of temporary ones (true) and the grouping holds. The user's
        /// column then sorts within each group.
        /// </summary>
        private void OnListSortingChanged(object sender, SortingEventArgs e)
        {
            m_currentSorting = new SortDescription(e.SortBy, e.Direction);
            var view = CollectionViewSource.GetDefaultView(m_lvTransferGroupItems.ItemsSource);
            if (view != null)
            {
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription(TransferGroupItem.IsTemporaryTransferProperty.Name, ListSortDirection.Ascending));
                view.SortDescriptions.Add(new SortDescription(e.SortBy, e.Direction));
                view.Refresh();
            }
        }

        private void OnListViewTransferGroupItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With zero items or several items selected, the presenter's selection is cleared,
            // which disables Edit and Show Details.
            if (m_lvTransferGroupItems.SelectedItems.Count == 1)
            {
                Presenter.SelectedTransferGroupItem = m_lvTransferGroupItems.SelectedItem as TransferGroupItem;
            }
            else
            {
                Presenter.SelectedTransferGroupItem = null;
            }
        }

        /// <summary>
        /// Stopping the timer first makes each start fire once. The refresh runs only if the list
        /// is still sorted by status, and any exception from it is ignored.
        /// </summary>
        private void OnSortTimerTicked(object sender, EventArgs e)
        {
            m_sortTimer.Stop();
            // Refresh if needed
            if (m_currentSorting.PropertyName == TransferGroupItem.TransferStatusProperty.Name)
            {
                try
                {
                    var view = CollectionViewSource.GetDefaultView(m_lvTransferGroupItems.ItemsSource);
                    if (view != null)
                    {
                        view.Refresh();
                    }
                }
                catch (Exception)
                {
                    //do nothing as its simply sorting refresh which is not at all necessary to be performed
                }
            }
        }

        /// <summary>
        /// While sorted by status, the first update starts the timer and later ones wait for it.
        /// For example, ten updates within two seconds produce one refresh. Under any other sort,
        /// each update refreshes right away.
        /// </summary>
        private void OnTransferGroupItemsUpdated(object sender, EventArgs e)
        {
            if (m_currentSorting.PropertyName == TransferGroupItem.TransferStatusProperty.Name)
            {
                if (!m_sortTimer.IsEnabled)
                {
                    m_sortTimer.Start();
                }
            }
            else
            {
                var view = CollectionViewSource.GetDefaultView(m_lvTransferGroupItems.ItemsSource);
                if (view != null)
                {
                    view.Refresh();
                }
            }
        }

        /// <summary>
        /// The presenter must be assigned before subscribing, and the workspace before the
        /// converters are initialized. If ItemsSource is still null here, GetDefaultView returns
        /// null and no grouping is applied.
        /// </summary>
        public void Initialize(IWorkspace workspace, ArchiveTransferPagePresenter presenter)
        {
            Workspace = workspace;
            Presenter = presenter;
            SubsribePresenter();
            InitializeConverters();

            var view = CollectionViewSource.GetDefaultView(m_lvTransferGroupItems.ItemsSource);
            if (view != null && view.CanGroup)
            {
                view.GroupDescriptions.Clear();
                view.GroupDescriptions.Add(new PropertyGroupDescription(TransferGroupItem.IsTemporaryTransferProperty.Name));
                // Inserting at position 0 keeps any existing sort keys after the grouping key, so
                // rows stay ordered to match their groups.
                view.SortDescriptions.Insert(0, new SortDescription(TransferGroupItem.IsTemporaryTransferProperty.Name, ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Selecting the new item also updates the presenter's selection through the
        /// selection-changed handler. A null result leaves the current selection as it is.
        /// </summary>
        private void AddTransferGroup(TransferGroupType type)
        {
            if (Presenter != null)
            {
                var transferGroupItem = Presenter.AddTransferGroup(type);
                if (transferGroupItem != null)
                {
                    m_lvTransferGroupItems.SelectedItem = transferGroupItem;
                }
            }
        }

        /// <summary>
        /// Each converter is looked up by its resource key. A missing key yields null, the type
        /// test fails, and that converter is skipped.
        /// </summary>
        private void InitializeConverters()
        {
            if (Resources["TransferDateTimeToStringConverter"] is TransferDateTimeToStringConverter toStringConverter)
            {
                toStringConverter.Initialize(Workspace);
            }
            if (Resources["ScheduleToRecurrenceConverter"] is ScheduleToRecurrenceConverter recurrenceConverter)
            {
                recurrenceConverter.Initialize(Workspace);
            }
            if (Resources["TransferGroupItemToNextTransferTimeConverter"] is TransferGroupItemToNextTransferTimeConverter nextTransferTimeConverter)
            {
                nextTransferTimeConverter.Initialize(Workspace);
            }
        }

        private void SubsribePresenter()
        {
            if (Presenter != null)
            {
                Presenter.TransferGroupItemsUpdated += OnTransferGroupItemsUpdated;
            }
        }

        private void UnsubsribePresenter()
        {
            if (Presenter != null)
            {
                Presenter.TransferGroupItemsUpdated -= OnTransferGroupItemsUpdated;
            }
        }

        /// <summary>
        /// The hyperlink's Tag holds the row's TransferGroupItem, so details open for that row and
        /// not for the list's selection.
        /// </summary>
        private void OnHyperlinkLastTransferStatusClicked(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Documents.Hyperlink hyperlink)
            {
                Presenter.ShowDetails(hyperlink.Tag as TransferGroupItem);
            }
        }

        #endregion
    }
}

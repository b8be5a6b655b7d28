/*
 * Keeps a bindable list of archive transfer groups in step with two sources: the datastore's
 * TransferGroup entities, reached through the workspace proxy, and the live transfer states pushed
 * by an archive transfer service. Initialize attaches handlers to both. RefreshData rebuilds the
 * list from an entity query, puts back the states it had cached and restarts service monitoring.
 * The properties dialog marks items dirty, SaveState writes them to entities and commits in one
 * asynchronous update, and OnUpdateDSCompleted handles the result on the dispatcher. Every handler
 * keeps the observable list, the Guid index and the pending-deletion list consistent with each
 * other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Windows.Controls;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    /// <summary>
    /// Deriving from DependencyObject makes SelectedTransferGroupItem bindable and provides the
    /// Dispatcher that every service and update callback uses to reach the thread that owns the
    /// bound collections.
    /// </summary>
    public sealed class ArchiveTransferPagePresenter : DependencyObject
    {
        /// <summary>
        /// Selected transfer group item dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedTransferGroupItemProperty = DependencyProperty.Register(nameof(SelectedTransferGroupItem), typeof(TransferGroupItem), typeof(ArchiveTransferPagePresenter));

        /// <summary>
        /// Holds removed items that already have a datastore entity. SaveState deletes those
        /// entities and then empties this list, and RefreshData also empties it, so deletions not
        /// yet saved are dropped by a reload.
        /// </summary>
        private readonly List<TransferGroupItem> m_removedTransferGroupItems = new();
        /// <summary>
        /// Maps a datastore Guid to its item and holds only items whose TransferGroupId is not
        /// empty. An item added in the dialog but not yet saved appears in the list but not here
        /// until SaveState creates its entity.
        /// </summary>
        private readonly Dictionary<Guid, TransferGroupItem> m_transferGroupItemGuids = new();
        /// <summary>
        /// The backing store of the displayed items, exposed only through the read-only
        /// TransferGroupItems wrapper.
        /// </summary>
        private readonly ObservableCollection<TransferGroupItem> m_transferGroupItems = new();
        /// <summary>
        /// Stays null when the workspace provides no archive transfer service, so every use goes
        /// through a null check or the ?. operator.
        /// </summary>
        private IArchiveTransferService m_archiveTransferService;
        /// <summary>
        /// Non-null only while AddTransferGroup or EditTransferGroup has a dialog open. The proxy
        /// handlers compare its item's Guid with incoming updates so they can close a dialog whose
        /// entity changed elsewhere.
        /// </summary>
        private TransferGroupPropertiesDlg m_transferGroupPropertiesDlg;

        /// <summary>
        /// SelectedTransferGroupItem
        /// </summary>
        public TransferGroupItem SelectedTransferGroupItem
        {
            // Reads and writes go through the dependency property system, so a binding on
            // SelectedTransferGroupItemProperty sees every change.
            get => (TransferGroupItem)GetValue(SelectedTransferGroupItemProperty);
            set => SetValue(SelectedTransferGroupItemProperty, value);
        }

        /// <summary>
        /// Gets the transfer group items.
        /// </summary>
        public ReadOnlyObservableCollection<TransferGroupItem> TransferGroupItems => new(m_transferGroupItems);

        /// <summary>
        /// Gets the monitored valid flags.
        /// </summary>
        private ValidFlags MonitoredValidFlags { get => ValidFlags.Standard | ValidFlags.Dirty | ValidFlags.Local; }

        /// <summary>
        /// Null until Initialize runs, and most members below use it without a null check, so
        /// Initialize must come first.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        /// <summary>
        /// Passed to every properties dialog, and its service registry supplies the archive
        /// transfer service.
        /// </summary>
        private IWorkspace Workspace { get; set; }

        /// <summary>
        /// Launched when the TransferGroupItems collection has been updated.
        /// </summary>
        public event EventHandler TransferGroupItemsUpdated;

        /// <summary>
        /// Disposes the resources.
        /// </summary>
        public void Dispose()
        {
            // Only detaches the event handlers. Both helpers check for null, so calling this
            // before Initialize does nothing.
            UnsubscribeProxy();
            UnsubscribeArchiveTransferService();
        }

        /// <summary>
        /// Called when [activated].
        /// </summary>
        public void OnActivated()
        {
            // Each activation reloads from the datastore, which also restarts monitoring on the
            // transfer service.
            RefreshData();
        }

        /// <summary>
        /// Called when [deactivated].
        /// </summary>
        public void OnDeactivated()
        {
            // Counterpart to the StartMonitoringTransferGroups call made at the end of
            // RefreshData.
            m_archiveTransferService?.StopMonitoringTransferGroups();
        }

        /// <summary>
        /// Handles entities created in the datastore by other clients. It collects the Guids of
        /// TransferGroup entities that are not yet indexed and loads them all with a single
        /// AddTransferGroups call.
        /// </summary>
        private void OnProxyEntityAdded(object sender, EntityAddedEventArgs e)
        {
            // we are not processing local update
            if (e.IsLocalUpdate || e.IsRollbackUpdate)
            {
                // Groups created here by SaveState are indexed when they are created, so local and
                // rollback notifications need no handling.
                return;
            }

            var newTransferGroupGuids = new List<Guid>();
            foreach (var eventData in e.Updates)
            {
                if (eventData.EntityType == EntityType.TransferGroup
                    && !m_transferGroupItemGuids.ContainsKey(eventData.EntityGuid))
                {
                    newTransferGroupGuids.Add(eventData.EntityGuid);
                }
            }

            // Skips the entity query when the batch contained no unknown transfer group.
            if (newTransferGroupGuids.Count > 0)
            {
                AddTransferGroups(newTransferGroupGuids);
            }
        }

        /// <summary>
        /// Handles outside changes to transfer groups whose valid flag matches the monitored set.
        /// Indexed items are refreshed from the current entity. When the open dialog is editing a
        /// changed group, the dialog is closed and a warning is queued. A dirty item forces a full
        /// reload and ends processing; otherwise the dialog is reopened once all updates are
        /// applied.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (e.IsLocalUpdate || e.IsRollbackUpdate)
            {
                return;
            }

            // The warning is kept as a delegate and posted at the end so that it does not block
            // this handler.
            Action errorAction = null;
            TransferGroupItem editTransferGroupItem = null;
            var isViewItemUpdated = false;
            foreach (var eventData in e.Updates)
            {
                if (eventData.EntityType == EntityType.TransferGroup
                    && eventData.ValidFlag.HasAtLeastOneFlag(MonitoredValidFlags))
                {
                    if (m_transferGroupPropertiesDlg != null
                        && m_transferGroupPropertiesDlg.TransferGroupItem.TransferGroupId == eventData.EntityGuid)
                    {
                        editTransferGroupItem = m_transferGroupPropertiesDlg.TransferGroupItem;
                        // Closing the dialog lets the pending ShowDialog call in AddTransferGroup
                        // or EditTransferGroup return, and that method then clears
                        // m_transferGroupPropertiesDlg.
                        m_transferGroupPropertiesDlg.Close();

                        errorAction = () => EmoMessageBox.Show(TLanguage.GetString(268435646), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning);

                        // The item has unsaved edits that no longer match the datastore, so the
                        // whole list is reloaded. The reload builds new item objects, so the
                        // captured item is cleared so that it is not reopened, and the loop stops
                        // because the reload already reflects every other update.
                        if (IsRollbackNeeded(eventData.EntityGuid))
                        {
                            // Update the screen
                            RefreshData();
                            editTransferGroupItem = null;
                            break;
                        }
                    }

                    // The entity may already be gone from the entity manager, so the item is
                    // updated only when GetEntity returns a transfer group.
                    if (m_transferGroupItemGuids.TryGetValue(eventData.EntityGuid, out var matchingTransferGroup))
                    {
                        if (Proxy.EntityManager.GetEntity<IBOTransferGroup>(eventData.EntityGuid) is { } transferGroup)
                        {
                            matchingTransferGroup.Update(transferGroup);
                            isViewItemUpdated = true;
                        }
                    }
                }
            }

            // Reopening after the loop means the dialog shows values already refreshed from the
            // entity. For example, if group G is open, changes remotely and its item is not dirty,
            // the dialog closes, the item updates from G, and the dialog reopens on the same item.
            if (editTransferGroupItem != null)
            {
                EditTransferGroup(editTransferGroupItem);
            }

            // Listeners are notified once, however many items changed in this batch.
            if (isViewItemUpdated)
            {
                RaiseTransferGroupItemsUpdated();
            }

            if (errorAction != null)
            {
                // The warning is posted to the dispatcher only after the dialog has been reopened.
                Dispatcher.BeginInvoke(errorAction);
            }
        }

        /// <summary>
        /// Handles entities deleted by other clients. Indexed transfer groups are collected and
        /// passed to RemoveTransferGroups, which stops their transfers and drops them from the view
        /// without a further SaveState. An open dialog on a deleted group is closed and a warning
        /// is queued.
        /// </summary>
        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // we are not processing local update
            if (e.IsLocalUpdate || e.IsRollbackUpdate)
            {
                return;
            }

            Action errorAction = null;
            TransferGroupItem editTransferGroupItem = null;
            var removedTransferGroupGuids = new List<Guid>();
            foreach (var eventData in e.Updates)
            {
                if (eventData.EntityType == EntityType.TransferGroup
                    && m_transferGroupItemGuids.ContainsKey(eventData.EntityGuid))
                {
                    if (m_transferGroupPropertiesDlg != null
                        && m_transferGroupPropertiesDlg.TransferGroupItem.TransferGroupId == eventData.EntityGuid)
                    {
                        editTransferGroupItem = m_transferGroupPropertiesDlg.TransferGroupItem;
                        m_transferGroupPropertiesDlg.Close();

                        errorAction = () => EmoMessageBox.Show(TLanguage.GetString(268435647), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning);

                        // A dirty item means local edits were pending, so the list is reloaded
                        // from the datastore and the remaining updates are skipped. Guids
                        // collected before this point are still passed on below, but after the
                        // reload only those still in the index match an item.
                        if (IsRollbackNeeded(eventData.EntityGuid))
                        {
                            // Update the screen
                            RefreshData();
                            break;
                        }
                    }
                    // Every indexed group in the batch is queued for removal, including the one
                    // whose dialog was just closed.
                    removedTransferGroupGuids.Add(eventData.EntityGuid);
                }
            }

            // Nothing is removed or stopped when none of the deleted entities was shown in the
            // list.
            if (removedTransferGroupGuids.Count > 0)
            {
                RemoveTransferGroups(removedTransferGroupGuids);
            }

            if (editTransferGroupItem != null)
            {
                EditTransferGroup(editTransferGroupItem);
            }

            if (errorAction != null)
            {
                Dispatcher.BeginInvoke(errorAction);
            }
        }

        /// <summary>
        /// Called when [archive transfer service transfer groups removed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TransferRemovedEventArgs"/> instance containing the event data.</param>
        private void OnTransferGroupsRemoved(object sender, TransferRemovedEventArgs e)
        {
            // Drops only the temporary items that were created from service state messages.
            // Permanent groups stay because their lifetime follows their datastore entities. The
            // work is posted to the dispatcher because it changes the bound collection.
            Action errorAction = () =>
            {
                foreach (var item in e.TransferGroupIds)
                {
                    if (m_transferGroupItemGuids.TryGetValue(item, out var transferGroupItem))
                    {
                        // A permanent group named in the notification stays in both the list and
                        // the index.
                        if (transferGroupItem.IsTemporaryTransfer)
                        {
                            m_transferGroupItems.Remove(transferGroupItem);
                            m_transferGroupItemGuids.Remove(item);
                        }
                    }
                }
            };
            Dispatcher.BeginInvoke(errorAction, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Called when [archive transfer service transfer groups state changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TransferStateEventArgs"/> instance containing the event data.</param>
        private void OnTransferGroupsStateChanged(object sender, TransferStateEventArgs e)
        {
            // Applies pushed transfer states on the dispatcher. A state for an indexed group
            // updates that item. A state for an unknown group creates a temporary item, unless the
            // message removes attached states, in which case it is skipped and does not count as
            // an update. For example, states for known A and unknown B with RemoveAttachedStates
            // false update A, add B as temporary, and raise the event once.
            Action errorAction = () =>
            {
                var update = false;
                foreach (var state in e.TransferGroupStates)
                {
                    // The lookup uses the index, so a temporary item added earlier in this loop or
                    // by an earlier message is found here when a later state refers to it.
                    if (m_transferGroupItemGuids.TryGetValue(state.TransferGroupId, out var transferGroupItem))
                    {
                        transferGroupItem.UpdateState(state, e.RemoveAttachedStates);
                    }
                    else if (!e.RemoveAttachedStates)
                    {
                        // Only add temporary transfers item
                        transferGroupItem = new TransferGroupItem(state, Proxy) { IsTemporaryTransfer = true };
                        // AddTransferGroupItem indexes the item under the Guid carried by the
                        // state, so the next state for that group updates this item.
                        AddTransferGroupItem(transferGroupItem);
                    }
                    else
                    {
                        continue;
                    }
                    update = true;
                }
                if (update)
                {
                    RaiseTransferGroupItemsUpdated();
                }
                // Makes WPF re-query command CanExecute, because CanStartTransfer and
                // CanStopTransfer depend on the transfer status that just changed.
                CommandManager.InvalidateRequerySuggested();
            };
            Dispatcher.BeginInvoke(errorAction, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Completion callback for BeginUpdateDS. EndUpdateDS runs on the callback's thread, and
        /// all work on the view is posted to the dispatcher.
        /// </summary>
        private void OnUpdateDSCompleted(IAsyncResult ar)
        {
            EntityUpdateResult result = Proxy.EntityManager.EndUpdateDS(ar);

            // The flag SaveState passed as async state: true after removals, false after add or
            // edit saves.
            var beforeUnloading = (bool)ar.AsyncState;

            Action errorAction = () =>
            {
                // After a successful commit every item matches the datastore, so every dirty flag
                // is cleared.
                if (result.Success)
                {
                    foreach (var item in TransferGroupItems)
                    {
                        item.IsDirty = false;
                    }
                }
                else
                {
                    var error = result.Error;
                    // The error message box is posted as a separate dispatcher item, so the
                    // recovery steps below run without waiting for the user to dismiss it.
                    Action actionRollback = () =>
                    {
                        if (result.Error != null)
                        {
                            IBOEntity entity = null;
                            // An empty GuidParam means the error names no entity, so no name is
                            // appended.
                            if (error.GuidParam != Guid.Empty)
                            {
                                entity = Proxy.EntityManager.GetEntity<IBOEntity>(error.GuidParam);
                            }

                            var errorMessage = GetErrorMessage(error);
                            if (entity != null)
                            {
                                // Appends the entity name in parentheses, for example "message
                                // (Lobby)".
                                errorMessage = $"{errorMessage} ({entity.Name})";
                            }

                            EmoMessageBox.Show(errorMessage, string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Exclamation);
                        }
                    };
                    Dispatcher.BeginInvoke(actionRollback, DispatcherPriority.Normal);

                    // A failed removal is recovered by reloading the datastore's current state. A
                    // failed add or edit instead reopens a dialog so that the user can correct the
                    // item.
                    if (beforeUnloading)
                    {
                        RefreshData();
                    }
                    else if (error != null && m_transferGroupItemGuids.ContainsKey(error.GuidParam))
                    {
                        // Edit current transfer group
                        EditTransferGroup(m_transferGroupItemGuids[error.GuidParam]);
                    }
                    else
                    {
                        // Edit first dirty transfer group found
                        foreach (var item in TransferGroupItems)
                        {
                            // Items are scanned in display order, so the first dirty one is
                            // reopened.
                            if (item.IsDirty)
                            {
                                EditTransferGroup(item);
                                // Return ends the scan, so at most one dialog is opened per failed
                                // update.
                                return;
                            }
                        }
                    }
                }
            };
            Dispatcher.BeginInvoke(errorAction, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Adds a new transfer group.
        /// </summary>
        /// <param name="transferType">The transfer type.</param>
        /// <returns>The transfer group item.</returns>
        public TransferGroupItem AddTransferGroup(TransferGroupType transferType)
        {
            // Stays null and is returned as null when the user cancels the dialog.
            TransferGroupItem transferGroupItem = null;

            var excludedArchives = new List<Guid>();
            // The dialog receives the sources of every saved group of the same type, passing null
            // so that no group is left out of that set.
            excludedArchives.AddRange(GetExcludedEntitiesForTransferType(transferType, null));

            // Assigning the field before ShowDialog lets the proxy handlers detect and close this
            // dialog. The using declaration disposes it when the method ends.
            using var dlg = m_transferGroupPropertiesDlg = new TransferGroupPropertiesDlg();
            m_transferGroupPropertiesDlg.Initialize(Workspace, new(Proxy, transferType), excludedArchives);
            if (dlg.ShowDialog() == true)
            {
                transferGroupItem = m_transferGroupPropertiesDlg.TransferGroupItem;
                // The new item has an empty TransferGroupId, so it is only listed and not indexed.
                // SaveState creates its entity, assigns the Guid and indexes it.
                AddTransferGroupItem(transferGroupItem);
                // The dirty flag is what makes SaveState write this item.
                transferGroupItem.IsDirty = true;
                // Save the current state of transfer groups
                SaveState(false);
            }
            // Cleared once the dialog has closed so that proxy handlers no longer match against
            // it.
            m_transferGroupPropertiesDlg = null;

            return transferGroupItem;
        }

        /// <summary>
        /// Determines whether this instance [can delete transfer group].
        /// </summary>
        /// <param name="transferGroupItem">The transfer group item.</param>
        /// <returns>true if this instance [can delete transfer group]; otherwise, false.</returns>
        public bool CanDeleteTransferGroup(TransferGroupItem transferGroupItem)
        {
            // Deletable groups qualify when idle or when they have no sources, even if their
            // status is active.
            return transferGroupItem.IsDeletableTransfer && (!transferGroupItem.TransferStatus.IsActive || transferGroupItem.Sources.Count == 0);
        }

        /// <summary>
        /// Determines whether this instance can edit the specified transfer group.
        /// </summary>
        /// <param name="transferGroupItem">The transfer group item.</param>
        /// <returns>
        /// <c>true</c> if this instance can edit the specified transfer group; otherwise, <c>false</c>.
        /// </returns>
        public bool CanEditTransferGroup(TransferGroupItem transferGroupItem)
        {
            // Edit permission depends only on the item's own flag, not on its transfer status.
            return transferGroupItem.IsEditableTransfer;
        }

        /// <summary>
        /// Determines whether this instance can start transfer the specified transfer group.
        /// </summary>
        /// <param name="transferGroupItem">The transfer group item.</param>
        /// <returns>
        /// <c>true</c> if this instance can start transfer the specified transfer status; otherwise, <c>false</c>.
        /// </returns>
        public bool CanStartTransfer(TransferGroupItem transferGroupItem)
        {
            // Starting needs at least one source and an inactive status. For example, an idle
            // group with two sources can start, while an empty or running one cannot.
            return transferGroupItem.IsEditableTransfer && transferGroupItem.Sources.Count > 0 && !transferGroupItem.TransferStatus.IsActive;
        }

        /// <summary>
        /// Determines whether this instance can stop the specified transfer group.
        /// </summary>
        /// <param name="transferGroupItem">The transfer group item.</param>
        /// <returns>
        /// <c>true</c> if this instance can stop transfer the specified transfer status; otherwise, <c>false</c>.
        /// </returns>
        public bool CanStopTransfer(TransferGroupItem transferGroupItem)
        {
            // Consolidation groups are stoppable only when the configuration enables viewing them.
            // A group then qualifies if its status is not Inactive, or if its last status was
            // Paused or Running.
            return (transferGroupItem.Type != TransferGroupType.ArchiveConsolidation
                || ArchiveTransferConfiguration.Default.ViewArchiveConsolidationTransfer)
                && (transferGroupItem.TransferStatus.Status != TransferStateStatus.Inactive
                || transferGroupItem.LastTransferStatus == TransferStateStatus.Paused
                || transferGroupItem.LastTransferStatus == TransferStateStatus.Running);
        }

        /// <summary>
        /// Edits the specified transfer group.
        /// </summary>
        /// <param name="item">The transfer group item.</param>
        public void EditTransferGroup(TransferGroupItem item)
        {
            var excludedArchives = new List<Guid>();
            // Passing the item leaves its own current sources out of the excluded set, so the
            // dialog can still offer them.
            excludedArchives.AddRange(GetExcludedEntitiesForTransferType(item.Type, item));
            using var dlg = m_transferGroupPropertiesDlg = new TransferGroupPropertiesDlg();
            m_transferGroupPropertiesDlg.Initialize(Workspace, item, excludedArchives);
            // The dialog was initialized with the existing item, so a true result means the item
            // itself holds the edits to save.
            if (dlg.ShowDialog() == true)
            {
                item.IsDirty = true;
                // Save the current state of transfer groups
                SaveState(false);

                // Listeners are notified only after a confirmed edit. A cancelled dialog triggers
                // neither a save nor an event.
                RaiseTransferGroupItemsUpdated();
            }
            m_transferGroupPropertiesDlg = null;
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // Must run before any other member, since Proxy and the service are resolved here and
            // Proxy is used without null checks elsewhere.
            Workspace = workspace;
            Proxy = workspace.Proxy;
            m_archiveTransferService = Workspace.Services.Get<IArchiveTransferService>();

            // Subscribing happens after the service lookup, so a missing service simply skips its
            // subscriptions.
            SubscribeProxy();
            SubscribeArchiveTransferService();
        }

        /// <summary>
        /// Refreshes the activity list.
        /// </summary>
        public void RefreshData()
        {
            // Store existing states before reloading
            var existingStates = new List<TransferGroupState>();
            // Live states exist only on the items, not on the entities, so they are captured
            // before the items are discarded and rebuilt.
            foreach (var item in m_transferGroupItems)
            {
                existingStates.AddRange(item.TransferGroupStates);
            }

            // Clear the lists
            m_transferGroupItems.Clear();
            m_transferGroupItemGuids.Clear();
            // Clearing this list discards deletions that were not saved. The removed entities
            // reappear from the query below.
            m_removedTransferGroupItems.Clear();

            // Create the query to execute
            var query = new EntityTypeQuery();
            query.QueryTypeData.Add(new EntityTypeQueryData(EntityType.TransferGroup));

            // Execute the query.
            var queryResult = Proxy.EntityManager.ExecuteEntityQuery(query);
            // A failed or empty query leaves the list empty.
            if (queryResult.Successful && queryResult.ResultCount > 0)
            {
                AddTransferGroups(queryResult.Results);
            }

            // Reload the existing states
            foreach (var state in existingStates)
            {
                // States of groups that were not reloaded, including temporary transfers, are
                // dropped here and are not replayed from the cache.
                if (m_transferGroupItemGuids.TryGetValue(state.TransferGroupId, out var transferGroupItem))
                {
                    transferGroupItem.UpdateState(state, false);
                }
            }

            // Archive transfer service will resend all states of current transfers
            m_archiveTransferService?.StartMonitoringTransferGroups();
        }

        /// <summary>
        /// Removes the transfer group items.
        /// </summary>
        /// <param name="transferGroupItems">The transfer group items.</param>
        /// <param name="isRemoveInternal">Whether it is removing from the collection of Synergis entities.</param>
        public void RemoveTransferGroupItems(List<TransferGroupItem> transferGroupItems, bool isRemoveInternal = false)
        {
            // Stops every selected item that may be transferring or is temporary, and removes
            // listed items from the view. Items with a Guid are also dropped from the index and
            // queued for deletion, while unsaved ones simply vanish. isRemoveInternal is true when
            // the entities are already gone from the datastore, and it suppresses the save.
            var saveState = false;
            var toStop = new List<TransferGroupItem>();
            foreach (var transferGroupItem in transferGroupItems)
            {
                // Both the stop check and the temporary check are made before removal, so they
                // still see the item as it was displayed.
                if (CanStopTransfer(transferGroupItem)
                    || transferGroupItem.IsTemporaryTransfer)
                {
                    toStop.Add(transferGroupItem);
                }

                // An item that is not in the list is ignored for removal, but it is still stopped
                // if it qualified above.
                if (m_transferGroupItems.Contains(transferGroupItem))
                {
                    m_transferGroupItems.Remove(transferGroupItem);

                    // Do not keep the guid if it does not exist in Synergis
                    if (transferGroupItem.TransferGroupId != Guid.Empty)
                    {
                        m_transferGroupItemGuids.Remove(transferGroupItem.TransferGroupId);
                        // Keep track of the existing transfer so it can be removed from there
                        m_removedTransferGroupItems.Add(transferGroupItem);
                    }

                    // The save is requested only when at least one item was actually taken out of
                    // the list.
                    saveState = true;
                }
            }

            // Stop all removed transfer group first
            StopTransfer(toStop);

            // Save the current state of transfer groups
            if (saveState && !isRemoveInternal)
            {
                // Passing true makes OnUpdateDSCompleted reload from the datastore if the deletion
                // fails.
                SaveState(true);
            }
        }

        /// <summary>
        /// Show manual transfer dialog.
        /// </summary>
        public void ManualTransfer()
        {
            // Each of these dialog actions does nothing when no archive transfer service is
            // available.
            m_archiveTransferService?.ShowManualTransferDlg();
        }

        /// <summary>
        /// Show restore archives dialog.
        /// </summary>
        public void RestoreArchives()
        {
            m_archiveTransferService?.ShowRestoreArchivesDlg();
        }

        /// <summary>
        /// Launch the transfer details.
        /// </summary>
        /// <param name="item">The transfer details corresponding to the item.</param>
        public void ShowDetails(TransferGroupItem item)
        {
            // The service is given only the group's Guid to identify which transfer's details to
            // show.
            m_archiveTransferService?.ShowTransferGroupDetailsDlg(item.TransferGroupId);
        }

        /// <summary>
        /// Starts the transfer.
        /// </summary>
        /// <param name="items">The transfer groups.</param>
        public void StartTransfer(IEnumerable<TransferGroupItem> items)
        {
            // A null service or a null sequence makes the call a no-op. Each item is projected to
            // its Guid for the service.
            if (m_archiveTransferService != null && items != null)
            {
                m_archiveTransferService.StartTransfer(items.Select(x => x.TransferGroupId));
            }
        }

        /// <summary>
        /// Stops the transfer.
        /// </summary>
        /// <param name="items">The transfer groups.</param>
        public void StopTransfer(IEnumerable<TransferGroupItem> items)
        {
            if (m_archiveTransferService != null && items != null)
            {
                // Called by RemoveTransferGroupItems before removals are saved, so transfers are
                // asked to stop before their groups are deleted.
                m_archiveTransferService.StopTransfer(items.Select(x => x.TransferGroupId));
            }
        }

        /// <summary>
        /// Builds text from the error's resource id and formats it when arguments are present. For
        /// example, arguments ["Cam1"] fill a {0} placeholder. If the result is empty, it falls
        /// back first to Origin, then to a generic resource joined with the exception text, then to
        /// the generic resource alone.
        /// </summary>
        private static string GetErrorMessage(SystemError error)
        {
            string errorMessage;
            if (error.ResourceArguments?.Length > 0)
            {
                errorMessage = string.Format(TLanguage.GetString(error.ResourceId), error.ResourceArguments);
            }
            else
            {
                errorMessage = TLanguage.GetString(error.ResourceId);
            }

            if (string.IsNullOrEmpty(errorMessage))
            {
                if (error.Origin != null)
                {
                    errorMessage = error.Origin.ToString();
                }
                else if (!string.IsNullOrEmpty(error.ExceptionMessage))
                {
                    errorMessage = TLanguage.GetString(1307) + ":\r\n\r\n" + error.ExceptionMessage;
                }
                else
                {
                    errorMessage = TLanguage.GetString(1307);
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Dictionary.Add throws on a Guid already present, so callers check the index before
        /// adding.
        /// </summary>
        private void AddTransferGroupItem(TransferGroupItem item)
        {
            m_transferGroupItems.Add(item);
            // Permanent transfer group has a valid guid.
            // Update will not add them until the BO has been created
            if (item.TransferGroupId != Guid.Empty)
            {
                m_transferGroupItemGuids.Add(item.TransferGroupId, item);
            }
        }

        /// <summary>
        /// Runs in two phases. A synchronous query with the monitored flags loads the entities and
        /// wraps each new one in an item. The sources of all new groups are then collected and
        /// requested through a single asynchronous query with standard flags, whose result is not
        /// awaited here.
        /// </summary>
        private void AddTransferGroups(List<Guid> transferGroupGuids)
        {
            // Get transfer groups properties
            var entityQuery = new EntityGuidQuery();
            foreach (var transferGroupGuid in transferGroupGuids)
            {
                entityQuery.AddQuery(transferGroupGuid, EntityType.TransferGroup, MonitoredValidFlags);
            }

            var queryResult = Proxy.EntityManager.ExecuteEntityQuery(entityQuery);
            if (queryResult.Successful && queryResult.ResultCount > 0)
            {
                // Add the new transfer group
                var sourceGuids = new HashSet<Guid>();
                foreach (var transferGroup in queryResult.Results)
                {
                    // Add if transfer group does not exist
                    if (!m_transferGroupItemGuids.ContainsKey(transferGroup))
                    {
                        if (Proxy.EntityManager.GetEntity<IBOTransferGroup>(transferGroup) is { } transferGroupItem)
                        {
                            AddTransferGroupItem(new(transferGroupItem, Proxy));

                            // Prepare to get the directory object monitored
                            foreach (var source in transferGroupItem.Sources)
                            {
                                sourceGuids.Add(source);
                            }
                        }
                    }
                }

                // Get sources names
                entityQuery = new();
                foreach (var source in sourceGuids)
                {
                    entityQuery.AddQuery(source, EntityType.None, ValidFlags.Standard);
                }
                Proxy.EntityManager.BeginEntityQuery(entityQuery);
            }
        }

        /// <summary>
        /// Returns the sources of every indexed group of the requested type except
        /// currentTransferGroupItem. Any other type gets an empty list. For example, with
        /// DefaultArchive groups A {s1,s2} and B {s3}, editing A excludes {s3}, while adding a new
        /// group excludes {s1,s2,s3}.
        /// </summary>
        private IEnumerable<Guid> GetExcludedEntitiesForTransferType(TransferGroupType transferType, TransferGroupItem currentTransferGroupItem = null)
        {
            // Extract list of source from all matching transfers
            IEnumerable<Guid> GetSources(TransferGroupType type)
            {
                // Sources are read from the entities, not from the items, so unsaved edits on
                // other items are not counted, and groups missing from the entity manager are
                // skipped.
                return from transferGroup in (from pair in m_transferGroupItemGuids
                                              where pair.Value != currentTransferGroupItem
                                                    && pair.Value.Type == type
                                              select Proxy.EntityManager.GetEntity<IBOTransferGroup>(pair.Key)).Where(transferGroup => transferGroup != null)
                       from source in transferGroup.Sources
                       select source;
            }

            var excludedArchives = new List<Guid>();
            switch (transferType)
            {
                case TransferGroupType.DefaultArchive:
                    excludedArchives.AddRange(GetSources(TransferGroupType.DefaultArchive));
                    break;
                case TransferGroupType.ArchiveConsolidation:
                    excludedArchives.AddRange(GetSources(TransferGroupType.ArchiveConsolidation));
                    break;
            }

            return excludedArchives;
        }

        /// <summary>
        /// Returns true only for an indexed item that has unsaved edits. Unknown Guids and clean
        /// items return false.
        /// </summary>
        private bool IsRollbackNeeded(Guid entityGuid)
        {
            if (m_transferGroupItemGuids.TryGetValue(entityGuid, out var transferGroupItemOfEntity)
                && transferGroupItemOfEntity.IsDirty)
            {
                // Current selected item does not represent the updated item anymore
                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises the TransferGroupItemsUpdated event.
        /// </summary>
        private void RaiseTransferGroupItemsUpdated()
        {
            TransferGroupItemsUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Translates Guids through the index and ignores unknown ones. The removal is flagged as
        /// internal because the entities are already deleted.
        /// </summary>
        private void RemoveTransferGroups(List<Guid> transferGroupGuids)
        {
            var itemsToRemove = new List<TransferGroupItem>();
            foreach (var transferGroupGuid in transferGroupGuids)
            {
                if (m_transferGroupItemGuids.TryGetValue(transferGroupGuid, out var transferGroupItem))
                {
                    itemsToRemove.Add(transferGroupItem);
                }
            }

            RemoveTransferGroupItems(itemsToRemove, true);
        }

        /// <summary>
        /// First copies every dirty item onto its entity, creating one for unsaved items or opening
        /// an edit on the existing one, and stops at the first item without an entity. Next it
        /// deletes the entities of removed items, where any false result also blocks the commit.
        /// Finally it commits once with BeginUpdateDS and passes beforeUnloading to the callback.
        /// </summary>
        private void SaveState(bool beforeUnloading)
        {
            var canUpdate = true;

            // Check for new transfer group to ensure they are created first
            foreach (var view in m_transferGroupItems)
            {
                if (view.IsDirty)
                {
                    IBOTransferGroup transferGroup = null;
                    if (view.TransferGroupId == Guid.Empty)
                    {
                        try
                        {
                            // If creation throws, the exception is shown, transferGroup stays null
                            // and the check below aborts the save.
                            transferGroup = Proxy.EntityManager.CreateEntity<IBOTransferGroup>(EntityType.TransferGroup, true);
                        }
                        catch (Exception e)
                        {
                            EmoMessageBox.ShowException(e);
                        }

                        if (transferGroup != null)
                        {
                            // The item receives the new Guid and is indexed, so later proxy events
                            // and the completion callback can find it.
                            view.TransferGroupId = transferGroup.EntityGuid;
                            m_transferGroupItemGuids.Add(transferGroup.EntityGuid, view);
                        }
                    }
                    else
                    {
                        // Get the current transfer group
                        transferGroup = Proxy.EntityManager.GetEntity<IBOTransferGroup>(view.TransferGroupId);
                        // An existing entity is opened for editing, and the EndEdit call at the
                        // end of the loop body closes that edit.
                        transferGroup?.BeginEdit();
                    }

                    if (transferGroup == null)
                    {
                        // One missing entity stops the loop, and no update is sent for any item.
                        canUpdate = false;
                        break;
                    }

                    transferGroup.Name = view.Name;
                    transferGroup.TransferGroupType = view.Type;
                    // The item's XML configuration is serialized into the entity's Config field.
                    transferGroup.Config = view.TransferGroupXml.Serialize();

                    // Synchronize sources
                    foreach (var source in new List<Guid>(transferGroup.Sources))
                    {
                        if (!view.Sources.Contains(source))
                        {
                            transferGroup.RemoveSource(source);
                        }
                    }

                    foreach (var source in view.Sources)
                    {
                        if (!transferGroup.Sources.Contains(source))
                        {
                            transferGroup.AddSource(source);
                        }
                    }

                    // Update entity
                    transferGroup.EndEdit();
                }
            }

            // Delete any removed entity
            foreach (var transferGroupItem in m_removedTransferGroupItems)
            {
                // Only items with a datastore entity have something to delete.
                if (transferGroupItem.TransferGroupId != Guid.Empty)
                {
                    try
                    {
                        // The &= lets one failed removal block the commit while the remaining
                        // removals are still attempted.
                        canUpdate &= Proxy.EntityManager.RemoveEntity(transferGroupItem.TransferGroupId);
                    }
                    catch (Exception e)
                    {
                        EmoMessageBox.ShowException(e);
                    }
                }
            }
            // Cleared whatever the outcome, so failed deletions are not retried by a later save.
            m_removedTransferGroupItems.Clear();

            // When a step failed, edits already made to entities are not sent in this call.
            if (canUpdate)
            {
                // Send update
                Proxy.EntityManager.BeginUpdateDS(OnUpdateDSCompleted, beforeUnloading);
            }
        }

        /// <summary>
        /// Mirrors UnsubscribeArchiveTransferService. Both check for null, so a missing service is
        /// skipped safely.
        /// </summary>
        private void SubscribeArchiveTransferService()
        {
            if (m_archiveTransferService != null)
            {
                m_archiveTransferService.TransferGroupsStateChanged += OnTransferGroupsStateChanged;
                m_archiveTransferService.TransferGroupsRemoved += OnTransferGroupsRemoved;
            }
        }

        /// <summary>
        /// Attaches the three entity-change handlers that keep the list in step with changes made
        /// by other clients.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityAdded += OnProxyEntityAdded;
                Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Must detach the same handlers that SubscribeArchiveTransferService attached so that the
        /// service stops calling this presenter.
        /// </summary>
        private void UnsubscribeArchiveTransferService()
        {
            if (m_archiveTransferService != null)
            {
                m_archiveTransferService.TransferGroupsStateChanged -= OnTransferGroupsStateChanged;
                m_archiveTransferService.TransferGroupsRemoved -= OnTransferGroupsRemoved;
            }
        }

        /// <summary>
        /// Must detach the same three handlers that SubscribeProxy attached.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityAdded -= OnProxyEntityAdded;
                Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }
    }
}

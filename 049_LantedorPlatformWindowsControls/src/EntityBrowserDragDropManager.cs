/*
 * Connects an entity browser's drag and drop events to a table of hierarchical relation objects
 * keyed by entity type. While dragging, it decides whether a drop is allowed and whether it is a
 * move or a copy; on drop, it applies the change to the datastore. Initialize fills the table,
 * stores the workspace, proxy and page, then subscribes, and Dispose unsubscribes. Enter and over
 * events run ProcessDragEvent, which validates the destination, computes the effect and keeps at
 * most one highlighted item, while leave clears it. A drop settles the configuration page, opens
 * edits, prefetches entities layer by layer, calls AddChild/RemoveChild per source, then saves on
 * a background task behind a waiting dialog and rolls back on failure.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Lantedor.Windows.Controls;

#endregion

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    ///     Manages browser drag and drop events
    /// </summary>
    public sealed class EntityBrowserDragDropManager : IDisposable
    {
        /// <summary>
        /// Amount the vertical offset moves on each drag-over event inside an edge band, so holding
        /// the pointer near an edge keeps scrolling in small steps.
        /// </summary>
        private const double ScrollOffset = 3;
        /// <summary>
        /// Height of the band at the top and bottom of the list box where a drag-over scrolls; the
        /// bottom band also grows by the horizontal scroll bar height when that bar is shown.
        /// </summary>
        private const double ScrollTolerance = 10;

        /// <summary>
        /// List of entity relations by entity type 
        /// </summary>
        private readonly Dictionary<EntityType, EntityRelation> m_managers = new Dictionary<EntityType, EntityRelation>();

        /// <summary>
        /// Hierarchical destination item for drag and drop operation
        /// </summary>
        private BrowserItem m_dropDestinationItem;

        /// <summary>
        /// Entity Browser instance
        /// </summary>
        private EntityBrowser m_entityBrowser;

        /// <summary>
        /// Gets the datastore proxy
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        /// <summary>
        /// Gets the workspace
        /// </summary>
        private IWorkspace Workspace { get; set; }

        /// <summary>
        /// List box control of the browser
        /// </summary>
        private ListBox m_listBox;

        /// <summary>
        /// Scroll viewer of the list box
        /// </summary>
        private ScrollViewer m_scrollViewer;

        /// <summary>
        /// Property holding the configuration page
        /// </summary>
        private IConfigurationPage m_page;

        /// <summary>
        /// Unsubscribe the environement
        /// </summary>
        public void Dispose()
        {
            // Only detaches the handlers; the relation table and stored references are kept.
            UnsubscribeEntityBrowser();
        }

        /// <summary>
        ///  Called when an item is dragged in the zone of the browser.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnEntityBrowserEntityDragEnter(object sender, EntityDragEnterEventArgs e)
        {
            ProcessDragEvent(e);
        }

        /// <summary>
        ///  Called when an item is dragged outside of the entity browser.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnEntityBrowserEntityDragLeave(object sender, EventArgs e)
        {
            // Passing null unhighlights the current destination without highlighting another one.
            HighlightItem(null);
        }

        /// <summary>
        ///  Called when an item is being dragged over the entity browser.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnEntityBrowserEntityDragOver(object sender, EntityDragOverEventArgs e)
        {
            // The list box and scroll viewer are found only once the browser's Loaded event fires;
            // before that, drag-over skips auto-scrolling but still evaluates the drop.
            if (m_listBox != null && m_scrollViewer != null)
            {
                var y = e.GetPosition(m_listBox).Y;
                double tolerance = ScrollTolerance;

                // A visible horizontal scroll bar covers the bottom of the list box, so its height
                // is added to the bottom band, letting scrolling start above the bar rather than
                // under it.
                if (m_scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                {
                    var horizontalScrollbar = m_scrollViewer.Template.FindName("PART_HorizontalScrollBar", m_scrollViewer) as ScrollBar;

                    if (horizontalScrollbar != null)
                    {
                        tolerance += horizontalScrollbar.ActualHeight;
                    }
                }

                // For a list box 300 high with no horizontal bar, y below 10 scrolls up by 3 and y
                // above 290 scrolls down by 3. With a bar 17 high, scrolling down starts above
                // 273. The top test uses the constant, so the bar never changes it.
                if (y < ScrollTolerance)
                    m_scrollViewer.ScrollToVerticalOffset(m_scrollViewer.VerticalOffset - ScrollOffset);
                else if (y > (m_listBox.ActualHeight - tolerance))
                    m_scrollViewer.ScrollToVerticalOffset(m_scrollViewer.VerticalOffset + ScrollOffset);
            }

            ProcessDragEvent(e);
        }

        /// <summary>
        ///  Called when an item is dropped.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnEntityBrowserEntityDropped(object sender, EntityDroppedEventArgs e)
        {
            ProcessDropEvent(e);
        }

        /// <summary>
        /// Called when the entity browser is loaded.
        /// </summary>
        private void OnEntityBrowserLoaded(object sender, RoutedEventArgs e)
        {
            // The search runs here because the browser's template children exist only once it is
            // loaded.
            m_listBox = m_entityBrowser.FindFirstVisualChildOfType<ListBox>();

            if (m_listBox != null)
            {
                m_scrollViewer = m_listBox.FindFirstVisualChildOfType<ScrollViewer>();
            }
        }

        /// <summary>
        /// Initialization of drag and drop for the browser
        /// </summary>
        /// <param name="workspace">Workspace</param>
        /// <param name="page">Configuration page</param>
        /// <param name="entityBrowser">Entity browser</param>
        public void Initialize(IWorkspace workspace, IConfigurationPage page, EntityBrowser entityBrowser)
        {
            // The workspace must not be null, since its Proxy is read on the next line.
            Workspace = workspace;
            Proxy = workspace.Proxy;
            m_page = page;

            // Dictionary.Add throws on a duplicate key, so Initialize can run only once per
            // instance.
            m_managers.Add(EntityType.SystemConfiguration, new SystemConfigurationHierarchicalRelation(workspace));
            m_managers.Add(EntityType.Area, new AreaHierarchicalRelation(workspace));
            m_managers.Add(EntityType.Door, new DoorHierarchicalRelation(workspace));
            m_managers.Add(EntityType.AccessZone, new AccessPointGroupHierarchicalRelation(workspace));
            m_managers.Add(EntityType.Elevator, new AccessPointGroupHierarchicalRelation(workspace));
            m_managers.Add(EntityType.IntrusionZone, new IntrusionAreaHierarchicalRelation(workspace));
            m_managers.Add(EntityType.LprUnit, new LprUnitHierarchicalRelation(workspace));
            m_managers.Add(EntityType.Partition, new PartitionHierarchicalRelation(workspace));
            m_managers.Add(EntityType.Network, new NetworkHierarchicalRelation(workspace));
            m_managers.Add(EntityType.AccessPoint, new AccessPointHierarchicalRelation(workspace));
            m_managers.Add(EntityType.Device, new DeviceHierarchicalRelation(workspace));
            m_managers.Add(EntityType.UserGroup, new UserGroupHierarchicalRelation(workspace));
            m_managers.Add(EntityType.Cardholder, new CardholderHierarchicalRelation(workspace));
            m_managers.Add(EntityType.CardholderGroup, new CardholderGroupHierarchicalRelation(workspace));
            m_managers.Add(EntityType.ParkingZone, new ParkingZoneHierarchicalRelation(workspace));
            m_managers.Add(EntityType.CustomEntity, new CustomEntityHierarchicalRelation(workspace));

            // SubscribeEntityBrowser does nothing when this is null, leaving drag and drop
            // inactive.
            m_entityBrowser = entityBrowser;

            SubscribeEntityBrowser();
        }

        /// <summary>
        ///     Validate all source sent is movable or copyable to the given destination.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns>True if all selection can be placed into the destination</returns>
        private bool ValidateDestination(List<BrowserItem> source, BrowserItem destination)
        {
            // Without a destination item, no effect can be allowed.
            if (destination == null)
            {
                return false;
            }

            //we cannot drop on it self
            if (source.Any(x => x.Guid == destination.Guid))
            {
                return false;
            }

            //we cannot drop somewhere down his hierarchy (Partition included)
            for (var destinationParent = destination.Parent;
                 destinationParent != null;
                 destinationParent = destinationParent.Parent)
            {
                // Walks up the browser tree. If the destination is C under B under A and A is
                // being dragged, A's Guid matches on the second step and the drop is refused.
                if (source.Select(sourceItem => sourceItem.Guid).Contains(destinationParent.Guid))
                {
                    return false;
                }
            }

            //destination hierarchical parent cannot be a source child, unless top level partition. also applies to specific partition.
            var destinationEntity = destination.Entity;
            // The browser tree shows only one path to the destination, so this check uses the
            // entity's own parent graph. A source that is a parent through another path is refused
            // as well. Hierarchical types are checked against hierarchical parents only, other
            // types against all parents.
            if (destinationEntity != null)
            {
                var destinationParents = new List<Guid>();

                if (GlobalTypes.HierarchichalEntityTypes.Contains(destinationEntity.Type))
                {
                    destinationEntity.GetAllHierarchicalParents(ref destinationParents);
                }
                else
                {
                    destinationEntity.GetAllParents(ref destinationParents);
                }

                if (source.Any(browserItem => destinationParents.Contains(browserItem.Guid)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///     Evaluate allow effects for a given destination.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private DragDropEffects EvaluateAllowedEffects(EntityDragDropEventArgs e)
        {
            var result = DragDropEffects.None;

            // A null or empty selection, or a missing destination, yields None.
            if (e.Destination != null && e.SourceItems != null && e.SourceItems.Count > 0)
            {
                //Check for Control is set on Windows Form Integration
                bool ctrl = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;

                var supportAdd = true;
                var supportCopy = true;
                var supportRemove = true;

                foreach (var item in e.SourceItems)
                {
                    // The flags are accumulated with AND, so one failing item disables that effect
                    // for the whole selection. Copy additionally requires that add has held so
                    // far, so copy is never allowed if add fails for any item.
                    supportAdd &= SupportsAdd(item, e.Destination);
                    supportCopy &= supportAdd && SupportsCopy(item, e.Destination);
                    supportRemove &= SupportsRemove(item, e.Destination);
                }

                //By default or "Move"
                if (supportAdd && supportRemove && !ctrl)
                {
                    result |= DragDropEffects.Move;
                }
                //"Copy"
                else if (supportCopy && ctrl)
                {
                    result |= DragDropEffects.Copy;
                }
            }

            return result;
        }

        /// <summary>
        ///     Verify if destination support "add child" from source.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        private bool SupportsAdd(BrowserItem source, BrowserItem destination)
        {
            // Dropping onto the item's current parent is not an add. The destination's type must
            // be registered and its relation must list the source type before the relation itself
            // is asked.
            if (destination != source.Parent && m_managers.ContainsKey(destination.Type))
            {
                EntityRelation entityRelation = m_managers[destination.Type];

                if (entityRelation.SupportedTypes.Contains(source.Type))
                {
                    return entityRelation.SupportsAdd(destination.Entity, source.Entity);
                }
            }

            return false;
        }

        /// <summary>
        ///     Verify if destination support "add copy" from source.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        private bool SupportsCopy(BrowserItem source, BrowserItem destination)
        {
            // Items with no browser parent can never be copied. Otherwise the same checks as
            // SupportsAdd apply, and the destination's specific partition is also passed to the
            // relation.
            if (source.Parent != null && destination != source.Parent && m_managers.ContainsKey(destination.Type))
            {
                EntityRelation entityRelation = m_managers[destination.Type];

                if (entityRelation.SupportedTypes.Contains(source.Type))
                {
                    return entityRelation.SupportsCopy(destination.Entity, source.Entity, destination.SpecificPartition);
                }
            }

            return false;
        }

        /// <summary>
        ///     Verify if source support "remove parent".
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        private bool SupportsRemove(BrowserItem source, BrowserItem destination)
        {
            // An item without a browser parent has nothing to be removed from, so removal counts
            // as supported and such items can be moved whenever add is supported.
            if (source.Parent == null)
            {
                return true;
            }

            if (destination != source.Parent && m_managers.ContainsKey(destination.Type))
            {
                EntityRelation entityRelation = m_managers[destination.Type];

                if (entityRelation.SupportedTypes.Contains(source.Type))
                {
                    BrowserItem parent = source.Parent;

                    // The destination's relation only gates that the source type is accepted; the
                    // old parent's relation decides the removal, and an unregistered parent type
                    // means removal is unsupported.
                    if (m_managers.ContainsKey(parent.Type))
                    {
                        EntityRelation parentManager = m_managers[parent.Type];
                        return parentManager.SupportsRemove(parent.Entity, source.Entity);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Highlighted item
        /// </summary>
        /// <param name="item">Brwoser item</param>
        private void HighlightItem(BrowserItem item)
        {
            // Passing the same item again does nothing, so repeated drag-over events on one item
            // do not flicker. The old item is cleared before the new one is set, keeping at most
            // one highlighted.
            if (item != m_dropDestinationItem)
            {
                if (m_dropDestinationItem != null)
                    m_dropDestinationItem.IsHighlighted = false;

                m_dropDestinationItem = item;

                if (m_dropDestinationItem != null)
                    m_dropDestinationItem.IsHighlighted = true;
            }
        }

        /// <summary>
        /// Event raised before the start of a drag and drop operation
        /// </summary>
        /// <param name="source">Event sender</param>
        /// <param name="cancel">Flag to cancel event</param>
        /// <returns>Information object from the given event, null if a BrowserItem or List of BrowserItem is not provided</returns>
        private object OnEntityBrowserBeforeDrag(object source, out bool cancel)
        {
            // The drag is cancelled when the browser has no provider, the provider does not
            // support drag and drop, or the source is neither a BrowserItem nor a list of them.
            if (m_entityBrowser.Provider != null && m_entityBrowser.Provider.SupportsDragDrop)
            {
                if (source is BrowserItem)
                {
                    var result = (BrowserItem)source;
                    cancel = false;

                    return result;
                }

                if (source is List<BrowserItem>)
                {
                    var result = (List<BrowserItem>)source;
                    // A single-element list is unwrapped, so the browser receives the item itself.
                    if (result.Count == 1)
                    {
                        cancel = false;
                        return result[0];
                    }

                    cancel = false;
                    return result;
                }
            }

            cancel = true;
            return null;
        }

        /// <summary>
        /// Shared by enter and over events. Effects are reset first, so an early return leaves None
        /// and the drop is refused. The destination is highlighted only when some effect is
        /// allowed; otherwise any highlight is cleared.
        /// </summary>
        private void ProcessDragEvent(EntityDragDropEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            if (!ValidateDestination(e.SourceItems, e.Destination))
            {
                return;
            }

            BrowserItem destinationItem = null;

            e.Effects = EvaluateAllowedEffects(e);
            if (e.Effects != DragDropEffects.None)
            {
                destinationItem = e.Destination;
            }

            HighlightItem(destinationItem);
        }

        /// <summary>
        /// Applies the drop to the datastore. Every entity put into edit is recorded in
        /// editedEntities and later gets EndEdit, either after the save task or directly when
        /// nothing changed.
        /// </summary>
        private void ProcessDropEvent(EntityDroppedEventArgs e)
        {
            HighlightItem(null);

            //if current configuration page is dirty, ask to save it before continuing with the entity browser update
            if (m_page != null)
            {
                // The page is cleared whatever the answer, including cancel, because DisplayEntity
                // runs before the null check.
                bool? result = m_page.EndModifications();

                //clear page
                m_page.DisplayEntity(Guid.Empty);

                //if user clicked cancel, stop here
                if (result == null) return;

                //if user clicked no, cancel datastore changes made so far
                if (result == false)
                {
                    Proxy.EntityManager.Rollback();
                }
            }

            // changes becomes true if any AddChild or RemoveChild reports a change. A parent
            // shared by several sources is added to the list once per source, matching one EndEdit
            // to each BeginEdit.
            bool changes = false;
            var editedEntities = new List<IBOEntity>();
            IBOEntity destination = Proxy.EntityManager.GetEntity<IBOEntity>(e.Destination.Guid);
            EntityType destinationType = e.Destination.Type;
            IBOPartition destPartition = Proxy.EntityManager.GetEntity<IBOPartition>(e.Destination.SpecificPartition);

            // An unresolved destination ends the drop before any BeginEdit, so there is nothing to
            // end.
            if (destination == null) return;

            destination.BeginEdit();
            editedEntities.Add(destination);

            // The partition is put into edit only when it is a different entity from the
            // destination, which avoids a second BeginEdit on the same entity.
            if (destPartition != null && destPartition.EntityGuid != destination.EntityGuid)
            {
                destPartition.BeginEdit();
                editedEntities.Add(destPartition);
            }

            // Starts as the system configuration Guid and is replaced by the system's default
            // network only in the network view or a view derived from it; it is used by the copy
            // step further down.
            Guid defaultNetwork = Synergis.Common.Guids.SystemConfiguration;
            if ((m_entityBrowser.ViewType == typeof(EntityBrowserNetworkView)) ||
                m_entityBrowser.ViewType.IsSubclassOf(typeof(EntityBrowserNetworkView)))
            {
                IBOSystemConfiguration sys = Proxy.EntityManager.SystemConfiguration;
                defaultNetwork = sys.DefaultNetwork;
            }

            // The loop has no exit test in its header. Each pass lets the relations add entities
            // needed at hierarchy level depth, then runs the query so the next pass sees them
            // loaded, and stops when a pass adds nothing. If relations add entries at depths 0 and
            // 1 only, two queries run and the third pass exits.
            for (int depth = 0;; depth++)
            {
                //Pre-fetch all entities the relations will be using
                var query = new EntityGuidQuery();

                //Go through all the dropped items and the source 
                foreach (var sourceItem in e.SourceItems)
                {
                    IBOEntity source = sourceItem.Entity;

                    IBOEntity sourceParent = null;
                    EntityType sourceParentType = 0;
                    // A top-level item of a hierarchical type is treated as a child of the system
                    // configuration. Other top-level items keep a null parent.
                    if (sourceItem.Parent == null)
                    {
                        if (GlobalTypes.HierarchichalEntityTypes.Contains(sourceItem.Entity.Type))
                        {
                            sourceParent = Proxy.EntityManager.GetEntity<IBOEntity>(Synergis.Common.Guids.SystemConfiguration);
                            sourceParentType = EntityType.SystemConfiguration;
                        }
                    }
                    else
                    {
                        sourceParent = Proxy.EntityManager.GetEntity<IBOEntity>(sourceItem.Parent.Guid);
                        sourceParentType = sourceItem.Parent.Type;
                    }


                    EntityRelation sourceRelation;
                    if (m_managers.TryGetValue(sourceParentType, out sourceRelation))
                        sourceRelation.FillPrefetchQuery(query, source, sourceParent, depth);

                    EntityRelation newRelation;
                    if (m_managers.TryGetValue(sourceParentType, out newRelation))
                        newRelation.FillPrefetchQuery(query, source, destination, depth);
                }

                //Confirm we pre-fetching more item for this layer of hierarchical item.
                if (query.QueryData.Count <= 0)
                    break;

                Proxy.EntityManager.ExecuteEntityQuery(query);
            }

            // Repeats the parent resolution used for prefetching, and also fetches the old
            // parent's specific partition for RemoveChild.
            foreach (BrowserItem sourceItem in e.SourceItems)
            {
                IBOEntity source = sourceItem.Entity;

                IBOEntity sourceParent = null;
                IBOPartition sourcePpartition = null;
                EntityType sourceParentType = 0;
                if (sourceItem.Parent == null)
                {
                    if (GlobalTypes.HierarchichalEntityTypes.Contains(sourceItem.Entity.Type))
                    {
                        sourceParent = Proxy.EntityManager.GetEntity<IBOEntity>(Synergis.Common.Guids.SystemConfiguration);
                        sourceParentType = EntityType.SystemConfiguration;
                    }
                }
                else
                {
                    sourceParent = Proxy.EntityManager.GetEntity<IBOEntity>(sourceItem.Parent.Guid);
                    sourcePpartition = Proxy.EntityManager.GetEntity<IBOPartition>(sourceItem.Parent.SpecificPartition);
                    sourceParentType = sourceItem.Parent.Type;
                }

                source.BeginEdit();
                editedEntities.Add(source);

                // Effects are re-evaluated over the whole selection on each pass, rather than
                // reused from the drag events.
                e.Effects = EvaluateAllowedEffects(e);
                bool isCopyEffect = (e.Effects & DragDropEffects.Copy) == DragDropEffects.Copy;
                bool isMoveEffect = (e.Effects & DragDropEffects.Move) == DragDropEffects.Move;

                if (m_managers.ContainsKey(destinationType))
                {
                    if (isMoveEffect)
                    {
                        // A move adds the source to the destination, then removes it from the old
                        // parent through the old parent's relation, passing both partitions. The
                        // removal runs only when the old parent resolved and its type is
                        // registered, so a top-level non-hierarchical item is only added.
                        changes |= m_managers[destinationType].AddChild(destination, source, destPartition);

                        if (sourceParent != null && m_managers.ContainsKey(sourceParentType))
                        {
                            editedEntities.Add(sourceParent);
                            sourceParent.BeginEdit();
                            if (sourcePpartition != null)
                            {
                                editedEntities.Add(sourcePpartition);
                                sourcePpartition.BeginEdit();
                            }


                            changes |= m_managers[sourceParentType].RemoveChild(sourceParent, source, destination, sourcePpartition,
                                                                                destPartition);
                        }
                    }
                    else if (isCopyEffect)
                    {
                        // A copy only adds; the source stays under its old parent.
                        changes |= m_managers[destinationType].AddChild(destination, source, destPartition);
                    }

                    //fix for DE13367 to copy to/from default network
                    bool sourceHasDefaultNetworkForParent = source.HierarchicalParents.Contains(defaultNetwork);
                    // Only on a copy, a source that already has the default network among its
                    // hierarchical parents is added again as that entity's hierarchical child.
                    // This step does not set changes, so on its own it does not trigger a save.
                    if (sourceHasDefaultNetworkForParent && !isMoveEffect && isCopyEffect)
                    {
                        IBOEntity defaultNetworkEntity = Proxy.EntityManager.GetEntity<IBOEntity>(defaultNetwork);
                        if (defaultNetworkEntity != null)
                            defaultNetworkEntity.AddHierarchicalChildren(sourceItem.Guid);
                    }
                }
            }

            //changes were made to the datastore, save them
            if (changes)
            {
                // UpdateDS fills this on the worker thread; it is read only after Result has
                // waited for the task.
                SystemError error = null;
                var waitingDlg = new EmoWaitingDlg(TLanguage.GetString(8537));
                // Captured on the calling thread so the dialog-closing continuation runs there.
                // The EndEdit continuation is given no scheduler and runs on the default one.
                TaskScheduler savingUITS = TaskScheduler.FromCurrentSynchronizationContext();

                // The datastore save runs on a pool task and returns a success flag.
                Task<bool> updateTask = Task<bool>.Factory.StartNew(() => Proxy.EntityManager.UpdateDS(out error));
                // This continuation has no options, so EndEdit runs for every edited entity
                // whether the save succeeded or failed.
                updateTask.ContinueWith(x =>
                {
                    foreach (IBOEntity entity in editedEntities)
                    {
                        entity.EndEdit();
                    }
                });

                updateTask.ContinueWith(x =>
                {
                    waitingDlg.IsWaiting = false;
                    waitingDlg.WaitingMessages.Clear();
                }, savingUITS);

                waitingDlg.Owner = Workspace.ActiveMonitor.Window;
                waitingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                waitingDlg.ShowDialogIfNeeded();

                // Result blocks until the save task has finished.
                bool status = updateTask.Result;
                //if error, warn user and rollback datastore
                if (!status)
                {
                    // On failure, the datastore changes are rolled back, and a warning is shown
                    // only when an error object was returned.
                    Proxy.EntityManager.Rollback();
                    if (error != null)
                    {
                        Action displayMessageDelegate = () =>
                        {
                            EmoMessageBox.Show(TLanguage.GetString(1307),
                                               TLanguage.GetString(error.ResourceId),
                                               TLanguage.GetString(19),
                                               EmoMessageBoxImage.Warning);
                        };

                        // Posted through the current thread's dispatcher, so the message box
                        // appears after this handler returns.
                        Dispatcher.CurrentDispatcher.BeginInvoke(displayMessageDelegate);
                        return;
                    }
                }
            }
            else
            {
                // Nothing changed, so edits are ended directly, with no save and no dialog.
                foreach (IBOEntity entity in editedEntities)
                {
                    entity.EndEdit();
                }
            }
        }

        /// <summary>
        /// Event subscriptions
        /// </summary>
        private void SubscribeEntityBrowser()
        {
            // Loaded is subscribed together with the drag events so the list box lookup happens
            // when the browser loads.
            if (m_entityBrowser != null)
            {
                m_entityBrowser.BeforeDrag += OnEntityBrowserBeforeDrag;
                m_entityBrowser.EntityDragEnter += OnEntityBrowserEntityDragEnter;
                m_entityBrowser.EntityDragOver += OnEntityBrowserEntityDragOver;
                m_entityBrowser.EntityDragLeave += OnEntityBrowserEntityDragLeave;
                m_entityBrowser.EntityDropped += OnEntityBrowserEntityDropped;
                m_entityBrowser.Loaded += OnEntityBrowserLoaded;
            }
        }

        /// <summary>
        /// Unsubscribe all events
        /// </summary>
        private void UnsubscribeEntityBrowser()
        {
            // It happens when this class is not initialized because browser is used for History Search.
            if (m_entityBrowser != null)
            {
                // Removes the same handler methods that SubscribeEntityBrowser added, so the
                // delegates match.
                m_entityBrowser.BeforeDrag -= OnEntityBrowserBeforeDrag;
                m_entityBrowser.EntityDragEnter -= OnEntityBrowserEntityDragEnter;
                m_entityBrowser.EntityDragOver -= OnEntityBrowserEntityDragOver;
                m_entityBrowser.EntityDragLeave -= OnEntityBrowserEntityDragLeave;
                m_entityBrowser.EntityDropped -= OnEntityBrowserEntityDropped;
                m_entityBrowser.Loaded -= OnEntityBrowserLoaded;
            }
        }
    }
}

/*
 * Builds a grouped, name-sorted list of the access point groups reachable from one area's three
 * side access points (entrance, exit, captive), and keeps that list in step with datastore
 * changes. Refresh resolves the area and its three sides, collects the parent groups of their
 * child access points, prefetches them and creates an item for each. Proxy invalidation events are
 * filtered under a lock on m_dicItems and applied on the dispatcher thread; updates flagged for
 * addressing trigger a set diff against m_hashMembers that adds or removes items. Item Modified
 * events are forwarded as Modified except while an update batch is being applied. Initialize must
 * run before Refresh or any add/remove call, because Proxy stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using System.Collections;
using System.ComponentModel;
using System.Windows.Threading;
using Lantedor.Directory.Proxy.Helpers;

namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    public sealed class AreaDoorListPresenter : DependencyObject, IEventLauncherSynchronize, IDisposable
    {
        /// <summary>
        /// Items keyed by group guid; also the lock object shared by Refresh, MembershipInvalidated
        /// and the invalidation filter.
        /// </summary>
        private readonly Dictionary<Guid, AreaChildItem> m_dicItems = new Dictionary<Guid, AreaChildItem>();

        /// <summary>
        /// Backing list of the view; a plain List, so the view only sees changes after
        /// m_view.Refresh().
        /// </summary>
        private readonly List<AreaChildItem> m_items = new List<AreaChildItem>();

        /// <summary>
        /// Mirror of the dictionary keys, kept as a set so MembershipInvalidated can diff it
        /// against the current groups.
        /// </summary>
        private readonly HashSet<Guid> m_hashMembers = new HashSet<Guid>();

        private IDatastoreProxy m_proxy;

        private IBOArea m_boArea;

        /// <summary>
        /// The three side access points found by GetChildAccessPoints; all three must be set for
        /// GetAllAccessPointGroups to return anything.
        /// </summary>
        private IBOAccessPoint m_boCaptiveAccessPoint;

        private IBOAccessPoint m_boEntranceAccessPoint;

        private IBOAccessPoint m_boExitAccessPoint;

        private readonly ICollectionView m_view;

        /// <summary>
        /// True while InternalUpdateItems runs, so item changes caused by datastore updates are not
        /// reported as user modifications.
        /// </summary>
        private bool m_isUpdating;

        public event EventHandler Modified;

        /// <summary>
        /// Guid.Empty until a Refresh has resolved an area.
        /// </summary>
        public Guid Area {
            get {
                if (m_boArea != null) {
                    return m_boArea.EntityGuid;
                }

                return Guid.Empty;
            }
        }

        public bool Synchronize => false;

        public ICollectionView View => m_view;

        private IDatastoreProxy Proxy => m_proxy;

        /// <summary>
        /// Groups the rows by GroupName and sorts them by Name within each group.
        /// </summary>
        public AreaDoorListPresenter()
        {
            m_view = CollectionViewSource.GetDefaultView(m_items);
            m_view.GroupDescriptions.Add(new PropertyGroupDescription(AreaChildItem.GroupNameProperty.Name));
            m_view.SortDescriptions.Add(new SortDescription(AreaChildItem.NameProperty.Name, ListSortDirection.Ascending));
        }

        public void Initialize(IDatastoreProxy proxy)
        {
            m_proxy = proxy;
            SubscribeProxy();
        }

        public void AddChild(Guid guidEntity)
        {
            var lstEntities = new List<Guid>();
            lstEntities.Add(guidEntity);
            AddChildren(lstEntities);
        }

        /// <summary>
        /// Throws unless an earlier Refresh resolved an area; a null list is ignored.
        /// </summary>
        public void AddChildren(List<Guid> entities)
        {
            if (entities == null) {
                return;
            }

            if (m_boArea == null) {
                throw new Exception("We dont have a valid area to configure");
            }

            foreach (var guidEntity in entities) {
                var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);
                AreaHierarchicalRelation.AddChild(m_boArea, boEntity);
                // Rebuilds the whole list after each entity, so adding n entities costs n full
                // rebuilds.
                Refresh(Area);
            }
        }

        public void RemoveChild(Guid guidEntity)
        {
            var lstEntities = new List<Guid>();
            lstEntities.Add(guidEntity);
            RemoveChildren(lstEntities);
        }

        /// <summary>
        /// No Refresh follows here; the list catches up through a later Refresh or through an
        /// addressing update handled by OnProxyEntityInvalidated.
        /// </summary>
        public void RemoveChildren(List<Guid> lstEntities)
        {
            if (lstEntities == null) {
                return;
            }

            if (m_boArea == null) {
                throw new Exception("We dont have a valid area to configure");
            }

            foreach (var guidEntity in lstEntities) {
                var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);
                AreaHierarchicalRelation.RemoveChild(m_boArea, boEntity);
            }
        }

        /// <summary>
        /// Returns the distinct parent groups of the child access points of all three sides, in the
        /// order first met, entrance and exit before captive; if any side is missing the result is
        /// empty. Example: entrance children a1, a2, exit child a3, with a1 and a3 under group G
        /// and a2 under H, gives [G, H].
        /// </summary>
        private List<Guid> GetAllAccessPointGroups()
        {
            var lstEntities = new List<Guid>();
            if (m_boEntranceAccessPoint != null
                && m_boExitAccessPoint != null
                && m_boCaptiveAccessPoint != null) {
                var doorEntities = new List<Guid>();
                doorEntities.AddRange(m_boEntranceAccessPoint.Children);
                doorEntities.AddRange(m_boExitAccessPoint.Children);
                var captiveEntities = new List<Guid>();
                captiveEntities.AddRange(m_boCaptiveAccessPoint.Children);
                // Loads the access points in two batches so the GetEntity calls below are served
                // from what was fetched.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, doorEntities, EntityType.AccessPoint, ValidFlags.Fetch, SortingOption.SortByName);
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, captiveEntities, EntityType.AccessPoint, ValidFlags.Fetch, SortingOption.SortByName);
                foreach (var entityGuid in doorEntities) {
                    var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(entityGuid);
                    if (accessPoint != null) {
                        var parentAPG = accessPoint.GetParentAPG();
                        var apg = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(parentAPG);
                        if (apg != null && apg.Type == EntityType.AccessPointGroup) {
                            if (!lstEntities.Contains(apg.EntityGuid)) {
                                lstEntities.Add(apg.EntityGuid);
                            }
                        }
                    }
                }

                foreach (var entityGuid in captiveEntities) {
                    var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(entityGuid);
                    if (accessPoint != null) {
                        var parentAPG = accessPoint.GetParentAPG();
                        var apg = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(parentAPG);
                        if (apg != null) {
                            if (!lstEntities.Contains(apg.EntityGuid) && apg.Type == EntityType.AccessPointGroup) {
                                if (!lstEntities.Contains(apg.EntityGuid)) {
                                    lstEntities.Add(apg.EntityGuid);
                                }
                            }
                        }
                    }
                }
            }

            return lstEntities;
        }

        /// <summary>
        /// Only access point groups are added; an entity that no longer resolves can still be
        /// removed. Returns true when the item list changed.
        /// </summary>
        private bool ProcessItem(Guid guidEntity, bool bAdd)
        {
            bool bModified = false;
            var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);
            if (boEntity != null) {
                switch (boEntity.Type) {
                    case EntityType.AccessPointGroup: {
                            if (bAdd) {
                                if (InsertItem(guidEntity) != null) {
                                    bModified = true;
                                }
                            } else {
                                if (RemoveItem(guidEntity)) {
                                    bModified = true;
                                }
                            }
                            break;
                        }
                    default: {
                            break;
                        }
                }
            } else {
                if (!bAdd) {
                    if (RemoveItem(guidEntity)) {
                        bModified = true;
                    }
                }
            }

            return bModified;
        }

        /// <summary>
        /// If the area does not resolve, nothing changes and the previous area and items stay.
        /// Otherwise all three collections are cleared together, the sides are found again and
        /// every group is inserted anew.
        /// </summary>
        public void Refresh(Guid guidArea)
        {
            lock (m_dicItems) {
                var boArea = Proxy.EntityManager.GetEntity<IBOArea>(guidArea);
                if (boArea != null) {
                    m_boArea = boArea;
                    m_dicItems.Clear();
                    m_hashMembers.Clear();
                    m_items.Clear();
                    GetChildAccessPoints();
                    var lstGuid = GetAllAccessPointGroups();
                    // The dictionary was just cleared, so this prefetches every group in the list.
                    Prefetch(lstGuid.Except(m_dicItems.Keys));
                    foreach (Guid guid in lstGuid) {
                        InsertItem(guid);
                    }

                    // Needed because m_items raises no change notifications.
                    m_view.Refresh();
                }
            }
        }

        private void SubscribeProxy()
        {
            if (m_proxy != null) {
                m_proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        private void UnsubscribeProxy()
        {
            if (m_proxy != null && m_proxy.EntityManager != null) {
                m_proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// The sides are cleared first so a side from a previous area cannot survive. Only an area
        /// with exactly three children is read; a child with any other side or one that does not
        /// resolve is skipped, and if two children share a side the later one wins.
        /// </summary>
        private void GetChildAccessPoints()
        {
            m_boEntranceAccessPoint = null;
            m_boExitAccessPoint = null;
            m_boCaptiveAccessPoint = null;
            if (m_boArea != null) {
                var lstChildren = m_boArea.Children;
                if (lstChildren.Count == 3) {
                    foreach (Guid guidChild in lstChildren) {
                        var child = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guidChild);
                        if (child != null) {
                            switch (child.AccessPointSide) {
                                case AccessPointSide.Entrance: {
                                        m_boEntranceAccessPoint = child;
                                        break;
                                    }

                                case AccessPointSide.Exit: {
                                        m_boExitAccessPoint = child;
                                        break;
                                    }

                                case AccessPointSide.None: {
                                        m_boCaptiveAccessPoint = child;
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each out value stays Guid.Empty when the door or that side does not resolve.
        /// </summary>
        private void GetDoorSides(Guid guidDoor, out Guid guidSideA, out Guid guidSideB)
        {
            guidSideA = Guid.Empty;
            guidSideB = Guid.Empty;
            var boDoor = Proxy.EntityManager.GetEntity<IBODoor>(guidDoor);
            if (boDoor == null) {
                return;
            }

            boDoor.FetchDoorSides(out IBOAccessPoint boSideA, out IBOAccessPoint boSideB);
            if (boSideA != null) {
                guidSideA = boSideA.EntityGuid;
            }

            if (boSideB != null) {
                guidSideB = boSideB.EntityGuid;
            }
        }

        /// <summary>
        /// Returns null for a guid already listed or an entity that does not resolve. A new item is
        /// subscribed to and added to the dictionary, set and list together, keeping the three
        /// collections in step.
        /// </summary>
        private AreaChildItem InsertItem(Guid guidEntity)
        {
            if (m_dicItems.ContainsKey(guidEntity)) {
                return null;
            }

            var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);
            if (boEntity != null) {
                AreaChildItem item = null;
                switch (boEntity.Type) {
                    case EntityType.AccessPointGroup: {
                            item = new DoorItem(boEntity as IBODoor, Proxy, m_boArea, m_boEntranceAccessPoint, m_boExitAccessPoint, m_boCaptiveAccessPoint);
                            break;
                        }
                }

                item.Modified += OnItemModified;
                m_hashMembers.Add(guidEntity);
                m_dicItems.Add(guidEntity, item);
                m_items.Add(item);
                return item;
            }

            return null;
        }

        /// <summary>
        /// Removes the item from all three collections; returns false when the guid was not listed.
        /// </summary>
        private bool RemoveItem(Guid guidEntity)
        {
            if (!m_dicItems.TryGetValue(guidEntity, out AreaChildItem item)) {
                return false;
            }

            m_items.Remove(item);
            m_hashMembers.Remove(guidEntity);
            return m_dicItems.Remove(guidEntity);
        }

        /// <summary>
        /// Applies one batch of filtered updates: name and icon changes go straight to listed
        /// items, a parent change of an access point or a children change of a group refreshes that
        /// door item's sides, and deleted or unresolved entities are skipped. Addressing changes
        /// are collected and handled by one MembershipInvalidated call after the batch. The finally
        /// block clears m_isUpdating even if an update throws.
        /// </summary>
        private void InternalUpdateItems(IEnumerable<EventUpdateData> updates)
        {
            try {
                m_isUpdating = true;
                bool bMemberDirty = false;
                foreach (EventUpdateData update in updates) {
                    Guid guidEntity = update.EntityGuid;
                    var nFlags = update.ValidFlag;
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);
                    if (entity != null && !entity.Deleted) {
                        if (nFlags.HasFlag(ValidFlags.NameUpdated) && m_dicItems.TryGetValue(guidEntity, out AreaChildItem item)) {
                            item.Name = entity.Name;
                        }

                        if (nFlags.HasFlag(ValidFlags.Icon) && m_dicItems.TryGetValue(guidEntity, out AreaChildItem iconItem)) {
                            iconItem.UpdateIcon();
                        }

                        if (nFlags.HasFlag(ValidFlags.UpdateAddressing)) {
                            bMemberDirty = true;
                        }

                        switch (entity.Type) {
                            case EntityType.AccessPoint: {
                                    if (nFlags.HasFlag(ValidFlags.ParentIdUpdated)) {
                                        var boAccessPoint = (IBOAccessPoint)entity;
                                        if (m_dicItems.TryGetValue(boAccessPoint.Door, out AreaChildItem parentItem)) {
                                            if (parentItem is DoorItem doorItem) {
                                                doorItem.RefreshSides();
                                            }
                                        }
                                    }

                                    break;
                                }

                            case EntityType.AccessPointGroup: {
                                    if (nFlags.HasFlag(ValidFlags.ChildrenUpdated) && m_dicItems.TryGetValue(guidEntity, out AreaChildItem groupItem)) {
                                        if (groupItem is DoorItem doorItem) {
                                            doorItem.RefreshSides();
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                }

                if (bMemberDirty) {
                    MembershipInvalidated();
                }
            }
            finally {
                m_isUpdating = false;
            }
        }

        /// <summary>
        /// Runs the batch on this object's dispatcher thread, directly when already on it,
        /// otherwise queued. m_proxy is checked when the action runs, so a batch queued before
        /// Dispose is dropped.
        /// </summary>
        private void InternalUpdateItemsSafe(IEnumerable<EventUpdateData> updates)
        {
            Action a = () => {
                if (m_proxy != null) {
                    InternalUpdateItems(updates);
                }
            };
            if (Dispatcher.CheckAccess()) {
                a();
            }
            else {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, a);
            }
        }

        /// <summary>
        /// Suppressed during an update batch; otherwise raised to listeners.
        /// </summary>
        private void OnModified()
        {
            if (m_isUpdating) {
                return;
            }

            if (Modified != null) {
                Modified(this, EventArgs.Empty);
            }
        }

        private void Prefetch(IEnumerable<Guid> entities)
        {
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, entities, EntityType.AccessPointGroup, ValidFlags.StandardPrefetch, SortingOption.SortByName);
        }

        /// <summary>
        /// Keeps only updates for the area itself or for listed groups; the lock guards the key
        /// lookup against a concurrent Refresh, and the work is then marshalled to the dispatcher.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (m_boArea == null) {
                return;
            }

            Guid guidArea = m_boArea.EntityGuid;
            var lstRelevantUpdates = new List<EventUpdateData>();
            lock (m_dicItems) {
                foreach (EventUpdateData item in e.Updates) {
                    Guid guidItem = item.EntityGuid;
                    if (guidItem == guidArea || m_dicItems.ContainsKey(guidItem)) {
                        lstRelevantUpdates.Add(item);
                    }
                }
            }

            if (lstRelevantUpdates.Count > 0) {
                InternalUpdateItemsSafe(lstRelevantUpdates);
            }
        }

        /// <summary>
        /// Diffs the current groups against m_hashMembers. Example: members {G, H} and current
        /// groups {H, K} add K and remove G.
        /// </summary>
        private void MembershipInvalidated()
        {
            lock (m_dicItems) {
                bool bModified = false;
                var addedGroups = new HashSet<Guid>();
                addedGroups.UnionWith(GetAllAccessPointGroups());
                addedGroups.ExceptWith(m_hashMembers);
                foreach (Guid item in addedGroups) {
                    bModified |= ProcessItem(item, true);
                }

                var removedGroups = new HashSet<Guid>(m_hashMembers);
                var allGroups = new HashSet<Guid>();
                allGroups.UnionWith(GetAllAccessPointGroups());
                removedGroups.ExceptWith(allGroups);
                foreach (Guid item in removedGroups) {
                    bModified |= ProcessItem(item, false);
                }

                // After any change all listed groups are prefetched and the view refresh is queued
                // on the dispatcher.
                if (bModified) {
                    Prefetch(m_dicItems.Keys);
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(m_view.Refresh));
                }
            }
        }

        private void OnItemModified(object sender, EventArgs e)
        {
            OnModified();
        }

        /// <summary>
        /// After this the proxy is null, so queued update actions do nothing.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeProxy();
            m_proxy = null;
        }
    }
}

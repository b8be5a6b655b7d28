/*
 * Edits which rules, cardholders and cardholder groups an area's two door-sensor access points
 * (side A and side B) grant, shown as one AccessMember row per entity with a chosen DoorSide.
 * LoadConfig caches the side A and side B access points, copies their current members into
 * SideAMembers and SideBMembers, and rebuilds the row list from those two Guid lists. Row edits,
 * AddAreaMembers and RemoveAccessMembers change only the in-memory lists and mark the page
 * changed. SaveState writes the rows back to the access points. Remote invalidations of the area
 * or of a cached access point reload everything, rolling back unsaved edits first when needed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Themes;
using Lantedor.Windows.Controls;
using AreaBO = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOArea;
using DoorBO = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBODoor;

namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    /// <summary>
    /// Configuration sub-page for area entities; Enter maps to access point side A and Exit to side
    /// B throughout.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Area)]
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    public sealed class AreaPropertiesPagePresenter : ConfigurationSubPagePresenter
    {
        #region Enums

        /// <summary>
        /// BothSides puts a member on side A and side B, Enter on side A only, Exit on side B only;
        /// None is rejected by the AccessMember constructor and is never offered in its Sides list.
        /// </summary>
        public enum DoorSide : short
        {
            None = 0,
            [Enumeration(ResourceId = 10228)] Enter = 1,
            [Enumeration(ResourceId = 10229)] Exit = 2,
            [Enumeration(ResourceId = 6648)]  BothSides = 3,
        }

        #endregion

        #region Fields

        /// <summary>
        /// The row collection bound by the view; the constructor assigns a fresh list, and later
        /// rebuilds clear and refill that same instance instead of replacing it.
        /// </summary>
        internal static readonly DependencyProperty AccessMembersListProperty =
            DependencyProperty.Register("AccessMembersListProperty", typeof(List<AccessMember>), typeof(AreaPropertiesPagePresenter), new PropertyMetadata(new List<AccessMember>()));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(AreaPropertiesPagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Cached DoorSensor access point for side A, set by GenericSetAccessPoints; stays null
        /// when the area has none, so every user checks for null.
        /// </summary>
        IBOAccessPoint m_accessPointSideA;
        IBOAccessPoint m_accessPointSideB;

        #endregion

        #region Properties

        public List<AccessMember> AccessMembersList
        {
            get { return (List<AccessMember>)GetValue(AccessMembersListProperty); }
            set { SetValue(AccessMembersListProperty, value); }
        }

        /// <summary>
        /// A new list is built on each read: Rule, Cardholder and CardholderGroup for a door or
        /// area entity, otherwise empty.
        /// </summary>
        public List<EntityType> FilterEntityTypes
        {
            get { return GenericGetFilterEntityTypes(); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public override int Priority
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Guids currently placed on side A; edited in memory and only pushed to the access point
        /// by SaveState.
        /// </summary>
        public List<Guid> SideAMembers { get; private set; }

        public List<Guid> SideBMembers { get; private set; }

        public override ImageSource TabImage
        {
            get
            {
                return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.ACCESS_RULE_SEARCH);
            }
        }

        #region Overrides of ConfigurationSubPagePresenter

        protected override ValidFlags MonitoredValidFlags
        {
            get
            {
                return ValidFlags.GeneralProperties | ValidFlags.Members;
            }
        }

        #endregion

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Both Guid lists and the row list must exist before any load or event handler runs,
        /// because none of those paths creates them.
        /// </summary>
        public AreaPropertiesPagePresenter()
        {
            SideAMembers = new List<Guid>();
            SideBMembers = new List<Guid>();
            AccessMembersList = new List<AccessMember>();
            Name = TLanguage.GetString(216);
            Icon = Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.ACCESS_RULE_SEARCH);
        }

        /// <summary>
        /// Unsubscribes every row's Modified handler before dropping the list;
        /// ResetAccessMembersList checks for null because the list is null after this.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            ResetAccessMembersList();

            AccessMembersList = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Local updates are ignored. A remote change to this area's properties, or to the members
        /// or general properties of a cached access point, reloads the page and stops scanning; a
        /// rule rename only rebuilds the rows and keeps scanning.
        /// </summary>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (e.IsLocalUpdate)
                return;

            foreach (EventUpdateData data in e.Updates)
            {
                if (data.EntityType == EntityType.Area && data.EntityGuid == EntityGuid
                    && data.ValidFlag.HasFlag(ValidFlags.AreaProperties))
                {
                    WarnIfRollbackIsNeeded(e);
                    RefreshData();
                    return;
                }
                else if (data.EntityType == EntityType.AccessPoint && IsValidAccessPoint(data.EntityGuid))
                {
                    if (data.ValidFlag.HasFlag(ValidFlags.ChildrenEntitiesUpdated) || data.IsFlagSet(ValidFlags.GeneralProperties))
                    {
                        WarnIfRollbackIsNeeded(e);
                        RefreshData();
                        return;
                    }
                }
                else if (data.EntityType == EntityType.Rule && data.ValidFlag.HasFlag(ValidFlags.Name))
                {
                    // Update the members list, which now includes the updated rule.
                    UpdateAccessPointRuleName();
                }
            }
        }

        /// <summary>
        /// Runs only when there are unsaved edits and IsRollbackNeeded agrees. It discards the
        /// edits and queues the warning box on the dispatcher rather than showing it inline, so
        /// this method returns without waiting for the box.
        /// </summary>
        private void WarnIfRollbackIsNeeded(EntityInvalidatedEventArgs e)
        {
            if (HasConfigurationChanged && IsRollbackNeeded(e))
            {
                RollbackConfiguration(true);
                Action rollBackWarningAction = () => EmoMessageBox.Show(
                    TLanguage.GetString(322),										// Message
                    string.Empty,													// Title
                    TLanguage.GetString(19),										// Ok label
                    EmoMessageBoxImage.Warning);									// Image

                Dispatcher.BeginInvoke(rollBackWarningAction);
            }
        }

        /// <summary>
        /// True only for the Guid of the cached side A or side B access point, so updates to other
        /// access points are ignored.
        /// </summary>
        bool IsValidAccessPoint(Guid apId)
        {
            if (m_accessPointSideA != null && m_accessPointSideA.EntityGuid == apId)
                return true;

            if (m_accessPointSideB != null && m_accessPointSideB.EntityGuid == apId)
                return true;

            return false;
        }

        /// <summary>
        /// Reacts to a row's side change. The Guid is removed from both lists and re-added by the
        /// new side; for example, changing Enter to BothSides removes it from A (B had nothing) and
        /// then adds it to A and B. The rows themselves are not rebuilt because the changed row
        /// already shows the new side.
        /// </summary>
        private void OnAccessMemberModified(object sender, AccessMemberModifiedEventArgs e)
        {
            AccessMember modifiedEntityItem = sender as AccessMember;

            if (modifiedEntityItem != null)
            {
                // Remove all other previous known placements in access point
                Guid targetEntityGuid = modifiedEntityItem.AccesMemberEntityItem.Guid;
                SideAMembers.Remove(targetEntityGuid);
                SideBMembers.Remove(targetEntityGuid);

                // Add it to selected side
                switch (modifiedEntityItem.SelectedSide)
                {
                    case DoorSide.BothSides:
                        SideAMembers.Add(targetEntityGuid);
                        SideBMembers.Add(targetEntityGuid);
                        break;

                    case DoorSide.Enter:
                        SideAMembers.Add(targetEntityGuid);
                        break;

                    case DoorSide.Exit:
                        SideBMembers.Add(targetEntityGuid);
                        break;

                    case DoorSide.None:
                    default:
                        break;
                }

                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Each new entity is added to both lists, so its row appears as BothSides. Guids already
        /// on a side are not duplicated; an id already on A only is added to B and becomes
        /// BothSides. Rows are rebuilt and the change is raised only if a list actually grew.
        /// </summary>
        public void AddAreaMembers(IEnumerable<Guid> entities)
        {
            if (entities == null)
                return;

            bool shouldRefreshList = false;

            foreach (Guid id in entities)
            {
                if (!SideAMembers.Contains(id))
                {
                    SideAMembers.Add(id);
                    shouldRefreshList = true;
                }

                if (!SideBMembers.Contains(id))
                {
                    SideBMembers.Add(id);
                    shouldRefreshList = true;
                }
            }

            // Refresh
            if (shouldRefreshList)
            {
                UpdateAccessMembersList();
                FireConfigurationChanged();
            }
        }

        public override IConfigurationSubPageView CreateView()
        {
            return new AreaPropertiesPage();
        }

        /// <summary>
        /// Reloads from the access points, which discards unsaved list edits, then refreshes the
        /// view; SpecificPage must be an AreaPropertiesPage or the cast throws.
        /// </summary>
        public override void RefreshData()
        {
            LoadConfig();
            ((AreaPropertiesPage)SpecificPage).Refresh();
        }

        /// <summary>
        /// Removes each Guid from both sides; rows are rebuilt and the change is raised only if at
        /// least one removal succeeded.
        /// </summary>
        public void RemoveAccessMembers(IEnumerable<Guid> entities)
        {
            if (entities == null)
                return;

            bool shouldRefreshList = false;

            foreach (Guid id in entities)
            {
                bool resultA = SideAMembers.Remove(id);
                bool resultB = SideBMembers.Remove(id);
                if (resultA || resultB)
                    shouldRefreshList = true;
            }

            // Refresh
            if (shouldRefreshList)
            {
                UpdateAccessMembersList();
                FireConfigurationChanged();
            }
        }

        #region Overrides of TAbstractConfigurationSubPage

        /// <summary>
        /// A rollback is required when an update touches either cached access point with
        /// ChildrenEntitiesUpdated set; otherwise the base class decides.
        /// </summary>
        protected override bool IsRollbackNeeded(EntityInvalidatedEventArgs e)
        {
            foreach (EventUpdateData data in e.Updates)
            {
                if (m_accessPointSideA != null)
                {
                    if (m_accessPointSideA.EntityGuid.Equals(data.EntityGuid) && ((data.ValidFlag & ValidFlags.ChildrenEntitiesUpdated) == ValidFlags.ChildrenEntitiesUpdated))
                        return true;
                }

                if (m_accessPointSideB != null)
                {
                    if (m_accessPointSideB.EntityGuid.Equals(data.EntityGuid) && ((data.ValidFlag & ValidFlags.ChildrenEntitiesUpdated) == ValidFlags.ChildrenEntitiesUpdated))
                        return true;
                }
            }

            return base.IsRollbackNeeded(e);
        }

        /// <summary>
        /// The page reloads after the base reset whether or not that reset succeeded.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            bool isSuccess = base.ResetState(removeFromCache);

            RefreshData();

            return isSuccess;
        }

        /// <summary>
        /// Writes the rows back by replacement. Every member currently stored on each access point
        /// is removed, then each row is re-added by its side. An entity dropped from the rows
        /// therefore ends up removed, and so does a row whose entity no longer resolves. For
        /// example, a cardholder stored on A only whose row is now Exit is first removed from A,
        /// then the Exit case removes it from A again (no effect) and adds it to B.
        /// </summary>
        protected override bool SaveState(bool beforeUnloading)
        {            
            // Read before any edit starts so the snapshot reflects what the access points hold
            // now.
            IEnumerable<Guid> sideAMembersAlwaysSelected = FetchAccessPointMembers(m_accessPointSideA);
            IEnumerable<Guid> sideBMembersAlwaysSelected = FetchAccessPointMembers(m_accessPointSideB);

            try
            {
                // Edits on both access points are bracketed by BeginEdit and EndEdit; the finally
                // block ends the edits even if a removal or addition throws.
                if (m_accessPointSideA != null)
                    m_accessPointSideA.BeginEdit();
                if (m_accessPointSideB != null)
                    m_accessPointSideB.BeginEdit();

                // First removing all access member from the access points in order to reset them
                foreach (Guid entityId in sideAMembersAlwaysSelected)
                {
                    // The lookup can return null; RemoveMemberFromAccessPoint ignores a null
                    // entity.
                    IBOEntity unselectedEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
                    RemoveMemberFromAccessPoint(m_accessPointSideA, unselectedEntity);
                }

                foreach (Guid entityId in sideBMembersAlwaysSelected)
                {
                    IBOEntity unselectedEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
                    RemoveMemberFromAccessPoint(m_accessPointSideB, unselectedEntity);
                }

                foreach (AccessMember accessMember in AccessMembersList)
                {
                    Guid entityId = accessMember.AccesMemberEntityItem.Guid;
                    IBOEntity entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
                    // AddMemberToAccessPoint does not null-check the entity, so unresolved
                    // entities are skipped here.
                    if (entity == null)
                        continue;

                    switch (accessMember.SelectedSide)
                    {
                        case DoorSide.BothSides:
                            AddMemberToAccessPoint(m_accessPointSideA, entity);
                            AddMemberToAccessPoint(m_accessPointSideB, entity);
                            break;

                        case DoorSide.Enter:
                            AddMemberToAccessPoint(m_accessPointSideA, entity);
                            RemoveMemberFromAccessPoint(m_accessPointSideB, entity);
                            break;

                        case DoorSide.Exit:
                            RemoveMemberFromAccessPoint(m_accessPointSideA, entity);
                            AddMemberToAccessPoint(m_accessPointSideB, entity);
                            break;

                        case DoorSide.None:
                        default:
                            break;
                    }
                }
            }
            finally
            {
                if (m_accessPointSideA != null)
                    m_accessPointSideA.EndEdit();
                if (m_accessPointSideB != null)
                    m_accessPointSideB.EndEdit();
            }

            // The base save runs only after both access points have left edit mode.
            return base.SaveState(beforeUnloading);
        }

        /// <summary>
        /// The view is read-only if asked, if the entity is not an area, or if the area is
        /// synchronised or itself read-only.
        /// </summary>
        protected override void SetReadOnly(bool isReadOnly)
        {
            base.SetReadOnly(isReadOnly);
            var area = Entity as AreaBO;
            bool shouldBeReadOnly = isReadOnly || area == null || area.Synchronised || area.IsReadOnly;
            ControlBehavior.SetIsReadOnly((DependencyObject)SpecificPage, shouldBeReadOnly);
        }

        /// <summary>
        /// Rebuilding the rows creates new EntityItem instances, so names are read again and the
        /// rows are re-sorted by name.
        /// </summary>
        private void UpdateAccessPointRuleName()
        {
            // This should call GetAccessMemberEntities which should now return the modified rule.
            UpdateAccessMembersList();

            ((AreaPropertiesPage)SpecificPage).Refresh();
        }

        #endregion

        #region AccessPoint specifics

        /// <summary>
        /// Rules go through AddRule, and cardholders and cardholder groups through AddCardholder;
        /// other entity types and a null access point return false without changes.
        /// </summary>
        bool AddMemberToAccessPoint(IBOAccessPoint accessPoint, IBOEntity entity)
        {
            bool wasMemberAdded = false;

            if (accessPoint == null)
                return wasMemberAdded;

            switch (entity.Type)
            {
                case EntityType.Rule:
                    wasMemberAdded = accessPoint.AddRule(entity.EntityGuid);
                    break;

                case EntityType.Cardholder:
                case EntityType.CardholderGroup:
                    wasMemberAdded = accessPoint.AddCardholder(entity.EntityGuid);
                    break;

                default:
                    break;
            }

            return wasMemberAdded;
        }

        /// <summary>
        /// A member is either a cardholder of the access point's default rule or one of its normal
        /// rules; the access point must be a TBOAccessPoint for the casts. A null access point
        /// yields an empty list.
        /// </summary>
        IEnumerable<Guid> FetchAccessPointMembers(IBOAccessPoint accessPoint)
        {
            List<Guid> memberList = new List<Guid>();

            if (accessPoint != null)
            {
                IBOAccessPointRule defaultRule = ((TBOAccessPoint)accessPoint).GetDefaultRule();
                if (defaultRule != null)
                    memberList.AddRange(defaultRule.Cardholders);

                var items = ((TBOAccessPoint)accessPoint).GetNormalRules();

                memberList.AddRange(items);
            }

            return memberList;
        }

        List<EntityType> GenericGetFilterEntityTypes()
        {
            var types = new List<EntityType>();

            if (Entity is DoorBO || Entity is AreaBO)
            {
                // Supported entities
                types.AddRange(new EntityType[]{
                    EntityType.Rule,
                    EntityType.Cardholder,
                    EntityType.CardholderGroup,
                });
            }

            return types;
        }

        /// <summary>
        /// Only areas are handled. The prefetch is requested with the flags the page reads before
        /// the per-child lookups. Only DoorSensor children are cached, and if several share a side,
        /// the last one enumerated wins.
        /// </summary>
        void GenericSetAccessPoints()
        {
            if (Entity is AreaBO)
            {
                // Prefetch the area's access points
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, Entity.Children, EntityType.AccessPoint, ValidFlags.Base | ValidFlags.Members | ValidFlags.GeneralProperties | ValidFlags.ChildrenEntitiesUpdated);
                foreach (var accessPointGuid in Entity.Children)
                {
                    var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                    if (accessPoint != null && accessPoint.AccessPointType == AccessPointType.DoorSensor)
                    {
                        switch (accessPoint.AccessPointSide)
                        {
                            case AccessPointSide.A:
                                // Cache A side access point
                                m_accessPointSideA = accessPoint;
                                break;

                            case AccessPointSide.B:
                                // Cache B side access point
                                m_accessPointSideB = accessPoint;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classifies each Guid: on A only gives Enter, on B only gives Exit, on both gives
        /// BothSides. For example, A = {x, y} and B = {y} gives x → Enter and y → BothSides. None
        /// cannot result because every Guid comes from one of the two lists.
        /// </summary>
        Dictionary<EntityItem, DoorSide> GetAccessMemberEntities()
        {
            Dictionary<EntityItem, DoorSide> accessMemberEntityItems = new Dictionary<EntityItem, DoorSide>();
            List<Guid> allItems = SideAMembers.Union(SideBMembers).Distinct().ToList();
            foreach (Guid guid in allItems)
            {
                DoorSide targetPlacement = DoorSide.None;
                if (SideAMembers.Contains(guid))
                {
                    targetPlacement = DoorSide.Enter;
                    if (SideBMembers.Contains(guid))
                        targetPlacement = DoorSide.BothSides;
                }
                else if (SideBMembers.Contains(guid))
                {
                    targetPlacement = DoorSide.Exit;
                }

                accessMemberEntityItems.Add(new EntityItem(Workspace.Proxy, guid), targetPlacement);
            }
            return accessMemberEntityItems;
        }

        /// <summary>
        /// Re-caches the access points and empties both lists; the caller then refills them.
        /// </summary>
        void InitializeAccessPointsList()
        {
            if (Entity != null) // No fireconfigurationchanged here
            {
                GenericSetAccessPoints();
            }

            SideAMembers.Clear();
            SideBMembers.Clear();
        }

        /// <summary>
        /// Any exception during loading sets LoadedKo and is not rethrown. With no entity, the
        /// method returns early and State stays Loading.
        /// </summary>
        void LoadConfig()
        {
            State = ModelState.Loading;

            try
            {
                if (Entity == null)
                    return;

                // The access points must be cached before their members are read, and the lists
                // filled before the rows are built.
                InitializeAccessPointsList();

                RefreshAccessPointMembers();

                UpdateAccessMembersList();

                IsReadOnly = Entity.IsReadOnly;

                State = ModelState.LoadedOk;
            }
            catch
            {
                State = ModelState.LoadedKo;
            }
        }

        private void RefreshAccessPointMembers()
        {
            SideAMembers.Clear();
            SideBMembers.Clear();

            // Retrieval of datas
            SideAMembers.AddRange(FetchAccessPointMembers(m_accessPointSideA));
            SideBMembers.AddRange(FetchAccessPointMembers(m_accessPointSideB));
        }

        /// <summary>
        /// The tab is shown only for access-control areas that are not federated or whose master
        /// role is Security; for a non-area entity, visibility is left as it was.
        /// </summary>
        protected override void RefreshVisibility()
        {
            var area = Entity as AreaBO;

            if (area != null)
            {
                IsTabVisible = area.AccessControlSupport &&
                               (!area.IsFederated || area.Owners.MasterRoleType == ExternalSystemType.Security);
            }
        }

        /// <summary>
        /// Mirrors AddMemberToAccessPoint, and also returns false for a null entity.
        /// </summary>
        bool RemoveMemberFromAccessPoint(IBOAccessPoint accessPoint, IBOEntity entity)
        {
            bool wasMemberRemoved = false;

            if (accessPoint == null || entity == null)
                return wasMemberRemoved;

            switch (entity.Type)
            {
                case EntityType.Rule:
                    wasMemberRemoved = accessPoint.RemoveRule(entity.EntityGuid);
                    break;

                case EntityType.Cardholder:
                case EntityType.CardholderGroup:
                    wasMemberRemoved = accessPoint.RemoveCardholder(entity.EntityGuid);
                    break;

                default:
                    break;
            }

            return wasMemberRemoved;
        }

        /// <summary>
        /// Detaches handlers so discarded rows can no longer edit the side lists, then clears the
        /// list in place so the property keeps the same instance.
        /// </summary>
        private void ResetAccessMembersList()
        {
            if (AccessMembersList != null)
            {
                foreach (AccessMember currentItem in AccessMembersList)
                {
                    currentItem.Modified -= OnAccessMemberModified;
                }
                AccessMembersList.Clear();
            }
        }

        /// <summary>
        /// New rows are built and subscribed before the old ones are cleared, then added sorted by
        /// MemberName.
        /// </summary>
        private void UpdateAccessMembersList()
        {
            List<AccessMember> newList = new List<AccessMember>();
            Dictionary<EntityItem, DoorSide> accessMemberEntities = GetAccessMemberEntities();

            foreach (KeyValuePair<EntityItem, DoorSide> kvp in accessMemberEntities)
            {
                AccessMember accessMember = new AccessMember(kvp.Key, kvp.Value);
                accessMember.Modified += OnAccessMemberModified;
                newList.Add(accessMember);
            }

            ResetAccessMembersList();
            AccessMembersList.AddRange(newList.OrderBy(accessMember => accessMember.MemberName));
        }

        #region Access Member

        #region Classes

        /// <summary>
        /// One editable row: an entity plus the side it is placed on, with the choices BothSides,
        /// Enter and Exit.
        /// </summary>
        public sealed class AccessMember : DependencyObject
        {
            #region Dependency properties

            public static readonly DependencyProperty MemberNameProperty =
                DependencyProperty.Register("MemberName", typeof(string), typeof(AccessMember));

            /// <summary>
            /// The change callback runs on every SelectedSide change, including the one in the
            /// constructor; Modified has no subscribers yet at that point, since the handler is
            /// attached after construction, so only later user changes reach the presenter.
            /// </summary>
            public static readonly DependencyProperty SelectedSideProperty =
                DependencyProperty.Register("SelectedSide", typeof(DoorSide), typeof(AccessMember), new PropertyMetadata(OnSelectedSidePropertyChanged));

            public static readonly DependencyProperty MemberGuidProperty =
                DependencyProperty.Register("MemberGuid", typeof(Guid), typeof(AccessMember));

            private readonly EntityItem m_accesMemberEntity;
            #endregion

            #region Properties

            public EntityItem AccesMemberEntityItem
            {
                get { return m_accesMemberEntity; }
            }

            public string MemberName
            {
                get { return (string)GetValue(MemberNameProperty); }
                private set { SetValue(MemberNameProperty, value); }
            }

            public DoorSide SelectedSide
            {
                get { return (DoorSide)GetValue(SelectedSideProperty); }
                set { SetValue(SelectedSideProperty, value); }
            }

            public ObservableCollection<DoorSide> Sides { get; private set; }

            public Guid MemberGuid
            {
                get { return (Guid)GetValue(MemberGuidProperty); }
                private set { SetValue(MemberGuidProperty, value); }
            }

            #endregion

            public event EventHandler<AccessMemberModifiedEventArgs> Modified;

            #region Constructor / Destructor

            /// <summary>
            /// A null entity item leaves MemberGuid and MemberName at their defaults; DoorSide.None
            /// throws ArgumentException.
            /// </summary>
            public AccessMember(EntityItem entityItem, DoorSide doorSide)
            {
                m_accesMemberEntity = entityItem;
                if (m_accesMemberEntity != null)
                {
                    MemberGuid = m_accesMemberEntity.Guid;
                    MemberName = m_accesMemberEntity.Name;
                }

                Sides = new ObservableCollection<DoorSide>() { DoorSide.BothSides, DoorSide.Enter, DoorSide.Exit };

                if (doorSide != DoorSide.None)
                    SelectedSide = doorSide; // <-- OnSelectedSidePropertyChanged(...) called here.
                else
                    throw new ArgumentException();
            }
            #endregion

            #region Methods

            /// <summary>
            /// Static dependency-property callback that forwards the change to the instance whose
            /// SelectedSide changed.
            /// </summary>
            private static void OnSelectedSidePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                AccessMember accessMemberSender = d as AccessMember;
                if (accessMemberSender != null && e.OldValue != null)
                    accessMemberSender.SaveSelectedSide(e.OldValue, e.NewValue);
            }

            /// <summary>
            /// Raises Modified only when someone is subscribed and both values are DoorSide values.
            /// </summary>
            private void SaveSelectedSide(object oldValue, object newValue)
            {
                if (Modified != null && oldValue is DoorSide && newValue is DoorSide)
                {
                    Modified(this, new AccessMemberModifiedEventArgs((DoorSide)oldValue, (DoorSide)newValue));
                }
            }

            #endregion
        }

        #endregion

        #region Event Data

        /// <summary>
        /// Carries the previous and new side; OnAccessMemberModified reads the new side from the
        /// sender row instead of from these values.
        /// </summary>
        public sealed class AccessMemberModifiedEventArgs : EventArgs
        {
            public AccessMemberModifiedEventArgs(DoorSide oldValue, DoorSide newValue)
            {
                OldValue = oldValue;
                NewValue = newValue;
            }

            public DoorSide OldValue { get; private set; }

            public DoorSide NewValue { get; private set; }
        }

        #endregion

        #endregion

        #endregion

        #endregion
    }
}

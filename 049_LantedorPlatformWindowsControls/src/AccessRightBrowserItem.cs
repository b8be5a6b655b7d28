using Lantedor.Sentinel;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Browser item used to represent a partition that can be the target of access rights.
    /// </summary>
    public abstract class AccessRightBrowserItem : BrowserItem
    {
        /// <summary>
        /// Identifies the <see cref="CanChangeAccepted"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanChangeAcceptedProperty =
            DependencyProperty.Register("CanChangeAccepted", typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="CanChangeAdmin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanChangeAdminProperty =
            DependencyProperty.Register("CanChangeAdmin", typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="DisplayAdmin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayAdminProperty =
            DependencyProperty.Register("DisplayAdmin", typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="FirstAncestorImage"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey FirstAncestorImagePropertyKey =
            DependencyProperty.RegisterReadOnly("FirstAncestorImage", typeof(ImageSource), typeof(AccessRightBrowserItem), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="FirstAncestorName"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey FirstAncestorNamePropertyKey =
            DependencyProperty.RegisterReadOnly("FirstAncestorName", typeof(string), typeof(AccessRightBrowserItem), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HasInheritance"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey HasInheritancePropertyKey =
            DependencyProperty.RegisterReadOnly("HasInheritance", typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsAcceptedUser"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAcceptedUserProperty = DependencyProperty.Register("IsAcceptedUser", typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsPartitionAdmin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPartitionAdminProperty = DependencyProperty.Register("IsPartitionAdmin", typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false, OnPropertyIsPartitionAdminChanged));

        /// <summary>
        /// Partition associated to this item
        /// </summary>
        protected IBOPartition m_partition;

        /// <summary>
        /// Internal flag used to determine if admin check was changed programatically
        /// </summary>
        protected bool m_isInternalPartitionAdminCheck;

        /// <summary>
        /// Gets a value indicating whether the current user can modify the properties of this partition.
        /// </summary>
        public abstract bool CanUserModifyPartition { get; }

        /// <summary>
        /// Gets the pre-requisite paramaters that must be in place to update this item.
        /// </summary>
        public override ValidFlags MonitoredValidFlags => ValidFlags.FullValid;

        /// <summary>
        /// Gets a value indicating whether the state of the IsAcceptedUser property can be changed.
        /// </summary>
        public bool CanChangeAccepted
        {
            get => (bool)GetValue(CanChangeAcceptedProperty);
            private set => SetValue(CanChangeAcceptedProperty, value);
        }

        /// <summary>
        /// Gets a value indicating whether the state of the IsPartitionAdmin property
        /// can be change from this browser item.
        /// </summary>
        /// <value>True if the state of the IsPartitionAdmin property can be change
        /// from this browser item, otherwise false.</value>
        public bool CanChangeAdmin
        {
            get => (bool)GetValue(CanChangeAdminProperty);
            private set => SetValue(CanChangeAdminProperty, value);
        }

        /// <summary>
        /// Gets a value indicating whether the IsPartitionAdmin option is visible.
        /// </summary>
        public bool DisplayAdmin
        {
            get => (bool)GetValue(DisplayAdminProperty);
            private set => SetValue(DisplayAdminProperty, value);
        }

        /// <summary>
        /// Gets the image of the first ancestor that is assigned to the user with access to
        /// this partition.
        /// </summary>
        public ImageSource FirstAncestorImage
        {
            get => (ImageSource)GetValue(FirstAncestorImagePropertyKey.DependencyProperty);
            private set => SetValue(FirstAncestorImagePropertyKey, value);
        }

        /// <summary>
        /// Gets the name of the first ancestor that is assigned to the user with access to
        /// this partition.
        /// </summary>
        public string FirstAncestorName
        {
            get => (string)GetValue(FirstAncestorNamePropertyKey.DependencyProperty);
            private set => SetValue(FirstAncestorNamePropertyKey, value);
        }

        /// <summary>
        /// Gets a value indicating whether the access right of this partition are inherited.
        /// </summary>
        public bool HasInheritance
        {
            get => (bool)GetValue(HasInheritancePropertyKey.DependencyProperty);
            private set => SetValue(HasInheritancePropertyKey, value);
        }

        /// <summary>
        /// Gets a value indicating whether this partition is accepted by the user. 
        /// This determines if the user has access to this partition.
        /// </summary>
        public bool IsAcceptedUser
        {
            get => (bool)GetValue(IsAcceptedUserProperty);
            private set => SetValue(IsAcceptedUserProperty, value);
        }

        /// <summary>
        /// Gets a value which determines whether the entity is a partition admin or not.
        /// </summary>
        public bool IsPartitionAdmin
        {
            get => (bool)GetValue(IsPartitionAdminProperty);
            private set => SetValue(IsPartitionAdminProperty, value);
        }

        /// <summary>
        /// Gets a value which determines if this item's acceptance state depends on
        /// a state that is not this partition's direct parents.
        /// </summary>
        /// <remarks>
        /// The purpose of this flag is to track if the state of that item
        /// has been changed by an ancestor that is not a direct parent of this
        /// partition. In such a case, hte acceptance state of that item will
        /// be left untouched when a parent is updated by a user.
        /// </remarks>
        public bool AccessDefinedThroughUnavailableAncestor { get; private set; }

        public bool IsRefreshing { get; private set; }

        /// <summary>
        /// Gets or sets the privileged entity associated with this browser item.
        /// </summary>
        protected IBOPrivilegedEntity PrivilegedEntity { get; set; }

        /// <inheritdoc />
        protected override string UniqueIdentifier
        {
            get
            {
                // The flat view keeps the base identifier so its ordering is untouched; the tree
                // view gets a prefix instead.
                if (Presenter.ViewType == typeof(EntityBrowserFlatView))
                {
                    return base.UniqueIdentifier;
                }

                string uniqueIdentifier = base.UniqueIdentifier;

                // The prefix makes the system partition's identifier sort after every other
                // partition, since " 10..." orders before " 11..." when compared as strings.
                if (Entity == null || Entity.EntityGuid != Guids.SystemPartition)
                {
                    return " 10" + uniqueIdentifier;
                }
                return " 11" + uniqueIdentifier;
            }
        }

        /// <summary>
        /// Gets the Partition bo entity associated to this node.  This method is public as
        /// we need to get this information further in the process.
        /// </summary>
        public virtual IBOPartition Partition
        {
            get
            {
                // The partition is cast from the entity only once and cached, and only when a
                // proxy is present. Until then this returns null, and Refresh does nothing for
                // this item.
                if (m_partition == null && Proxy != null)
                {
                    m_partition = m_boEntity as IBOPartition;
                }

                return m_partition;
            }
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="workspace">Workspace</param>
        /// <param name="presenter">EntityBrowserPresenter</param>
        /// <param name="boEntity">BO entity.</param>
        /// <param name="privilegedEntity">Provides information about user's access to a particular partition or area.</param>
        /// <param name="callflowExecutor"></param>
        public AccessRightBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity, IBOPrivilegedEntity privilegedEntity, CallflowExecutor callflowExecutor)
            : base(workspace, presenter, boEntity)
        {
            PrivilegedEntity = privilegedEntity;
            // The placeholder child lets the tree show an expander before the real children are
            // fetched by InternalExpandAsync.
            Children.Add(Empty);

            // The first refresh starts from the constructor and does not redo the partial-check
            // state of the tree. That state is only rebuilt when Refresh is called with true.
            callflowExecutor.BeginExecute(Refresh(false));
        }

        private static void OnPropertyIsPartitionAdminChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            AccessRightBrowserItem item = dependencyObject as AccessRightBrowserItem;
            item?.OnIsPartitionAdminChanged();
        }

        #region Get/Set

        /// <summary>
        /// Checks if given parition should have partition admin rights
        /// </summary>
        /// <param name="isPartitionAdmin">Is given user a partition admin.</param>
        protected internal void InheritPartitionAdminCheck(bool isPartitionAdmin)
        {
            // The flag makes OnIsPartitionAdminChanged ignore this assignment, so that mirroring
            // stored state does not write an access change back to the partition. The finally
            // clears the flag even if the assignment throws.
            try
            {
                m_isInternalPartitionAdminCheck = true;
                IsPartitionAdmin = isPartitionAdmin;
            }
            finally
            {
                m_isInternalPartitionAdminCheck = false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called after the value of <see cref="BrowserItem.IsChecked"/> has changed.
        /// </summary>
        protected override void OnAfterIsCheckedChanged()
        {
            // Do nothing in this browser.
        }

        /// <inheritdoc />
        protected override void OnIsCheckedChanged()
        {
            base.OnIsCheckedChanged();

            // IsAcceptedUser follows the check box even during a refresh. Only the write to the
            // partition is skipped.
            IsAcceptedUser = IsChecked;

            // Check changes made by Refresh, by an internal check, or while the presenter is
            // refreshing only mirror the stored state. Sending them on would write the same state
            // back and start another round of updates.
            if (IsRefreshing || m_isInternalCheck || Presenter.IsRefreshing)
            {
                // Dont execute the change if we are refreshing.
                return;
            }

            Callflow.BeginExecute(ProcessCheckStateChange(IsAcceptedUser));
        }

        /// <inheritdoc />
        protected override void OnIsExpandedChanged()
        {
            base.OnIsExpandedChanged();

            // Expanding an item triggers an update of its partition, with arguments that differ
            // from the ones an admin change uses.
            if (IsExpanded)
            {
                EntityBrowserAccessRightsView view = Presenter.Provider as EntityBrowserAccessRightsView;
                view?.UpdatePartition(Partition, true, false);
            }
        }

        /// <summary>
        /// Runs as a callflow that moves between the thread pool and the dispatcher. Entity queries
        /// run off the UI thread, while dependency properties, IsChecked and the view are only
        /// touched after switching to the dispatcher. Every result is gathered in locals first and
        /// applied together at the end.
        /// </summary>
        public IEnumerator<IContinuation> Refresh(bool refreshPartialCheck)
        {
            EntityBrowserAccessRightsView view = Presenter.Provider as EntityBrowserAccessRightsView;

            if (view != null)
            {
                // StartRefresh is posted to the UI thread, because this enumerator may begin on a
                // worker thread.
                Dispatcher.BeginInvoke(new Action(view.StartRefresh));
            }

            IsRefreshing = true;
            AccessDefinedThroughUnavailableAncestor = false;

            bool canChangeAccepted = false;
            bool canChangeAdmin = false;
            bool displayAdmin = false;
            bool hasInheritance = false;
            bool isAcceptedUser = false;
            bool isPartitionAdmin = false;
            string firstAncestorName = null;
            bool isCheckable = false;
            bool? isPartialChecked = null;
            BitmapImage firstAncestorImage = null;

            try
            {
                IBOPartition partition = Partition;

                if (view != null && partition != null)
                {
                    // The admin option is shown for partitions that are visible in the UI. The
                    // root partition is the one exception and shows it even when hidden.
                    displayAdmin = !partition.HiddenFromUI || partition.EntityGuid == Guids.RootPartition;

                    // An administrator keeps both flags true, and the can-change flags keep their
                    // false defaults, so nothing can be edited.
                    if (PrivilegedEntity.IsAdministrator)
                    {
                        // Administrator is a special case. Everything is checked and no right can be changed.
                        isAcceptedUser = true;
                        isPartitionAdmin = true;
                    }
                    else
                    {
                        // isSelf stops a user from changing their own access. A user who belongs
                        // to the group being edited counts as self too, which is checked just
                        // below.
                        bool isSelf = PrivilegedEntity.EntityGuid == Proxy.CurrentUserGuid;

                        if (PrivilegedEntity.Type == EntityType.UserGroup) // If we are dealing with user groups, we need to validate if the current user is a member of the group.
                        {
                            IBOPrivilegedEntity currentUser = Proxy.EntityManager.GetEntity<IBOPrivilegedEntity>(Proxy.CurrentUserGuid);
                            isSelf |= currentUser.IsMemberOfGroup(PrivilegedEntity.EntityGuid, true);
                        }

                        List<Guid> AccessAncestors = new List<Guid>();
                        // The admin check is made for the entity being browsed, not for the
                        // logged-in user. AccessAncestors collects the ancestors through which
                        // admin rights come.
                        isPartitionAdmin = partition.IsPartitionAdministrator(PrivilegedEntity.EntityGuid, true, true, ref AccessAncestors, out bool selfInAncestors); // Note: We do the test with the entity being visited and not the logged in user.
                        PartitionAccessInfo partitionAccessInfo = partition.GetPartitionInfoForUser(PrivilegedEntity.EntityGuid);

                        // When the view has recorded a value for this partition as coming from an
                        // ancestor that is not a parent, that value wins. Both can-change flags
                        // then stay false.
                        if (view.PartitionsDefinedByUnavailableAncestors.ContainsKey(partition.EntityGuid))
                        {
                            // Cases for partition access defined through an ancestor that is not a parent.
                            AccessDefinedThroughUnavailableAncestor = true;
                            isAcceptedUser = view.PartitionsDefinedByUnavailableAncestors[partition.EntityGuid];
                        }
                        else
                        {
                            isAcceptedUser = partitionAccessInfo.HasAccess;

                            if (CanUserModifyPartition)
                            {
                                // The acceptance state can be changed only if the current user may
                                // modify the partition, is not editing themself, and the stored
                                // info allows editing.
                                canChangeAccepted = isSelf == false &&  partitionAccessInfo.CanEditState == true;
                                canChangeAdmin = partitionAccessInfo.CanEditState == true || partitionAccessInfo.HasAccess == true;
                            }
                        }

                        // Ancestor information
                        string ancestorRepresentation = GetAncestorsRepresentation(partitionAccessInfo.AccessStateFromUserGroups, out firstAncestorImage);

                        firstAncestorName = ancestorRepresentation;
                        hasInheritance = ancestorRepresentation.Length > 0;
                        // The admin option can be changed only when admin rights are not inherited
                        // from ancestors, or those ancestors include the entity itself. The
                        // partition must also be visible and not shared, and the user must not be
                        // editing themself.
                        canChangeAdmin &= isSelf == false && (selfInAncestors || AccessAncestors.Count == 0) && partition.HiddenFromUI == false && partition.Shared == false;
                    }

                    // IsChecked is a UI property, so this part runs on the dispatcher. The guards
                    // stop OnIsCheckedChanged from writing the value back.
                    yield return DispatcherContinuation.Switch(Dispatcher);

                    // The item is made checkable for a moment so that IsChecked can be set. The
                    // final IsCheckable is applied later from canChangeAccepted.
                    IsCheckable = true;
                    try
                    {
                        Presenter.IsCheckingInternal = true;
                        m_isInternalCheck = true;
                        IsChecked = isAcceptedUser;
                    }
                    finally
                    {
                        Presenter.IsCheckingInternal = false;
                        m_isInternalCheck = false;
                    }

                    // The tree update and the partial-check lookup go back to the thread pool.
                    yield return ThreadPoolContinuation.Switch();

                    isCheckable = canChangeAccepted;

                    // Only a refresh that asks for it rebuilds the partial-check state, starting
                    // from this partition with an empty set.
                    if (refreshPartialCheck)
                    {
                        view.UpdateTreeWith(Partition, new HashSet<Guid>());
                    }

                    isPartialChecked = view.PartiallyCheckedPartitions.Contains(partition.EntityGuid);
                }
            }
            finally
            {
                // IsRefreshing is cleared before the results are applied.
                // InheritPartitionAdminCheck still sets its own flag, so the admin write-back
                // stays suppressed.
                IsRefreshing = false;
            }

            yield return DispatcherContinuation.Switch(Dispatcher);

            // While the tree shows only checked entities, both options are locked.
            CanChangeAdmin = canChangeAdmin && Presenter.ShowOnlyCheckedEntities == false; // Admin can't change if tree is in ShowOnlyChecked mode
            DisplayAdmin = displayAdmin;
            HasInheritance = hasInheritance;
            FirstAncestorName = firstAncestorName;
            IsCheckable = isCheckable && Presenter.ShowOnlyCheckedEntities == false; // Can't change if tree is in ShowOnlyChecked mode
            IsAcceptedUser = isAcceptedUser;
            InheritPartitionAdminCheck(isPartitionAdmin);
            FirstAncestorImage = firstAncestorImage;

            // The partial check state is left as it was when the view or partition is missing,
            // which leaves isPartialChecked null.
            if (isPartialChecked != null)
            {
                IsPartialChecked = isPartialChecked.GetValueOrDefault();
            }

            if (view != null)
            {
                // In show-only-checked mode, an item that ends up neither checked nor partly
                // checked is taken out of the view.
                if (Presenter.ShowOnlyCheckedEntities && IsChecked == false && IsPartialChecked == false)
                {
                    view.RemoveItem(this);
                }

                view.StopRefresh();
            }

            yield return new CallFlowReturn();
        }

        /// <inheritdoc />
        protected override bool OnIsPartialCheckedCoerceValue(bool value)
        {
            return value;
        }

        /// <summary>
        /// Event callback when the <see cref="IsPartitionAdmin"/> property of this browser item
        /// has changed.
        /// </summary>
        protected void OnIsPartitionAdminChanged()
        {
            // Only a change made by the user writes to the partition. A change made during a
            // refresh or through InheritPartitionAdminCheck is ignored.
            if (IsRefreshing || m_isInternalPartitionAdminCheck)
            {
                return;
            }

            IBOPartition partition = Partition;

            if (partition != null)
            {
                // AddUserAccess both grants access and sets the admin flag, so toggling admin also
                // grants access to the partition.
                partition.AddUserAccess(PrivilegedEntity.EntityGuid, IsPartitionAdmin);

                EntityBrowserAccessRightsView view = Presenter.Provider as EntityBrowserAccessRightsView;
                view?.UpdatePartition(Partition, true, true);
            }
        }

        /// <inheritdoc />
        protected override bool OnIsCheckedCoerceValue(bool value)
        {
            return value;
        }

        /// <summary>
        /// Turns the state of IsPartialChecked to false.
        /// </summary>
        protected override void RemovePartialCheck()
        {
            // We don't want to remove the partial check for this browser item.
        }

        private IEnumerator<IContinuation> ProcessCheckStateChange(bool isChecked)
        {
            yield return DispatcherContinuation.Switch(Dispatcher);

            EntityBrowserAccessRightsView view = Presenter.Provider as EntityBrowserAccessRightsView;

            if (view != null)
            {
                view.StartRefresh();
                // IsPartitionAdmin is a dependency property, so it is read on the dispatcher
                // before the switch to a worker thread.
                bool isPartitionAdmin = IsPartitionAdmin;

                yield return ThreadPoolContinuation.Switch();

                try
                {
                    IBOPartition partition = Partition;

                    if (partition != null)
                    {
                        if (isChecked)
                        {
                            // Granting access keeps the item's current admin flag. Removing access
                            // takes no admin argument.
                            partition.AddUserAccess(PrivilegedEntity.EntityGuid, isPartitionAdmin);
                        }
                        else
                        {
                            partition.RemoveUserAccess(PrivilegedEntity.EntityGuid);
                        }

                        view.UpdatePartitionCheckState(partition);
                    }
                }
                finally
                {
                    // StopRefresh is posted back to the UI thread in every case, even when the
                    // partition is missing or the write throws, so every StartRefresh gets its
                    // matching stop.
                    Dispatcher.BeginInvoke(new Action(view.StopRefresh));
                }
            }

            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Generate a string representation of the ancestors of this partition
        /// that are assigned to the user associated with this browser item.
        /// </summary>
        /// <param name="inheritedUserGroups">List of assigned ancestors user group guids.</param>
        /// <param name="firstAncestorImage">Will host the image of the first ancestor.</param>
        /// <returns>String representatio of the user group that have access to this particition.</returns>
        private string GetAncestorsRepresentation(IEnumerable<Guid> inheritedUserGroups, out BitmapImage firstAncestorImage)
        {
            firstAncestorImage = null;

            // When access comes from an ancestor that is not a parent, a fixed text takes the
            // place of the group list. This relies on Refresh setting the flag before this method
            // is called.
            if (AccessDefinedThroughUnavailableAncestor)
            {
                // Override ancestors information.
                return TLanguage.GetString(10871);
            }

            int groupCount = 0;
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

            // Groups that cannot be loaded are skipped and not counted. Only the first group found
            // supplies the image, and directory-type groups get no image. An empty result means
            // there is no inheritance.
            foreach (Guid ugGuid in inheritedUserGroups)
            {
                IBOUserGroup ug = Proxy.EntityManager.GetEntity<IBOUserGroup>(ugGuid);

                if (ug != null)
                {
                    groupCount++;
                    if (groupCount == 1)
                    {
                        firstAncestorImage = ug.Type != EntityType.Directory ? ImageProvider.GetImageSource(Extension.GetSmallImage(ug.Type)) : null;
                        strBuilder.Append(ug.Name);
                    }
                    else
                    {
                        strBuilder.Append(", " + ug.Name);
                    }
                }
            }

            return strBuilder.ToString();
        }

        #endregion
    }
}

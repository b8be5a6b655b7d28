using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Comparers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DataViewProxy;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.Views;
using Lantedor.Platform.Resources.Provider;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Modules.AccessControl.Resources;
using Lantedor.Directory.Proxy.Helpers;


namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Presenter for the unlocking schedule page.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Door)]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public sealed class DoorUnlockingSchedulePagePresenter : ConfigurationSubPagePresenter
    {
        /// <summary>
        /// Gets the selected door
        /// </summary>
        /// <value>The selected door.</value>
        public IBODoor Door { get; private set; }
        /// <summary>
        /// Supported entityGuid type List
        /// </summary>
        public List<EntityType> EntityTypes => new List<EntityType>(new[] { EntityType.AccessPoint });

        /// <summary>
        /// Dependency property to show whether the door has a lock.
        /// </summary>
        public static readonly DependencyProperty HasOutputProperty = DependencyProperty.Register(nameof(HasDoorLock), typeof(bool), typeof(DoorUnlockingSchedulePagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Gets a value indicating whether the door has a lock.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the door has a lock; otherwise, <c>false</c>.
        /// </value>
        public bool HasDoorLock
        {
            get { return (bool)GetValue(HasOutputProperty); }
            private set { SetValue(HasOutputProperty, value); }
        }
        
        /// <summary>
        /// Gets the IsAccessControlRelated flag.
        /// </summary>
        public override bool IsAccessControlRelated => true;

        /// <summary>
        /// Gets the priority used to order the sub-tab pages.
        /// The lower the number, the higher the priority (see <see cref="IConfigurationSubPagePresenter.Priority"/>).
        /// </summary>
        public override Int32 Priority
        {
            // A larger value means lower priority, so this sub-page sorts after pages with smaller
            // numbers.
            get { return 20000; }
        }

        /// <summary>
        /// Gets all entities when a unlocking coverage schedule is applied
        /// </summary>
        /// <value>The selected entities.</value>
        public List<Guid> UnlockingCoveragesEntities { get; private set; }

        /// <summary>
        /// Gets all entities when a unlocking exception coverage schedule is applied
        /// </summary>
        /// <value>The selected entities.</value>
        public List<Guid> UnlockingExceptionCoveragesEntities { get; private set; }
        private readonly ObservableCollection<EntityItem> m_unlockingCoveragesItems = new ObservableCollection<EntityItem>();
        private readonly ObservableCollection<EntityItem> m_unlockingExceptionCoveragesItems = new ObservableCollection<EntityItem>();

        /// <summary>
        /// Gets the entities to which coverage schedule on unlocking is applied.
        /// </summary>
        public ReadOnlyObservableCollection<EntityItem> UnlockingCoveragesItems => new ReadOnlyObservableCollection<EntityItem>(m_unlockingCoveragesItems);

        /// <summary>
        /// Gets the entities to which exception coverage schedule on unlocking is applied.
        /// </summary>
        public ReadOnlyObservableCollection<EntityItem> UnlockingExceprionCoveragesItems => new ReadOnlyObservableCollection<EntityItem>(m_unlockingExceptionCoveragesItems);

        /// <summary>
        /// Defines if config page state should raise modified event depending on certain IBOEntity's properties which have changed.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags => ValidFlags.LocalChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorUnlockingSchedulePagePresenter"/> class.
        /// </summary>
        public DoorUnlockingSchedulePagePresenter()
        {
            Name = TLanguage.GetString(SentinelTokens.Unlocking);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Schedule);

            UnlockingCoveragesEntities = new List<Guid>();
            UnlockingExceptionCoveragesEntities = new List<Guid>();
        }

        private void OnModified()
        {
            // No change event is raised while the door is being loaded or when the proxy is logged
            // off, so filling the lists from the workspace never marks the page as modified.
            if (State != ModelState.Loading && Proxy.IsLoggedOn)
            {
                FireConfigurationChanged();
            }
        }

        /// <summary> 
        /// Called when the entityGuid for this page changed. 
        /// </summary> 
        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();

            var entity = Entity;
            // The tab is shown only for a door that is local and not mastered by a Directory
            // system. A null entity hides it.
            IsTabVisible = entity != null && !entity.IsFederated && !(entity.Owners.MasterRoleType == ExternalSystemType.Directory);
        }

        /// <summary>
        /// Save the current page data back to the current workspace.
        /// </summary>
        /// <param name="beforeUnloading">true if the page is going to be unloaded afterwards, false otherwise</param>
        /// <returns>true if the state was saved and the page can be unloaded</returns>
        protected override bool SaveState(bool beforeUnloading)
        {
            // Confirmation is asked by default; only a main unit whose extension type is 8 or 10
            // skips it. A door with no main unit, or whose unit cannot be found, still asks.
            bool showConfirmationMessage = true;

            if (Door.MainUnit != Guid.Empty)
            {
                IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(Door.MainUnit);
                if (unit != null)
                {
                    if (unit.ExtensionType == 8 || unit.ExtensionType == 10)
                    {
                        showConfirmationMessage = false;
                    }
                }
            }
            // If the operator declines, false is returned before the base save runs, so nothing is
            // written and the page is not treated as saved or ready to unload.
            if (showConfirmationMessage && !UnitSynchronizationHelper.AskUserConfirmation())
            {
                return false;
            }

            return base.SaveState(beforeUnloading);
        }

        /// <summary>
        /// Creates a view on demand
        /// </summary>
        /// <returns>Returns a new instance of a view.</returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new DoorUnlockingSchedulePage();
        }

        /// <summary>
        /// Reload the presenter data, erasing any pending uncommitted modification.
        /// </summary>
        public override void RefreshData()
        {
            LoadDoorFromWorkspace();
        }

        /// <summary>
        /// Resets the current state of this page back to unloaded.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            // This returns exactly what the base reset returns. No page-specific state is cleared
            // here.
            if (base.ResetState(removeFromCache))
            {
                return true;
            }
            return false;
        }
        
        #region Editing Methods  

        internal void InsertUnlockingCoverageEntities(IList<Guid> entities)
        {
            if (Door == null)
            {
                return;
            }

            if (entities == null || entities.Count == 0)
            {
                return;
            }

            // One OnModified call covers the whole batch. The null-door and empty-list guards
            // above return without raising it.
            foreach (Guid guid in entities)
            {
                // Guids that do not resolve to an entity are skipped silently. Duplicates are not
                // filtered, so adding the same schedule twice adds it twice.
                if (Proxy.EntityManager.GetEntity<IBOEntity>(guid) != null)
                {
                    InsertUnlockingCoverageToList(guid);
                    // The door's coverage list is set to the presenter's own list after each
                    // insert. The door's property therefore stays in step with what the page
                    // shows, even if a later guid in the batch is skipped.
                    Door.UnlockingCoverages = UnlockingCoveragesEntities;
                }
            }

            OnModified();
        }

        internal void InsertUnlockingExceptionCoverageEntities(IList<Guid> entities)
        {
            if (Door == null)
            {
                return;
            }

            if (entities == null || entities.Count == 0)
            {
                return;
            }

            foreach (Guid guid in entities)
            {
                if (Proxy.EntityManager.GetEntity<IBOEntity>(guid) != null)
                {
                    InsertUnlockingExceptionCoverageToList(guid);
                    Door.UnlockingExceptionsCoverages = UnlockingExceptionCoveragesEntities;
                }
            }

            OnModified();
        }

        internal void RemoveUnlockingEntities(IList<EntityItem> entities)
        {
            if (Door == null)
            {
                return;
            }

            if (entities == null || entities.Count == 0)
            {
                return;
            }

            foreach (var entityItem in entities)
            {
                // Both the guid list and the displayed item are removed. Removing a guid drops
                // only its first occurrence, so a duplicate entry would remain in the guid list.
                UnlockingCoveragesEntities.Remove(entityItem.Guid);
                m_unlockingCoveragesItems.Remove(entityItem);
                Door.UnlockingCoverages = UnlockingCoveragesEntities;
            }

            OnModified();
        }

        internal void RemoveUnlockingExceptionEntities(IList<EntityItem> entities)
        {
            if (Door == null)
            {
                return;
            }

            if (entities == null || entities.Count == 0)
            {
                return;
            }

            foreach (var entityItem in entities)
            {
                m_unlockingExceptionCoveragesItems.Remove(entityItem);
                UnlockingExceptionCoveragesEntities.Remove(entityItem.Guid);
                Door.UnlockingExceptionsCoverages = UnlockingExceptionCoveragesEntities;
            }

            OnModified();
        }

        private void InsertUnlockingCoverageToList(Guid guid)
        {
            var entityItem = new EntityItem(Proxy, guid);
            // An item whose entity cannot be resolved is left out of both lists, so the guid list
            // and the displayed items always match one to one.
            if (entityItem.Entity != null)
            {
                UnlockingCoveragesEntities.Add(guid);
                m_unlockingCoveragesItems.Add(entityItem);
            }
        }

        private void InsertUnlockingExceptionCoverageToList(Guid guid)
        {
            var entityItem = new EntityItem(Proxy, guid);
            if (entityItem.Entity != null)
            {
                UnlockingExceptionCoveragesEntities.Add(guid);
                m_unlockingExceptionCoveragesItems.Add(entityItem);
            }
        }

        #endregion

        #region Load/OnChanges

        private void LoadDoorFromWorkspace()
        {
            // Loading is set before the door lookup. If the door is missing, the early return
            // leaves the state at Loading, and OnModified stays suppressed.
            State = ModelState.Loading;

            Door = Proxy.EntityManager.GetEntity<IBODoor>(EntityGuid);
            if (Door == null)
            {
                return;
            }

            try
            {
                // All four lists are cleared before refilling. This discards uncommitted edits and
                // keeps repeated refreshes from duplicating entries.
                m_unlockingCoveragesItems.Clear();
                UnlockingCoveragesEntities.Clear();
                m_unlockingExceptionCoveragesItems.Clear();
                UnlockingExceptionCoveragesEntities.Clear();
                foreach (Guid guid in Door.UnlockingCoverages)
                {
                    InsertUnlockingCoverageToList(guid);
                }
                foreach (Guid guid in Door.UnlockingExceptionsCoverages)
                {
                    InsertUnlockingExceptionCoverageToList(guid);
                }

                // The children are prefetched in one pass so the per-child GetEntity calls in the
                // loop below do not each fetch separately.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, Door.Children);

                bool hasDoorLock = false;

                foreach (var guid in Door.Children)
                {
                    IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guid);
                    // Only a Lock access point that is bound to a device counts. A lock child with
                    // Guid.Empty as its device leaves HasDoorLock false.
                    if (accessPoint != null && accessPoint.AccessPointType == AccessPointType.Lock && accessPoint.Device != Guid.Empty)
                    {
                        hasDoorLock = true;
                        break;
                    }
                }

                HasDoorLock = hasDoorLock;

                State = ModelState.Loaded;
            }
            catch
            {
                // Any failure while loading leaves the page Unloaded rather than Loaded with
                // partly filled lists.
                State = ModelState.Unloaded;
            }
        }

        #endregion

        
    }
}

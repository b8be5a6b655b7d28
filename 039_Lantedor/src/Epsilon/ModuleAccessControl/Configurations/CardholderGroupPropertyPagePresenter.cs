using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Linq;
using System.Windows.Media;
using Lantedor.Windows.Controls;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations.Resources;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Routables.SecurityCenter.Routables.Entity;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Data.Utilities;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Constants;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Cardholder group property page presenter.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.CardholderGroup)]
    public sealed class CardholderGroupPropertyPagePresenter : ConfigurationSubPagePresenter
    {
        #region Constants

        /// <summary>
        /// Registers the AccessPermissionLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty AccessPermissionLevelProperty =
            DependencyProperty.Register("AccessPermissionLevel", typeof(int), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(7, OnPropertyAccessPermissionLevelChanged));

        /// <summary>
        /// Registers the AntipassbackExemptionCurrentValue dependency property.
        /// </summary>
        public static readonly DependencyProperty AntipassbackExemptionCurrentValueProperty =
            DependencyProperty.Register("AntipassbackExemptionCurrentValue", typeof(bool?), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Registers the AntipassbackExemption dependency property.
        /// </summary>
        public static readonly DependencyProperty AntipassbackExemptionProperty =
            DependencyProperty.Register("AntipassbackExemption", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(false, OnPropertyAntipassbackExemptionChanged));


        /// <summary>
        /// Registers the CanModifyCardholderGroupOptions dependency property.
        /// </summary>
        public static readonly DependencyProperty CanModifyCardholderGroupOptionsProperty =
            DependencyProperty.Register("CanModifyCardholderGroupOptions", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(false));


        /// <summary>
        /// Registers the EmailAddress dependency property.
        /// </summary>
        public static readonly DependencyProperty EmailAddressProperty =
            DependencyProperty.Register("EmailAddress", typeof(string), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(string.Empty, OnPropertyEmailAddressChanged));

        /// <summary>
        /// Registers the IsAccessPermissionLevelAvailable dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAccessPermissionLevelAvailableProperty =
            DependencyProperty.Register("IsAccessPermissionLevelAvailable", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Registers the IsShared dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSharedProperty =
            DependencyProperty.Register("IsShared", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Registers the IsAccessPermissionLevelInherited dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAccessPermissionLevelInheritedProperty =
            DependencyProperty.Register("IsAccessPermissionLevelInherited", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(false, OnPropertyIsAccessPermissionLevelInheritedChanged));

        /// <summary>
        /// Registers the IsAntipassbackExemptionInherit dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAntipassbackExemptionInheritProperty =
            DependencyProperty.Register("IsAntipassbackExemptionInherit", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new UIPropertyMetadata(false, OnPropertyIsAntipassbackExemptionInheritChanged));

        /// <summary>
        /// Registers the IsEmailEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEmailEnabledProperty =
            DependencyProperty.Register("IsEmailEnabled", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Registers the IsReadOnly dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Registers the IsVisitorGroupEnabled dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey IsVisitorGroupEnabledPropertyKey =
            DependencyProperty.RegisterReadOnly("IsVisitorGroupEnabled", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Registers the IsVisitorGroup dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisitorGroupProperty =
            DependencyProperty.Register("IsVisitorGroup", typeof(bool), typeof(CardholderGroupPropertyPagePresenter), new PropertyMetadata(false, OnPropertyIsVisitorGroupChanged));

        #endregion


        #region Variables

        /// <summary>
        /// Membership edits not yet saved. A guid is in at most one of m_addedItems and
        /// m_removedItems. Re-adding a pending removal cancels it, and removing a pending addition
        /// cancels that instead.
        /// </summary>
        private readonly List<Guid> m_addedItems = new List<Guid>();
        /// <summary>
        /// Guids of the members currently shown on the page. Every add, remove and reload keeps
        /// this list in step with m_attachedItems.
        /// </summary>
        private readonly List<Guid> m_attachedEntities = new List<Guid>();
        private readonly List<EntityType> m_attachedEntityTypes = new List<EntityType>();
        /// <summary>
        /// AddRange raises a single Reset, so a reload with many children rebuilds the bound list
        /// once.
        /// </summary>
        private readonly ObservableCollectionEx<EntityItem> m_attachedItems = new ObservableCollectionEx<EntityItem>();
        private readonly List<Guid> m_removedItems = new List<Guid>();

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the access permission level.
        /// </summary>
        public int AccessPermissionLevel
        {
            get { return (int)GetValue(AccessPermissionLevelProperty); }
            set { SetValue(AccessPermissionLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the antipassback exemption option status
        /// </summary>
        public bool AntipassbackExemption
        {
            get { return (bool)GetValue(AntipassbackExemptionProperty); }
            set { SetValue(AntipassbackExemptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the inherited antipassback exemption value.
        /// </summary>
        public bool? AntipassbackExemptionCurrentValue
        {
            get { return (bool?)GetValue(AntipassbackExemptionCurrentValueProperty); }
            set { SetValue(AntipassbackExemptionCurrentValueProperty, value); }
        }

        /// <summary>
        /// Gets the attached entities.
        /// </summary>
        public ReadOnlyCollection<Guid> AttachedEntities
        {
            // Wraps the live list rather than copying it, so a wrapper obtained earlier still
            // shows later membership edits.
            get { return new ReadOnlyCollection<Guid>(m_attachedEntities); }
        }

        /// <summary>
        /// Gets the attached entity types.
        /// </summary>
        public IList<EntityType> AttachedEntityTypes
        {
            get { return m_attachedEntityTypes; }
        }

        /// <summary>
        /// Gets the attached items.
        /// </summary>
        public System.ComponentModel.ICollectionView AttachedItems
        {
            get
            {
                // The default view is shared for the collection and this getter runs on every
                // access. The sort is cleared before it is added so repeated reads do not stack
                // duplicate Name sorts.
                var collectionView = CollectionViewSource.GetDefaultView(m_attachedItems);
                if (collectionView != null)
                {
                    collectionView.SortDescriptions.Clear();
                    collectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(EntityItem.NameProperty.Name, System.ComponentModel.ListSortDirection.Ascending));
                }
                return collectionView;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can modify the options of the cardholder group (email, visitor group).
        /// </summary>
        public bool CanModifyCardholderGroupOptions
        {
            get { return (bool)GetValue(CanModifyCardholderGroupOptionsProperty); }
            set { SetValue(CanModifyCardholderGroupOptionsProperty, value); }
        }

        /// <summary>
        /// Gets the cardholder group.
        /// </summary>
        /// <value>
        /// The cardholder group entity.
        /// </value>
        public IBOCardholderGroup CardholderGroup { get; private set; }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        public string EmailAddress
        {
            get { return (string)GetValue(EmailAddressProperty); }
            set { SetValue(EmailAddressProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page is read-only
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is shared.
        /// </summary>
        public bool IsShared
        {
            get { return (bool)GetValue(IsSharedProperty); }
            set { SetValue(IsSharedProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the page is access control related.  It needs it to be hidden, when rights are not up to date.
        /// </summary>
        public override bool IsAccessControlRelated
        {
            get
            {
                // Always true, so the page is hidden while rights are not up to date.
                return true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Access Control Permission is available. This can be access permission level or federation group.
        /// </summary>
        public bool IsAccessPermissionLevelAvailable
        {
            get { return (bool)GetValue(IsAccessPermissionLevelAvailableProperty); }
            set { SetValue(IsAccessPermissionLevelAvailableProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the access permission level is inherited.
        /// </summary>
        public bool IsAccessPermissionLevelInherited
        {
            get { return (bool)GetValue(IsAccessPermissionLevelInheritedProperty); }
            set { SetValue(IsAccessPermissionLevelInheritedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the antipassback exemption is inherited.
        /// </summary>
        public bool IsAntipassbackExemptionInherit
        {
            get { return (bool)GetValue(IsAntipassbackExemptionInheritProperty); }
            set { SetValue(IsAntipassbackExemptionInheritProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is email enabled.
        /// </summary>
        public bool IsEmailEnabled
        {
            get { return (bool)GetValue(IsEmailEnabledProperty); }
            set { SetValue(IsEmailEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cardholders are temporary visitor.
        /// </summary>
        public bool IsVisitorGroup
        {
            get { return (bool)GetValue(IsVisitorGroupProperty); }
            set { SetValue(IsVisitorGroupProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visitor group enabled.
        /// </summary>
        public bool IsVisitorGroupEnabled
        {
            get { return (bool)GetValue(IsVisitorGroupEnabledPropertyKey.DependencyProperty); }
            private set { SetValue(IsVisitorGroupEnabledPropertyKey, value); }
        }

        /// <summary>
        /// Gets a value indicating the schema priority (display order) of the sub-page. A lower priority is displayed at the top of the tab list.
        /// </summary>
        public override int Priority
        {
            get { return 100; }
        }

        /// <summary>
        /// Gets a flags specifying what EntityChange type should be catched from the MonitoredEntities.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            get
            {
                // Also the filter in OnOtherEntityInvalidated. A member update refreshes its row
                // only if it carries at least one of these flags.
                return ValidFlags.Update |
                       ValidFlags.AddChild |
                       ValidFlags.RemoveChild |
                       ValidFlags.RenameSource |
                       ValidFlags.DeleteSelf;
            }
        }

        /// <summary>
        /// Gets the image to be displayed adjacent to the name of the tab in the parent presenter.
        /// </summary>
        public override ImageSource TabImage
        {
            get { return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.AccessControl); }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderGroupPropertyPagePresenter"/> class.
        /// </summary>
        public CardholderGroupPropertyPagePresenter()
        {
            Name = TLanguage.GetString(216);
        }

        #endregion


        #region Dependency property on changed

        private static void OnPropertyAccessPermissionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as CardholderGroupPropertyPagePresenter;
            if (instance != null)
            {
                instance.OnAccessPermissionLevelChanged();
            }
        }

        private static void OnPropertyAntipassbackExemptionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as CardholderGroupPropertyPagePresenter;
            if (instance != null)
            {
                instance.OnAntipassbackExemptionChanged();
            }
        }

        private static void OnPropertyEmailAddressChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as CardholderGroupPropertyPagePresenter;
            if (instance != null)
            {
                instance.OnEmailAddressChanged();
            }
        }

        private static void OnPropertyIsAccessPermissionLevelInheritedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as CardholderGroupPropertyPagePresenter;
            if (instance != null)
            {
                instance.OnIsAccessPermissionLevelInheritedChanged();
            }
        }

        private static void OnPropertyIsAntipassbackExemptionInheritChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as CardholderGroupPropertyPagePresenter;
            if (instance != null)
            {
                instance.OnIsAntipassbackExemptionInheritChanged();
            }
        }

        private static void OnPropertyIsVisitorGroupChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = sender as CardholderGroupPropertyPagePresenter;
            if (instance != null)
            {
                instance.OnIsVisitorGroupChanged();
            }
        }

        /// <summary>
        /// An explicit level overrides the parent's, so inheritance is switched off. This also runs
        /// during loading, which is why ReloadCardholderGroupData sets the level before the
        /// inherited flag.
        /// </summary>
        private void OnAccessPermissionLevelChanged()
        {
            IsAccessPermissionLevelInherited = false;
            // Changes made while State is Loading come from the entity, not the user, and must not
            // mark the page modified.
            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Same rule as the access permission level: setting the exemption directly turns
        /// inheritance off.
        /// </summary>
        private void OnAntipassbackExemptionChanged()
        {
            IsAntipassbackExemptionInherit = false;
            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        private void OnEmailAddressChanged()
        {
            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        private void OnIsAccessPermissionLevelInheritedChanged()
        {
            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        private void OnIsAntipassbackExemptionInheritChanged()
        {
            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        private void OnIsVisitorGroupChanged()
        {
            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Called when the property which tab page is displayed, changed.
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();
            // The All cardholders group gets no tab.
            IsTabVisible = !EntityGuid.Equals(Guids.AllCardholders);
        }

        /// <summary>
        /// Called when the cached entity state has changed.
        /// </summary>
        /// <param name="update">The update.</param>
        /// <param name="isLocalUpdate">If the update was sent by ourself.</param>
        /// <param name="isLast">If this is the last update in a list.</param>
        protected override void OnOtherEntityInvalidated(EventUpdateData update, bool isLocalUpdate, bool isLast)
        {
            base.OnOtherEntityInvalidated(update, isLocalUpdate, isLast);

            // Only current members have a row to refresh. This includes members added but not yet
            // saved.
            if (!m_attachedEntities.Contains(update.EntityGuid))
            {
                return;
            }

            if (update.ValidFlag.HasAtLeastOneFlag(MonitoredValidFlags))
            {
            // Update the state of the attached entity.
            foreach (var item in m_attachedItems)
            {
                    if (item.Guid == update.EntityGuid)
                {
                    item.Update();
                    break;
                }
            }
        }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns></returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new CardholderGroupPropertyPage { };
        }

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        public override void RefreshData()
        {
            // Loading suppresses FireConfigurationChanged while properties are reloaded. The
            // finally block returns the page to Ready even if reloading throws.
            State = ModelState.Loading;
            try
            {
                ReloadCardholderGroupData();
            }
            finally
            {
                State = ModelState.Ready;
            }

            // Runs even when the reload returned early because the entity is not a cardholder
            // group.
            SetPrivileges();
        }

        /// <summary>
        /// Resets the state of this instance.
        /// </summary>
        /// <param name="removeFromCache">if set to <c>true</c> [remove from cache].</param>
        /// <returns></returns>
        protected override bool ResetState(bool removeFromCache)
        {
            // Reloading from the entity discards all pending membership and option edits.
            var resetState = base.ResetState(removeFromCache);
            ReloadCardholderGroupData();
            return resetState;
        }

        /// <summary>
        /// Saves the state of the instance.
        /// </summary>
        /// <param name="beforeUnloading">if set to <c>true</c> before unloading.</param>
        /// <returns>True if the saving state contains an acceptable value.</returns>
        protected override bool SaveState(bool beforeUnloading)
        {
            // An empty address is accepted. A non-empty one must pass the validator, otherwise an
            // error is shown and the save returns false before anything is written to the entity,
            // so the pending edits are applied once, on the next save.
            if (!string.IsNullOrEmpty(EmailAddress) && !Lantedor.Net.EmailValidator.IsValid(EmailAddress))
            {
                EmoMessageBox.Show(TLanguage.GetString(4759), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error);
                return false;
            }

            var returnState = false;
            if (CardholderGroup != null)
            {
                returnState = true;

                // The options are copied to the entity before any membership change is applied.
                CardholderGroup.IsVisitorGroup = IsVisitorGroup;
                CardholderGroup.EmailAddress = EmailAddress;
                CardholderGroup.AntipassbackExemption = AntipassbackExemption;
                CardholderGroup.AccessPermissionLevel = AccessPermissionLevel;
                CardholderGroup.InheritAccessPermissionLevelFromParentGroup = IsAccessPermissionLevelInherited;
                CardholderGroup.AntipassbackExemptionIsInherited = IsAntipassbackExemptionInherit;

                // Removed and added entities that still resolve are queried with UIChanged before
                // membership changes. Guids that no longer resolve are skipped here but still go
                // to RemoveChild or AddChild.
                List<IBOEntity> objectsToUpdate = new List<IBOEntity>();

                foreach (var guid in m_removedItems)
                {
                    IBOEntity entitiesToRemove = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if(entitiesToRemove != null)
                    {
                        objectsToUpdate.Add(entitiesToRemove);
                    }
                }

                foreach (var guid in m_addedItems)
                {
                    IBOEntity entitiesToAdd = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (entitiesToAdd != null)
                    {
                        objectsToUpdate.Add(entitiesToAdd);
                    }
                }

                var query = new EntityGuidQuery();
                foreach (IBOEntity child in objectsToUpdate)
                {
                    query.AddQuery(child.EntityGuid, child.Type, ValidFlags.UIChanged);
                }

                // An empty query is not sent, for example when only options changed.
                if(query.QueryData.Count > 0)
                {
                    Proxy.EntityManager.ExecuteEntityQuery(query);
                }

                // &= does not short-circuit, so every removal and addition is attempted even after
                // one fails. Any failure makes the save return false.
                foreach (var guid in m_removedItems)
                {
                    returnState &= CardholderGroup.RemoveChild(guid);
                }

                foreach (var guid in m_addedItems)
                {
                    returnState &= CardholderGroup.AddChild(guid);
                }
            }

            // && short-circuits, so base.SaveState runs only when CardholderGroup is set and every
            // child operation succeeded.
            return returnState && base.SaveState(beforeUnloading);
        }

        /// <summary>
        /// Sets the read only state
        /// </summary>
        /// <param name="isReadOnly">IsReadOnly</param>
        protected override void SetReadOnly(bool isReadOnly)
        {
            // Entity state can only force read-only on, never clear it. && binds tighter than ||,
            // so the page is read-only when the entity is shared and not running. It is also
            // read-only when the entity is imported from an external system and not shared.
            if (Entity != null)
            {
                var isShared = Entity.Shared && !Entity.Running;
                isReadOnly |= isShared || Entity.IsImportedFromExternalSystem && !Entity.Shared;
            }

            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Inserts the attached entities.
        /// </summary>
        /// <param name="entities">The entity guids.</param>
        internal void InsertAttachedEntities(IList<Guid> entities)
        {
            // A null or empty list, or no loaded entity, changes nothing and fires no change.
            if (entities == null || entities.Count == 0 || Entity == null)
            {
                return;
            }

            // Prefetch the entity and its owner.
            PrefetchMembers(entities);

            var shouldFireConfigurationChanged = false;
            var isParentAccepted = false;
            foreach (var guid in entities)
            {
                // Guids that still do not resolve after the prefetch are skipped silently.
                var newEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                if (newEntity != null)
                {
                    // Entities rejected by CanAddParent are skipped. The flag records that at
                    // least one was rejected, so one error box is shown after the loop rather than
                    // one per entity.
                    if (!CardholderGroupParentHelper.CanAddParent(newEntity, Entity))
                    {
                        isParentAccepted = true;
                        continue;
                    }

                    InsertEntityIntoEditableList(guid);
                    shouldFireConfigurationChanged = true;
                }
            }

            if (isParentAccepted)
            {
                EmoMessageBox.Show(TLanguage.GetString(67108977), string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Error);
            }

            // Nothing fires if every entity was skipped.
            if (shouldFireConfigurationChanged && State == ModelState.Ready)
                FireConfigurationChanged();
        }

        /// <summary>
        /// Removes the attached entities.
        /// </summary>
        /// <param name="entities">The collection of entities to remove.</param>
        internal void RemoveAttachedEntities(IEnumerable<EntityItem> entities)
        {
            // The argument is copied first because it may be backed by m_attachedItems, and
            // removing from a collection while enumerating it throws.
            foreach (var item in new List<EntityItem>(entities))
            {
                // Remove the deleted item from the attached entities and the attached items.
                m_attachedEntities.Remove(item.Guid);
                m_attachedItems.Remove(item);
              
                // Find out if the entity was previous in the added list.
                if (m_addedItems.Contains(item.Guid))
                {
                    // It no longer needs to be added on save.
                    m_addedItems.Remove(item.Guid);
                }
                else
                {
                    // Add it to the removed list so it is removed from the group on save.
                    m_removedItems.Add(item.Guid);
                }
            }

            // Fire the configuration changed if the state is good.
            if (State == ModelState.Ready)
                FireConfigurationChanged();
        }

        private void SetPrivileges()
        {
            // A null configuration or license leaves IsAccessPermissionLevelAvailable at its
            // previous value. The option needs both an administrator and the ThreatLevel license
            // flag.
            var safetyConfiguration = Proxy.EntityManager.GetEntity<IBOSystemConfiguration>(Guids.SystemConfiguration);
            // Get the system configuration.
            var license = safetyConfiguration?.License;
            if (license != null)
            {
                IsAccessPermissionLevelAvailable = Proxy.IsAdministrator && license.ThreatLevel;
            }
        }

        /// <summary>
        /// Adds the guid and its row together so m_attachedEntities and m_attachedItems stay in
        /// step.
        /// </summary>
        private void InsertEntityIntoEditableList(Guid guid)
        {
            // Create and add the new item.
            var item = new EntityItem(Proxy, guid);
            m_attachedEntities.Add(guid);
            m_attachedItems.Add(item);

            // Check if the item was in the removed list.
            if (m_removedItems.Contains(guid))
            {
                // It no longer needs to be removed on save.
                m_removedItems.Remove(guid);
            }
            else
            {
                // Add it to list of items to add in case of save.
            m_addedItems.Add(guid);
        }
        }

        private void PrefetchMembers(IEnumerable<Guid> entities)
        {
            // The sequence is materialised once because it is enumerated twice below.
            var guids = entities as IList<Guid> ?? entities.ToList();
            if (Proxy != null && entities != null && guids.Any())
            {
                var query = new EntityGuidQuery();
                foreach (var guid in guids)
                {
                    // First pass loads names with UserBase as the type and skips Guid.Empty. The
                    // second pass depends on it, because it needs each entity's real Type to query
                    // children, sharing and owner.
                    if (guid != Guid.Empty)
                    query.AddQuery(guid, EntityType.UserBase, ValidFlags.Name);
                }

                if (query.QueryData.Count > 0)
                {
                Proxy.EntityManager.ExecuteEntityQuery(query);
                }

                query = new EntityGuidQuery();
                foreach (var guid in guids)
                {
                    // Entities still unknown after the first pass are left out of the second
                    // query.
                    var privilegeEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);

                    if (privilegeEntity != null)
                    {
                            query.AddQuery(guid, privilegeEntity.Type, ValidFlags.Children | ValidFlags.Shared | ValidFlags.SharedOverride | ValidFlags.Owner);
                        }
                    }

                if (query.QueryData.Count > 0)
                {
                    Proxy.EntityManager.ExecuteEntityQuery(query);
                }

            }
        }

        private void ReloadCardholderGroupData()
        {
            // Get the system configuration.
            var safetyConfiguration = Proxy.EntityManager.SystemConfiguration;
            // Reassigned on every reload. If the entity is not a cardholder group, or there is no
            // system configuration, the method returns before clearing anything. The lists and
            // properties then keep their previous values.
            CardholderGroup = Entity as IBOCardholderGroup;
            if (CardholderGroup == null || safetyConfiguration == null)
            {
                return;
            }

            try
            {
                // Clearing m_addedItems and m_removedItems drops any unsaved membership edits.
                m_attachedEntityTypes.Clear();
                m_attachedEntityTypes.Add(EntityType.UserGroup);
                m_attachedEntityTypes.Add(EntityType.CardholderGroup);
                m_attachedItems.Clear();
                m_attachedEntities.Clear();
                m_addedItems.Clear();
                m_removedItems.Clear();

                if (CardholderGroup.Children != null && CardholderGroup.Children.Count > 0)
                {
                    // Prefetch children and their owners in order to speed up the loading.
                    PrefetchMembers(CardholderGroup.Children);

                    List<EntityItem> items = new List<EntityItem>();
                    foreach (var guid in CardholderGroup.Children)
                    {
                        EntityItem item = new EntityItem(Proxy, guid);
                        items.Add(item);
                    }

                    m_attachedItems.AddRange(items);
                    // Added after the items so both collections hold the same children in the same
                    // order.
                    m_attachedEntities.AddRange(CardholderGroup.Children);
                }

                // In RefreshData these setters run while State is Loading, so they do not mark the
                // page modified.
                EmailAddress = CardholderGroup.EmailAddress;
                // Order matters: setting AntipassbackExemption turns the inherited flag off, so
                // the stored flag must be applied after it. The same holds for
                // AccessPermissionLevel before IsAccessPermissionLevelInherited below.
                AntipassbackExemption = CardholderGroup.AntipassbackExemption;
                IsAntipassbackExemptionInherit = CardholderGroup.AntipassbackExemptionIsInherited;

                AntipassbackExemptionCurrentValue = CardholderGroup.GetAntipassbackExemptionInherited();

                IsVisitorGroup = CardholderGroup.IsVisitorGroup;

                AccessPermissionLevel = CardholderGroup.AccessPermissionLevel;
                IsAccessPermissionLevelInherited = CardholderGroup.InheritAccessPermissionLevelFromParentGroup;
                IsShared = CardholderGroup.Shared;
                // Computed before the read-only branch, which uses it to enable the visitor flag.
                CanModifyCardholderGroupOptions = CanModifyCardholderGroupValue(CardholderGroup, Proxy.CurrentUserGuid, Proxy.SecurityManager);

                // A read-only page disables email and the visitor flag regardless of license or
                // privilege.
                if (GetReadOnly())
                {
                    IsEmailEnabled = false;
                    IsVisitorGroupEnabled = false;
                }
                else
                {
                    var isEmailEnabled = safetyConfiguration.License.fEmail;
                    var isDefaultSystemEntity = Guids.IsDefaultSystemGuid(EntityGuid);
                    IsEmailEnabled = isEmailEnabled;
                    // The visitor flag is editable only for groups that meet all three conditions:
                    // not a default system entity, not imported from an external system, and
                    // modifiable by the current user.
                    IsVisitorGroupEnabled = !isDefaultSystemEntity && !CardholderGroup.IsImportedFromExternalSystem && CanModifyCardholderGroupOptions;
                }
            }
            catch (Exception exception)
            {
                Logger.TraceWarning(exception);
                State = ModelState.Error;
            }
        }

        /// <summary>
        /// Returns false when either argument is null.
        /// </summary>
        private bool CanModifyCardholderGroupValue(IBOCardholderGroup cardholderGroup, Guid loggedOnUser,
            Lantedor.Synergis.Common.Interfaces.DatastoreProxy.ISecurityManager securityManager)
        {
            bool result = false;

            if (cardholderGroup != null && securityManager != null)
            {
                // The privilege is checked only for groups that are not synchronised, or whose
                // master role type is Synper or GenericSynchronized. Any other synchronised group
                // stays unmodifiable.
                if (!cardholderGroup.Synchronised ||
                    cardholderGroup.Owners.MasterRoleType == ExternalSystemType.Synper
                    || cardholderGroup.Owners.MasterRoleType == ExternalSystemType.GenericSynchronized)
                {
                    result = securityManager.IsPrivilegeGranted(Privilege.ModifyCardholderGroups, loggedOnUser,
                        cardholderGroup.EntityGuid);
                }

                if (cardholderGroup.Shared)
                {
                    result = result && cardholderGroup.Running &&
                             !cardholderGroup
                                 .SharedOverride; // cannot modify a shared cardholder group that is not running or has its shared override active
                }
            }

            return result;
        }

        #endregion
    }
}

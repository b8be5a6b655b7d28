/*
 * Presenter behind the access point rule properties subpage. It works on the IBOAccessPointRule
 * taken from the entity whenever the entity Guid changes. RefreshData copies the rule's Positive
 * flag, schedule and cardholder list into dependency properties and an observable collection.
 * During that load it marks State as Refreshing, so the change handlers skip it. Afterwards, user
 * edits to the grant flag and the cardholders go straight into the business object, while a
 * schedule edit only signals a change; SaveState copies the grant flag and schedule back before
 * the base save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Config.Util.Bo;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Guids = Lantedor.Synergis.Common.Guids;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Configurations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Business logic for configuration subpage "Access point rule"
    /// </summary>
    [EntityConfigurationSubPage(EntityType.AccessPointRule)]
    public sealed class AccessPointRulePropertyPagePresenter : ConfigurationSubPagePresenter
    {
        public AccessPointRulePropertyPagePresenter()
        {
            // Name and icon identify this subpage's tab.
            Name = TLanguage.GetString(216); // Properties
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Properties);
        }

        #region Properties

        #region GrantAccessToCardHolder

        /// <summary>
        /// Binding property "GrantAccessToCardHolder"
        /// </summary>
        public static readonly DependencyProperty GrantAccessToCardHolderProperty =
            DependencyProperty.Register("GrantAccessToCardHolder", typeof(bool), typeof(AccessPointRulePropertyPagePresenter),
            new PropertyMetadata(true, OnPropertyGrantAccessToCardHolderChanged));

        /// <summary>
        /// This also runs when RefreshData loads the value; the handler ignores that load.
        /// </summary>
        public static void OnPropertyGrantAccessToCardHolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as AccessPointRulePropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnGrantAccessToCardHolderChanged();
            }
        }

        /// <summary>
        /// Property GrantAccessToCardHolder.
        /// </summary>
        public bool GrantAccessToCardHolder
        {
            get { return (bool)GetValue(GrantAccessToCardHolderProperty); }
            set { SetValue(GrantAccessToCardHolderProperty, value); }
        }

        #endregion

        #region IsDefaultRule

        /// <summary>
        /// Binding property "IsDefaultRule"
        /// </summary>
        public static readonly DependencyProperty IsDefaultRuleProperty =
            DependencyProperty.Register("IsDefaultRule", typeof(bool), typeof(AccessPointRulePropertyPagePresenter),
            new PropertyMetadata(true));

        /// <summary>
        /// Property IsDefaultRule.
        /// </summary>
        public bool IsDefaultRule
        {
            get { return (bool)GetValue(IsDefaultRuleProperty); }
            set { SetValue(IsDefaultRuleProperty, value); }
        }

        #endregion

        #region IsWarningMessageVisible

        /// <summary>
        /// Property IsWarningMessageVisible.
        /// </summary>
        public bool IsWarningMessageVisible { get; set; }
        #endregion

        #region Priority

        /// <summary>
        /// Determine on which tab will be added the subpage. The subpage are sorted in this order.
        /// </summary>
        public override int Priority { get { return 100; } }

        #endregion

        #region ScheduleEntityType

        /// <summary>
        /// Property ScheduleEntityType.
        /// </summary>
        public EntityType ScheduleEntityType
        {
            get { return EntityType.Schedule; }
        }

        #endregion

        #region ScheduleType

        /// <summary>
        /// Property ScheduleType.
        /// </summary>
        public ScheduleType ScheduleType
        {
            // Paired with ScheduleEntityType: the view filters its schedule browser by this
            // subtype.
            get { return ScheduleType.Logical; }
        }

        #endregion

        #region SelectedSchedule

        /// <summary>
        /// Binding property "SelectedSchedule"
        /// </summary>
        public static readonly DependencyProperty SelectedScheduleProperty =
            DependencyProperty.Register("SelectedSchedule", typeof(Guid), typeof(AccessPointRulePropertyPagePresenter),
            new PropertyMetadata(Guid.Empty, OnPropertySelectedScheduleChanged));

        private static void OnPropertySelectedScheduleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as AccessPointRulePropertyPagePresenter;
            // Skips the change when the old value is Guid.Empty, so the first assignment away from
            // the default does not mark the configuration changed. Every later change goes through
            // OnScheduleSelectionChanged.
            if (presenter != null && (Guid)e.OldValue != Guid.Empty)
            {
                presenter.OnScheduleSelectionChanged();
            }
        }

        /// <summary>
        /// Property SelectedSchedule.
        /// </summary>
        public Guid SelectedSchedule
        {
            get { return (Guid)GetValue(SelectedScheduleProperty); }
            set { SetValue(SelectedScheduleProperty, value); }
        }

        #endregion

        #region WarningMessage

        /// <summary>
        /// Property WarningMessage.
        /// </summary>
        public string WarningMessage { get; set; }

        #endregion

        #endregion

        #region Properties, Entity

        #region AttachedCardholders

        /// <summary>
        /// Collection which store the cardholder list.
        /// </summary>
        public ReadOnlyObservableCollection<EntityItem> AttachedCardholders
        {
            // Each read wraps the same backing collection in a new read-only view, so additions
            // and removals made here still show through to bindings.
            get { return new ReadOnlyObservableCollection<EntityItem>(m_attachedCardholders); }
        }

        /// <summary>
        /// Filled by RefreshData and trimmed by RemoveRecipient.
        /// </summary>
        private readonly ObservableCollection<EntityItem> m_attachedCardholders = new ObservableCollection<EntityItem>();
        #endregion

        #region MonitoredValidFlags

        /// <summary>
        /// Gets the monitored valid flags.
        /// </summary>
        /// <remarks>Modify this property to refresh data when an entity is changed.</remarks>
        protected override ValidFlags MonitoredValidFlags
        {
            get { return ValidFlags.Basic | ValidFlags.ConfigurationFlag; }
        }

        #endregion

        #endregion

        /// <summary>
        /// Null when the entity is not an access point rule. Several members then return early or
        /// clear their values.
        /// </summary>
        private IBOAccessPointRule m_boAccessPointRule;

        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();
            // The cached business object must follow the entity, because edits and saves all go
            // through it.
            m_boAccessPointRule = Entity as IBOAccessPointRule;
        }

        private void OnGrantAccessToCardHolderChanged()
        {
            // Refresh loads are ignored here. Outside a refresh, each toggle is written to the
            // business object immediately, not only at SaveState.
            if (m_boAccessPointRule == null || State == ModelState.Refreshing)
                return;

            m_boAccessPointRule.Positive = GrantAccessToCardHolder;

            FireConfigurationChanged();
        }

        private void OnScheduleSelectionChanged()
        {
            // The change is reported only when the selected Guid resolves to a schedule entity and
            // no refresh is running. The value itself is stored on the rule only at SaveState.
            var schedule = Proxy.EntityManager.GetEntity<IBOSchedule>(SelectedSchedule);
            if (schedule != null && State != ModelState.Refreshing)
            {
                FireConfigurationChanged();
            }
        }

        public void AddEntity()
        {
            // The using block disposes the browser dialog whatever the outcome.
            using (var entityBrowserDlg = new EntityBrowserDlg())
            {
                entityBrowserDlg.Initialize(Workspace);
                entityBrowserDlg.ActionText = TLanguage.GetString(15);// Add
                entityBrowserDlg.EntityTypes.Add(EntityType.Cardholder);
                entityBrowserDlg.EntityTypes.Add(EntityType.CardholderGroup);
                // Guids.Service is always excluded, along with every cardholder already attached.
                // The Contains check keeps the exclusion list free of duplicates.
                entityBrowserDlg.ExcludedEntities.Add(Guids.Service);
                foreach (var item in m_attachedCardholders)
                {
                    if (!entityBrowserDlg.ExcludedEntities.Contains(item.Guid))
                    {
                        entityBrowserDlg.ExcludedEntities.Add(item.Guid);
                    }
                }

                if (entityBrowserDlg.ShowDialog() == true)
                {
                    if (entityBrowserDlg.SelectedEntities.Count > 0)
                    {
                        // The selected entities are prefetched in one batch before each one is
                        // added to the rule.
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, entityBrowserDlg.SelectedEntities, ValidFlags.Behaviors);

                        foreach (var selectedEntity in entityBrowserDlg.SelectedEntities)
                        {
                            m_boAccessPointRule.AddCardholder(selectedEntity);
                        }

                        FireConfigurationChanged();
                        // RefreshData rebuilds the attached list from the business object, so the
                        // new entries appear without being added to the collection here.
                        RefreshData();
                    }
                }
            }
        }

        /// <summary>
        /// When overloaded, this method will create the specific access rule page.
        /// </summary>
        /// <returns>Any specific configuration page associated to this access rule.</returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new AccessPointRulePropertyPage();
        }

        /// <summary>
        /// Refresh the data
        /// </summary>
        public override void RefreshData()
        {
            try
            {
                // The Refreshing state lets the change handlers skip the values loaded below. Any
                // exception sets State to Failed instead of Refreshed.
                State = ModelState.Refreshing;
                m_attachedCardholders.Clear();

                if (m_boAccessPointRule != null)
                {
                    GrantAccessToCardHolder = m_boAccessPointRule.Positive;
                    IsDefaultRule = Guids.IsDefaultSystemGuid(EntityGuid);

                    foreach (var cardholder in PrefetchCardholdersAndCardholderGroups())
                    {
                        m_attachedCardholders.Add(new EntityItem(Proxy, cardholder));
                    }

                    // Sets the presenter value first, then the view's browser. The view ignores
                    // the resulting selection event because State is still Refreshing.
                    SelectedSchedule = m_boAccessPointRule.Schedule;
                    ((AccessPointRulePropertyPage)SpecificPage).SelectSchedule(SelectedSchedule);
                }
                else
                {
                    // Without a rule, the three properties fall back to their registered defaults:
                    // true, true and Guid.Empty.
                    ClearValue(GrantAccessToCardHolderProperty);
                    ClearValue(IsDefaultRuleProperty);
                    ClearValue(SelectedScheduleProperty);
                }
                State = ModelState.Refreshed;
            }
            catch
            {
                State = ModelState.Failed;
            }
        }

        public void RemoveRecipient(List<EntityItem> items)
        {
            // With no rule, or with a null or empty list, nothing changes and no notification
            // fires.
            if (m_boAccessPointRule == null)
                return;

            if (items == null || items.Count == 0)
                return;

            // Each item is removed from both the displayed list and the business object. One
            // change notification then covers the whole batch.
            foreach (EntityItem item in items)
            {
                m_attachedCardholders.Remove(item);
                m_boAccessPointRule.RemoveCardholder(item.Guid);
            }

            FireConfigurationChanged();
        }

        protected override bool ResetState(bool removeFromCache)
        {
            // The base reset runs first, then the displayed values are reloaded from the entity.
            bool result = base.ResetState(removeFromCache);
            RefreshData();
            return result;
        }

        protected override bool SaveState(bool beforeUnloading)
        {
            // The grant flag and schedule are copied back before the base save runs.
            m_boAccessPointRule.Positive = GrantAccessToCardHolder;
            m_boAccessPointRule.Schedule = SelectedSchedule;
            return base.SaveState(beforeUnloading);
        }

        private IEnumerable<Guid> PrefetchCardholdersAndCardholderGroups()
        {
            // Returns an empty list when no rule is loaded.
            if (m_boAccessPointRule == null)
                return new List<Guid>();

            // Cardholder Guids that do not resolve to an entity are left out of the query. The
            // rest are queried with BasicExtended data, and the query's result Guids are returned.
            // Example: a rule with three cardholders, one of them unresolvable, queries only two.
            var entityQuery = new EntityGuidQuery();
            foreach (var selectedCardholder in m_boAccessPointRule.Cardholders)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(selectedCardholder);
                if (entity != null)
                {
                    entityQuery.AddQuery(selectedCardholder, entity.Type, ValidFlags.BasicExtended);
                }
            }

            return Proxy.EntityManager.ExecuteEntityQuery(entityQuery).Results;
        }
    }
}

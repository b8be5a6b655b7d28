namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Lantedor.Directory.Proxy.Helpers;
    using Lantedor.Platform;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.Configurations;
    using Lantedor.Sentinel.Common;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Sentinel.Common.XmlBusinessObjects;
    using Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior;
    using Lantedor.Sentinel.DSProxy.BO;
    using Lantedor.Sentinel.DSProxy.Helpers;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Synergis.Windows.Data.Configurations;
    using Lantedor.Themes;
    using Lantedor.Windows.Controls;

    /// <summary>
    /// This model holds antipassback configuration data for IModelAreaAdvancedPageView
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Area)]
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    public sealed class AreaAdvancedPagePresenter : ConfigurationSubPagePresenter
    {
        /// <summary>
        /// Initialize properties
        /// </summary>
        public AreaAdvancedPagePresenter()
        {
            this.Name = TLanguage.GetString(7622);
            this.Icon = (ImageSource)ImageProvider.GetImageSource(Images.SmallImage.Advanced);
        }

        #region DependencyProperty
        /// <summary>
        /// Define the dependency property <see cref="AntipassbackMode"/>.
        /// </summary>
        public static readonly DependencyProperty AntipassbackModeProperty = DependencyProperty.Register("AntipassbackMode", typeof(AntipassbackMode), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(AntipassbackMode.Disabled, OnAntipassbackModePropertyChanged));

        /// <summary>
        /// Define the dependency property <see cref="AntipassbackStrict"/>.
        /// </summary>
        public static readonly DependencyProperty AntipassbackStrictProperty = DependencyProperty.Register("AntipassbackStrict", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false, OnAntipassbackStrictPropertyChanged));

        /// <summary>
        /// Define the dependency property <see cref="AntipassbackTimeout"/>.
        /// </summary>
        public static readonly DependencyProperty AntipassbackTimeoutProperty = DependencyProperty.Register("AntipassbackTimeout", typeof(int), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(0, OnAntipassbackTimeoutPropertyChanged));

        /// <summary>
        /// Define the dependency property <see cref="IsAntipassbackEnabled"/>.
        /// </summary>
        public static readonly DependencyProperty IsAntipassbackEnabledProperty = DependencyProperty.Register("IsAntipassbackEnabled", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false, OnIsAntipassbackEnabledPropertyChanged));

        /// <summary>
        /// Define the dependency property <see cref="IsAntipassbackSoft"/>.
        /// </summary>
        public static readonly DependencyProperty IsAntipassbackSoftProperty = DependencyProperty.Register("IsAntipassbackSoft", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false, OnIsAntipassbackSoftPropertyChanged));

        /// <summary>
        /// Define the dependency property <see cref="IsInterlockEnabled"/>.
        /// </summary>
        public static readonly DependencyProperty IsInterlockEnabledProperty = DependencyProperty.Register("IsInterlockEnabled", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false, OnIsInterlockEnabledPropertyChanged));

        /// <summary>
        /// Define the dependency property <see cref="IsInterlockPriorityLockdown"/>.
        /// </summary>
        public static readonly DependencyProperty IsInterlockPriorityLockdownProperty = DependencyProperty.Register("IsInterlockPriorityLockdown", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false, OnIsInterlockPriorityLockdownPropertyChanged));

        /// <summary>
        /// Define the dependency property FirstInRuleForAccessRulesEnabled.
        /// TMODULE-7568 - Flag to activate a first use in rule feature for access rules.
        /// </summary>
        public static readonly DependencyProperty FirstInRuleForAccessRulesEnabledProperty = DependencyProperty.Register("FirstInRuleForAccessRulesEnabled", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false, OnFirstInRuleForAccessRulesEnabledPropertyChanged));

        /// <summary>
        /// Define the dependency property FirstInRuleForUnlockSchedulesEnabled.
        /// TMODULE-7565 - Flag to activate a first in rule feature for unlock schedule.
        /// </summary>
        public static readonly DependencyProperty FirstInRuleForUnlockSchedulesEnabledProperty = DependencyProperty.Register("FirstInRuleForUnlockSchedulesEnabled", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false, OnFirstInRuleForUnlockSchedulesEnabledPropertyChanged));

        /// <summary>
        /// Define the dependency property <see cref="FirstInRuleUnlockScheduleOffset"/>
        /// TMODULE-7565 - Time period before unlocking doors with unlock schedules for the first cardholder use in door
        /// when first in rule feature is used.
        /// </summary>
        public static readonly DependencyProperty FirstInRuleUnlockScheduleOffsetProperty = DependencyProperty.Register("FirstInRuleUnlockScheduleOffset", typeof(TimeSpan), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(TimeSpan.FromHours(0), OnFirstInRuleUnlockScheduleOffsetPropertyChanged, CoerceOffsetValue));

        /// <summary>
        /// Define the dependency property <see cref="FirstInRuleForAccessRulesApplySchedule"/>
        /// TMODULE-7568 - Select which schedule will determine the period when a first use in rule feature for access rules is applicable.
        /// </summary>
        public static readonly DependencyProperty FirstInRuleForAccessRulesApplyScheduleProperty = DependencyProperty.Register("FirstInRuleForAccessRulesApplySchedule", typeof(Guid), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(Guids.AlwaysSchedule, OnFirstInRuleForAccessRulesApplySchedulePropertyChanged));

        /// <summary>
        /// Define the dependency property <see cref="IsModifyAreaPrivilegeGranted"/>.
        /// </summary>
        public static readonly DependencyProperty IsModifyAreaPrivilegeGrantedProperty = DependencyProperty.Register("IsModifyAreaPrivilegeGranted", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Define the dependency property <see cref="IsSupervisorListVisible"/>.
        /// </summary>
        public static readonly DependencyProperty IsSupervisorListVisibleProperty = DependencyProperty.Register("IsSupervisorListVisible", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false));

        /// <summary>
        /// Define the dependency property <see cref="PriorityLockdownGuid"/>
        /// </summary>
        public static readonly DependencyProperty PriorityLockdownGuidProperty = DependencyProperty.Register("PriorityLockdownGuid", typeof(Guid), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(Guid.Empty, OnPriorityLockdownGuidPropertyChanged, OnPropertyPriorityLockdownGuidCoerceValue));

        /// <summary>
        /// Define the dependency property <see cref="PriorityOverrideGuid"/>
        /// </summary>
        public static readonly DependencyProperty PriorityOverrideGuidProperty = DependencyProperty.Register("PriorityOverrideGuid", typeof(Guid), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(Guid.Empty, OnPriorityOverrideGuidPropertyChanged, OnPropertyPriorityOverrideGuidCoerceValue));

        /// <summary>
        /// Define the dependency property <see cref="ScheduleGuid"/>.
        /// </summary>
        public static readonly DependencyProperty ScheduleGuidProperty = DependencyProperty.Register("ScheduleGuid", typeof(Guid), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(Guids.AlwaysSchedule, OnScheduleGuidPropertyChanged));
        #endregion

        #region TMODULE-12487
        /// <summary>
        /// Define the dependency property <see cref="EnforceVisitorEscortRuleProperty"/>
        /// </summary>
        public static readonly DependencyProperty EnforceVisitorEscortRuleProperty = DependencyProperty.Register("EnforceVisitorEscortRule", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false, OnEnforceVisitorEscortRuleChanged));
        
        /// <summary>
        /// Define the dependency property <see cref="EnforceVisitorEscortRuleCurrentValueProperty"/>
        /// </summary>
        public static readonly DependencyProperty EnforceVisitorEscortRuleCurrentValueProperty = DependencyProperty.Register("EnforceVisitorEscortRuleCurrentValue", typeof(bool?), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(false));
        
        /// <summary>
        /// Define the dependency property <see cref="InheritEnforceVisitorRuleFromParentProperty"/>
        /// </summary>
        public static readonly DependencyProperty InheritEnforceVisitorRuleFromParentProperty = DependencyProperty.Register("InheritEnforceVisitorRuleFromParent", typeof(bool), typeof(AreaAdvancedPagePresenter), new PropertyMetadata(true, OnInheritEnforceVisitorRuleFromParentChanged));
        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the Time period before unlocking doors with unlock schedules for the first cardholder use in door
        /// when first in rule feature is used.
        /// </summary>
        public TimeSpan FirstInRuleUnlockScheduleOffset
        {
            get { return (TimeSpan)GetValue(FirstInRuleUnlockScheduleOffsetProperty); }
            set { SetValue(FirstInRuleUnlockScheduleOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the antipassback mode
        /// </summary>
        public AntipassbackMode AntipassbackMode
        {
            get { return (AntipassbackMode)GetValue(AntipassbackModeProperty); }
            set { SetValue(AntipassbackModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether first cardholder use in door rule should be enforced to unlock doors with access rule at schedule start for the area or not.
        /// </summary>
        public bool FirstInRuleForAccessRulesEnabled
        {
            get { return (bool)GetValue(FirstInRuleForAccessRulesEnabledProperty); }
            set { SetValue(FirstInRuleForAccessRulesEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether first cardholder use in door rule should be enforced to unlock doors with unlock schedule before starting time or not. 
        /// </summary>
        public bool FirstInRuleForUnlockSchedulesEnabled
        {
            get { return (bool)GetValue(FirstInRuleForUnlockSchedulesEnabledProperty); }
            set { SetValue(FirstInRuleForUnlockSchedulesEnabledProperty, value); }
        }

        /// <summary>
        /// Select which schedule will determine the period when a first cardholder use rule for
        /// access rules for the area is applicable.
        /// </summary>
        public Guid FirstInRuleForAccessRulesApplySchedule
        {
            get { return (Guid)GetValue(FirstInRuleForAccessRulesApplyScheduleProperty); }
            set { SetValue(FirstInRuleForAccessRulesApplyScheduleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether only the persons with same area or destination in their list of visited area can re-enter the area.
        /// </summary>
        public bool AntipassbackStrict
        {
            get { return (bool)GetValue(AntipassbackStrictProperty); }
            set { SetValue(AntipassbackStrictProperty, value); }
        }

        /// <summary>
        /// Gets or sets the amount of delay in seconds before a person entry is not tracked by the antipassback rule
        /// </summary>
        public int AntipassbackTimeout
        {
            get { return (int)GetValue(AntipassbackTimeoutProperty); }
            set { SetValue(AntipassbackTimeoutProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the current user is granted the privilege to modify areas
        /// </summary>
        public bool IsModifyAreaPrivilegeGranted
        {
            get { return (bool)GetValue(IsModifyAreaPrivilegeGrantedProperty); }
            set { SetValue(IsModifyAreaPrivilegeGrantedProperty, value); }
        }

        /// <summary>  
        /// Gets the current Area entity
        /// </summary>
        public IBOArea Area
        {
            get { return m_boArea; }
        }

        /// <summary>
        /// Lists of guids that have been attached 
        /// </summary>
        public ReadOnlyCollection<Guid> SupervisorsAttachedEntities
        {
            get
            {
                // Each call returns a read-only wrapper over the live list, so later adds and
                // removes show through it.
                return new ReadOnlyCollection<Guid>(m_supervisorsAttachedEntities);
            }
        }

        /// <summary>
        /// Lists of guids that have been attached 
        /// </summary>
        public ReadOnlyCollection<Guid> BypassAttachedEntities
        {
            get
            {
                return new ReadOnlyCollection<Guid>(m_bypassAttachedEntities);
            }
        }

        /// <summary>
        /// Entity types attached entities may have.
        /// </summary>
        public IList<EntityType> AttachedEntityTypes
        {
            get { return m_attachedEntityTypes; }
        }

        /// <summary>
        /// IBOBehavior to store the interlock behavior
        /// </summary>
        public IBehavior InterlockBehavior
        {
            get { return m_interlockBehavior; }
        }

        /// <summary>
        /// Gets or sets if the antipassback is enabled
        /// </summary>
        public bool IsAntipassbackEnabled
        {
            get { return (bool)GetValue(IsAntipassbackEnabledProperty); }
            set { SetValue(IsAntipassbackEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the interlock is enabled
        /// </summary>
        public bool IsInterlockEnabled
        {
            get { return (bool)GetValue(IsInterlockEnabledProperty); }
            set { SetValue(IsInterlockEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the interlock is a priority lockdown
        /// </summary>
        public bool IsInterlockPriorityLockdown
        {
            get { return (bool)GetValue(IsInterlockPriorityLockdownProperty); }
            set { SetValue(IsInterlockPriorityLockdownProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the supervisor list is visible to add bypass user
        /// </summary>
        public bool IsSupervisorListVisible
        {
            get { return (bool)GetValue(IsSupervisorListVisibleProperty); }
            set { SetValue(IsSupervisorListVisibleProperty, value); }
        }

        /// <summary>
        /// The priority of this presenter
        /// </summary>
        public override int Priority
        {
            get
            {
                // This is the ordering value for this sub-page among the configuration sub-pages.
                return 1;
            }
        }

        /// <summary>
        /// Gets or sets the lockDown guid to monitor events on it
        /// </summary>
        public Guid PriorityLockdownGuid
        {
            get { return (Guid)GetValue(PriorityLockdownGuidProperty); }
            set { SetValue(PriorityLockdownGuidProperty, value); }
        }

        /// <summary>
        /// Gets or sets the override guid to monitor events on it
        /// </summary>
        public Guid PriorityOverrideGuid
        {
            get { return (Guid)GetValue(PriorityOverrideGuidProperty); }
            set { SetValue(PriorityOverrideGuidProperty, value); }
        }

        /// <summary>
        /// Gets or sets the schedule guid to monitor events on it
        /// </summary>
        public Guid ScheduleGuid
        {
            get { return (Guid)GetValue(ScheduleGuidProperty); }
            set { SetValue(ScheduleGuidProperty, value); }
        }

        /// <summary>
        /// Only entity-info updates are treated as relevant in OnProxyEntityInvalidated.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            get
            {
                return ValidFlags.EntityInfo;
            }
        }

        /// <summary>
        /// Gets the sorted view on the supervisors list attached
        /// </summary>
        public ICollectionView SupervisorsAttachedItems
        {
            get
            {
                // The default view is shared per collection, and its sort is rebuilt on each get
                // so the list stays ordered by name.
                ICollectionView view = CollectionViewSource.GetDefaultView(m_supervisorsAttachedItems);
                if (view != null)
                {
                    view.SortDescriptions.Clear();
                    view.SortDescriptions.Add(new SortDescription(EntityItem.NameProperty.Name, ListSortDirection.Ascending));
                }
                return view;
            }
        }

        /// <summary>
        /// Gets the sorted view on the bypass list attached
        /// </summary>
        public ICollectionView BypassAttachedItems
        {
            get
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(m_bypassAttachedItems);
                if (view != null)
                {
                    view.SortDescriptions.Clear();
                    view.SortDescriptions.Add(new SortDescription(EntityItem.NameProperty.Name, ListSortDirection.Ascending));
                }
                return view;
            }
        }

        /// <summary>
        /// For property <see cref="TMODULE-12487"/>
        /// </summary>
        public bool EnforceVisitorEscortRule
        {
            get { return (bool)GetValue(EnforceVisitorEscortRuleProperty); }
            set { SetValue(EnforceVisitorEscortRuleProperty, value); }
        }

        /// <summary>
        /// For property <see cref="TMODULE-12487"/>
        /// </summary>
        public bool? EnforceVisitorEscortRuleCurrentValue
        {
            get { return (bool?)GetValue(EnforceVisitorEscortRuleCurrentValueProperty); }
            set { SetValue(EnforceVisitorEscortRuleCurrentValueProperty, value); }
        }

        /// <summary>
        /// For property <see cref="TMODULE-12487"/>
        /// </summary>
        public bool InheritEnforceVisitorRuleFromParent
        {
            get { return (bool)GetValue(InheritEnforceVisitorRuleFromParentProperty); }
            set { SetValue(InheritEnforceVisitorRuleFromParentProperty, value); }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Occurs when the interlock is updated
        /// </summary>
        public event EventHandler InterlockUpdated;

        #endregion

        #region Events on DependencyProperties


        /// <summary>
        /// Calls the OnAntipassbackModeChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnAntipassbackModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnAntipassbackModeChanged();
            }
        }

        /// <summary>
        /// Calls the OnAntipassbackStrictChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnAntipassbackStrictPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnAntipassbackStrictChanged();
            }
        }

        /// <summary>
        /// Calls the OnAntipassbackTimeoutChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnAntipassbackTimeoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnAntipassbackTimeoutChanged();
            }
        }

        /// <summary>
        /// Calls the OnIsAntipassbackEnabledChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnIsAntipassbackEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnIsAntipassbackEnabledChanged();
            }
        }

        /// <summary>
        /// Calls the OnIsAntipassbackSoftChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnIsAntipassbackSoftPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnIsAntipassbackSoftChanged();
            }
        }

        /// <summary>
        /// Calls the OnIsInterlockEnabledChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnIsInterlockEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnIsInterlockEnabledChanged();
            }
        }

        /// <summary>
        /// Calls the OnIsInterlockPriorityLockdownChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnIsInterlockPriorityLockdownPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnIsInterlockPriorityLockdownChanged();
            }
        }

        /// <summary>
        /// Calls the OnFirstInRuleForAccessRulesEnabledChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnFirstInRuleForAccessRulesEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnFirstInRuleForAccessRulesEnabledChanged();
            }
        }

        /// <summary>
        /// Calls the OnFirstInRuleForUnlockSchedulesEnabledChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnFirstInRuleForUnlockSchedulesEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnFirstInRuleForUnlockSchedulesEnabledChanged();
            }
        }

        /// <summary>
        /// Calls the OnFirstInRuleUnlockScheduleOffsetChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnFirstInRuleUnlockScheduleOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnFirstInRuleUnlockScheduleOffsetChanged();
            }
        }


        /// <summary>
        /// Calls the OnFirstInRuleForAccessRulesApplyScheduleChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnFirstInRuleForAccessRulesApplySchedulePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnFirstInRuleForAccessRulesApplyScheduleChanged();
            }
        }

        /// <summary>
        /// Calls the OnPriorityLockdownGuidChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnPriorityLockdownGuidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnPriorityLockdownGuidChanged();
            }
        }

        /// <summary>
        /// Calls the OnPriorityOverrideGuidChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnPriorityOverrideGuidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnPriorityOverrideGuidChanged();
            }
        }

        /// <summary>
        /// Calls the OnScheduleGuidChanged method on the AreaAdvancedPagePresenter which is the sender to notify property change
        /// </summary>
        /// <param name="d">The sender for this callback</param>
        /// <param name="e">The dependency property changed event args</param>
        private static void OnScheduleGuidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AreaAdvancedPagePresenter)
            {
                (d as AreaAdvancedPagePresenter).OnScheduleGuidChanged();
            }
        }

        /// <summary>
        /// For property <see cref="TMODULE-12487"/>
        /// </summary>
        private static void OnEnforceVisitorEscortRuleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as AreaAdvancedPagePresenter;
            if (presenter == null)
            {
                return;
            }

            presenter.OnEnforceVisitorEscortRuleChanged();
        }

        /// <summary>
        /// For property <see cref="TMODULE-12487"/>
        /// </summary>
        private static void OnInheritEnforceVisitorRuleFromParentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as AreaAdvancedPagePresenter;
            if (presenter == null)
            {
                return;
            }

            presenter.OnInheritEnforceVisitorRuleFromParentChanged();
        }

        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();
            // The area is resolved whenever the entity guid changes. It may be null, and every
            // reader checks for that.
            m_boArea = Proxy.EntityManager.GetEntity<IBOArea>(EntityGuid);
        }

        protected override void OnProxyEntityInvalidated(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            base.OnProxyEntityInvalidated(sender, e);

            // Rollback updates are ignored, so undoing an edit does not reload the page over the
            // user's values.
            if (e.IsRollbackUpdate)
            {
                return;
            }

            bool isValidEvent = false;
            foreach (EventUpdateData data in e.Updates)
            {
                // Only updates for this page's own entity that carry entity-info data trigger a
                // reload. One match is enough.
                if (data.EntityGuid == EntityGuid
                    && data.ValidFlag.HasAtLeastOneFlag(MonitoredValidFlags))
                {
                    isValidEvent = true;
                    break;
                }
            }

            if (isValidEvent)
            {
                // State is Loading during the reload so that list edits it causes do not raise
                // configuration changes. The finally block restores Ready even if the reload
                // throws.
                State = ModelState.Loading;
                try
                {
                    UpdateArea();
                }
                finally
                {
                    State = ModelState.Ready;
                }
            }
        }


        /// <summary>
        /// Reacts to changes in the <see cref= "AntipassbackMode"/>.
        /// </summary>
        private void OnAntipassbackModeChanged()
        {
            FireConfigurationChanged();
        }

        /// <summary>
        /// Reacts to changes in the <see cref= "AntipassbackStrict"/>.
        /// </summary>
        private void OnAntipassbackStrictChanged()
        {
            FireConfigurationChanged();
        }

        /// <summary>
        /// Reacts to changes in the <see cref= "AntipassbackTimeout"/>.
        /// </summary>
        private void OnAntipassbackTimeoutChanged()
        {
            FireConfigurationChanged();
        }

        /// <summary>
        /// Reacts to changes in the <see cref= "IsAntipassbackEnabled"/>.
        /// </summary>
        private void OnIsAntipassbackEnabledChanged()
        {
            // Enabling antipassback picks Soft only when the mode is Disabled, so an existing Hard
            // mode survives. Disabling always forces the mode to Disabled.
            if (IsAntipassbackEnabled)
            {
                if (AntipassbackMode == AntipassbackMode.Disabled)
                {
                    AntipassbackMode = AntipassbackMode.Soft;
                }
            }
            else
            {
                AntipassbackMode = AntipassbackMode.Disabled;
            }
            FireConfigurationChanged();
        }

        /// <summary>
        /// Reacts to changes in the <see cref= "IsAntipassbackSoft"/>.
        /// </summary>
        private void OnIsAntipassbackSoftChanged()
        {
            FireConfigurationChanged();
        }

        /// <summary>
        /// Reacts to changes in the <see cref= "IsInterlockEnabled"/>.
        /// </summary>
        private void OnIsInterlockEnabledChanged()
        {
            // Without an interlock behavior on the area, the flag changes on the page only. No
            // event is raised and the page is not marked changed.
            if (m_interlockBehavior != null)
            {
                m_interlockBehavior.Active = IsInterlockEnabled;

                if (InterlockUpdated != null)
                {
                    // Listeners are told after Active has been updated, so they read the new state
                    // from InterlockBehavior.
                    InterlockUpdated(this, EventArgs.Empty);
                }

                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Reacts to changes in the <see cref="FirstInRuleUnlockScheduleOffset"/>.
        /// </summary>
        private void OnFirstInRuleUnlockScheduleOffsetChanged()
        {
            FireConfigurationChanged();
        }

        /// <summary>
        /// Reacts to changes in the <see cref="FirstInRuleForUnlockSchedulesEnabled"/>.
        /// </summary>
        private void OnFirstInRuleForUnlockSchedulesEnabledChanged()
        {
            // The supervisor list is needed when either first-in rule is on. Both callbacks
            // recompute the flag from the two settings rather than from the one that changed.
            if (FirstInRuleForUnlockSchedulesEnabled || FirstInRuleForAccessRulesEnabled)
            {
                IsSupervisorListVisible = true;
            }
            else
            {
                IsSupervisorListVisible = false;
            }

            FireConfigurationChanged();
        }

        /// <summary>
        /// Reacts to changes in the <see cref="FirstInRuleForAccessRulesApplySchedule"/>.
        /// </summary>
        private void OnFirstInRuleForAccessRulesApplyScheduleChanged()
        {
            FireConfigurationChanged();
        }

        /// <summary>
        /// Reacts to changes in the <see cref="FirstInRuleForAccessRulesEnabled"/>.
        /// </summary>
        private void OnFirstInRuleForAccessRulesEnabledChanged()
        {
            // This is the same rule as in the unlock-schedule callback: visible if either first-in
            // rule is enabled.
            if (FirstInRuleForUnlockSchedulesEnabled || FirstInRuleForAccessRulesEnabled)
            {
                IsSupervisorListVisible = true;
            }
            else
            {
                IsSupervisorListVisible = false;
            }

            FireConfigurationChanged();
        }

        /// <summary>
        /// Reacts to changes in the <see cref= "IsInterlockPriorityLockdown"/>.
        /// </summary>
        private void OnIsInterlockPriorityLockdownChanged()
        {
            if (m_interlockBehavior != null)
            {
                XmlSas xmlSas;
                try
                {
                    // If the XML cannot be parsed, the change is dropped silently: nothing is
                    // written to the behavior and no configuration change is raised.
                    xmlSas = XmlSas.Deserialize(m_interlockBehavior.XmlData);
                }
                catch
                {
                    xmlSas = null;
                }

                if (xmlSas != null)
                {
                    xmlSas.IsLockDownPriority = IsInterlockPriorityLockdown;
                    m_interlockBehavior.XmlData = xmlSas.Serialize();
                    FireConfigurationChanged();
                }
            }
        }

        /// <summary>
        /// Reacts to changes in the <see cref= "PriorityLockdownGuid"/>
        /// </summary>
        private void OnPriorityLockdownGuidChanged()
        {
            if (m_interlockBehavior != null)
            {
                XmlSas xmlSas;
                try
                {
                    // Same rule as for the lockdown priority: unreadable XML means the new
                    // lockdown guid is not stored and the page is not marked changed.
                    xmlSas = XmlSas.Deserialize(m_interlockBehavior.XmlData);
                }
                catch
                {
                    xmlSas = null;
                }
                if (xmlSas != null)
                {
                    xmlSas.GuidLockDown = PriorityLockdownGuid;
                    m_interlockBehavior.XmlData = xmlSas.Serialize();

                    FireConfigurationChanged();
                }
            }
        }

        /// <summary>
        /// Reacts to changes in the <see cref= "PriorityOverrideGuid"/>
        /// </summary>
        private void OnPriorityOverrideGuidChanged()
        {
            if (m_interlockBehavior != null)
            {
                XmlSas xmlSas;
                try
                {
                    // Same rule again: unreadable XML leaves the behavior untouched and raises no
                    // configuration change.
                    xmlSas = XmlSas.Deserialize(m_interlockBehavior.XmlData);
                }
                catch
                {
                    xmlSas = null;
                }
                if (xmlSas != null)
                {
                    xmlSas.GuidOverride = PriorityOverrideGuid;
                    m_interlockBehavior.XmlData = xmlSas.Serialize();
                    FireConfigurationChanged();
                }
            }
        }

        /// <summary>
        /// Reacts to changes in the <see cref= "ScheduleGuid"/>.
        /// </summary>
        private void OnScheduleGuidChanged()
        {
            FireConfigurationChanged();
        }

        /// <summary>
        /// For property <see cref="TMODULE-12487"/>
        /// </summary>
        private void OnEnforceVisitorEscortRuleChanged()
        {
            // Any explicit edit of the escort rule makes the area stop inheriting it from its
            // parent.
            InheritEnforceVisitorRuleFromParent = false;
            FireConfigurationChanged();
        }

        /// <summary>
        /// For property <see cref="TMODULE-12487"/>
        /// </summary>
        private void OnInheritEnforceVisitorRuleFromParentChanged()
        {
            FireConfigurationChanged();
        }

        #endregion

        #region ConfigurationSubPagePresenter Implementation

        /// <summary>
        /// Creates the default view for this model
        /// </summary>
        /// <returns>The view</returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new AreaAdvancedPage();
        }

        /// <summary>
        /// Fills the model with the area data for the entity specified by 'EntityGuid'
        /// </summary>
        public override void RefreshData()
        {
            State = ModelState.Loading;
            try
            {
                // The privilege is read before the data is loaded so the view can apply it as the
                // values arrive. If there is no current user, the flag keeps its previous value.
                InitializeModifyAreaPrivilegeGranted();
                UpdateArea();
            }
            finally
            {
                State = ModelState.Ready;
            }
        }

        /// <summary>
        /// Determines when to show the Advanced tab
        /// </summary>
        protected override void RefreshVisibility()
        {
            // The tab appears only for a local, non-federated area that supports access control.
            IsTabVisible = (m_boArea != null && !m_boArea.IsFederated && m_boArea.AccessControlSupport);
        }

        /// <summary>
        /// Reloads the data that has been set to this model.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            // Discarding changes reloads every field from the area, so the page shows the stored
            // values again.
            bool result = base.ResetState(removeFromCache);
            RefreshData();
            return result;
        }

        /// <summary>
        /// Fills the area with the data that has been set to this model
        /// </summary>
        protected override bool SaveState(bool beforeUnloading)
        {
            if (m_boArea != null)
            {
                // Hard antipassback together with interlock is refused when any perimeter access
                // point hangs off a unit whose extension type is outside the two excluded values.
                // When the page is unloading, the mode is downgraded to Soft with a warning and
                // the save goes on. Otherwise the save is cancelled by returning false.
                if (AreaHasNonSMC(m_boArea as TBOArea) && IsInterlockEnabled && AntipassbackMode == AntipassbackMode.Hard)
                {
                    if (beforeUnloading)
                    {
                        EmoMessageBox.Show(TLanguage.GetString(2616), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Exclamation);
                        AntipassbackMode = AntipassbackMode.Soft;
                        // The else branch below is skipped on this path, so the downgraded mode
                        // has to be written to the area here or it would never reach it.
                        m_boArea.AntipassbackMode = AntipassbackMode.Soft; // Change immediately to Soft, because this code doesn't set AntipassbackMode. 
                    }
                    else
                    {
                        EmoMessageBox.Show(TLanguage.GetString(2615), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Exclamation);
                        return false;
                    }
                }
                else
                {
                    m_boArea.AntipassbackMode = AntipassbackMode;
                }

                m_boArea.AntipassbackStrict = AntipassbackStrict;
                // The area stores the timeout in seconds, while this page edits it in minutes, so
                // 5 on the page is saved as 300.
                m_boArea.AntipassbackTimeout = AntipassbackTimeout * 60;

                m_boArea.AntipassbackStrict = AntipassbackStrict;
                m_boArea.AntipassbackSchedule = ScheduleGuid;
                m_boArea.FirstInRuleUnlockScheduleOffset = FirstInRuleUnlockScheduleOffset;
                m_boArea.FirstInRuleForAccessRulesEnabled = FirstInRuleForAccessRulesEnabled;
                m_boArea.FirstInRuleForUnlockSchedulesEnabled = FirstInRuleForUnlockSchedulesEnabled;
                m_boArea.FirstInRuleForAccessRulesApplySchedule = FirstInRuleForAccessRulesApplySchedule;

                // Update the FirstInRuleBypassList member.
                List<Guid> bypassList = new List<Guid>();
                // A fresh list is handed to the area so it does not share the page's working list.
                foreach (Guid supervisorGuid in m_bypassAttachedEntities)
                {
                    bypassList.Add(supervisorGuid);
                }

                m_boArea.FirstInRuleBypassList = bypassList;

                // Update the FirstInRuleSupervisors member.
                List<Guid> supervisors = new List<Guid>();
                // This is a separate copy for the same reason: later edits on the page must not
                // alter the area's list until the next save.
                foreach (Guid supervisorGuid in m_supervisorsAttachedEntities)
                {
                    supervisors.Add(supervisorGuid);
                }

                m_boArea.FirstInRuleSupervisors = supervisors;

                // The interlock XML and Active flag were already edited in place by the callbacks.
                // This step hands the edited behavior to the area.
                if (m_interlockBehavior != null)
                {
                    m_boArea.UpdateBehavior(m_interlockBehavior);
                }
            }

            if (m_boArea != null)
            {
                Area.InheritEnforceVisitorEscortRules = InheritEnforceVisitorRuleFromParent;
                Area.EnforceVisitorEscortRules = EnforceVisitorEscortRule;
            }

            // The base save runs last, after every field has been copied onto the area.
            return base.SaveState(beforeUnloading);
        }

        /// <summary>
        /// Sets the read only mode of the widget
        /// </summary>
        /// <param name="isReadOnly">Includes a readonly parameter</param>
        protected override void SetReadOnly(bool isReadOnly)
        {
            base.SetReadOnly(isReadOnly);

            // Check for readonly status
            IBOArea ibOArea = Entity as IBOArea;
            // The page is also read-only when there is no area, when the area is synchronised, or
            // when the entity itself is read-only, whatever the caller asked for.
            isReadOnly |=
                ibOArea == null ||
                ibOArea.Synchronised ||
                ((IBOEntity)ibOArea).IsReadOnly;

            // UI visual element will become readonly (or not) depending on its
            // status.
            ControlBehavior.SetIsReadOnly(SpecificPage, isReadOnly);
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Returns true if one of the entrance access point isn't non-SMC
        /// </summary>
        /// <param name="boArea">Area to treat</param>
        /// <returns>True if there are access points</returns>
        private bool AreaHasNonSMC(TBOArea boArea)
        {
            // With no area there is nothing to check, so the hard-mode restriction in SaveState
            // does not apply.
            if (boArea == null)
            {
                return false;
            }

            // We will get the devices of the area's access points
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, boArea.PerimeterAccessPoints, EntityType.Door, ValidFlags.EntityInfo, SortingOption.None);

            // Check each entrance access point
            foreach (Guid apGuid in boArea.PerimeterAccessPoints)
            {
                // Door data was prefetched just above, so these lookups are expected to hit the
                // cache.
                IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(apGuid);

                if (accessPoint != null && accessPoint.Device != Guid.Empty)
                {
                    IBODevice device = Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);

                    if (device != null)
                    {
                        // The unit is looked up as the physical parent of the device. If the
                        // access point has no device, or the device or unit cannot be resolved,
                        // that access point is skipped.
                        IBOAccessControlUnit acu = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(device.PhysicalParent, true);

                        if (acu != null)
                        {
                            // We check here if the extension type of the ACU is not non-SMC
                            if (acu.ExtensionType != 8 && acu.ExtensionType != 10)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds entities to the attached entities list
        /// </summary>
        /// <param name="entities">List of guids to add</param>
        internal void InsertAttachedSupervisorEntities(IList<Guid> entities)
        {
            // A null or empty list is a no-op and raises no change.
            if (entities == null || entities.Count == 0)
            {
                return;
            }

            PrefetchMembers(entities);
            foreach (Guid entityGuid in entities)
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);

                // Guids that cannot be resolved to an entity are skipped instead of being added as
                // blank rows.
                if (entity != null)
                {
                    InsertEntityIntoList(entityGuid, m_supervisorsAttachedEntities, m_supervisorsAttachedItems);
                }
            }

            // Configuration changes are raised only in the Ready state, so filling the lists
            // during a load does not mark the page dirty.
            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Adds entities to the attached entities list
        /// </summary>
        /// <param name="entities">List of guids to add</param>
        internal void InsertAttachedBypassEntities(IList<Guid> entities)
        {
            if (entities == null || entities.Count == 0)
            {
                return;
            }

            PrefetchMembers(entities);
            foreach (Guid entityGuid in entities)
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);

                if (entity != null)
                {
                    InsertEntityIntoList(entityGuid, m_bypassAttachedEntities, m_bypassAttachedItems);
                }
            }

            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Removes the entities from the attached entities list
        /// </summary>
        /// <param name="entities">List of entities to remove</param>
        internal void RemoveAttachedSupervisorEntities(IEnumerable<EntityItem> entities)
        {
            // The input is copied first because it may be a view over the very collections being
            // modified in the loop.
            List<EntityItem> listOfEntityGuid = new List<EntityItem>(entities);
            foreach (EntityItem item in listOfEntityGuid)
            {
                m_supervisorsAttachedEntities.Remove(item.Guid);
                m_supervisorsAttachedItems.Remove(item);
            }

            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Removes the entities from the attached entities list
        /// </summary>
        /// <param name="entities">List of entities to remove</param>
        internal void RemoveAttachedBypassEntities(IEnumerable<EntityItem> entities)
        {
            // This is the same copy as for supervisors, so removing items cannot disturb the
            // enumeration.
            List<EntityItem> listOfEntityGuid = new List<EntityItem>(entities);
            foreach (EntityItem item in listOfEntityGuid)
            {
                m_bypassAttachedEntities.Remove(item.Guid);
                m_bypassAttachedItems.Remove(item);
            }

            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Prefetches the bypass and supervisors members.
        /// </summary>
        /// <param name="entities">List of members to prefetch</param>
        private void PrefetchMembers(IEnumerable<Guid> entities)
        {
            if (entities == null)
            {
                return;
            }

            EntityGuidQuery query = new EntityGuidQuery();

            foreach (Guid guid in entities)
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);

                if (entity != null)
                {
                    // Members and parents are requested too, so cardholder groups can be shown and
                    // expanded without further queries.
                    query.AddQuery(guid, entity.Type, ValidFlags.EntityInfo | ValidFlags.Members | ValidFlags.Parents);
                }
            }
            // No query is sent when none of the guids resolved to a known entity.
            if (query.QueryData.Count > 0)
            {
                Proxy.EntityManager.ExecuteEntityQuery(query);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Coerce (Validate or Create) value for Priority LockDown
        /// </summary>
        /// <param name="d">Dependency Object</param>
        /// <param name="basevalue">Base value</param>
        /// <returns>Coerced value</returns>
        private static object OnPropertyPriorityLockdownGuidCoerceValue(DependencyObject d, object basevalue)
        {
            var entity = d as AreaAdvancedPagePresenter;
            if (entity != null)
            {
                return entity.OnPriorityLockdownGuidCoerceValue(basevalue);
            }

            return basevalue;
        }

        /// <summary>
        /// Coerce (Validate or Create) value for Priority Override
        /// </summary>
        /// <param name="d">Dependency Object</param>
        /// <param name="basevalue">Base value</param>
        /// <returns>Coerced value</returns>
        private static object OnPropertyPriorityOverrideGuidCoerceValue(DependencyObject d, object basevalue)
        {
            var entity = d as AreaAdvancedPagePresenter;
            if (entity != null)
            {
                return entity.OnPriorityOverrideGuidCoerceValue(basevalue);
            }

            return basevalue;
        }

        /// <summary>
        /// Validate or Create value for Priority LockDown
        /// </summary>
        /// <param name="basevalue">Base value</param>
        /// <returns>Coerced value</returns>
        private object OnPriorityLockdownGuidCoerceValue(object basevalue)
        {
            // A coerced value that fails validation is replaced by the current lockdown value, so
            // the change is rejected and the property stays as it was. The error box is shown from
            // inside the coercion.
            if (!ValidateInterlockProperty(this.PriorityOverrideGuid, (Guid)basevalue))
            {
                return this.PriorityLockdownGuid;
            }

            return basevalue;
        }

        /// <summary>
        /// Validate or Create value for Priority Override
        /// </summary>
        /// <param name="basevalue">Base value</param>
        /// <returns>Coerced value</returns>
        private object OnPriorityOverrideGuidCoerceValue(object basevalue)
        {
            // This mirrors the lockdown check. An override equal to the current non-empty lockdown
            // is rejected by keeping the old override.
            if (!ValidateInterlockProperty((Guid)basevalue, this.PriorityLockdownGuid))
            {
                return this.PriorityOverrideGuid;
            }

            return basevalue;
        }

        /// <summary>
        /// Updates the area
        /// </summary>
        private void UpdateArea()
        {
            if (m_boArea == null)
            {
                return;
            }

            FirstInRuleUnlockScheduleOffset = m_boArea.FirstInRuleUnlockScheduleOffset;
            FirstInRuleForAccessRulesEnabled = m_boArea.FirstInRuleForAccessRulesEnabled;
            FirstInRuleForUnlockSchedulesEnabled = m_boArea.FirstInRuleForUnlockSchedulesEnabled;
            FirstInRuleForAccessRulesApplySchedule = m_boArea.FirstInRuleForAccessRulesApplySchedule;

            // Keep only the cardholders and cardholder groups in the supervisor and bypass lists, and fetch them.
            List<Guid> guidsToFetch = new List<Guid>();

            if (m_boArea.FirstInRuleBypassList != null)
            {
                // Collect the entities that are not cardholders or cardholder groups; they must be removed from the Bypass list.
                List<Guid> guidsToRemoveFromBypass = new List<Guid>();
                // Guids that do not resolve to a cardholder or cardholder group, including ones
                // that cannot be resolved at all, are removed from the area's own list, not just
                // hidden from the page.
                foreach (Guid guid in m_boArea.FirstInRuleBypassList)
                {
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (entity is IBOCardholder || entity is IBOCardholderGroup)
                    {
                        guidsToFetch.Add(guid);
                    }
                    else
                    {
                        guidsToRemoveFromBypass.Add(guid);
                    }
                }

                // Remove them from the Bypass list.
                if (guidsToRemoveFromBypass.Any())
                {
                    // Removal happens after the loop because the list being enumerated cannot be
                    // changed while it is walked.
                    foreach (Guid guidToRemove in guidsToRemoveFromBypass)
                    {
                        m_boArea.FirstInRuleBypassList.Remove(guidToRemove);
                    }
                }
            }
    
            if (m_boArea.FirstInRuleSupervisors != null)
            {
                // Collect the entities that are not cardholders or cardholder groups; they must be removed from the Supervisor list.
                List<Guid> guidsToRemoveFromSupervisors = new List<Guid>();
                foreach (Guid guid in m_boArea.FirstInRuleSupervisors)
                {
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (entity is IBOCardholder || entity is IBOCardholderGroup)
                    {
                        guidsToFetch.Add(guid);
                    }
                    else
                    {
                        guidsToRemoveFromSupervisors.Add(guid);
                    }
                }
                   
                // Remove them from the Supervisor list.
                if (guidsToRemoveFromSupervisors.Any())
                {
                    // This is deferred removal for the same reason as the bypass list.
                    foreach (Guid guidToRemove in guidsToRemoveFromSupervisors)
                    {
                        m_boArea.FirstInRuleSupervisors.Remove(guidToRemove);
                    }
                }
            }
            
            PrefetchMembers(guidsToFetch);

            // These are the entity types the pickers allow for the supervisor and bypass lists.
            m_attachedEntityTypes.Clear();
            m_attachedEntityTypes.Add(EntityType.Cardholder);
            m_attachedEntityTypes.Add(EntityType.CardholderGroup);

            // Both lists are cleared before refilling, so a reload replaces their contents instead
            // of appending to them.
            m_supervisorsAttachedItems.Clear();
            m_supervisorsAttachedEntities.Clear();
            if (m_boArea.FirstInRuleSupervisors != null && m_boArea.FirstInRuleSupervisors.Count > 0)
            {
                foreach (Guid guid in m_boArea.FirstInRuleSupervisors)
                {
                    InsertEntityIntoList(guid, m_supervisorsAttachedEntities, m_supervisorsAttachedItems);
                }
            }

            m_bypassAttachedItems.Clear();
            m_bypassAttachedEntities.Clear();
            if (m_boArea.FirstInRuleBypassList != null && m_boArea.FirstInRuleBypassList.Count > 0)
            {
                foreach (Guid guid in m_boArea.FirstInRuleBypassList)
                {
                    InsertEntityIntoList(guid, m_bypassAttachedEntities, m_bypassAttachedItems);
                }
            }

            AntipassbackMode = m_boArea.AntipassbackMode;
            AntipassbackStrict = m_boArea.AntipassbackStrict;
            ScheduleGuid = m_boArea.AntipassbackSchedule;
            // Integer division turns stored seconds into whole minutes and drops any remainder.
            // For example, 90 seconds loads as 1 minute and is saved back as 60 seconds.
            AntipassbackTimeout = m_boArea.AntipassbackTimeout / 60;

            // The mode is loaded before this flag, so when the flag's callback runs it sees the
            // stored mode and leaves Hard or Soft untouched.
            IsAntipassbackEnabled = m_boArea.AntipassbackMode != AntipassbackMode.Disabled;

            m_interlockBehavior = m_boArea.GetBehavior(BehaviorType.XmlSas);
            if (m_interlockBehavior != null)
            {
                XmlSas xmlSas;
                try
                {
                    xmlSas = XmlSas.Deserialize(m_interlockBehavior.XmlData);
                }
                catch
                {
                    // When the stored XML cannot be read, the page shows default interlock values
                    // instead of failing to load.
                    xmlSas = new XmlSas();
                }

                // Assigning these properties can run their change callbacks, which re-serialize
                // the interlock XML and raise a configuration change. Callbacks run only when a
                // value actually differs from the current one.
                IsInterlockEnabled = m_interlockBehavior.Active;
                PriorityLockdownGuid = xmlSas.GuidLockDown;
                PriorityOverrideGuid = xmlSas.GuidOverride;
                IsInterlockPriorityLockdown = xmlSas.IsLockDownPriority;
            }
            // Setting the escort rule clears the inherit flag through its change callback. The
            // inherit flag is therefore assigned afterwards so that the stored value wins.
            EnforceVisitorEscortRule = Area.EnforceVisitorEscortRules;
            InheritEnforceVisitorRuleFromParent = Area.InheritEnforceVisitorEscortRules;
            // This is the effective value after inheritance and is shown for information only.
            // SaveState never writes it back.
            EnforceVisitorEscortRuleCurrentValue = Area.GetEnforceVisitorEscortInherited();
        }

        /// <summary>
        /// Make sure that lockDownGuid and overrideGuid are not ported on the same object.
        /// </summary>
        /// <param name="lockDownGuid">Guid of LockDown</param>
        /// <param name="overrideGuid">Guid of Override</param>
        /// <returns>True or False</returns>
        private bool ValidateInterlockProperty(Guid lockDownGuid, Guid overrideGuid)
        {
            // Lockdown and override may not point at the same entity. Both being Guid.Empty means
            // neither is set, and that is allowed.
            if (lockDownGuid == overrideGuid && lockDownGuid != Guid.Empty)
            {
                EmoMessageBox.Show(TLanguage.GetString(9189), string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add and entity in specified lists
        /// </summary>
        /// <param name="guid">Guid of the entity</param>
        /// <param name="listEntities">List that hold guid to add</param>
        /// <param name="listItems">List that hold EntityItem to add</param>
        private void InsertEntityIntoList(Guid guid, List<Guid> listEntities, ObservableCollection<EntityItem> listItems)
        {
            EntityItem item = new EntityItem(this.Proxy, guid);

            // No duplicate check is made, so adding a guid that is already listed adds it again.
            // The guid list and the item list are kept in step.
            listEntities.Add(guid);
            listItems.Add(item);
        }

        /// <summary>
        /// Callback used to validate the first in rule time period.
        /// </summary>
        /// <param name="d">Dependency Object</param>
        /// <param name="basevalue">Base value</param>
        /// <returns>Coerced value</returns>
        private static object CoerceOffsetValue(DependencyObject d, object basevalue)
        {
            var presenter = d as AreaAdvancedPagePresenter;
            if (presenter != null)
            {
                return presenter.OnValidateOffset((TimeSpan)basevalue);
            }

            return basevalue;
        }

        /// <summary>
        /// Validates that the time period for the first in rule unlock schedule is at most 6 hours.
        /// </summary>
        /// <param name="currentTimeSpan">The current value that need to be validated.</param>
        /// <returns>The validated value.</returns>
        private TimeSpan OnValidateOffset(TimeSpan currentTimeSpan)
        {
            // Offsets above six hours are capped at six hours, so 8h becomes 6h. Values at or
            // below the cap, including negative ones, pass through unchanged.
            if (currentTimeSpan > m_maxFirstInRuleOffset)
            {
                return m_maxFirstInRuleOffset;
            }

            return currentTimeSpan;
        }

        /// <summary>
        /// Initializes IsModifyAreaPrivilegeGranted member.
        /// </summary>
        private void InitializeModifyAreaPrivilegeGranted()
        {
            var user = Proxy.EntityManager.CurrentUser;
            if (user != null)
            {
                IsModifyAreaPrivilegeGranted = PrivilegeHelper.IsGranted(Proxy, user, Privilege.ModifyAreas);
            }
        }

        private List<Guid> m_supervisorsAttachedEntities = new List<Guid>();
        private List<Guid> m_bypassAttachedEntities = new List<Guid>();
        private List<EntityType> m_attachedEntityTypes = new List<EntityType>();
        /// <summary>
        /// This is the upper bound applied by OnValidateOffset when FirstInRuleUnlockScheduleOffset
        /// is coerced.
        /// </summary>
        private readonly TimeSpan m_maxFirstInRuleOffset = TimeSpan.FromHours(6);
        private ObservableCollection<EntityItem> m_supervisorsAttachedItems = new ObservableCollection<EntityItem>();
        private ObservableCollection<EntityItem> m_bypassAttachedItems = new ObservableCollection<EntityItem>();
        private IBehavior m_interlockBehavior;
        private IBOArea m_boArea;
        #endregion
    }
}

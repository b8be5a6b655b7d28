/*
 * Backs the arming subpage of a hardware zone's configuration. Each editable setting is a
 * dependency property whose change callback copies the new value into the cached zone entity and
 * signals a configuration change. RefreshData reloads every property from the zone and rebuilds
 * the schedule list and the arming-source exclusion list. SaveState writes the arming input and
 * schedules, which are held back until then, into the zone. Proxy invalidations and cancelled
 * edits lead back to RefreshData, so the page always reflects the entity's current arming data.
 */
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Controls.Entity.Subviews;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Lantedor.AccessControl.Module.Configurations.Zone
{
    /// <summary>Hardware Zone arming subpage presenter</summary>
    [EntityConfigurationSubPage(EntityType.HardwareZone)]
    public sealed class HardwareZoneArmingPagePresenter : ConfigurationSubPagePresenter, IDataErrorInfo
    {
        #region Dependency properties fields

        /// <summary>DependencyProperty for AccessManagerId</summary>
        public static readonly DependencyProperty AccessManagerIdProperty =
            DependencyProperty.Register(
                "AccessManagerId",
                typeof(Guid),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(Guid.Empty));

        /// <summary>DependencyProperty for ArmedGracePeriodOn</summary>
        public static readonly DependencyProperty ArmedGracePeriodOnProperty =
            DependencyProperty.Register(
                "ArmedGracePeriodOn",
                typeof(bool),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(false, OnArmedGracePeriodOnPropertyChanged));

        /// <summary>DependencyProperty for ArmedGracePeriod</summary>
        public static readonly DependencyProperty ArmedGracePeriodProperty =
            DependencyProperty.Register(
                "ArmedGracePeriod",
                typeof(TimeSpan),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(TimeSpan.Zero, OnArmedGracePeriodPropertyChanged));

        /// <summary>DependencyProperty for ArmingDelayOn</summary>
        public static readonly DependencyProperty ArmingDelayOnProperty =
            DependencyProperty.Register(
                "ArmingDelayOn",
                typeof(bool),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(false, OnArminDelayOnPropertyChanged));

        /// <summary>DependencyProperty for ArmingDelay</summary>
        public static readonly DependencyProperty ArmingDelayProperty =
            DependencyProperty.Register(
                "ArmingDelay",
                typeof(TimeSpan),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(TimeSpan.Zero, OnArmingDelayPropertyChanged));

        /// <summary>DependencyProperty for ArmingInput</summary>
        public static readonly DependencyProperty ArmingInputProperty =
            DependencyProperty.Register(
                "ArmingInput",
                typeof(Guid),
                typeof(HardwareZoneArmingPagePresenter),
                new FrameworkPropertyMetadata(Guid.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnArmingInputPropertyChanged));

        /// <summary>DependencyProperty for CountDownSounder</summary>
        public static readonly DependencyProperty CountDownSounderProperty =
            DependencyProperty.Register(
                "CountDownSounder",
                typeof(Guid),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(Guid.Empty, OnCountDownSounderPropertyChanged));

        /// <summary>DependencyProperty for Error</summary>
        public static readonly DependencyProperty ErrorProperty =
            DependencyProperty.Register(
                "Error",
                typeof(string),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(string.Empty));

        /// <summary>DependencyProperty for IsArmingOnInput</summary>
        public static readonly DependencyProperty IsArmingOnInputProperty =
            DependencyProperty.Register(
                "IsArmingOnInput",
                typeof(bool),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(false, OnSelectedHardwareOnInputPropertyChanged));

        /// <summary>DependencyProperty for IsCountdownBuzzerConfigurable</summary>
        public static readonly DependencyProperty IsCountdownBuzzerConfigurableProperty =
            DependencyProperty.Register(
                "IsCountdownBuzzerConfigurable",
                typeof(bool),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(false));

        /// <summary>DependencyProperty for IsFederatedZone</summary>
        public static readonly DependencyPropertyKey IsFederatedZonePropertyKey =
            DependencyProperty.RegisterReadOnly(
                "IsFederatedZone",
                typeof(bool),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(false));

        /// <summary>DependencyProperty for OutputBehavior</summary>
        public static readonly DependencyProperty OutputBehaviorProperty =
            DependencyProperty.Register(
                "OutputBehavior",
                typeof(Guid),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(Guid.Empty, OnOutputBehaviorPropertyChanged));

        /// <summary>DependencyProperty for PreferredUnit</summary>
        public static readonly DependencyProperty PreferredUnitProperty =
            DependencyProperty.Register(
                "PreferredUnit",
                typeof(Guid),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(Guid.Empty));

        /// <summary>DependencyProperty for PreferredInterfaceModule</summary>
        public static readonly DependencyProperty PreferredInterfaceModuleProperty =
            DependencyProperty.Register(
                "PreferredInterfaceModule",
                typeof(Guid),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Guids the view must not offer as arming sources; UpdateExclusions rebuilds it. The
        /// metadata default is one list object shared by every instance, so the constructor gives
        /// each presenter its own list before UpdateExclusions clears and fills it.
        /// </summary>
        public static readonly DependencyProperty ArmingSourceExclusionsProperty =
            DependencyProperty.Register(
                "ArmingSourceExclusions",
                typeof(List<Guid>),
                typeof(HardwareZoneArmingPagePresenter),
                new PropertyMetadata(new List<Guid>()));

        #endregion

        // An event that is fired once the arming sources are loaded
        public event EventHandler OnDataRefreshed;

        #region Private members
        /// <summary>
        /// Working copy of the zone's schedule guids. RefreshData or SetSchedules fills it, and
        /// SaveState copies it into the zone.
        /// </summary>
        private readonly ObservableCollection<Guid> m_schedules = new ObservableCollection<Guid>();

        /// <summary>
        /// Zone being edited, taken from Entity in RefreshData. It is null when the entity is not
        /// an IBOZone, and then every change handler and SaveState leave the entity alone.
        /// </summary>
        private IBOZone m_zone;

        #endregion

        #region Public properties

        /// <summary>
        /// GUID of a AccessManager ROLE
        /// </summary>
        public Guid AccessManagerId
        {
            get { return (Guid)GetValue(AccessManagerIdProperty); }
            set { SetValue(AccessManagerIdProperty, value); }
        }

        /// <summary>
        /// Rebuilt in place by UpdateExclusions rather than replaced, so the same list instance
        /// keeps being used after the constructor.
        /// </summary>
        public List<Guid> ArmingSourceExclusions
        {
            get { return (List<Guid>)GetValue(ArmingSourceExclusionsProperty); }
            set { SetValue(ArmingSourceExclusionsProperty, value); }
        }

        /// <summary>
        /// Access control unit the zone is tied to; UpdateExclusions uses it to decide which
        /// hardware remains selectable.
        /// </summary>
        public Guid PreferredUnit
        {
            get { return (Guid)GetValue(PreferredUnitProperty); }
            set { SetValue(PreferredUnitProperty, value); }
        }

        /// <summary>
        /// Interface module the zone is tied to; together with PreferredUnit it limits which
        /// modules and devices stay selectable.
        /// </summary>
        public Guid PreferredInterfaceModule
        {
            get { return (Guid)GetValue(PreferredInterfaceModuleProperty); }
            set { SetValue(PreferredInterfaceModuleProperty, value); }
        }

        /// <summary>
        /// Armed grace period
        /// </summary>
        public TimeSpan ArmedGracePeriod
        {
            get { return (TimeSpan)GetValue(ArmedGracePeriodProperty); }
            set { SetValue(ArmedGracePeriodProperty, value); }
        }

        /// <summary>
        /// Armed grace period on/off?
        /// </summary>
        public bool ArmedGracePeriodOn
        {
            get { return (bool)GetValue(ArmedGracePeriodOnProperty); }
            private set { SetValue(ArmedGracePeriodOnProperty, value); }
        }

        /// <summary>
        /// Arming delay
        /// </summary>
        public TimeSpan ArmingDelay
        {
            get { return (TimeSpan)GetValue(ArmingDelayProperty); }
            set { SetValue(ArmingDelayProperty, value); }
        }

        /// <summary>
        /// Arming delay on/off?
        /// </summary>
        public bool ArmingDelayOn
        {
            get { return (bool)GetValue(ArmingDelayOnProperty); }
            private set { SetValue(ArmingDelayOnProperty, value); }
        }

        /// <summary>
        /// GUID of the selected arming input
        /// </summary>
        public Guid ArmingInput
        {
            get { return (Guid)GetValue(ArmingInputProperty); }
            set { SetValue(ArmingInputProperty, value); }
        }

        /// <summary>
        /// GUID of the countdown sounder
        /// </summary>
        public Guid CountDownSounder
        {
            get { return (Guid)GetValue(CountDownSounderProperty); }
            set { SetValue(CountDownSounderProperty, value); }
        }

        /// <summary>
        /// Bound error text for IDataErrorInfo; nothing in this class sets it.
        /// </summary>
        public string Error
        {
            get { return (string)GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }

        /// <summary>
        ///     Gets the external system.
        /// </summary>
        /// <value>The external system.</value>
        public Guid ExternalSystem
        {
            get
            {
                // Master role of the entity's owners, or Guid.Empty while no entity is loaded.
                return Entity == null ? Guid.Empty : Entity.Owners.MasterRole;
            }
        }

        /// <summary>
        /// Is the arming on input or service
        /// </summary>
        public bool IsArmingOnInput
        {
            get { return (bool)GetValue(IsArmingOnInputProperty); }
            private set { SetValue(IsArmingOnInputProperty, value); }
        }

        /// <summary>
        /// Is the count down buzzer configurable
        /// </summary>
        public bool IsCountdownBuzzerConfigurable
        {
            get { return (bool)GetValue(IsCountdownBuzzerConfigurableProperty); }
            private set { SetValue(IsCountdownBuzzerConfigurableProperty, value); }
        }

        /// <summary>
        /// Is the zone federated
        /// </summary>
        public bool IsFederatedZone
        {
            get { return (bool)GetValue(IsFederatedZonePropertyKey.DependencyProperty); }
            private set { SetValue(IsFederatedZonePropertyKey, value); }
        }

        /// <summary>
        /// GUID of the armed output behavior to user when the zone is armed
        /// </summary>
        public Guid OutputBehavior
        {
            get { return (Guid)GetValue(OutputBehaviorProperty); }
            set { SetValue(OutputBehaviorProperty, value); }
        }

        /// <summary>
        /// Fixed ordering value handed to the configuration framework for this subpage.
        /// </summary>
        public override int Priority
        {
            get { return 100; }
        }

        /// <summary>
        /// Per-property validation always returns an empty string, so the view never gets a
        /// field-level error from this presenter.
        /// </summary>
        public string this[string name]
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The Specific flag is the one OnCurrentEntityInvalidated checks for remote changes that
        /// should reset the page state.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            get { return ValidFlags.Specific; }
        }
        #endregion

        #region Ctor/Init

        /// <summary>
        /// Sets the localized title and arming icon, and gives the instance its own exclusion list
        /// in place of the shared metadata default.
        /// </summary>
        public HardwareZoneArmingPagePresenter()
        {
            Name = TLanguage.GetString(5051);
            Icon = ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.Arming);
            ArmingSourceExclusions = new List<Guid>();
        }

        #endregion
        #region Properties events

        /// <summary>
        /// Each static callback below casts the sender and forwards to the matching instance
        /// handler. Senders of any other type are ignored.
        /// </summary>
        private static void OnArmedGracePeriodOnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as HardwareZoneArmingPagePresenter;
            if (presenter != null)
            {
                presenter.OnArmedGracePeriodOnChanged();
            }
        }

        private static void OnArmedGracePeriodPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as HardwareZoneArmingPagePresenter;
            if (presenter != null)
            {
                presenter.OnArmedGracePeriodChanged();
            }
        }

        private static void OnArminDelayOnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as HardwareZoneArmingPagePresenter;
            if (presenter != null)
            {
                presenter.OnArminDelayOnChanged();
            }
        }

        private static void OnArmingDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as HardwareZoneArmingPagePresenter;
            if (presenter != null)
            {
                presenter.OnArmingDelayChanged();
            }
        }

        private static void OnArmingInputPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as HardwareZoneArmingPagePresenter;
            if (presenter != null)
            {
                presenter.OnArmingInputChanged();
            }
        }

        private static void OnCountDownSounderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as HardwareZoneArmingPagePresenter;
            if (presenter != null)
            {
                presenter.OnCountDownSounderChanged();
            }
        }

        private static void OnOutputBehaviorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as HardwareZoneArmingPagePresenter;
            if (presenter != null)
            {
                presenter.OnOutputBehaviorChanged();
            }
        }

        private static void OnSelectedHardwareOnInputPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as HardwareZoneArmingPagePresenter;
            if (presenter != null)
            {
                presenter.OnSelectedHardwareOnInputChanged();
            }
        }
        #endregion
        #region Events methods

        /// <summary>
        /// Reacts to invalidations of the current entity in two independent checks.
        /// </summary>
        protected override void OnCurrentEntityInvalidated(EventUpdateData update, bool isLocalUpdate)
        {
            // A remote update carrying at least one Specific flag resets the page state through
            // SetState.
            if (update.ValidFlag.HasAtLeastOneFlag(MonitoredValidFlags) &&
                !isLocalUpdate)
            {
                SetState(update.ValidFlag, false);
            }

            // After a local base-data save, if the owning role cannot be found or is not running,
            // the zone's running state is set to None with the current UTC time.
            if ((update.ValidFlag & ValidFlags.Base) == ValidFlags.Base
                && isLocalUpdate
                && m_zone != null)
            {
                var ownerServer = Proxy.EntityManager.GetEntity<IBORole>(m_zone.Owners.MasterRole);
                if (ownerServer == null || ownerServer.RunningState == RunningState.None)
                {
                    m_zone.SetRunningState(DateTime.UtcNow, RunningState.None);
                }
            }
        }

        /// <summary>
        /// Tab visibility is computed once before the base call. When an entity is present, it is
        /// overwritten afterwards by the subtype test. So a loaded zone shows the tab only when its
        /// subtype is Normal, whatever its Synchronised flag, and no entity leaves it hidden.
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            IsTabVisible = Entity != null && !Entity.Synchronised;
            base.OnEntityGuidChanged();

            if (Entity != null)
            {
                IsFederatedZone = Entity.IsFederated;
                IsTabVisible = Entity.SubType == Synergis.Common.Enumerations.ZoneSubType.Normal;
            }
        }

        /// <summary>
        /// Grace period changed
        /// </summary>
        private void OnArmedGracePeriodChanged()
        {
            if (m_zone != null)
            {
                // Like the other handlers here, it writes straight into the cached zone and then
                // raises a configuration change. It does nothing before RefreshData has set
                // m_zone.
                m_zone.ArmedGracePeriod = ArmedGracePeriod;
                FireConfigurationChanged();
            }
        }

        /// <summary>
        ///  Grace period on/off changed
        /// </summary>
        private void OnArmedGracePeriodOnChanged()
        {
            if (m_zone != null)
            {
                m_zone.ArmedGracePeriodOn = ArmedGracePeriodOn;
                FireConfigurationChanged();
            }
        }

        /// <summary>
        ///  Countdown  on/off changed
        /// </summary>
        private void OnArminDelayOnChanged()
        {
            if (m_zone != null)
            {
                // Toggling the delay also changes whether the countdown buzzer can be configured,
                // so that flag is recomputed before the change is raised.
                m_zone.ArmingDelayOn = ArmingDelayOn;
                UpdateCountdownBuzzerConfigurable();
                FireConfigurationChanged();
            }
        }

        /// <summary>
        ///  Arming delay changed
        /// </summary>
        private void OnArmingDelayChanged()
        {
            if (m_zone != null)
            {
                m_zone.ArmingDelay = ArmingDelay;
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Ariming input changed
        /// </summary>
        private void OnArmingInputChanged()
        {
            // Only raises the change; the selected input reaches the zone in SaveState.
            if (m_zone != null)
            {
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Countdown sounder changed
        /// </summary>
        private void OnCountDownSounderChanged()
        {
            // An empty sounder coming in while the page is inactive is not written to the zone.
            // For example, a binding clearing the value to Guid.Empty on an inactive page leaves
            // m_zone.CountDownSounder unchanged. A non-empty value is always written.
            if (m_zone != null && (IsActive || CountDownSounder != Guid.Empty))
            {
                m_zone.CountDownSounder = CountDownSounder;
                FireConfigurationChanged();
            }
        }

        private void OnOutputBehaviorChanged()
        {
            if (m_zone != null)
            {
                m_zone.OutputBehavior = OutputBehavior;
                FireConfigurationChanged();
            }
        }

        /// <summary>
        ///  ArmingMethod arming source changed
        /// </summary>
        private void OnSelectedHardwareOnInputChanged()
        {
            if (m_zone != null)
            {
                // Switching between input and other arming sources affects buzzer configurability,
                // and SaveState also reads OnInput to decide whether to keep the arming input.
                m_zone.OnInput = IsArmingOnInput;
                UpdateCountdownBuzzerConfigurable();
                FireConfigurationChanged();
            }
        }

        #endregion
        #region Methods

        public override IConfigurationSubPageView CreateView()
        {
            return new HardwareZoneArmingPage();
        }

        /// <summary>
        /// State is Updating for the whole reload and returns to Normal at the end, even when the
        /// entity is not a zone. Every property assignment below still runs its change callback,
        /// which writes the value back into m_zone.
        /// </summary>
        public override void RefreshData()
        {
            State = ModelState.Updating;

            m_zone = Entity as IBOZone;

            if (m_zone != null)
            {
                PreferredUnit = m_zone.AccessControlUnit;
                PreferredInterfaceModule = m_zone.InterfaceModule;
                // Clearing the input first means the later assignment from the zone counts as a
                // change whenever the zone has a non-empty input. This holds even when that input
                // equals the previous value, so OnArmingInputChanged runs again.
                ArmingInput = Guid.Empty;
                IsArmingOnInput = m_zone.OnInput;
                ArmedGracePeriod = m_zone.ArmedGracePeriod;
                ArmingDelay = m_zone.ArmingDelay;
                OutputBehavior = m_zone.OutputBehavior;
                CountDownSounder = m_zone.CountDownSounder;
                // These two switches show as off whenever GetReadOnly returns true, whatever the
                // zone holds.
                ArmingDelayOn = m_zone.ArmingDelayOn && !GetReadOnly();
                ArmedGracePeriodOn = m_zone.ArmedGracePeriodOn && !GetReadOnly();
                ArmingInput = m_zone.ArmingInput;
                // Exclusions are built after PreferredUnit, PreferredInterfaceModule and
                // ArmingInput are set, because UpdateExclusions reads all three. UpdateExclusions
                // dereferences m_zone, which is non-null on this path.
                UpdateExclusions();

                RefreshSchedules();
                UpdateCountdownBuzzerConfigurable();

                // Subscribers are told only after exclusions, schedules and buzzer configurability
                // are up to date, and only when a zone was loaded.
                if (OnDataRefreshed != null)
                {
                    OnDataRefreshed(this, new EventArgs());
                }
            }

            State = ModelState.Normal;
        }

        /// <summary>
        /// Replaces the working schedule list with the given guids and raises a configuration
        /// change. The zone itself is updated only in SaveState.
        /// </summary>
        public void SetSchedules(IEnumerable<Guid> schedules)
        {
            m_schedules.Clear();
            foreach (var schedule in schedules)
            {
                m_schedules.Add(schedule);
            }
            FireConfigurationChanged();
        }

        /// <summary>
        /// Local updates return before the base handler runs. For remote updates, the page reloads
        /// at most once per notification, on the first update that targets this hardware zone with
        /// the Arming flag. The base handler is then called in every remote case.
        /// </summary>
        protected override void OnProxyEntityInvalidated(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            //Ignore local updates
            if (e.IsLocalUpdate)
            {
                return;
            }

            var updates = e.Updates;

            foreach (var update in updates)
            {
                if (update.EntityType == EntityType.HardwareZone &&
                    update.EntityGuid == EntityGuid && update.IsFlagSet(ValidFlags.Arming))
                {
                    RefreshData();
                    break;
                }
            }

            base.OnProxyEntityInvalidated(sender, e);
        }

        /// <summary>
        /// The base reset runs first, and its result is returned. The reload afterwards puts the
        /// page back to the entity's values, so cancelled edits disappear from the view.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            var result = base.ResetState(removeFromCache);

            //Refresh data in case user canceled settings
            RefreshData();

            return result;
        }

        protected override bool SaveState(bool beforeUnloading)
        {
            if (m_zone != null)
            {
                // The arming input is kept only when the zone arms on input. Otherwise it is
                // stored as Guid.Empty, so a stale input selected earlier is not saved.
                m_zone.ArmingInput = ArmingInput;

                if (!m_zone.OnInput)
                {
                    m_zone.ArmingInput = Guid.Empty;
                }
                // The zone's schedules are replaced wholesale by the working list rather than
                // merged.
                m_zone.ClearSchedules();
                foreach (var schedule in m_schedules)
                {
                    m_zone.AddSchedule(schedule);
                }
            }
            return base.SaveState(beforeUnloading);
        }

        /// <summary>
        /// Rebuilds the list of guids the arming-source picker must hide. The list is cleared
        /// first, and the access manager id is looked up lazily on first use. Candidates then come
        /// from the preferred unit, the other units under the access manager role, and the zone's
        /// own devices. The current arming input is always taken out so that it stays selectable.
        /// It requires m_zone to be non-null.
        /// </summary>
        private void UpdateExclusions()
        {
            ArmingSourceExclusions.Clear();

            if (AccessManagerId == Guid.Empty)
            {
                InitializeAccessManagerId();
            }

            var exclusions = new List<Guid>();
            // The per-module walk only happens when both a preferred unit and a preferred module
            // are known.
            if (PreferredUnit != Guid.Empty && PreferredInterfaceModule != Guid.Empty)
            {
                var preferredUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(PreferredUnit);
                if (preferredUnit != null)
                {
                    // Add interface modules which are not ascending from the preferred interface module
                    // and their only devices
                    foreach (var interfaceModuleGuid in preferredUnit.InterfaceModules)
                    {
                        // Example with preferred module A on a unit holding A, B (child of A), C
                        // (parent of A) and D (unrelated). A is skipped here. B is skipped
                        // entirely by the parent test. C has its devices excluded but stays
                        // itself, because it contains A. D has its devices and itself excluded.
                        if (interfaceModuleGuid != PreferredInterfaceModule)
                        {
                            var interfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModuleGuid);
                            if (interfaceModule != null)
                            {
                                if (interfaceModule.ParentInterfaceModule == PreferredInterfaceModule)
                                {
                                    continue;
                                }
                                exclusions.AddRange(interfaceModule.Devices);
                                if (interfaceModule.ChildInterfaceModules.Contains(PreferredInterfaceModule))
                                {
                                    continue;
                                }
                            }
                            // A module that cannot be resolved to an entity is excluded by guid
                            // alone, since its parent, children and devices are unknown.
                            exclusions.Add(interfaceModuleGuid);
                        }
                    }
                    // Only export subordonate unit non excluded devices
                    exclusions.AddRange(preferredUnit.UnitOnlyDevices);
                }
            }

            List<Guid> otherUnitsWithinSameZone = new List<Guid>();
            // Every other network child of the access manager role is excluded along with its
            // interface modules and devices. The preferred unit is left out by Except.
            if (PreferredUnit != Guid.Empty) // Ghost units of edge only field extenders
            {
                var guid = AccessManagerId;
                var role = Proxy.EntityManager.GetEntity<IBORole>(guid);
                if (role != null)
                {
                    otherUnitsWithinSameZone =
                        new List<Guid>(role.NetworkChildren.Except(new[] { PreferredUnit }));
                }
            }
            foreach (var unitOtherWithinZone in otherUnitsWithinSameZone)
            {
                var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitOtherWithinZone);
                if (unit != null)
                {
                    exclusions.AddRange(unit.InterfaceModules);
                    exclusions.AddRange(unit.Devices);
                }
            }

            // The zone's own devices are excluded together with the collected unit and module
            // guids.
            ArmingSourceExclusions.AddRange(m_zone.Devices);
            ArmingSourceExclusions.AddRange(otherUnitsWithinSameZone);
            ArmingSourceExclusions.AddRange(exclusions);
            // The current arming input is removed even if one of the rules above excluded it, so
            // an existing selection stays visible in the picker.
            if (ArmingSourceExclusions.Contains(ArmingInput))
            {
                ArmingSourceExclusions.Remove(ArmingInput);
            }

            // The view is told to reapply the list only when the specific page is a
            // HardwareZoneArmingPage.
            var view = SpecificPage as HardwareZoneArmingPage;
            if (view != null)
            {
                view.UpdateExcludedEntities();
            }
        }

        /// <summary>
        /// Queries external systems of the AccessManager type and keeps the id only when exactly
        /// one is found. With zero or several results, or a failed query, the id stays Guid.Empty,
        /// and UpdateExclusions tries again on the next refresh.
        /// </summary>
        private void InitializeAccessManagerId()
        {
            Guid accessManagerId = Guid.Empty;

            var query = new ExternalSystemPageQuery();
            query.ExternalSystemTypes = new List<ExternalSystemType> { ExternalSystemType.AccessManager };

            var results = new List<Guid>();
            SystemError errorMessage = null;
            int count = 0;
            if (Proxy.EntityManager.EntityQuery(query, ref results, ref errorMessage, ref count))
            {
                if (results.Count == 1)
                {
                    accessManagerId = results[0];
                }
            }

            AccessManagerId = accessManagerId;
        }

        /// <summary>
        /// Rebuilds the working schedule list from the zone, keeping only guids that still resolve
        /// to schedule entities, so deleted schedules drop out. The direct cast means SpecificPage
        /// must already be a non-null HardwareZoneArmingPage whenever a zone is loaded.
        /// </summary>
        private void RefreshSchedules()
        {
            m_schedules.Clear();

            if (m_zone == null)
            {
                return;
            }

            // Add the schedule guids to the list
            foreach (var schedule in m_zone.Schedules)
            {
                var scheduleEntity = Proxy.EntityManager.GetEntity<IBOSchedule>(schedule);
                if (scheduleEntity != null)
                {
                    m_schedules.Add(schedule);
                }
            }

            ((HardwareZoneArmingPage)SpecificPage).SetSchedules(m_schedules);
        }

        /// <summary>
        /// The buzzer is configurable only when arming is on input, the arming delay is on, and the
        /// page is not read-only. For example, input arming with delay on gives true, but the same
        /// setup on a read-only page gives false.
        /// </summary>
        private void UpdateCountdownBuzzerConfigurable()
        {
            IsCountdownBuzzerConfigurable = IsArmingOnInput && ArmingDelayOn && !GetReadOnly();
        }

        #endregion
    }
}

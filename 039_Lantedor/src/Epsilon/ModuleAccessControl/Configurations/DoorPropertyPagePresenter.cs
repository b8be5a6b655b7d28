/*
 * Presents and edits a door entity's general settings on a WPF configuration page: grant times,
 * request-to-exit (REX) hold-offs, relock, forced and held-open reporting, maintenance unlock and
 * the two-man rule. LoadDoor fetches the door from the proxy's entity manager and copies its
 * values into dependency properties. Each property's change callback writes the edited value back
 * into the door or one of its behavior objects and raises FireConfigurationChanged. State is
 * Loading while values are copied, which suppresses the maintenance confirmation prompt, and
 * InSync afterwards. Grant-time edits are also pushed into the XML of lock devices reached through
 * the door's lock access points; that device list is cleared on link updates and rebuilt lazily.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using UnitDiscovery.Common.Service;

using Lantedor.Sentinel.CommonLabels;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Enums;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Routables.Events;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// The attribute ties this presenter to door entities. The class holds one IBODoor and its four
    /// behavior objects as private state, and every edit flows from a dependency property into that
    /// door.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Door)]
    public sealed class DoorPropertyPagePresenter : ConfigurationSubPagePresenter
    {
        #region Dependency Properties
        /// <summary>
        /// The three side labels start as localized strings. LoadTwoManRuleConfiguration replaces
        /// SideAName and SideBName with the access point names when the sides exist, while
        /// BothSideName keeps this default.
        /// </summary>
        public static readonly DependencyProperty BothSideNameProperty =
            DependencyProperty.Register("BothSideName", typeof(string), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(TLanguage.GetString(Labels.Both)));

        public static readonly DependencyProperty SideANameProperty =
            DependencyProperty.Register("SideAName", typeof(string), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(TLanguage.GetString(Labels.SideA)));

        public static readonly DependencyProperty SideBNameProperty =
            DependencyProperty.Register("SideBName", typeof(string), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(TLanguage.GetString(Labels.SideB)));

        /// <summary>
        /// Held-open delay, kept as a TimeSpan here but stored in the door-open-too-long behavior's
        /// XML as whole seconds, so fractions are dropped on write; 90.7 seconds is stored as 90.
        /// </summary>
        public static readonly DependencyProperty DoorOpenTooLongDelayProperty =
            DependencyProperty.Register("DoorOpenTooLongDelay", typeof(TimeSpan), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(TimeSpan.Zero, OnDoorOpenTooLongDelayPropertyChanged));

        /// <summary>
        /// Copied straight to Door.ExtendedGrantTime and then pushed into every linked lock device,
        /// unlike the entry-sensor variant below, which only reaches the door.
        /// </summary>
        public static readonly DependencyProperty ExtendedGrantTimeProperty =
            DependencyProperty.Register("ExtendedGrantTime", typeof(uint), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(0u, OnExtendedGrantTimePropertyChanged));

        public static readonly DependencyProperty EntrySensorExtendedGrantTimeProperty =
            DependencyProperty.Register("EntrySensorExtendedGrantTime", typeof(uint), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(0u, OnEntrySensorExtendedGrantTimePropertyChanged));

        /// <summary>
        /// The forced and held send-event flags are written to two places: the door's
        /// DoorForcedBehavior or DoorHeldBehavior value, and the Active flag of the matching
        /// behavior object when that object exists.
        /// </summary>
        public static readonly DependencyProperty DoorForcedSendEventsProperty =
            DependencyProperty.Register("DoorForcedSendEvents", typeof(bool), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false, OnDoorForcedSendEventsPropertyChanged));

        public static readonly DependencyProperty DoorHeldSendEventsProperty =
            DependencyProperty.Register("DoorHeldSendEvents", typeof(bool), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false, OnDoorHeldSendEventsPropertyChanged));

        /// <summary>
        /// The default is whatever the extension method returns for DoorForcedBehavior.Disabled. It
        /// is computed once, when the type is initialized, and LoadDoor replaces it with the door's
        /// current value.
        /// </summary>
        public static readonly DependencyProperty DoorForcedReaderBuzzerBehaviorProperty =
            DependencyProperty.Register("DoorForcedReaderBuzzerBehavior",
                                        typeof(DoorForcedBehavior), typeof(DoorPropertyPagePresenter),
                                        new PropertyMetadata(DoorForcedBehaviorExtensions.GetReaderBuzzerBehavior(DoorForcedBehavior.Disabled)
                                                            , OnDoorForcedReaderBuzzerBehaviorPropertyChanged));

        /// <summary>
        /// Same pattern as the forced buzzer default, derived from DoorHeldBehavior.Disabled;
        /// LoadDoor overwrites it from the door's DoorHeldBehavior.
        /// </summary>
        public static readonly DependencyProperty DoorHeldReaderBuzzerBehaviorProperty =
            DependencyProperty.Register("DoorHeldReaderBuzzerBehavior",
                                        typeof(DoorHeldBehavior), typeof(DoorPropertyPagePresenter),
                                        new PropertyMetadata(DoorHeldBehaviorExtensions.GetReaderBuzzerBehavior(DoorHeldBehavior.Disabled)
                                                            , OnDoorHeldReaderBuzzerBehaviorPropertyChanged));

        /// <summary>
        /// The two REX delays are uint values copied unchanged to the door's
        /// RexHoldOffAfterClosedDelay and RexHoldOffAfterGrantDelay. Their labels change wording
        /// when the door is driven by a VertX unit.
        /// </summary>
        public static readonly DependencyProperty IgnoreRexAfterDoorCloseDelayProperty =
            DependencyProperty.Register("IgnoreRexAfterDoorCloseDelay",
                typeof(uint),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(0u, OnIgnoreRexAfterDoorCloseDelayPropertyChanged));

        public static readonly DependencyProperty IgnoreRexAfterGrantedAccessDelayProperty =
            DependencyProperty.Register("IgnoreRexAfterGrantedAccessDelay",
                typeof(uint),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(0u, OnIgnoreRexAfterGrantedAccessDelayPropertyChanged));

        public static readonly DependencyProperty IgnoreRexEventsWhileDoorOpenProperty =
            DependencyProperty.Register("IgnoreRexEventsWhileDoorOpen",
                typeof(bool),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false, OnIgnoreRexEventsWhileDoorOpenPropertyChanged));

        /// <summary>
        /// Maps to the Active flag of the door's DoorRex behavior. When the door has no such
        /// behavior, changes to this property are kept locally and never reach the door.
        /// </summary>
        public static readonly DependencyProperty IsRexEnabledProperty =
            DependencyProperty.Register("IsRexEnabled",
                typeof(bool),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false, OnIsRexEnabledPropertyChanged));

        /// <summary>
        /// Besides the change callback, this property has a coerce callback. It can ask the user to
        /// confirm, and it can refuse a new value by returning the opposite boolean.
        /// </summary>
        public static readonly DependencyProperty IsUnlockedForMaintenanceProperty =
            DependencyProperty.Register("IsUnlockedForMaintenance",
                typeof(bool),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false, OnIsUnlockedForMaintenancePropertyChanged, OnIsUnlockedForMaintenanceCoerceValueChanged));

        /// <summary>
        /// Has no change callback and is never written to the door. LoadDoor sets it from
        /// DoorHeldOpenMaxValue and falls back to this same one-hour default when that value is
        /// zero.
        /// </summary>
        public static readonly DependencyProperty MaxDoorOpenForTooLongProperty =
            DependencyProperty.Register("MaxDoorOpenForTooLong", typeof(TimeSpan), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(TimeSpan.FromHours(1)));

        /// <summary>
        /// Copied to Door.NormalGrantTime and then into each linked lock device's NormalGrantTime,
        /// in that order, because the device push reads the door's value.
        /// </summary>
        public static readonly DependencyProperty StandardGrantTimeProperty =
            DependencyProperty.Register("StandardGrantTime", typeof(uint), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(0u, OnStandardGrantTimePropertyChanged));

        public static readonly DependencyProperty EntrySensorStandardGrantTimeProperty =
            DependencyProperty.Register("EntrySensorStandardGrantTime", typeof(uint), typeof(DoorPropertyPagePresenter),
                                          new PropertyMetadata(0u, OnEntrySensorStandardGrantTimePropertyChanged));

        public static readonly DependencyProperty MaskAccessEventsWhenDoorIsOnUnlockScheduleProperty =
            DependencyProperty.Register("MaskAccessEventsWhenDoorIsOnUnlockSchedule",
                typeof(bool),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false, OnMaskAccessEventsWhenDoorIsOnUnlockSchedulePropertyChanged));

        public static readonly DependencyProperty MaskDoorOpenTooLongEventsWhenDoorIsOnUnlockScheduleProperty =
            DependencyProperty.Register("MaskDoorOpenTooLongEventsWhenDoorIsOnUnlockSchedule",
                typeof(bool),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false, OnMaskDoorOpenTooLongEventsWhenDoorIsOnUnlockSchedulePropertyChanged));

        /// <summary>
        /// Relock on close goes directly to Door.DoorRelockOnClose. Whether relock is offered at
        /// all depends on IsLockDeviceConfigured and IsDoorControlledByVertXUnit, which
        /// CheckDoorRelockAvailability computes.
        /// </summary>
        public static readonly DependencyProperty IsDoorRelockOnCloseProperty =
            DependencyProperty.Register("IsDoorRelockOnClose",
                                        typeof(bool),
                                        typeof(DoorPropertyPagePresenter),
                                        new PropertyMetadata(false, OnIsDoorRelockOnClosePropertyChanged));

        /// <summary>
        /// Has no callback. LoadDoor resets it to false on each load and sets it to true as soon as
        /// one access point is a sensor with a device assigned.
        /// </summary>
        public static readonly DependencyProperty DoorHasEntrySensorConfiguredProperty =
            DependencyProperty.Register("DoorHasEntrySensorConfigured", typeof(bool), typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false));

        /// <summary>
        /// Stored on the door as whole seconds; a 2.5-second TimeSpan is written as 2.
        /// </summary>
        public static readonly DependencyProperty DoorRelockDelayProperty =
            DependencyProperty.Register("DoorRelockDelay",
                typeof(TimeSpan),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(TimeSpan.FromSeconds(0), OnDoorRelockDelayPropertyChanged));

        /// <summary>
        /// EnforceTwoManRule and TwoManRuleDoorSide share one change callback. Changing either one
        /// rewrites TwoManRuleEnabled on both access points from the pair of values.
        /// </summary>
        public static readonly DependencyProperty EnforceTwoManRuleProperty =
            DependencyProperty.Register("EnforceTwoManRule",
                typeof(bool),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false, OnEnforceTwoManRulePropertyChanged));

        public static readonly DependencyProperty TwoManRuleDoorSideProperty =
            DependencyProperty.Register("TwoManRuleDoorSide",
                typeof(TwoManRuleOptionAppliesTo),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(TwoManRuleOptionAppliesTo.Both, OnEnforceTwoManRulePropertyChanged));

        /// <summary>
        /// The default of 5 applies only until LoadTwoManRuleConfiguration copies the door's
        /// MaximumDelayBetweenSwipes.
        /// </summary>
        public static readonly DependencyProperty MaximumDelayBetweenSwipesProperty =
            DependencyProperty.Register("MaximumDelayBetweenSwipes",
                typeof(uint),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(5u,
                                     OnMaximumDelayBetweenSwipesPropertyChanged));

        /// <summary>
        /// Filled by InitializeModifyDoorPrivilegeGranted during RefreshData. It has no callback,
        /// so it only reflects the privilege check for the view.
        /// </summary>
        public static readonly DependencyProperty IsModifyDoorPrivilegeGrantedProperty =
            DependencyProperty.Register("IsModifyDoorPrivilegeGranted",
                                        typeof(bool),
                                        typeof(DoorPropertyPagePresenter),
                                        new PropertyMetadata(false));

        /// <summary>
        /// This flag and IsLockDeviceConfigured have no callbacks. CheckDoorRelockAvailability
        /// resets and recomputes both on every load, and this one also selects the REX label
        /// wording.
        /// </summary>
        public static readonly DependencyProperty IsDoorControlledByVertXUnitProperty =
            DependencyProperty.Register("IsDoorControlledByVertXUnit",
                typeof(bool),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false)
                );

        public static readonly DependencyProperty IsLockDeviceConfiguredProperty =
            DependencyProperty.Register("IsLockDeviceConfigured",
                typeof(bool),
                typeof(DoorPropertyPagePresenter),
                new PropertyMetadata(false)
                );

        /// <summary>
        /// Both label properties default to the non-VertX wording. InitIgnoreRexAfterDelayLabels
        /// swaps them at the end of each successful load.
        /// </summary>
        public static readonly DependencyProperty IgnoreRexAfterGrantedAccessDelayLabelProperty =
            DependencyProperty.Register("IgnoreRexAfterGrantedAccessDelayLabel",
                                        typeof(string),
                                        typeof(DoorPropertyPagePresenter),
                                        new PropertyMetadata(TLanguage.GetString(Labels.IgnoreRexOverTheGrantedAccessDelay))
                                        );

        public static readonly DependencyProperty IgnoreRexAfterDoorCloseDelayLabelProperty =
            DependencyProperty.Register("IgnoreRexAfterDoorCloseDelayLabel",
                                        typeof(string),
                                        typeof(DoorPropertyPagePresenter),
                                        new PropertyMetadata(TLanguage.GetString(Labels.IgnoreRexAfterDoorCloseDelay))
                                        );

        #region All the OnXXPropertyChanged methods

        /// <summary>
        /// Each static callback forwards to an instance handler only when the sender is a
        /// DoorPropertyPagePresenter; any other DependencyObject is ignored. The handlers read and
        /// write Door directly, so they depend on LoadDoor having assigned it.
        /// </summary>
        private static void OnDoorOpenTooLongDelayPropertyChanged(DependencyObject d,
                                                                  DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnDoorOpenTooLongDelayChanged();
            }
        }

        private static void OnDoorForcedSendEventsPropertyChanged(DependencyObject d,
                                                                  DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnDoorForcedSendEventsPropertyChanged();
            }
        }

        private static void OnDoorHeldSendEventsPropertyChanged(DependencyObject d,
                                                                DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnDoorHeldSendEventsPropertyChanged();
            }
        }

        private static void OnDoorForcedReaderBuzzerBehaviorPropertyChanged(DependencyObject d,
                                                                            DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnDoorForcedReaderBuzzerBehaviorPropertyChanged();
            }
        }

        private static void OnDoorHeldReaderBuzzerBehaviorPropertyChanged(DependencyObject d,
                                                                          DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnDoorHeldReaderBuzzerBehaviorPropertyChanged();
            }
        }

        /// <summary>
        /// Forwards relock delay edits; the handler truncates the TimeSpan to whole seconds before
        /// storing it on the door.
        /// </summary>
        private static void OnDoorRelockDelayPropertyChanged(DependencyObject d,
                                                             DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnDoorRelockDelayChanged();
            }
        }

        /// <summary>
        /// Also registered as the callback for TwoManRuleDoorSide, so it runs when either of those
        /// two properties changes.
        /// </summary>
        private static void OnEnforceTwoManRulePropertyChanged(DependencyObject d,
                                                               DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnEnforceTwoManRuleChanged();
            }
        }

        private static void OnMaximumDelayBetweenSwipesPropertyChanged(DependencyObject d,
                                                                       DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnMaximumDelayBetweenSwipesPropertyChanged();
            }
        }

        private static void OnExtendedGrantTimePropertyChanged(DependencyObject d,
                                                               DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnExtendedGrantTimeChanged();
            }
        }

        private static void OnEntrySensorExtendedGrantTimePropertyChanged(DependencyObject d,
                                                                          DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnEntrySensorExtendedGrantTimeChanged();
            }
        }

        private static void OnIgnoreRexAfterDoorCloseDelayPropertyChanged(DependencyObject d,
                                                                          DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnIgnoreRexAfterDoorCloseDelayChanged();
            }
        }

        private static void OnIgnoreRexAfterGrantedAccessDelayPropertyChanged(DependencyObject d,
                                                                              DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnIgnoreRexAfterGrantedAccessDelayChanged();
            }
        }

        private static void OnIgnoreRexEventsWhileDoorOpenPropertyChanged(DependencyObject d,
                                                                          DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnIgnoreRexEventsWhileDoorOpenChanged();
            }
        }

        /// <summary>
        /// The REX handler acts only when the DoorRex behavior exists and its Active flag differs
        /// from the new value.
        /// </summary>
        private static void OnIsRexEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnIsRexEnabledChanged();
            }
        }

        private static void OnIsDoorRelockOnClosePropertyChanged(DependencyObject d,
                                                                 DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnIsDoorRelockOnCloseChanged();
            }
        }

        /// <summary>
        /// Runs only after coercion. If the coerce callback returned the current value because the
        /// user declined, WPF sees no change and this callback does not fire.
        /// </summary>
        private static void OnIsUnlockedForMaintenancePropertyChanged(DependencyObject d,
                                                                      DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnIsUnlockedForMaintenanceChanged();
            }
        }

        private static void OnStandardGrantTimePropertyChanged(System.Windows.DependencyObject d,
                                                               System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnStandardGrantTimeChanged();
            }
        }

        private static void OnMaskAccessEventsWhenDoorIsOnUnlockSchedulePropertyChanged(DependencyObject d,
                                                                                        DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnMaskAccessEventsWhenDoorIsOnUnlockScheduleChanged();
            }
        }

        private static void OnMaskDoorOpenTooLongEventsWhenDoorIsOnUnlockSchedulePropertyChanged(DependencyObject d,
                                                                                                 DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnMaskDoorOpenTooLongEventsWhenDoorIsOnUnlockScheduleChanged();
            }
        }

        private static void OnEntrySensorStandardGrantTimePropertyChanged(DependencyObject d,
                                                                          DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as DoorPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnEntrySensorStandardGrantTimeChanged();
            }
        }
        #endregion
        #endregion

        #region Private Members
        /// <summary>
        /// Lock devices reachable from the door, each paired with its parsed output descriptor.
        /// LinkToLockingDevices and UpdateMembershipTableValues clear it, and the grant-time pushes
        /// rebuild it when they find it empty.
        /// </summary>
        private readonly List<LinkedLockingDevice> m_lstLockingDevices = new List<LinkedLockingDevice>();
        /// <summary>
        /// Backing field for Door; assign through the property so the lock-device list is relinked.
        /// </summary>
        private IBODoor m_door;
        /// <summary>
        /// The four behaviors are fetched by type in LoadDoor and can be null when the door lacks
        /// one. Every handler that uses them checks for null first.
        /// </summary>
        private IBehavior m_forcedOpenBehavior;
        private IBehavior m_maintenanceModeBehavior;
        private IBehavior m_openTooLongBehavior;
        private IBehavior m_rexEnabledBehavior;
        /// <summary>
        /// Re-entrancy guard for the maintenance coerce callback. It is true only while a
        /// confirmation prompt is being decided.
        /// </summary>
        private bool m_isAskingUser;
        #endregion

        #region Public Properties
        public string BothSideName
        {
	        set { SetValue(BothSideNameProperty, value); }
            get { return (string)GetValue(BothSideNameProperty); }
        }

        public string SideAName
        {
            set { SetValue(SideANameProperty, value); }
            get { return (string)GetValue(SideANameProperty); }
        }

        public string SideBName
        {
            set { SetValue(SideBNameProperty, value); }
            get { return (string)GetValue(SideBNameProperty); }
        }

        /// <summary>
        /// The private setter relinks lock devices only when the reference changes. Reloading the
        /// same door object keeps the existing cached list.
        /// </summary>
        public IBODoor Door
        {
            get { return m_door; }
            private set
            {
                if (m_door != value)
                {
                    m_door = value;
                    LinkToLockingDevices();
                }
            }
        }

        public TimeSpan DoorOpenTooLongDelay
        {
            set { SetValue(DoorOpenTooLongDelayProperty, value); }
            get { return (TimeSpan)GetValue(DoorOpenTooLongDelayProperty); }
        }

        /// <summary>
        /// Indicate if at least one of the door's access point has a sensor attached to its device.
        /// </summary>
        public bool DoorHasEntrySensorConfigured
        {
            get { return (bool)GetValue(DoorHasEntrySensorConfiguredProperty); }
            set { SetValue(DoorHasEntrySensorConfiguredProperty, value); }
        }

        public TimeSpan DoorRelockDelay
        {
            set { SetValue(DoorRelockDelayProperty, value); }
            get { return (TimeSpan)GetValue(DoorRelockDelayProperty); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public uint ExtendedGrantTime
        {
            set { SetValue(ExtendedGrantTimeProperty, value); }
            get { return (uint)GetValue(ExtendedGrantTimeProperty); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public uint EntrySensorExtendedGrantTime
        {
            set { SetValue(EntrySensorExtendedGrantTimeProperty, value); }
            get { return (uint)GetValue(EntrySensorExtendedGrantTimeProperty); }
        }

        public uint IgnoreRexAfterDoorCloseDelay
        {
            set { SetValue(IgnoreRexAfterDoorCloseDelayProperty, value); }
            get { return (uint)GetValue(IgnoreRexAfterDoorCloseDelayProperty); }
        }

        public uint IgnoreRexAfterGrantedAccessDelay
        {
            set { SetValue(IgnoreRexAfterGrantedAccessDelayProperty, value); }
            get { return (uint)GetValue(IgnoreRexAfterGrantedAccessDelayProperty); }
        }

        public bool IgnoreRexEventsWhileDoorOpen
        {
            set { SetValue(IgnoreRexEventsWhileDoorOpenProperty, value); }
            get { return (bool)GetValue(IgnoreRexEventsWhileDoorOpenProperty); }
        }

        public bool IsDoorControlledByVertXUnit
        {
            set { SetValue(IsDoorControlledByVertXUnitProperty, value); }
            get { return (bool)GetValue(IsDoorControlledByVertXUnitProperty); }
        }

        public bool IsDoorRelockOnClose
        {
            set { SetValue(IsDoorRelockOnCloseProperty, value); }
            get { return (bool)GetValue(IsDoorRelockOnCloseProperty); }
        }

        public bool IsLockDeviceConfigured
        {
            set { SetValue(IsLockDeviceConfiguredProperty, value); }
            get { return (bool)GetValue(IsLockDeviceConfiguredProperty); }
        }

        public bool IsModifyDoorPrivilegeGranted
        {
            set { SetValue(IsModifyDoorPrivilegeGrantedProperty, value); }
            get { return (bool)GetValue(IsModifyDoorPrivilegeGrantedProperty); }
        }

        public bool IsRexEnabled
        {
            set { SetValue(IsRexEnabledProperty, value); }
            get { return (bool)GetValue(IsRexEnabledProperty); }
        }

        public bool IsUnlockedForMaintenance
        {
            set { SetValue(IsUnlockedForMaintenanceProperty, value); }
            get { return (bool)GetValue(IsUnlockedForMaintenanceProperty); }
        }

        public TimeSpan MaxDoorOpenForTooLong
        {
            set { SetValue(MaxDoorOpenForTooLongProperty, value); }
            get { return (TimeSpan)GetValue(MaxDoorOpenForTooLongProperty); }
        }

        /// <summary>
        /// The page's fixed priority value, read by the base presenter.
        /// </summary>
        public override int Priority => 0;

        public uint StandardGrantTime
        {
            set { SetValue(StandardGrantTimeProperty, value); }
            get { return (uint)GetValue(StandardGrantTimeProperty); }
        }

        public uint EntrySensorStandardGrantTime
        {
            set { SetValue(EntrySensorStandardGrantTimeProperty, value); }
            get { return (uint)GetValue(EntrySensorStandardGrantTimeProperty); }
        }

        public bool DoorForcedSendEvents
        {
            set { SetValue(DoorForcedSendEventsProperty, value); }
            get { return (bool)GetValue(DoorForcedSendEventsProperty); }
        }

        public bool DoorHeldSendEvents
        {
            set { SetValue(DoorHeldSendEventsProperty, value); }
            get { return (bool)GetValue(DoorHeldSendEventsProperty); }
        }

        public DoorForcedBehavior DoorForcedReaderBuzzerBehavior
        {
            set { SetValue(DoorForcedReaderBuzzerBehaviorProperty, value); }
            get { return (DoorForcedBehavior)GetValue(DoorForcedReaderBuzzerBehaviorProperty); }
        }

        public DoorHeldBehavior DoorHeldReaderBuzzerBehavior
        {
            set { SetValue(DoorHeldReaderBuzzerBehaviorProperty, value); }
            get { return (DoorHeldBehavior)GetValue(DoorHeldReaderBuzzerBehaviorProperty); }
        }

        /// <summary>
        /// OnCurrentEntityInvalidated calls SetState for non-local updates whose ValidFlag shares
        /// any bit with this mask, which combines Basic, Links and one more flag.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags => ValidFlags.Basic | ValidFlags.Links | (ValidFlags)0x10000;

        public bool MaskAccessEventsWhenDoorIsOnUnlockSchedule
        {
            set { SetValue(MaskAccessEventsWhenDoorIsOnUnlockScheduleProperty, value); }
            get { return (bool)GetValue(MaskAccessEventsWhenDoorIsOnUnlockScheduleProperty); }
        }

        public bool MaskDoorOpenTooLongEventsWhenDoorIsOnUnlockSchedule
        {
            set { SetValue(MaskDoorOpenTooLongEventsWhenDoorIsOnUnlockScheduleProperty, value); }
            get { return (bool)GetValue(MaskDoorOpenTooLongEventsWhenDoorIsOnUnlockScheduleProperty); }
        }

        public bool EnforceTwoManRule
        {
            set { SetValue(EnforceTwoManRuleProperty, value); }
            get { return (bool)GetValue(EnforceTwoManRuleProperty); }
        }

        public TwoManRuleOptionAppliesTo TwoManRuleDoorSide
        {
            set { SetValue(TwoManRuleDoorSideProperty, value); }
            get { return (TwoManRuleOptionAppliesTo)GetValue(TwoManRuleDoorSideProperty); }
        }

        public uint MaximumDelayBetweenSwipes
        {
            set { SetValue(MaximumDelayBetweenSwipesProperty, value); }
            get { return (uint)GetValue(MaximumDelayBetweenSwipesProperty); }
        }

        public string IgnoreRexAfterGrantedAccessDelayLabel
        {
            set { SetValue(IgnoreRexAfterGrantedAccessDelayLabelProperty, value); }
            get { return (string)GetValue(IgnoreRexAfterGrantedAccessDelayLabelProperty); }
        }

        public string IgnoreRexAfterDoorCloseDelayLabel
        {
            set { SetValue(IgnoreRexAfterDoorCloseDelayLabelProperty, value); }
            get { return (string)GetValue(IgnoreRexAfterDoorCloseDelayLabelProperty); }
        }

        /// <summary>
        /// Gets the set of door held behaviors.
        /// </summary>
        /// <value>The door held behaviors.</value>
        public IEnumerable<string> DoorHeldReaderBuzzerBehaviors
        {
            // Builds a new two-element array of localized buzzer labels on every read.
            get
            {
                return new []
                {
                    TLanguage.GetString(Labels.BuzzerOn),
                    TLanguage.GetString(Labels.BuzzerOff)
                };
            }
        }

        /// <summary>
        /// Gets the set of door forced behaviors.
        /// </summary>
        /// <value>The door forced behaviors.</value>
        public IEnumerable<string> DoorForcedReaderBuzzerBehaviors
        {
            // Builds a new three-element array on every read; the third entry is the VertX
            // extension label.
            get
            {
                return new []
                {
                    TLanguage.GetString(Labels.BuzzerOn),
                    TLanguage.GetString(Labels.BuzzerOff),
                    TLanguage.GetString(Labels.EntityExtensionTypeVertX)
                };
            }
        }

        #endregion

        #region Constructors
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public DoorPropertyPagePresenter()
            : base()
        {
            // Sets the tab title and icon shown for this sub-page. Loading waits until RefreshData
            // or ResetState.
            Name = TLanguage.GetString(Labels.General);
            Icon = (ImageSource)ImageProvider.GetImageSource(Images.SmallImage.Door);
        }
        #endregion


        protected override void OnCurrentEntityInvalidated(EventUpdateData update, bool isLocalUpdate)
        {
            // A Links change can alter which lock devices the door reaches, so the cached list is
            // dropped here and rebuilt by the next grant-time push.
            if ((update.ValidFlag & Lantedor.Synergis.Common.Enumerations.ValidFlags.Links) != 0)
            {
                UpdateMembershipTableValues();
            }
            // Local updates are skipped because this presenter already holds the values it wrote.
            if ((update.ValidFlag & MonitoredValidFlags) != 0 && !isLocalUpdate)
            {
                SetState(update.ValidFlag, isLocalUpdate);
            }
        }

        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();


            // The tab stays visible when the entity cannot be found. It is hidden for federated
            // entities and for entities whose owner's master role is Interlock.
            bool isTabVisible = true;
            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(EntityGuid);
            if (entity != null)
            {
                if (entity.IsFederated || entity.Owners.MasterRoleType == Lantedor.Synergis.Common.Enumerations.ExternalSystemType.Interlock)
                {
                    isTabVisible = false;
                }
            }
            IsTabVisible = isTabVisible;
        }

        /// <summary>
        /// Rewrites the held-open delay inside the open-too-long behavior's XML: deserialize, set
        /// whole seconds, serialize, then hand the behavior to Door.UpdateBehavior. The delay is
        /// assigned before the comparison, so the write happens only when State is InSync. The
        /// value copied in during LoadDoor, while State is Loading, is therefore not written back.
        /// </summary>
        private void OnDoorOpenTooLongDelayChanged()
        {
            if (m_openTooLongBehavior != null)
            {
                var doorOpenTooLongCfg = DoorOpenForTooLong.Deserialize(m_openTooLongBehavior.XmlData);
                doorOpenTooLongCfg.DoorOpenedForTooLongDelay = (uint)DoorOpenTooLongDelay.TotalSeconds;
                if (State == ModelState.InSync || doorOpenTooLongCfg.DoorOpenedForTooLongDelay != (uint)DoorOpenTooLongDelay.TotalSeconds)
                {
                    m_openTooLongBehavior.XmlData = doorOpenTooLongCfg.Serialize();
                    Door.UpdateBehavior(m_openTooLongBehavior);
                    FireConfigurationChanged();
                }
            }
        }
        /// <summary>
        /// Truncates to whole seconds, for example 2.9 seconds becomes 2.
        /// </summary>
        private void OnDoorRelockDelayChanged()
        {
            Door.DoorRelockDelay = (uint)DoorRelockDelay.TotalSeconds;
            FireConfigurationChanged();
        }
        /// <summary>
        /// Both sides are recomputed from the pair of values. With EnforceTwoManRule true and
        /// SideAOnly, side A is enabled and side B disabled. With Both, both are enabled. With
        /// EnforceTwoManRule false, both are disabled. A missing side is skipped.
        /// </summary>
        private void OnEnforceTwoManRuleChanged()
        {
            IBOAccessPoint sideA, sideB;
            Door.FetchDoorSides(out sideA, out sideB);
            if (sideA != null)
            {
                sideA.TwoManRuleEnabled = EnforceTwoManRule && (TwoManRuleDoorSide == TwoManRuleOptionAppliesTo.Both || TwoManRuleDoorSide == TwoManRuleOptionAppliesTo.SideAOnly);
            }

            if (sideB != null)
            {
                sideB.TwoManRuleEnabled = EnforceTwoManRule && (TwoManRuleDoorSide == TwoManRuleOptionAppliesTo.Both || TwoManRuleDoorSide == TwoManRuleOptionAppliesTo.SideBOnly);
            }
            FireConfigurationChanged();
        }

        private void OnMaximumDelayBetweenSwipesPropertyChanged()
        {
            Door.MaximumDelayBetweenSwipes = MaximumDelayBetweenSwipes;
            FireConfigurationChanged();
        }

        /// <summary>
        /// The door is updated before the devices because SetExtendedGrantTimeOnDevices reads
        /// Door.ExtendedGrantTime rather than the property.
        /// </summary>
        private void OnExtendedGrantTimeChanged()
        {
            Door.ExtendedGrantTime = ExtendedGrantTime;
            FireConfigurationChanged();
            SetExtendedGrantTimeOnDevices();
        }

        /// <summary>
        /// The entry-sensor extended time only reaches the door; no device XML is touched.
        /// </summary>
        private void OnEntrySensorExtendedGrantTimeChanged()
        {
            Door.EntrySensorExtendedGrantTime = EntrySensorExtendedGrantTime;
            FireConfigurationChanged();
        }

        private void OnIgnoreRexAfterDoorCloseDelayChanged()
        {
            Door.RexHoldOffAfterClosedDelay = IgnoreRexAfterDoorCloseDelay;
            FireConfigurationChanged();
        }

        private void OnIgnoreRexAfterGrantedAccessDelayChanged()
        {
            Door.RexHoldOffAfterGrantDelay = IgnoreRexAfterGrantedAccessDelay;
            FireConfigurationChanged();
        }

        private void OnIgnoreRexEventsWhileDoorOpenChanged()
        {
            Door.RexHoldoffWhileOpened = IgnoreRexEventsWhileDoorOpen;
            FireConfigurationChanged();
        }

        /// <summary>
        /// The Active comparison keeps the load path, which copies the behavior's own flag in, from
        /// updating the behavior or raising a change.
        /// </summary>
        private void OnIsRexEnabledChanged()
        {
            if ((m_rexEnabledBehavior != null) && (m_rexEnabledBehavior.Active != IsRexEnabled))
            {
                m_rexEnabledBehavior.Active = IsRexEnabled;
                Door.UpdateBehavior(m_rexEnabledBehavior);
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Written straight to the door with no comparison, so the value copied in during LoadDoor
        /// also raises FireConfigurationChanged.
        /// </summary>
        private void OnIsDoorRelockOnCloseChanged()
        {
            Door.DoorRelockOnClose = IsDoorRelockOnClose;
            FireConfigurationChanged();
        }

        /// <summary>
        /// The value arriving here has already passed the coerce callback, so a declined
        /// confirmation never reaches the behavior.
        /// </summary>
        private void OnIsUnlockedForMaintenanceChanged()
        {
            if ((m_maintenanceModeBehavior != null) && (m_maintenanceModeBehavior.Active != IsUnlockedForMaintenance))
            {
                m_maintenanceModeBehavior.Active = IsUnlockedForMaintenance;
                Door.UpdateBehavior(m_maintenanceModeBehavior);
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Acts only when the door's DoorForcedBehavior value disagrees about sending events. It
        /// then replaces that value with the extension method's result and aligns the DoorForced
        /// behavior's Active flag, updating the behavior only if the flag differed.
        /// </summary>
        private void OnDoorForcedSendEventsPropertyChanged()
        {
            if (Door.DoorForcedBehavior.IsSendingEvents() != DoorForcedSendEvents)
            {
                Door.DoorForcedBehavior = Door.DoorForcedBehavior.IsSendingEvents(DoorForcedSendEvents);
                if ((m_forcedOpenBehavior != null) && (m_forcedOpenBehavior.Active != DoorForcedSendEvents))
                {
                    m_forcedOpenBehavior.Active = DoorForcedSendEvents;
                    Door.UpdateBehavior(m_forcedOpenBehavior);
                }
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Mirrors the forced handler for held-open. The DoorOpenTooLong behavior supplies the
        /// Active flag here, and it is the same object that stores the held-open delay.
        /// </summary>
        private void OnDoorHeldSendEventsPropertyChanged()
        {
            if (Door.DoorHeldBehavior.IsSendingEvents() != DoorHeldSendEvents)
            {
                Door.DoorHeldBehavior = Door.DoorHeldBehavior.IsSendingEvents(DoorHeldSendEvents);
                if ((m_openTooLongBehavior != null) && (m_openTooLongBehavior.Active != DoorHeldSendEvents))
                {
                    m_openTooLongBehavior.Active = DoorHeldSendEvents;
                    Door.UpdateBehavior(m_openTooLongBehavior);
                    FireConfigurationChanged();
                }
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// The comparison prevents LoadDoor's copy of the current buzzer setting from rewriting the
        /// door's behavior value.
        /// </summary>
        private void OnDoorForcedReaderBuzzerBehaviorPropertyChanged()
        {
            if (Door.DoorForcedBehavior.GetReaderBuzzerBehavior() != DoorForcedReaderBuzzerBehavior)
            {
                Door.DoorForcedBehavior = Door.DoorForcedBehavior.SetReaderBuzzerBehavior(DoorForcedReaderBuzzerBehavior);
                FireConfigurationChanged();
            }
        }

        private void OnDoorHeldReaderBuzzerBehaviorPropertyChanged()
        {
            if (Door.DoorHeldBehavior.GetReaderBuzzerBehavior() != DoorHeldReaderBuzzerBehavior)
            {
                Door.DoorHeldBehavior = Door.DoorHeldBehavior.SetReaderBuzzerBehavior(DoorHeldReaderBuzzerBehavior);
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Door first, then the devices, because SetNormalGrantTimeOnDevices reads
        /// Door.NormalGrantTime.
        /// </summary>
        private void OnStandardGrantTimeChanged()
        {
            Door.NormalGrantTime = StandardGrantTime;
            FireConfigurationChanged();
            SetNormalGrantTimeOnDevices();
        }

        private void OnEntrySensorStandardGrantTimeChanged()
        {
            Door.EntrySensorStandardGrantTime = EntrySensorStandardGrantTime;
            FireConfigurationChanged();
        }

        private void OnMaskAccessEventsWhenDoorIsOnUnlockScheduleChanged()
        {
            Door.MaskAccessWhenUnlockedBySchedule = MaskAccessEventsWhenDoorIsOnUnlockSchedule;
            FireConfigurationChanged();
        }

        private void OnMaskDoorOpenTooLongEventsWhenDoorIsOnUnlockScheduleChanged()
        {
            Door.MaskDoorOpenTooLongWhenUnlockedBySchedule = MaskDoorOpenTooLongEventsWhenDoorIsOnUnlockSchedule;
            FireConfigurationChanged();
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        public override IConfigurationSubPageView CreateView()
        {
            return new DoorPropertyPage();
        }

        #region Dependency Property OnXXChanged Methods

        /// <summary>
        /// Public static coerce entry point for IsUnlockedForMaintenance. For any other sender it
        /// returns the value unchanged.
        /// </summary>
        public static object OnIsUnlockedForMaintenanceCoerceValueChanged(DependencyObject d,
                                                                          object value)
        {
            var presenter = d as DoorPropertyPagePresenter;
            return presenter != null ? presenter.OnIsUnlockedForMaintenanceCoerceValue(value) : value;
        }

        #endregion

        #region Inherited Methods
        /// <summary>
        /// Privilege is checked before loading so the view's editability is known when the values
        /// arrive.
        /// </summary>
        public override void RefreshData()
        {
            InitializeModifyDoorPrivilegeGranted();
            LoadDoor();
        }

        /// <summary>
        /// On proxy entity invalidated
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EntityInvalidatedEventArgs"/> instance containing the event data.</param>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Local updates came from this presenter and are ignored entirely, including the base
            // handling.
            if (e.IsLocalUpdate)
            {
                return;
            }
            foreach (EventUpdateData update in e.Updates)
            {
                // Reloads at most once per event, when any update concerns one of the door's child
                // access points and carries the Basic flag. The base handler runs afterwards in
                // every non-local case.
                if ((m_door != null) && (m_door.Children.Contains(update.EntityGuid)) && (update.IsFlagSet(ValidFlags.Basic)))
                {
                    RefreshData();
                    break;
                }
            }

            base.OnProxyEntityInvalidated(sender, e);
        }

        /// <summary>
        /// The base reset runs first, then the door is reloaded from the proxy, and the base result
        /// is returned unchanged.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            bool result = base.ResetState(removeFromCache);
            LoadDoor();
            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the lock-device list by following each Lock access point to its device and that
        /// device's physical parent unit. Any missing link in that chain skips the access point.
        /// </summary>
        private void LinkToLockingDevices()
        {
            m_lstLockingDevices.Clear();
            var d = Door;
            if (d == null)
            {
                return;
            }

            foreach (Guid accessPointGuid in d.Children)
            {
                var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                if (accessPoint != null && accessPoint.AccessPointType == AccessPointType.Lock)
                {
                    var device = Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);
                    if (device != null)
                    {
                        var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(device.PhysicalParent);
                        if (unit != null)
                        {
                            // LinkedLockingDevice throws when the device XML does not build an
                            // IOutput; that device is left out and the rest are still linked.
                            try
                            {
                                m_lstLockingDevices.Add(new LinkedLockingDevice(unit,
                                                                                accessPoint,
                                                                                device));
                            }
                            catch (InvalidOperationException)
                            {
                                // Devices whose XML data cannot be parsed are skipped.
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the modify door privilege granted.
        /// </summary>
        private void InitializeModifyDoorPrivilegeGranted()
        {
            // With no current user the previous value is kept, which is false on a fresh
            // presenter.
            var currentUser = Proxy.EntityManager.CurrentUser;
            if (currentUser == null)
            {
                return;
            }

            IsModifyDoorPrivilegeGranted = PrivilegeHelper.IsGranted(Proxy, currentUser, Privilege.ModifyDoors);
        }

        /// <summary>
        /// Loads the door.
        /// </summary>
        private void LoadDoor()
        {
            // Set first so the maintenance coerce callback skips its prompt and the held-open
            // delay handler skips its write while values are copied in.
            State = ModelState.Loading;

            // Assigning through the Door property relinks lock devices when the door object
            // changed. A null result leaves the presenter's values as they were.
            Door = Proxy.EntityManager.GetEntity<IBODoor>(EntityGuid);
            if (m_door == null)
            {
                return;
            }

            try
            {
                // Each behavior is looked up by type and may be null; the property copies below
                // guard on that.
                m_forcedOpenBehavior = m_door.GetBehavior(BehaviorType.DoorForced);
                m_rexEnabledBehavior = m_door.GetBehavior(BehaviorType.DoorRex);
                m_openTooLongBehavior = m_door.GetBehavior(BehaviorType.DoorOpenTooLong);
                m_maintenanceModeBehavior = m_door.GetBehavior(BehaviorType.DoorMaintenance);

                // Each assignment that differs from the property's current value runs its change
                // callback, which writes the same value back to the door and raises
                // FireConfigurationChanged.
                StandardGrantTime = m_door.NormalGrantTime;
                EntrySensorStandardGrantTime = m_door.EntrySensorStandardGrantTime;
                ExtendedGrantTime = m_door.ExtendedGrantTime;
                EntrySensorExtendedGrantTime = m_door.EntrySensorExtendedGrantTime;
                MaskAccessEventsWhenDoorIsOnUnlockSchedule = m_door.MaskAccessWhenUnlockedBySchedule;
                MaskDoorOpenTooLongEventsWhenDoorIsOnUnlockSchedule = m_door.MaskDoorOpenTooLongWhenUnlockedBySchedule;
                IgnoreRexAfterDoorCloseDelay = m_door.RexHoldOffAfterClosedDelay;
                IgnoreRexEventsWhileDoorOpen = m_door.RexHoldoffWhileOpened;
                IgnoreRexAfterGrantedAccessDelay = m_door.RexHoldOffAfterGrantDelay;
                IsDoorRelockOnClose = m_door.DoorRelockOnClose;
                DoorRelockDelay = TimeSpan.FromSeconds(m_door.DoorRelockDelay);

                // The cast to TBODoor throws if the door is another implementation; the catch
                // below then sets State to Error.
                uint maxLimit = ((TBODoor)m_door).DoorHeldOpenMaxValue;
                // A limit of 600 gives a 10-minute maximum. Zero means no limit was provided and
                // the one-hour default is used.
                if (maxLimit > 0)
                {
                    MaxDoorOpenForTooLong = TimeSpan.FromSeconds(maxLimit);
                }
                else
                {
                    MaxDoorOpenForTooLong = TimeSpan.FromHours(1);
                }

                if (m_rexEnabledBehavior != null)
                {
                    IsRexEnabled = m_rexEnabledBehavior.Active;
                }

                // DoorHeldSendEvents is copied from the behavior's Active flag, then the delay is
                // read from the same behavior's XML as seconds.
                if (m_openTooLongBehavior != null)
                {
                    DoorHeldSendEvents = m_openTooLongBehavior.Active;
                    var temp = DoorOpenForTooLong.Deserialize(m_openTooLongBehavior.XmlData);
                    DoorOpenTooLongDelay = TimeSpan.FromSeconds(temp.DoorOpenedForTooLongDelay);
                }

                // Copied only when it differs, to avoid running the forced-open change handler
                // needlessly.
                if (m_forcedOpenBehavior != null && DoorForcedSendEvents != m_forcedOpenBehavior.Active)
                {
                    DoorForcedSendEvents = m_forcedOpenBehavior.Active;
                }

                // Both buzzer settings come from the door's behavior values through the extension
                // methods. The handlers' comparisons make these copies no-ops for the door.
                DoorForcedReaderBuzzerBehavior = Door.DoorForcedBehavior.GetReaderBuzzerBehavior();
                DoorHeldReaderBuzzerBehavior = Door.DoorHeldBehavior.GetReaderBuzzerBehavior();

                // Locks Unlocked for Maintenance if the Maintenance behavior is active
                // We do this after everything else in the DoorPropertyPage is initialized.
                if (m_maintenanceModeBehavior != null && IsUnlockedForMaintenance != m_maintenanceModeBehavior.Active)
                {
                    IsUnlockedForMaintenance = m_maintenanceModeBehavior.Active;
                }

                // Runs after the behavior values are set; it fills the side names, the two-man
                // rule and the swipe delay.
                LoadTwoManRuleConfiguration();

                // Must run before InitIgnoreRexAfterDelayLabels, which reads the VertX flag it
                // computes.
                CheckDoorRelockAvailability();

                // Reset DoorHasEntrySensorConfigured between two refreshes to the configuration.
                DoorHasEntrySensorConfigured = false;

                //Prefetch access points to minimize getting induvidual AP's from the DS
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, m_door.Children, EntityType.AccessPointConfiguration, (ValidFlags)1 | ValidFlags.Basic);

                // Figure if the door has at least one sensor input attached to it.
                foreach (Guid accessPointGuid in m_door.Children)
                {
                    // Stops at the first sensor access point that has a device; access points that
                    // cannot be fetched are skipped.
                    var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                    if (accessPoint != null
                        && accessPoint.AccessPointType == AccessPointType.Sensor
                        && accessPoint.Device != Guid.Empty)
                    {
                        DoorHasEntrySensorConfigured = true;
                        break;
                    }
                }

                // Loading completed
                State = ModelState.InSync;

                // Runs after State becomes InSync and picks the VertX or standard REX wording.
                InitIgnoreRexAfterDelayLabels();
            }
            catch
            {
                // Any exception while loading lands here. Properties already copied keep their
                // values, and the page reports the Error state.
                State = ModelState.Error;
            }
        }

        /// <summary>
        /// Reads the two-man rule back from the two access points and maps their flags to one
        /// switch plus a side choice.
        /// </summary>
        private void LoadTwoManRuleConfiguration()
        {
            if (m_door == null)
            {
                return;
            }

            IBOAccessPoint sideA, sideB;
            m_door.FetchDoorSides(out sideA, out sideB);

            if (sideA != null)
            {
                SideAName = sideA.Name;
            }

            if (sideB != null)
            {
                SideBName = sideB.Name;
            }


            // Both sides enabled maps to Both, only A maps to SideAOnly, and only B maps to
            // SideBOnly. A missing side counts as disabled.
            if (sideA != null && sideA.TwoManRuleEnabled && sideB != null && sideB.TwoManRuleEnabled)
            {
                // EnforceTwoManRule is set before the side. Because both share one callback, the
                // last write to the access points uses the loaded side value.
                EnforceTwoManRule = true;
                TwoManRuleDoorSide = TwoManRuleOptionAppliesTo.Both;
            }
            else if (sideA != null && sideA.TwoManRuleEnabled)
            {
                EnforceTwoManRule = true;
                TwoManRuleDoorSide = TwoManRuleOptionAppliesTo.SideAOnly;
            }
            else if (sideB != null && sideB.TwoManRuleEnabled)
            {
                EnforceTwoManRule = true;
                TwoManRuleDoorSide = TwoManRuleOptionAppliesTo.SideBOnly;
            }
            else
            {
                // With neither side enabled only the switch is cleared, and TwoManRuleDoorSide
                // keeps its previous value.
                EnforceTwoManRule = false;
            }

            // Copied last; its change callback writes the same value back to the door.
            MaximumDelayBetweenSwipes = m_door.MaximumDelayBetweenSwipes;
        }

        /// <summary>
        /// Asks for confirmation before the maintenance unlock changes. Declining returns the
        /// opposite of the requested value, which equals the current value; for example, current
        /// false, requested true and declined returns false.
        /// </summary>
        private object OnIsUnlockedForMaintenanceCoerceValue(object value)
        {
            var inputValue = (bool)value;
            var fallBackValue = !inputValue;
            var processedValue = inputValue;

            // A nested coercion while a prompt is open returns the opposite of its input, so the
            // current value is kept.
            if (m_isAskingUser)
                return fallBackValue;

            m_isAskingUser = true;
            // No prompt while loading or when the requested value equals the current one; the
            // input passes through unchanged.
            if (State != ModelState.Loading && inputValue != IsUnlockedForMaintenance)
            {
                processedValue = UnitSynchronizationHelper.AskUserConfirmation() ? inputValue : fallBackValue;
            }
            m_isAskingUser = false;

            return processedValue;
        }
        /// <summary>
        /// Sets the extended grant time on devices.
        /// </summary>
        private void SetExtendedGrantTimeOnDevices()
        {
            // The list is rebuilt on demand after a Links update cleared it. If the door still has
            // no parsable lock devices, the loop below does nothing.
            if (m_lstLockingDevices.Count == 0)
            {
                LinkToLockingDevices();
            }

            foreach (var lockingDevice in m_lstLockingDevices)
            {
                // DescLockingDevice is null when the unit's extension descriptor was not found,
                // and those devices are skipped.
                IOutput locker = lockingDevice.DescLockingDevice;
                if (locker == null)
                    continue;

                // Sets the time on the parsed output, then copies that output's XmlData onto the
                // device entity, which is what the door's configuration carries.
                lockingDevice.DescLockingDevice.ExtendedGrantTime = Door.ExtendedGrantTime;
                lockingDevice.LockingDevice.XmlData = locker.XmlData;
            }
        }

        /// <summary>
        /// Sets the normal grant time on devices.
        /// </summary>
        private void SetNormalGrantTimeOnDevices()
        {
            // Same lazy rebuild as the extended grant push.
            if (m_lstLockingDevices.Count == 0)
            {
                LinkToLockingDevices();
            }

            foreach (var lockingDevice in m_lstLockingDevices)
            {
                IOutput locker = lockingDevice.DescLockingDevice;
                if (locker == null)
                    continue;

                // Same two steps as the extended push: set the value on the parsed output, then
                // copy its XmlData to the device entity.
                lockingDevice.DescLockingDevice.NormalGrantTime = Door.NormalGrantTime;
                lockingDevice.LockingDevice.XmlData = locker.XmlData;
            }
        }
        /// <summary>
        /// Updates the membership table values.
        /// </summary>
        private void UpdateMembershipTableValues()
        {
            // Only clears the cache; relinking waits for the next grant-time edit.
            m_lstLockingDevices.Clear();
        }

        /// <summary>
        /// Checks the door relock availability.
        /// # Is a vertx as a device of the door
        /// # Is at least one lock attached to the door.
        /// </summary>
        private void CheckDoorRelockAvailability()
        {
            // Relock is offered based on two flags: whether any lock access point has a device,
            // and whether one of those devices sits on a VertX unit.
            if (Door == null)
            {
                return;
            }

            // Both flags are reset so a reload after devices were removed clears them.
            IsDoorControlledByVertXUnit = false;
            IsLockDeviceConfigured = false;
            // Fetches the child access points in bulk before the per-child lookups below.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, Door.Children, (ValidFlags)1 | ValidFlags.Basic);
            foreach (var guid in Door.Children)
            {
                if (guid == Guid.Empty)
                {
                    continue;
                }
                var ap = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guid);
                // Any lock access point with a device sets IsLockDeviceConfigured, whether or not
                // its unit can be resolved.
                if (ap != null && ap.AccessPointType == AccessPointType.Lock &&
                    ap.Device != Guid.Empty)
                {
                    IsLockDeviceConfigured = true;
                    var device = Proxy.EntityManager.GetEntity<IBODevice>(ap.Device);
                    if (device != null && device.PhysicalParent != Guid.Empty)
                    {
                        var unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(device.PhysicalParent);
                        if (unit != null)
                        {
                            if (unit.ExtensionType == DeviceExtensionType.Hid_VertX)
                            {
                                IsDoorControlledByVertXUnit = true;
                                // The loop stops at the first VertX unit; IsLockDeviceConfigured
                                // is already true at that point.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both labels switch together between the VertX and the standard wording, based on the
        /// flag CheckDoorRelockAvailability just set.
        /// </summary>
        private void InitIgnoreRexAfterDelayLabels()
        {
            if (IsDoorControlledByVertXUnit)
            {
                IgnoreRexAfterGrantedAccessDelayLabel = TLanguage.GetString(Labels.IgnoreRexOverTheGrantedAccessDelayVertx);
                IgnoreRexAfterDoorCloseDelayLabel = TLanguage.GetString(Labels.IgnoreRexAfterDoorCloseDelayVertx);
            }
            else
            {
                IgnoreRexAfterGrantedAccessDelayLabel = TLanguage.GetString(Labels.IgnoreRexOverTheGrantedAccessDelay);
                IgnoreRexAfterDoorCloseDelayLabel = TLanguage.GetString(Labels.IgnoreRexAfterDoorCloseDelay);
            }
        }

        #endregion

        #region Structures
        /// <summary>
        /// Used to tether a locking device, its extension and the access point configuration that connects it.
        /// </summary>
        private class LinkedLockingDevice
        {
            /// <summary>
            /// The parsed output built from the device XML. It stays null when the unit's extension
            /// descriptor is not found.
            /// </summary>
            public IOutput DescLockingDevice { get; private set; }
            private IBOAccessPoint LockAP { get; set; }
            public IBODevice LockingDevice { get; private set; }

            /// <summary>
            /// Builds the output from the device XML using the descriptor for the unit's extension
            /// type. A missing descriptor leaves DescLockingDevice null; XML that does not produce
            /// an IOutput throws InvalidOperationException, which LinkToLockingDevices catches.
            /// </summary>
            public LinkedLockingDevice(IBOAccessControlUnit boUnit,
                                       IBOAccessPoint boLockAP,
                                       IBODevice boDevice)
            {
                LockAP = boLockAP;
                LockingDevice = boDevice;

                var descExtension = DeviceExtensionManager.Instance.GetDescriptor(boUnit.ExtensionType, boUnit.SpecificExtensionXml);
                if (descExtension != null)
                {
                    var lockingDevice = descExtension.BuildDeviceFromXml(boDevice.XmlData, typeof(IOutput)) as IOutput;
                    if (lockingDevice != null)
                    {
                        DescLockingDevice = lockingDevice;
                    }
                    else
                    {
                        throw new InvalidOperationException("Unable parse the device's XML data");
                    }
                }
            }
        }
        #endregion
    }
}

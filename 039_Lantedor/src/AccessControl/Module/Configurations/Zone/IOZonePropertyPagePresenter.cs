using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

using Lantedor.CodeDom;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.DSProxy.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.SedUI;
using Lantedor.Sentinel.SedUI.PropertyPages;
using Lantedor.Synergis;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Config.Event;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Common.Enumerations;

using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.Search;
using Lantedor.Windows.Controls;
using Lantedor.Sentinel.Common.DataSet.DeviceComponent;

namespace Lantedor.AccessControl.Module.Configurations.Zone
{
    /// <summary>
    /// Class used to present the zone configuration.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.EntityTypeIOZone)]
    public sealed class IOZonePropertyPagePresenter : ConfigurationSubPagePresenter, IDataErrorInfo
    {
        #region Nested Classes 

        /// <summary>
        /// One entry of the three event combo boxes. It is either a built-in event type, a custom
        /// event defined in the system configuration for I/O zones, or the single "none" entry that
        /// FillEventsCombos puts first. EventId is the value written to ZoneNormalEvent,
        /// ZoneActiveEvent or ZoneTroubleEvent, and Name is the text shown in the list.
        /// </summary>
        public sealed class CustomEventComboItem : IComparable<CustomEventComboItem>
        {
            public int EventId
            {
                get { return m_eventId; }
            }

            public bool IsNone
            {
                get { return m_isNone; }
            }

            public string Name
            {
                get { return m_eventName; }
            }

            /// <summary>
            /// Built-in events take their numeric EventType value as the id and their display name
            /// from the localized event name.
            /// </summary>
            public CustomEventComboItem(EventType eEventType)
            {
                m_isNone = false;
                m_eventId = (int)eEventType;
                m_eventName = TLanguage.GetString(EventBuilder.GetName(eEventType));
            }

            /// <summary>
            /// Custom events keep their configured EventID and use FullEventName as the label,
            /// without localization.
            /// </summary>
            public CustomEventComboItem(ICustomEvent tCustomEvent)
            {
                m_isNone = false;
                m_eventId = tCustomEvent.EventID;
                m_eventName = tCustomEvent.FullEventName;
            }

            /// <summary>
            /// The none entry never assigns m_eventId, so its EventId is 0, and choosing it writes
            /// 0 into the zone's event field.
            /// </summary>
            public CustomEventComboItem()
            {
                m_isNone = true;
                m_eventName = TLanguage.GetString(570);
            }

            /// <summary>
            /// The none entry orders before anything when it is the receiver; every other pair is
            /// compared by label text. The combo boxes do not use this method, because SortEvents
            /// sorts the default collection view by the Name property instead.
            /// </summary>
            public int CompareTo(IOZonePropertyPagePresenter.CustomEventComboItem other)
            {
                if (m_isNone)
                {
                    return -1;
                }
                return ToString().CompareTo(other.ToString());
            }

            public override string ToString()
            {
                return m_eventName;
            }

            private readonly int m_eventId;
            private readonly bool m_isNone;
            private readonly string m_eventName = string.Empty;
        }

        /// <summary>
        /// A bindable row describing one device and the unit that physically contains it. It
        /// derives from DependencyObject so that Update can change the shown name, icons and online
        /// flag in place while the list keeps the same object. Device stays null when the device
        /// cannot be resolved, and callers drop such items.
        /// </summary>
        public sealed class DeviceItem : DependencyObject
        {
            public IBODevice Device
            {
                get;
                private set;
            }

            public Guid DeviceGuid
            {
                get;
                private set;
            }

            public ImageSource DeviceIcon
            {
                get { return (ImageSource)GetValue(DeviceIconProperty); }
                set { SetValue(DeviceIconProperty, value); }
            }

            public string DeviceName
            {
                get { return (string)GetValue(DeviceNameProperty); }
                set { SetValue(DeviceNameProperty, value); }
            }

            public bool IsOnline
            {
                get { return (bool)GetValue(IsOnlineProperty); }
                set { SetValue(IsOnlineProperty, value); }
            }

            public Guid Parent
            {
                get;
                private set;
            }

            public string SortingName
            {
                get { return (string)GetValue(SortingNameProperty); }
                set { SetValue(SortingNameProperty, value); }
            }

            public ImageSource UnitIcon
            {
                get { return (ImageSource)GetValue(UnitIconProperty); }
                set { SetValue(UnitIconProperty, value); }
            }

            public string UnitName
            {
                get { return (string)GetValue(UnitNameProperty); }
                set { SetValue(UnitNameProperty, value); }
            }

            private DeviceItem(Guid device)
            {
                DeviceGuid = device;
            }

            /// <summary>
            /// Creating the item and filling it are split so that the same Update code also serves
            /// later refreshes of existing rows.
            /// </summary>
            public static DeviceItem Build(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, Guid device)
            {
                var item = new DeviceItem(device);
                Update(proxy, item);
                return item;
            }

            /// <summary>
            /// Every field is recomputed from the proxy and assigned in one block at the end. If
            /// the device is not found, the row is reset to empty values (null Device, Guid.Empty
            /// parent, offline). If the device is found but its parent unit is not, only the unit
            /// fields stay empty. A null proxy or item leaves the row untouched, which also covers
            /// rows built without an access point.
            /// </summary>
            public static void Update(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, DeviceItem item)
            {
                if (proxy != null && item != null)
                {
                    IBODevice device = null;
                    Guid unit = Guid.Empty;
                    bool isUnitOnline = false;
                    ImageSource deviceIcon = null;
                    string deviceName = string.Empty;
                    ImageSource unitIcon = null;
                    string unitName = string.Empty;

                    IBODevice iboDevice = proxy.EntityManager.GetEntity<IBODevice>(item.DeviceGuid);
                    if (iboDevice != null)
                    {
                        device = iboDevice;
                        deviceIcon = EntityImage.GetSmallImage(proxy, item.DeviceGuid);
                        deviceName = iboDevice.Name;
                        // PhysicalParent is kept as Parent so that OnOtherEntityInvalidated can
                        // find the rows affected by a change to an access control unit.
                        unit = iboDevice.PhysicalParent;
                        IBOEntity iboUnit = proxy.EntityManager.GetEntity<IBOEntity>(unit);
                        if (iboUnit != null)
                        {
                            unitName = iboUnit.Name;
                            // The online flag shows the parent unit's Running state, not the
                            // device's own state.
                            isUnitOnline = iboUnit.Running;
                            unitIcon = EntityImage.GetSmallImage(proxy, iboUnit.EntityGuid);
                        }
                    }

                    item.Device = device;
                    item.Parent = unit;
                    item.IsOnline = isUnitOnline;
                    item.DeviceIcon = deviceIcon;
                    item.DeviceName = deviceName;
                    // SortingName is derived from the name on every update so that a renamed
                    // device sorts correctly again.
                    item.SortingName = ReplaceNumberDigitsWithSortableString(deviceName);
                    item.UnitIcon = unitIcon;
                    item.UnitName = unitName;
                }
            }

            /// <summary>
            /// "abc123def" -> "abc13123def"
            /// "abc123def456ghi" -> "abc13123def13456ghi"
            /// </summary>
            private static string ReplaceNumberDigitsWithSortableString(string s)
            {
                // Each run of digits is replaced by three parts: how many characters the digit
                // count has, the digit count itself, then the digits. A longer number therefore
                // sorts after a shorter one in plain text order. For example "door9" becomes
                // "door119" and "door10" becomes "door1210"; comparing "119" with "1210" puts
                // door9 first. A null name would throw here.
                var builder = new StringBuilder(s.Length);
                int i = 0;
                while (i < s.Length)
                {
                    char c = s[i];
                    if (char.IsDigit(c))
                    {
                        // Leading zeros are dropped before counting, so "a007" and "a7" both
                        // become "a117". A run made only of zeros, such as "a0", has a count of 0
                        // and becomes "a10".
                        while (i < s.Length && s[i] == '0')
                        {
                            i += 1;  // Skip leading zeros
                        }

                        int start = i;
                        while (i < s.Length && char.IsDigit(s, i))
                        {
                            i += 1;
                        }

                        // The count of a run of more than nine digits has two characters, so that
                        // prefix becomes 2. For example twelve digits give "212" followed by the
                        // digits, which sorts after any run of nine digits or fewer.
                        int count = i - start;
                        var counstAsString = count.ToString();
                        builder.Append(counstAsString.Length);
                        builder.Append(counstAsString);
                        builder.Append(s, start, count);
                    }
                    else
                    {
                        builder.Append(c);
                        i += 1;
                    }
                }

                return builder.ToString();
            }

            /// <summary>
            /// Only the properties that change after construction are dependency properties.
            /// Device, DeviceGuid and Parent are plain properties, so bindings are not notified
            /// when they change.
            /// </summary>
            public static readonly DependencyProperty DeviceIconProperty = DependencyProperty.Register("DeviceIcon", typeof(ImageSource), typeof(IOZonePropertyPagePresenter.DeviceItem), new System.Windows.PropertyMetadata(null));

            public static readonly DependencyProperty DeviceNameProperty = DependencyProperty.Register("DeviceName", typeof(string), typeof(IOZonePropertyPagePresenter.DeviceItem), new System.Windows.PropertyMetadata(string.Empty));

            public static readonly DependencyProperty IsOnlineProperty = DependencyProperty.Register("IsOnline", typeof(bool), typeof(IOZonePropertyPagePresenter.DeviceItem), new System.Windows.PropertyMetadata(false));

            public static readonly DependencyProperty SortingNameProperty = DependencyProperty.Register("SortingName", typeof(string), typeof(IOZonePropertyPagePresenter.DeviceItem));

            public static readonly DependencyProperty UnitIconProperty = DependencyProperty.Register("UnitIcon", typeof(ImageSource), typeof(IOZonePropertyPagePresenter.DeviceItem), new System.Windows.PropertyMetadata(null));

            public static readonly DependencyProperty UnitNameProperty = DependencyProperty.Register("UnitName", typeof(string), typeof(IOZonePropertyPagePresenter.DeviceItem), new System.Windows.PropertyMetadata(string.Empty));
        }

        /// <summary>
        /// A zone input row. It pairs the access point child of the zone with the device row shown
        /// for it, and a formula variable named from its 1-based slot number.
        /// </summary>
        public sealed class InputItem : DependencyObject
        {
            public DeviceItem DeviceItem
            {
                get { return (DeviceItem)GetValue(DeviceItemPropertyKey.DependencyProperty); }
                private set { SetValue(DeviceItemPropertyKey, value); }
            }

            public IBOAccessPoint AccessPoint
            {
                get { return m_boAccessPoint; }
            }

            /// <summary>
            /// This is the name used in FormulaValue. For example, VariableId 3 gives "i3".
            /// BuildFormula, CompileFormula and UpdateFormula all rely on this form.
            /// </summary>
            public string Variable
            {
                get { return string.Format("i{0}", m_variableId); }
            }

            public int VariableId
            {
                get { return m_variableId; }
            }

            private Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
            {
                get;
                set;
            }

            /// <summary>
            /// The key is registered read-only, so only this class can replace DeviceItem. Code
            /// outside the class changes the row through Update instead.
            /// </summary>
            public static readonly DependencyPropertyKey DeviceItemPropertyKey = DependencyProperty.RegisterReadOnly("DeviceItem", typeof(DeviceItem), typeof(InputItem), new System.Windows.PropertyMetadata(null));

            /// <summary>
            /// When the access point is null, the item keeps VariableId -1 and a null DeviceItem.
            /// The proxy is stored in both cases so that Update can query it later.
            /// </summary>
            public InputItem(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, int variableId, IBOAccessPoint boAccessPoint)
            {
                Proxy = proxy;
                if (boAccessPoint != null)
                {
                    m_variableId = variableId;
                    m_boAccessPoint = boAccessPoint;
                    DeviceItem = DeviceItem.Build(proxy, boAccessPoint.Device);
                }
            }

            /// <summary>
            /// Refreshes the existing DeviceItem in place and does not rebuild it. When DeviceItem
            /// is null, the called Update does nothing.
            /// </summary>
            public void Update()
            {
                DeviceItem.Update(Proxy, DeviceItem);
            }

            private readonly IBOAccessPoint m_boAccessPoint;
            private readonly int m_variableId = -1;
        }

        /// <summary>
        /// The output counterpart of InputItem, with the same fields, slot numbering and in-place
        /// refresh. Output slot numbers are counted separately from input slot numbers.
        /// </summary>
        public sealed class OutputItem : DependencyObject
        {
            public DeviceItem DeviceItem
            {
                get { return (DeviceItem)GetValue(DeviceItemPropertyKey.DependencyProperty); }
                private set { SetValue(DeviceItemPropertyKey, value); }
            }

            public IBOAccessPoint AccessPoint
            {
                get { return m_boAccessPoint; }
            }

            public string Variable
            {
                get { return string.Format("i{0}", m_variableId); }
            }

            public int VariableId
            {
                get { return m_variableId; }
            }

            private Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
            {
                get;
                set;
            }

            public static readonly DependencyPropertyKey DeviceItemPropertyKey = DependencyProperty.RegisterReadOnly("DeviceItem", typeof(DeviceItem), typeof(OutputItem), new System.Windows.PropertyMetadata(null));

            public OutputItem(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, int variableId, IBOAccessPoint boAccessPoint)
            {
                Proxy = proxy;
                if (boAccessPoint != null)
                {
                    m_variableId = variableId;
                    m_boAccessPoint = boAccessPoint;
                    DeviceItem = DeviceItem.Build(proxy, boAccessPoint.Device);
                }
            }

            public void Update()
            {
                DeviceItem.Update(Proxy, DeviceItem);
            }

            private readonly IBOAccessPoint m_boAccessPoint;
            private readonly int m_variableId = -1;
        }

        #endregion

        /// <summary>
        /// Sets the tab caption from a localized string and the tab icon to the I/O zone image.
        /// </summary>
        public IOZonePropertyPagePresenter()
        {
            Name = TLanguage.GetString(216);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.IOZone);
        }

        /// <summary>
        /// Property changed event when the formula value changed.
        /// </summary>
        private static void OnPropertyFormulaValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IOZonePropertyPagePresenter presenter = d as IOZonePropertyPagePresenter;
            // RefreshData keeps State at Invalid while it loads the zone. This check stops loading
            // from running OnFormulaChanged, which would write the zone formula back and raise a
            // configuration change.
            if (presenter != null && presenter.State == ModelState.IsRefreshed)
            {
                // Compile formula on the fly
                presenter.OnFormulaChanged();
            }
        }

        /// <summary>
        /// Property changed event when the maintenance state has changed
        /// </summary>
        private static void OnIsInMaintenancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unlike the formula, threshold, unit and event callbacks, this callback and the ones
            // for the two output behaviors and ActiveActionOnDisarmedTrouble do not check State.
            // Setting a different value during RefreshData therefore runs their handlers as well.
            IOZonePropertyPagePresenter presenter = d as IOZonePropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnIsInMaintenanceChanged();
            }
        }

        /// <summary>
        /// Property changed event for the output behavior. 
        /// </summary>
        private static void OnOutputBehaviorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IOZonePropertyPagePresenter presenter = d as IOZonePropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnOutputBehaviorChanged();
            }
        }

        /// <summary>
        /// Property changed event for the active action on disarmed trouble.
        /// </summary>
        private static void OnActiveActionOnDisarmedTroublePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IOZonePropertyPagePresenter presenter = d as IOZonePropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnActiveActionOnDisarmedTroubleChanged();
            }
        }

        /// <summary>
        /// Property changed event for the inactive output behavior. 
        /// </summary>
        private static void OnOutputBehaviorInactivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IOZonePropertyPagePresenter presenter = d as IOZonePropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnOutputBehaviorInactiveChanged();
            }
        }

        /// <summary>
        /// Property changed event for the reactivation threshold.
        /// </summary>
        private static void OnPropertyReactivationThresholdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IOZonePropertyPagePresenter presenter = d as IOZonePropertyPagePresenter;
            if (presenter != null && presenter.State == ModelState.IsRefreshed)
            {
                presenter.OnReactivationThresholdChanged();
            }
        }

        /// <summary>
        /// Property changed event.
        /// </summary>
        private static void OnPropertySelectedAccessControlUnitChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IOZonePropertyPagePresenter presenter = sender as IOZonePropertyPagePresenter;
            if (presenter != null && presenter.State == ModelState.IsRefreshed)
            {
                presenter.OnSelectedAccessControlUnitChanged();
            }
        }

        /// <summary>
        /// Property changed event.
        /// </summary>
        private static void OnPropertySelectedActiveEventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IOZonePropertyPagePresenter presenter = d as IOZonePropertyPagePresenter;
            if (presenter != null && presenter.State == ModelState.IsRefreshed)
            {
                presenter.OnActiveEventSelectionChanged();
            }
        }

        /// <summary>
        /// Property changed event.
        /// </summary>
        private static void OnPropertySelectedNormalEventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IOZonePropertyPagePresenter presenter = d as IOZonePropertyPagePresenter;
            if (presenter != null && presenter.State == ModelState.IsRefreshed)
            {
                presenter.OnNormalEventSelectionChanged();
            }
        }

        /// <summary>
        /// Property changed event.
        /// </summary>
        private static void OnPropertySelectedTroubleEventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IOZonePropertyPagePresenter presenter = d as IOZonePropertyPagePresenter;
            if (presenter != null && presenter.State == ModelState.IsRefreshed)
            {
                presenter.OnTroubleEventSelectionChanged();
            }
        }

        /// <summary>
        /// Route the event to the appropriate method.
        /// </summary>
        /// <param name="update">event</param>
        /// <param name="isLocalUpdate">Local Modification</param>
        protected override void OnCurrentEntityInvalidated(EventUpdateData update, bool isLocalUpdate)
        {
            // MonitoredValidFlags is FlagChildren, so only a change to the zone's children made by
            // another client resets the page state. Changes made by this client are skipped
            // because the page already holds them.
            if (update.ValidFlag.HasAtLeastOneFlag(MonitoredValidFlags) && !isLocalUpdate)
            {
                // Handle events.  Only interested in external client modifications.
                SetState(update.ValidFlag, isLocalUpdate);
            }

            // Allow Local modifications to the runningstate with a valid master role 
            if ((update.ValidFlag & ValidFlags.FlagRunningState) == ValidFlags.FlagRunningState && isLocalUpdate && m_zone != null)
            {
                // The zone can only stay running while its master role exists and is not stopped.
                // Otherwise a local running-state update is replaced with Stopped, stamped with
                // the current UTC time.
                IBORole masterRole = Proxy.EntityManager.GetEntity<IBORole>(m_zone.Owners.MasterRole);
                if (masterRole == null || masterRole.RunningState == RunningState.Stopped)
                {
                    m_zone.SetRunningState(DateTime.UtcNow, RunningState.Stopped);
                }
            }
        }

        /// <summary>
        /// Handles state changes of the selected access control unit itself.
        /// </summary>
        protected override void OnProxyEntityInvalidated(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            base.OnProxyEntityInvalidated(sender, e);

            foreach (EventUpdateData update in e.Updates)
            {
                if (update.EntityGuid == SelectedAccessControlUnit && update.IsFlagSet(ValidFlags.FlagState))
                {
                    // The value is cleared and set back so that bindings receive change
                    // notifications and read the unit again. State is set to Invalid for the
                    // duration so that OnPropertySelectedAccessControlUnitChanged does not write
                    // to the zone or raise a configuration change. The previous state is then
                    // restored, and only the first matching update is handled.
                    ModelState oldState = State;
                    State = ModelState.Invalid;
                    var value = SelectedAccessControlUnit;
                    SelectedAccessControlUnit = Guid.Empty;
                    SelectedAccessControlUnit = value;
                    State = oldState;
                    break;
                }
            }
        }

        protected override void OnEntityGuidChanged()
        {
            // The tab is shown only for entities of the IOZone subtype that are either not
            // synchronised from an external system or whose master role type is Softwire.
            IsTabVisible = Entity != null
                        && (!Entity.Synchronised || Entity.Owners.MasterRoleType == ExternalSystemType.Softwire)
                        && Entity.SubType == (int)EntitySubType.IOZone;

            var currPage = SpecificPage as IOZonePropertyPage;
            if (currPage != null)
            {
                // The view sets up its preferred unit before the base class processes the new
                // entity.
                currPage.InitializePreferredUnit();
            }
            base.OnEntityGuidChanged();
        }

        protected override void OnOtherEntityInvalidated(EventUpdateData update, bool isLocalUpdate, bool isLast)
        {
            base.OnOtherEntityInvalidated(update, isLocalUpdate, isLast);

            // Change notifications for related entities are routed to the rows they affect. An
            // access point matches by its own guid, a device matches by the access point's Device,
            // and an access control unit matches by the parent unit recorded in DeviceItem.Parent.
            if (update.EntityType == EntityType.EntityTypeAccessPoint)
            {
                foreach (InputItem item in m_inputItems)
                {
                    if (item.AccessPoint != null && item.AccessPoint.EntityGuid == update.EntityGuid)
                        item.Update();
                }
                foreach (OutputItem item in m_outputItems)
                {
                    if (item.AccessPoint != null && item.AccessPoint.EntityGuid == update.EntityGuid)
                        item.Update();
                }
            }
            else if (update.EntityType == EntityType.EntityTypeDevice)
            {
                foreach (InputItem item in m_inputItems)
                {
                    if (item.AccessPoint != null && item.AccessPoint.Device == update.EntityGuid)
                        item.Update();
                }
                foreach (OutputItem item in m_outputItems)
                {
                    if (item.AccessPoint != null && item.AccessPoint.Device == update.EntityGuid)
                        item.Update();
                }
            }
            else if (update.EntityType == EntityType.EntityTypeAccessControlUnit)
            {
                foreach (InputItem item in m_inputItems)
                {
                    // This branch depends on DeviceItem.Parent, which is only set after a
                    // successful Update; rows whose device was not resolved have Guid.Empty there
                    // and never match.
                    if (item.AccessPoint != null && item.DeviceItem.Parent == update.EntityGuid)
                        item.Update();
                }
                foreach (OutputItem item in m_outputItems)
                {
                    if (item.AccessPoint != null && item.DeviceItem.Parent == update.EntityGuid)
                        item.Update();
                }
            }
            else if (update.EntityType == EntityType.EntityTypeIORole && (update.ValidFlag & ValidFlags.FlagState) != 0 && m_zone != null && m_zone.Owners.MasterRole == update.EntityGuid)
            {
                UpdateController();
            }
        }

        protected override void OnSystemConfigurationInvalidated(EventUpdateData update, bool isLocalUpdate)
        {
            base.OnSystemConfigurationInvalidated(update, isLocalUpdate);

            // Another client may have added or changed custom events, so the combo lists are
            // rebuilt and the zone's stored event ids are selected again. A local update skips
            // this because the lists already match.
            if (!isLocalUpdate && m_zone != null)
            {
                FillEventsCombos();
                SelectNormalEvent(m_zone.ZoneNormalEvent);
                SelectActiveEvent(m_zone.ZoneActiveEvent);
                SelectTroubleEvent(m_zone.ZoneTroubleEvent);
            }
        }

        /// <summary>
        /// Runs only after the State check in the static callback. UpdateWarnings runs before the
        /// id is written; choosing the none entry writes 0.
        /// </summary>
        private void OnActiveEventSelectionChanged()
        {
            UpdateWarnings();
            m_zone.ZoneActiveEvent = SelectedActiveEvent.EventId;
            FireConfigurationChanged();
        }

        /// <summary>
        /// Runs each time the search dialog opened by AddInput launches a query. It limits the
        /// results to Synergis devices that have no other owner and removes devices already used by
        /// this zone's inputs.
        /// </summary>
        private void OnBeforeQueryInputLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            DevicePageQuery query = e.Query as DevicePageQuery;
            if (query != null)
            {
                query.Assignment = DevicePageQuery.AssignmentStatus.NoMemberOwnerOnly;
                query.EntityExternalSystemTypes.Add(ExternalSystemType.Synergis);
                // The excluded list is cleared and rebuilt from the current inputs on every
                // launch, so repeated searches in the same dialog do not keep stale entries.
                query.ExcludedGuids.Clear();

                // Excludes all inputs already assign.
                foreach (InputItem item in InputItems)
                {
                    IBOAccessPoint accessPoint = item.AccessPoint;
                    if (accessPoint != null)
                    {
                        query.ExcludedGuids.Add(accessPoint.Device);
                    }
                }

                // Filters units according to the selected access control unit
                FilterUnitsFromQuery(query);
            }
        }

        /// <summary>
        /// Same as OnBeforeQueryInputLaunched, but excludes the devices of the zone's current
        /// outputs.
        /// </summary>
        private void OnBeforeQueryOutputLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            DevicePageQuery query = e.Query as DevicePageQuery;
            if (query != null)
            {
                query.Assignment = DevicePageQuery.AssignmentStatus.NoMemberOwnerOnly;
                query.EntityExternalSystemTypes.Add(ExternalSystemType.Synergis);
                query.ExcludedGuids.Clear();

                // Excludes all outputs already assign.
                foreach (OutputItem item in OutputItems)
                {
                    IBOAccessPoint accessPoint = item.AccessPoint;
                    if (accessPoint != null)
                    {
                        query.ExcludedGuids.Add(accessPoint.Device);
                    }
                }

                // Filters units according to the selected access control unit
                FilterUnitsFromQuery(query);
            }
        }

        /// <summary>
        /// Limits the query to the units in m_units, which RefreshUnitsFromSameAccessManager fills
        /// with units of the selected unit's access manager. While m_units is null the query is
        /// left as it is. A query whose only unit is Guid.Empty is also left as it is.
        /// </summary>
        private void FilterUnitsFromQuery(DevicePageQuery devicePageQuery)
        {
            if (m_units != null)
            {
                // An empty unit list on the query means no unit restriction yet, so every allowed
                // unit is added.
                if (devicePageQuery.Units.Count == 0)
                {
                    // Input/output are not linked to a specific access control unit.
                    // Then, we consider all units.
                    devicePageQuery.Units.AddRange(m_units);
                }
                else if (devicePageQuery.Units.Count == 1 && devicePageQuery.Units[0] == Guid.Empty)
                {
                    // All units are already available.
                    return; 
                }
                else
                {
                    // Remove units that are no belong to this access manager 
                    foreach (Guid unit in (from unit in devicePageQuery.Units where !m_units.Contains(unit) select unit).ToList())
                    {
                        // The matches are copied with ToList first because the query's unit list
                        // is changed inside the loop.
                        devicePageQuery.Units.Remove(unit);
                    }

                    // We need at least an valid guid on the query otherwise
                    // all units will be available because of what we consider in
                    // server side (if the list is empty, we consider to list all
                    // compatible device).
                    if (!devicePageQuery.Units.Any())
                    {
                        devicePageQuery.Units.Add(Guid.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as OnActiveEventSelectionChanged: UpdateWarnings runs, then the chosen id
        /// is written (0 for none) and a configuration change is raised.
        /// </summary>
        private void OnNormalEventSelectionChanged()
        {
            UpdateWarnings();
            m_zone.ZoneNormalEvent = SelectedNormalEvent.EventId;
            FireConfigurationChanged();
        }

        /// <summary>
        /// The value written is whatever the binding provides. The 0 to 360000 clamp only applies
        /// when RefreshData loads the value, and UpdateWarnings shows a warning below 1000.
        /// </summary>
        private void OnReactivationThresholdChanged()
        {
            UpdateWarnings();
            m_zone.ZoneThreshold = ReactivationThreshold;
            FireConfigurationChanged();
        }

        /// <summary>
        /// The order matters. GetUnitVersion must cache the new unit's firmware version before
        /// RefreshUnitsFromSameAccessManager and UpdateWarnings use it to decide whether the unit
        /// supports I/O zones.
        /// </summary>
        private void OnSelectedAccessControlUnitChanged()
        {
            if (m_zone == null)
            {
                return;
            }
            m_zone.AccessControlUnit = SelectedAccessControlUnit;
            GetUnitVersion();
            RefreshUnitsFromSameAccessManager();
            UpdateWarnings();
            FireConfigurationChanged();
        }

        private void RefreshView()
        {
            if (!IsActive)
            {
                return;
            }

            // Does nothing while the page is inactive. With a resolved unit and zone, it preloads
            // the unit's devices and stores the unit in the zone; otherwise it only shows the
            // threshold field again.
            IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(SelectedAccessControlUnit);

            if (unit != null && m_zone != null)
            {
                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, unit.Devices, ValidFlags.AppearanceAndIcon | ValidFlags.FlagState | ValidFlags.PopulateMode | ValidFlags.SynchronizationStatus | ValidFlags.FlagRunningState | ValidFlags.FlagChildren);

                m_zone.AccessControlUnit = unit.EntityGuid;
                FireConfigurationChanged();
            }
            else
            {
                IsReactivationThresholdVisible = true;
            }
        }

        /// <summary>
        /// Unlike the active and normal handlers, this one checks for a missing zone before
        /// writing, though UpdateWarnings still runs first.
        /// </summary>
        private void OnTroubleEventSelectionChanged()
        {
            UpdateWarnings();

            if (m_zone == null)
            {
                return;
            }

            m_zone.ZoneTroubleEvent = SelectedTroubleEvent.EventId;
            FireConfigurationChanged();
        }

        /// <summary>
        /// Replaces the local schedule list with the view's selection. The zone itself is only
        /// changed in SaveState.
        /// </summary>
        public void SetSchedules(IEnumerable<Guid> schedules)
        {
            UpdateWarnings();
            m_schedules.Clear();
            foreach (Guid g in schedules)
            {
                m_schedules.Add(g);
            }

            FireConfigurationChanged();
        }

        /// <summary>
        /// Works the same way as SetSchedules, for the arming schedule exceptions; SaveState writes
        /// them to ArmingSchedulesExceptions.
        /// </summary>
        public void SetScheduleExceptions(IEnumerable<Guid> schedules)
        {
            UpdateWarnings();
            m_scheduleExceptions.Clear();
            foreach (Guid g in schedules)
            {
                m_scheduleExceptions.Add(g);
            }

            FireConfigurationChanged();
        }

        /// <summary>
        /// Opens a device search limited to input device types, with the zone's current input
        /// devices excluded both in the dialog and by OnBeforeQueryInputLaunched. Devices picked
        /// when the dialog is accepted go through AddNewInputs. A cancelled or closed dialog
        /// changes nothing.
        /// </summary>
        public void AddInput()
        {
            using (SearchDlg searchDlg = new SearchDlg(Workspace))
            {
                searchDlg.BeforeQueryLaunched += OnBeforeQueryInputLaunched;

                var excludelist = new List<Guid>();
                foreach (var item in m_inputItems)
                {
                    if (item != null)
                    {
                        excludelist.Add(item.AccessPoint.Device);
                    }
                }

                EntityTypeCollection entityTypeCollection = new EntityTypeCollection();
                // The search covers three device kinds: plain, interface and virtual inputs.
                entityTypeCollection.Add(EntityType.EntityTypeDevice, (byte)DeviceType.Input, (byte)DeviceType.InterfaceInput, (byte)DeviceType.VirtualInput);
                searchDlg.AddEntityTypeToFilters(entityTypeCollection, true);

                searchDlg.SetExcludedItems(excludelist);
                bool? result = searchDlg.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    AddNewInputs(searchDlg.SelectedGuidItems);
                }

                // The handler is detached before the dialog is disposed, so the dialog no longer
                // refers to this presenter.
                searchDlg.BeforeQueryLaunched -= OnBeforeQueryInputLaunched;
            }
        }

        /// <summary>
        /// Mirror of AddInput for output, interface output and virtual output devices, with the
        /// chosen devices passed to AddNewOutputs.
        /// </summary>
        public void AddOutput()
        {
            using (SearchDlg searchDlg = new SearchDlg(Workspace))
            {
                searchDlg.BeforeQueryLaunched += OnBeforeQueryOutputLaunched;

                var excludelist = new List<Guid>();
                foreach (var item in m_outputItems)
                {
                    if (item != null)
                    {
                        excludelist.Add(item.AccessPoint.Device);
                    }
                }

                EntityTypeCollection entityTypeCollection = new EntityTypeCollection();
                entityTypeCollection.Add(EntityType.EntityTypeDevice, (byte)DeviceType.Output, (byte)DeviceType.InterfaceOutput, (byte)DeviceType.VirtualOutput);
                searchDlg.AddEntityTypeToFilters(entityTypeCollection, true);

                searchDlg.SetExcludedItems(excludelist);
                bool? result = searchDlg.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    AddNewOutputs(searchDlg.SelectedGuidItems);
                }

                searchDlg.BeforeQueryLaunched -= OnBeforeQueryOutputLaunched;
            }
        }

        public override IConfigurationSubPageView CreateView()
        {
            return new IOZonePropertyPage();
        }

        /// <summary>
        /// Returns early without a zone. An empty list is a no-op and raises no configuration
        /// change.
        /// </summary>
        public void DeleteInputs(List<InputItem> inputs)
        {
            if (m_zone == null)
            {
                return;
            }

            if (inputs.Count > 0)
            {
                foreach (InputItem item in inputs)
                {
                    IBOAccessPoint accessPoint = item.AccessPoint;
                    if (accessPoint != null)
                    {
                        // The access point is removed both as a child of the zone and as an
                        // entity. The device itself is left untouched.
                        m_zone.RemoveChild(accessPoint.EntityGuid);
                        Proxy.EntityManager.RemoveEntity(accessPoint.EntityGuid);
                    }
                    m_inputItems.Remove(item);
                }

                // After a deletion the formula is rebuilt as the default OR of the remaining
                // inputs, replacing any formula the user typed. Remaining inputs keep their
                // numbers: deleting i2 from i1, i2, i3 gives "i1 | i3". AddNewInput later reuses
                // the free number 2.
                BuildFormula();
                CompileFormula();
                UpdateWarnings();
                // The threshold field is disabled while the zone works on schedules only, and the
                // zone's inputs can change which case applies, so the flag is recomputed after
                // each change.
                IsReactivationThresholdEnabled = TBOZone.GetZoneWorkingBehavior(m_zone.EntityGuid, Proxy) != ZoneWorkingBehavior.ScheduleOnly;

                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Same as DeleteInputs but for outputs. Outputs are not part of the formula, so the
        /// formula is left alone.
        /// </summary>
        public void DeleteOutputs(List<OutputItem> outputs)
        {
            if (m_zone == null)
            {
                return;
            }

            if (outputs.Count > 0)
            {
                foreach (OutputItem item in outputs)
                {
                    IBOAccessPoint accessPoint = item.AccessPoint;
                    if (accessPoint != null)
                    {
                        m_zone.RemoveChild(accessPoint.EntityGuid);
                        Proxy.EntityManager.RemoveEntity(accessPoint.EntityGuid);
                    }
                    m_outputItems.Remove(item);
                }

                UpdateWarnings();
                IsReactivationThresholdEnabled = TBOZone.GetZoneWorkingBehavior(m_zone.EntityGuid, Proxy) != ZoneWorkingBehavior.ScheduleOnly;

                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Reloads every displayed value from the current entity. If the entity is not a zone,
        /// nothing is loaded, but State still ends as IsRefreshed.
        /// </summary>
        public override void RefreshData()
        {
            m_zone = Entity as IBOZone;
            if (m_zone != null)
            {
                InitializeModifyIOZonePrivilegeGranted();
                // State is set to Invalid before any bound property is set, so the State-checked
                // callbacks do not treat the loaded values as user edits.
                State = ModelState.Invalid;

                // The combo lists must be filled before the stored event ids are selected in them.
                FillEventsCombos();
                SelectNormalEvent(m_zone.ZoneNormalEvent);
                SelectActiveEvent(m_zone.ZoneActiveEvent);
                SelectTroubleEvent(m_zone.ZoneTroubleEvent);

                UpdateInputsAndOutputs();
                UpdateFormula();

                // The unit's devices and interface modules are preloaded here so that later
                // lookups of the unit's devices are already filled.
                SelectedAccessControlUnit = m_zone.AccessControlUnit;
                if (SelectedAccessControlUnit != Guid.Empty)
                {
                    IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(SelectedAccessControlUnit);
                    if (unit != null)
                    {
                        RefreshUnitsFromSameAccessManager();

                        var devices = unit.Devices;
                        if (unit.InterfaceModules != null && unit.InterfaceModules.Count > 0)
                        {
                            devices.AddRange(unit.InterfaceModules);
                        }

                        PrefetchHelper.PrefetchEntitiesStandard(
                            Workspace.Proxy,
                            devices, 
                            ValidFlags.PopulateMode | ValidFlags.FlagState | ValidFlags.StandardProperties | ValidFlags.FlagIsEnabled | ValidFlags.FlagRunningState | ValidFlags.FlagName);
                    }
                }

                // Fetch the unit's version number and cache it
                GetUnitVersion();

                // Stored values outside 0 to 360000 are clamped. For example 400000 becomes 360000
                // and -5 becomes 0.
                int thres = m_zone.ZoneThreshold;
                if (thres < ReactivationThresholdMinimum)
                {
                    ReactivationThreshold = ReactivationThresholdMinimum;
                }
                else if (thres > ReactivationThresholdMaximum)
                {
                    ReactivationThreshold = ReactivationThresholdMaximum;
                }
                else
                {
                    ReactivationThreshold = thres;
                }

                OutputBehavior = m_zone.OutputBehavior;
                OutputBehaviorInactive = m_zone.OutputBehaviorInactive;

                ActiveActionOnDisarmedTrouble = m_zone.ActiveActionOnDisarmedTrouble;

                IsInMaintenance = m_zone.IsInMaintenance;

                // RefreshSchedules replaces the local schedule lists, which drops unsaved
                // SetSchedules edits.
                RefreshSchedules();

                UpdateWarnings();

                IsReactivationThresholdEnabled = TBOZone.GetZoneWorkingBehavior(m_zone.EntityGuid, Proxy) != ZoneWorkingBehavior.ScheduleOnly;

                UpdateWarningMessageAboutParent();
            }

            // Set last so that later edits from the view reach the State-checked callbacks.
            State = ModelState.IsRefreshed;
        }

        /// <summary>
        /// Rebuilds both item lists from the zone's children. Each child is an access point whose
        /// device decides whether it becomes an input or an output. Devices that are neither are
        /// skipped, as are access points or devices that cannot be resolved.
        /// </summary>
        public void UpdateInputsAndOutputs()
        {
            if (m_zone == null)
            {
                return;
            }

            // Inputs and outputs are numbered separately from 1 in the order of the zone's
            // children. The formula's i-names depend on this order.
            int inCnt = 1;
            int outCnt = 1;
            m_inputItems.Clear();
            m_outputItems.Clear();
            var children = m_zone.Children;
            if (children != null)
            {
                // Preloading all access points, devices and units first lets the per-child lookups
                // below and in DeviceItem.Update use data that is already loaded.
                PrefetchDevicesAndUnits(children);
                foreach (var accessPointGuid in children)
                {
                    IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                    if (accessPoint != null)
                    {
                        IBODevice device = Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);
                        if (device != null)
                        {
                            if (device.IsInput)
                            {
                                InputItem inputItem = new InputItem(Proxy, inCnt++, accessPoint);
                                if (inputItem.DeviceItem.Device != null)
                                {
                                    m_inputItems.Add(inputItem);
                                }
                            }
                            else if (device.IsOutput)
                            {
                                OutputItem outputItem = new OutputItem(Proxy, outCnt++, accessPoint);
                                if (outputItem.DeviceItem.Device != null)
                                {
                                    m_outputItems.Add(outputItem);
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override bool ResetState(bool removeFromCache)
        {
            // The local schedule lists are reloaded from the zone before the base reset, which
            // discards schedule edits made since the last save.
            RefreshSchedules();
            return base.ResetState(removeFromCache);
        }
        protected override bool SaveState(bool beforeUnloading)
        {
            // Error is set by the indexer when two event selections conflict. In that case the
            // error is shown and false is returned, so nothing is saved.
            if (!string.IsNullOrEmpty(Error))
            {
                EmoMessageBox.Show(Error, string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error);
                return false;
            }

            if (m_zone != null)
            {
                // Each save clears the on-input flag and the arming input of the zone.
                m_zone.OnInput = false;
                m_zone.ArmingInput = Guid.Empty;
                // The zone's schedules are cleared and rebuilt from the local list, so schedules
                // that were removed locally are removed from the zone as well.
                m_zone.ClearSchedules();
                foreach (Guid scheduleGuid in m_schedules)
                {
                    m_zone.AddSchedule(scheduleGuid);
                }
                m_zone.ArmingSchedulesExceptions = m_scheduleExceptions.ToList();
            }
            return base.SaveState(beforeUnloading);
        }

        /// <summary>
        /// Build a default (multi-level) formula (debounce operator) 
        /// </summary>
        private void BuildFormula()
        {
            // Joins the input variables with " | " in list order. For example three inputs give
            // "i1 | i3 | i4" when their numbers are 1, 3 and 4, and no inputs give an empty
            // string. Setting FormulaValue raises OnFormulaChanged once State is IsRefreshed.
            StringBuilder sb = new StringBuilder();
            string op = "|";

            int count = m_inputItems.Count;
            for (int i = 0; i < count; ++i)
            {
                InputItem item = m_inputItems[i];
                sb.Append(item.Variable);
                if (i < (count - 1))
                {
                    sb.AppendFormat(" {0} ", op);
                }
            }

            // Update UI and model
            FormulaValue = sb.ToString();
        }

        /// <summary>
        /// Compile formula and doesn't return the result
        /// </summary>
        private void CompileFormula()
        {
            // Runs the compilation only for its check. The error text and the compiled formula are
            // both discarded.
            string tempFormula;
            CompileFormula(out tempFormula);
        }

        /// <summary>
        /// Update contexte when the formula has changed
        /// </summary>
        private string OnFormulaChanged()
        {
            // UpdateWarnings rebuilds WarningMessage first, so a compile error is appended to
            // fresh warnings rather than to an earlier error. The returned error text is not used
            // by the property callback.
            UpdateWarnings();
            string tempFormula;
            string formula = CompileFormula(out tempFormula);
            // The compiled text is stored only when compilation succeeded or the formula is empty
            // (no inputs left); otherwise the error is shown with the warnings and the zone keeps
            // its previous formula.
            if (formula != null && !string.IsNullOrEmpty(FormulaValue))
            {
                // The error goes on its own line after the existing warnings, or stands alone if
                // there are none.
                WarningMessage = string.IsNullOrEmpty(WarningMessage) ? formula : WarningMessage + Environment.NewLine + formula;
                IsWarningMessageVisible = true;
            }
            else if (m_zone != null)
            {
                m_zone.ZoneFormula = tempFormula;
                FireConfigurationChanged();
            }
            return formula;
        }

        /// <summary>
        /// Compile the formula
        /// </summary>
        private string CompileFormula(out string formula)
        {
            // Returns null on success or a localized error message, which OnFormulaChanged shows
            // with the warnings.
            string source = FormulaValue;
            string strError = null;
            formula = string.Empty;

            try
            {
                // The map goes from i-name to device guid, the reverse of the map in
                // UpdateFormula. The evaluator gets one true variable per input device, named by
                // the device guid in "N" format (32 hex digits, no hyphens).
                ExpressionEval eval = new ExpressionEval();
                Hashtable hashTable = new Hashtable();
                foreach (InputItem item in m_inputItems)
                {
                    if (item != null && item.AccessPoint != null)
                    {
                        string variable = item.Variable;
                        Guid satGuid = item.AccessPoint.EntityGuid;
                        IBOAccessPoint acpGuid = Proxy.EntityManager.GetEntity<IBOAccessPoint>(satGuid);
                        // Inputs whose access point no longer resolves are left out of both maps,
                        // so a formula that still uses their i-name is expected to fail with a
                        // variable error.
                        if (acpGuid != null)
                        {
                            Guid deviceGuid = acpGuid.Device;
                            hashTable.Add(variable, deviceGuid);
                            eval.SetVariable(deviceGuid.ToString("N"), true);
                        }
                    }
                }
                // The compiled text goes into the out parameter before evaluation, so
                // OnFormulaChanged can store it. It is only stored when evaluation does not throw
                // or FormulaValue is empty.
                formula = ZoneHelper.CompileFormula(source, hashTable);
                eval.Expression = formula;
                // The result of the evaluation is ignored. Evaluation runs only to make syntax or
                // unknown-variable problems throw.
                eval.EvaluateBool();
            }
            catch (VariableNotFoundException e)
            {
                // An unknown variable gets a message that names the variable; any other failure
                // gets a general error message.
                strError = string.Format(TLanguage.GetString(1590), e.Variable);
            }
            catch (Exception)
            {
                strError = TLanguage.GetString(1589);
            }
            return strError;
        }

        /// <summary>
        /// Caches the firmware version of the selected unit in m_unitVersion, which UpdateWarnings
        /// uses.
        /// </summary>
        private void GetUnitVersion()
        {
            m_unitVersion = null;
            if (SelectedAccessControlUnit == Guid.Empty)
            {
                // No unit selected
                return;
            }
            IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(SelectedAccessControlUnit);
            Version unitVersion;
            // Only Synergis-type units with a firmware string that Version.TryParse accepts get a
            // version. In any other case m_unitVersion stays null, and UpdateWarnings then treats
            // a Softwire unit as not supported.
            if (unit != null && unit.AccessControlUnitType == AccessControlUnitType.AccessControlUnitTypeSynergis
                && Version.TryParse(unit.FirmwareVersion, out unitVersion))
            {
                m_unitVersion = unitVersion;
            }
        }

        /// <summary>
        /// Reloads the local schedule and exception lists from the zone and passes them to the
        /// view. SpecificPage must be an IOZonePropertyPage here because it is cast directly.
        /// </summary>
        private void RefreshSchedules()
        {
            m_schedules.Clear();
            m_scheduleExceptions.Clear();

            if (m_zone == null)
            {
                return;
            }

            // Schedule guids that no longer resolve to a schedule entity are dropped. They are
            // missing from the local list, so the next SaveState removes them from the zone.
            foreach (Guid scheduleGuid in m_zone.Schedules)
            {
                IBOSchedule schedule = Proxy.EntityManager.GetEntity<IBOSchedule>(scheduleGuid);
                if (schedule != null)
                {
                    m_schedules.Add(scheduleGuid);
                }
            }

            foreach (Guid scheduleExceptionGuid in m_zone.ArmingSchedulesExceptions)
            {
                IBOSchedule schedule = Proxy.EntityManager.GetEntity<IBOSchedule>(scheduleExceptionGuid);
                if (schedule != null)
                {
                    m_scheduleExceptions.Add(scheduleExceptionGuid);
                }
            }
            ((IOZonePropertyPage)SpecificPage).SetSchedules(m_schedules);
            ((IOZonePropertyPage)SpecificPage).SetScheduleExceptions(m_scheduleExceptions);
        }

        /// <summary>
        /// Adds one device as an input unless the zone already has 128 inputs, in which case false
        /// is returned and nothing is created. The new access point is inserted at the first free
        /// number so that the list stays sorted by VariableId.
        /// </summary>
        private bool AddNewInput(Guid deviceGuid)
        {
            if (m_inputItems.Count >= MaximumInputsPerZone)
            {
                return false;
            }

            bool changed = false;
            IBODevice device = Proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);
            if (device != null)
            {
                int cnt = 1;
                bool isDone = false;
                // The loop finds the first gap in the numbering. For example, with numbers 1, 2
                // and 4, the counter matches 1 and 2, then 3 is below 4, so the new input gets
                // number 3 and goes in at index 2. Without a gap, the next block appends it as
                // Count + 1.
                foreach (InputItem item in m_inputItems)
                {
                    if (cnt < item.VariableId)
                    {
                        IBOAccessPoint boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.EntityTypeAccessPoint);
                        boAccessPoint.Name = "Access Points - " + device.PhysicalName;
                        boAccessPoint.AccessPointType = AccessPointType.AccessPointTypeIO;
                        boAccessPoint.Device = device.EntityGuid;
                        Entity.AddChild(boAccessPoint.EntityGuid);
                        InputItem newInput = new InputItem(Proxy, cnt, boAccessPoint);
                        if (newInput.DeviceItem.Device != null)
                        {
                            m_inputItems.Insert(cnt - 1, newInput);
                        }
                        isDone = true;
                        break;
                    }

                    ++cnt;
                }

                // In the append branch the new input's number is the list count plus one, so it
                // follows the last number only when there are no gaps.
                if (isDone == false)
                {
                    IBOAccessPoint boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.EntityTypeAccessPoint);
                    boAccessPoint.Name = device.Name;
                    boAccessPoint.AccessPointType = AccessPointType.AccessPointTypeIO;
                    boAccessPoint.Device = device.EntityGuid;
                    Entity.AddChild(boAccessPoint.EntityGuid);
                    InputItem newInput = new InputItem(Proxy, m_inputItems.Count + 1, boAccessPoint);
                    m_inputItems.Add(newInput);
                    changed = true;
                }
            }

            // If the device was the zone's arming input, that link is cleared, because the device
            // is now a zone input.
            if (m_zone != null && m_zone.ArmingInput == deviceGuid)
            {
                m_zone.ArmingInput = Guid.Empty;
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Mirror of AddNewInput for outputs, with a limit of 512. It does not check the zone's
        /// arming input.
        /// </summary>
        private bool AddNewOutput(Guid deviceGuid)
        {
            if (m_outputItems.Count >= MaximumOutputsPerZone)
            {
                return false;
            }

            bool changed = false;
            IBODevice device = Proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);
            if (device != null)
            {
                int cnt = 1;
                bool isDone = false;
                foreach (OutputItem item in m_outputItems)
                {
                    if (cnt < item.VariableId)
                    {
                        IBOAccessPoint boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.EntityTypeAccessPoint);
                        boAccessPoint.Name = "Access Points - " + device.PhysicalName;
                        boAccessPoint.AccessPointType = AccessPointType.AccessPointTypeIO;
                        boAccessPoint.Device = device.EntityGuid;
                        Entity.AddChild(boAccessPoint.EntityGuid);
                        OutputItem newOutput = new OutputItem(Proxy, cnt, boAccessPoint);
                        if (newOutput.DeviceItem.Device != null)
                        {
                            m_outputItems.Insert(cnt - 1, newOutput);
                        }
                        isDone = true;
                        break;
                    }

                    ++cnt;
                }

                if (isDone == false)
                {
                    IBOAccessPoint boAccessPoint = Proxy.EntityManager.CreateEntity<IBOAccessPoint>(EntityType.EntityTypeAccessPoint);
                    boAccessPoint.Name = device.Name;
                    boAccessPoint.AccessPointType = AccessPointType.AccessPointTypeIO;
                    boAccessPoint.Device = device.EntityGuid;
                    Entity.AddChild(boAccessPoint.EntityGuid);
                    OutputItem newOutput = new OutputItem(Proxy, m_outputItems.Count + 1, boAccessPoint);
                    m_outputItems.Add(newOutput);
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Adds each chosen device, then rebuilds the default OR formula from all inputs and
        /// recomputes the warnings and the threshold flag. A configuration change is raised only
        /// when at least one add reported a change.
        /// </summary>
        private void AddNewInputs(IEnumerable<Guid> devicesGuid)
        {
            bool changed = false;
            foreach (Guid deviceGuid in devicesGuid)
            {
                changed |= AddNewInput(deviceGuid);
            }

            // As with DeleteInputs, any formula the user typed is replaced by the default OR of
            // all inputs.
            BuildFormula();
            CompileFormula();
            UpdateWarnings();
            IsReactivationThresholdEnabled = TBOZone.GetZoneWorkingBehavior(Entity.EntityGuid, Proxy) != ZoneWorkingBehavior.ScheduleOnly;

            if (changed)
            {
                FireConfigurationChanged();
            }
        }


        /// <summary>
        /// Same flow as AddNewInputs without touching the formula, because outputs are not formula
        /// variables.
        /// </summary>
        private void AddNewOutputs(IEnumerable<Guid> devicesGuid)
        {
            bool changed = false;
            foreach (Guid deviceGuid in devicesGuid)
            {
                changed |= AddNewOutput(deviceGuid);
            }

            UpdateWarnings();
            IsReactivationThresholdEnabled = TBOZone.GetZoneWorkingBehavior(Entity.EntityGuid, Proxy) != ZoneWorkingBehavior.ScheduleOnly;

            if (changed)
            {
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Rebuilds the shared event list used by all three combo boxes. It adds the none entry,
        /// then custom events defined for I/O zones, then the built-in I/O zone event types.
        /// Without a proxy or a system configuration, the list is left as it was, or left empty
        /// after clearing.
        /// </summary>
        private void FillEventsCombos()
        {
            if (Proxy == null)
            {
                return;
            }

            m_eventItems.Clear();

            List<EventTypeData> tEvent = new List<EventTypeData>();
            TEntityHelper.GetEntityTypeEvents(EntityType.EntityTypeIOZone, ref tEvent);

            IBOSystemConfiguration tConfig = Proxy.EntityManager.SystemConfiguration;

            if (tConfig != null)
            {
                CustomEventComboItem itemNone = new CustomEventComboItem();
                m_eventItems.Add(itemNone);

                foreach (ICustomEvent e in tConfig.CustomEvents)
                {
                    if (e.SupportedEntityType == EntityType.EntityTypeIOZone)
                    {
                        m_eventItems.Add(new CustomEventComboItem(e));
                    }
                }

                foreach (EventTypeData eventTypeData in tEvent)
                {
                    // Two I/O zone event types are never offered, and built-in events are only
                    // listed when the feature manager reports them available.
                    if (eventTypeData.EventType != EventType.IOZoneActiveWithOnInput
                        && eventTypeData.EventType != EventType.IOZoneActiveOnDisarmedTrouble
                        && FeatureAvailabilityManager.Instance.IsAvailable(eventTypeData.EventType))
                    {
                        m_eventItems.Add(new CustomEventComboItem((EventType)eventTypeData.Type));
                    }
                }
                SortEvents();
            }
        }

        /// <summary>
        /// Used by the indexer to detect duplicate selections. A pair counts as different when
        /// either item is null, their ids differ, or the first item is the none entry. This lets
        /// several combos stay on none without an error.
        /// </summary>
        private bool IsEventDifferent(CustomEventComboItem item1, CustomEventComboItem item2)
        {
            return item1 == null || item2 == null || item2.EventId != item1.EventId || item1.IsNone;
        }

        /// <summary>
        /// Query server to prefetch everything needed for input/output list display.
        /// </summary>
        /// <param name="accessPoints">The access points that composes this zone.</param>
        private void PrefetchDevicesAndUnits(IList<Guid> accessPoints)
        {
            // Loads in stages, because each stage needs guids found by the one before. First the
            // access points, whose Device gives the devices. Then the devices, whose
            // PhysicalParent gives the units. Then the units, first by a query typed as IOUnit for
            // the running state, then by a second query that uses each unit's actual type for
            // icon, children, name and state.
            PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, accessPoints, ValidFlags.FlagChildren | ValidFlags.FlagName | ValidFlags.FlagState | ValidFlags.FlagRunningState | ValidFlags.AdvancedProperties);

            List<Guid> allDevices = new List<Guid>(accessPoints.Count);
            foreach (var accessPoint in accessPoints)
            {
                IBOAccessPoint iboAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint);
                if (iboAccessPoint != null)
                {
                    allDevices.Add(iboAccessPoint.Device);
                }
            }

            PrefetchHelper.PrefetchEntitiesStandard(
                Workspace.Proxy, 
                allDevices, 
                ValidFlags.AppearanceAndIcon | ValidFlags.FlagChildren | ValidFlags.FlagName | ValidFlags.FlagRunningState | ValidFlags.FlagState);

            var parentQuery = new EntityGuidQuery();
            var parentList = new List<Guid>(allDevices.Count);

            // Finding the parent (most likely an Unit) of our devices, then asking
            // EntityManager to find the physical parent of them
            foreach (Guid device in allDevices)
            {
                IBODevice iboDevice = Proxy.EntityManager.GetEntity<IBODevice>(device);
                if (iboDevice != null)
                {
                    parentList.Add(iboDevice.PhysicalParent);
                    parentQuery.AddQuery(iboDevice.PhysicalParent, EntityType.EntityTypeIOUnit, ValidFlags.FlagRunningState);
                }
            }

            // The first parent query is sent before the loop below, because that loop needs
            // IBOUnit objects to read each unit's real type.
            Proxy.EntityManager.EntityQuery(parentQuery);
            EntityGuidQuery query = new EntityGuidQuery();
            foreach (Guid parent in parentList)
            {
                IBOUnit unit = Proxy.EntityManager.GetEntity<IBOUnit>(parent);
                if (unit != null)
                {
                    // Asking more details about unit/access control unit
                    query.AddQuery(parent, unit.Type, ValidFlags.AppearanceAndIcon | ValidFlags.FlagChildren | ValidFlags.FlagName | ValidFlags.FlagState);
                }
            }
            Proxy.EntityManager.EntityQuery(query);
        }

        /// <summary>
        /// This callback does not check State, so it also runs when RefreshData sets
        /// IsInMaintenance to a different value. The zone's maintenance mode is then enabled or
        /// disabled right away, with a configuration change raised.
        /// </summary>
        private void OnIsInMaintenanceChanged()
        {
            UpdateWarnings();

            // Apply the setting now
            if (m_zone != null)
            {
                if (IsInMaintenance)
                {
                    m_zone.EnableMaintenance();
                }
                else
                {
                    m_zone.DisableMaintenance();
                }

                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Writes the selected behavior guid to the zone, if there is one. It also runs during
        /// RefreshData when the loaded value differs from the current one.
        /// </summary>
        private void OnOutputBehaviorChanged()
        {
            UpdateWarnings();

            if (m_zone != null)
            {
                m_zone.OutputBehavior = OutputBehavior;
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Copies the flag to the zone. Like the output behavior callbacks, it does not check
        /// State.
        /// </summary>
        private void OnActiveActionOnDisarmedTroubleChanged()
        {
            UpdateWarnings();

            if (m_zone != null)
            {
                m_zone.ActiveActionOnDisarmedTrouble = ActiveActionOnDisarmedTrouble;
                FireConfigurationChanged();
            }
        }

        private void OnOutputBehaviorInactiveChanged()
        {
            UpdateWarnings();

            if (m_zone != null)
            {
                m_zone.OutputBehaviorInactive = OutputBehaviorInactive;
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Rebuilds m_units, the list of access control units that device searches are limited to.
        /// The list stays empty when no unit is selected, when the selected unit cannot be found,
        /// or when its master role is not an Access Manager role.
        /// </summary>
        private void RefreshUnitsFromSameAccessManager()
        {
            if (m_units == null)
            {
                m_units = new System.Collections.ObjectModel.Collection<Guid>();
            }

            // Clearing before the early returns means a changed or missing selection never leaves
            // units from an earlier selection in the filter.
            m_units.Clear();

            if (SelectedAccessControlUnit == Guid.Empty)
            {
                return;
            }

            IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(SelectedAccessControlUnit);
            if (unit == null)
            {
                return;
            }

            // Testing the role type seems not be enough, we have to test the role guid.
            IBORole ownerRole = Proxy.EntityManager.GetEntity<IBORole>(unit.Owners.MasterRole);
            // The role is identified by comparing its RoleType with the Access Manager role guid.
            if (ownerRole != null && ownerRole.RoleType == RoleGuids.AccessManager)
            {
                PrefetchHelper.PrefetchEntitiesStandard(
                    Proxy, 
                    ownerRole.NetworkChildren, 
                    EntityType.EntityTypeAccessControlUnit, 
                    ValidFlags.FlagChildren);

                foreach (Guid item in ownerRole.NetworkChildren)
                {
                    var input = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(item);
                    if (input != null)
                    {
                        if (input.ExtensionType == AccessControlUnitExtensionType.AccessControlUnitExtensionTypeSynergisSoftwire)
                        {
                            Version version;
                            // Only Softwire units with firmware 10.2 or later, or V200 units, are
                            // added. For example "10.1.5" is left out, "10.2.0" is added (it
                            // compares above 10.2), and a version string that cannot be parsed is
                            // left out.
                            if (Version.TryParse(input.FirmwareVersion, out version) && version >= new Version(10, 2))
                            {
                                // IO Zone configuration allowed, Softwire version 10.2 and greater
                                m_units.Add(item);
                            }
                        }
                        else if (input.ExtensionType == AccessControlUnitExtensionType.AccessControlUnitExtensionTypeSynergisV200)
                        {
                            // IO Zone configuration allowed, Synergis V200
                            m_units.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The view looks up and selects the combo entry with this id. The same pattern is used for
        /// the normal and trouble selectors below.
        /// </summary>
        private void SelectActiveEvent(int customEventId)
        {
            ((IOZonePropertyPage)SpecificPage).SelectActiveStateEvent(customEventId);
        }

        private void SelectNormalEvent(int customEventId)
        {
            ((IOZonePropertyPage)SpecificPage).SelectNormalStateEvent(customEventId);
        }

        private void SelectTroubleEvent(int customEventId)
        {
            ((IOZonePropertyPage)SpecificPage).SelectTroubleStateEvent(customEventId);
        }

        /// <summary>
        /// Sorting goes through the default collection view on the Name property, so the combos
        /// show events alphabetically while m_eventItems keeps the order in which they were added.
        /// </summary>
        private void SortEvents()
        {
            var eventsView = CollectionViewSource.GetDefaultView(m_eventItems);
            eventsView.SortDescriptions.Clear();
            eventsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        private void UpdateController()
        {
            if (m_zone == null)
            {
                return;
            }

            var owner = m_zone.Owners.ToList().FirstOrDefault(item => item.RoleType == ExternalSystemType.AutomaticControl);
        }

        /// <summary>
        /// Shows a warning when the zone's parent is not a Synergis-type entity, and hides it
        /// otherwise.
        /// </summary>
        private void UpdateWarningMessageAboutParent()
        {
            if (m_zone == null)
            {
                return;
            }

            if (!m_zone.IsParentType(ExternalSystemType.Synergis))
            {
                WrongParentWarningMessage = TLanguage.GetString(5871);
                WrongParentWarningMessageVisible = true;
            }
            else
            {
                WrongParentWarningMessage = string.Empty;
                WrongParentWarningMessageVisible = false;
            }
        }

        /// <summary>
        /// Rebuilds WarningMessage from scratch. It does not keep formula errors that
        /// OnFormulaChanged appended earlier.
        /// </summary>
        private void UpdateWarnings()
        {
            if (m_zone == null)
            {
                return;
            }

            StringBuilder errors = new StringBuilder();
            // A threshold below 1000 adds the first warning line. With the property's default of
            // 1000, no warning is shown.
            if (ReactivationThreshold < 1000)
            {
                errors.Append(TLanguage.GetString(1616));
            }

            IsUnitValid = false;
            IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(SelectedAccessControlUnit);
            if (unit != null)
            {
                // The unit is supported when it is a Softwire unit whose cached firmware version
                // is at least 10.2, or a V200 unit. When no unit is selected, IsUnitValid stays
                // false and the second warning appears.
                IsUnitValid = ((unit.ExtensionType == AccessControlUnitExtensionType.AccessControlUnitExtensionTypeSynergisSoftwire &&
                    (m_unitVersion != null && m_unitVersion >= new Version(10, 2))) ||
                    unit.ExtensionType == AccessControlUnitExtensionType.AccessControlUnitExtensionTypeSynergisV200);
            }

            if (!IsUnitValid)
            {
                if (errors.Length != 0)
                {
                    errors.AppendLine();
                }
                errors.Append(TLanguage.GetString(12586));
            }

            // For example, a threshold of 500 and no unit selected give two warning lines, and the
            // warning area becomes visible.
            WarningMessage = errors.ToString();
            IsWarningMessageVisible = !string.IsNullOrEmpty(WarningMessage);
        }

        private void UpdateFormula()
        {
            if (m_zone == null)
            {
                return;
            }

            // The map goes from device guid to i-name, the reverse of CompileFormula's map, so
            // that the stored formula can be shown with i-names. Inputs with an empty device guid
            // are skipped. If two inputs share a device, the first input's name is used.
            string source = m_zone.ZoneFormula;
            Hashtable hashTable = new Hashtable();
            foreach (InputItem item in m_inputItems)
            {
                if (item != null && item.AccessPoint != null)
                {
                    Guid deviceGuid = item.AccessPoint.Device;
                    if (deviceGuid != Guid.Empty && !hashTable.ContainsKey(deviceGuid))
                    {
                        string variable = item.Variable;
                        hashTable.Add(deviceGuid, variable);
                    }
                }
            }

            // Decompile the formula. Convert from guid to variable
            string formula = ZoneHelper.DecompileFormula(source, hashTable);
            FormulaValue = string.Empty; // To make sure the Text will be updated
            FormulaValue = formula;
        }

        /// <summary>
        /// Without a current user, the flag keeps its previous value, which starts as false.
        /// </summary>
        private void InitializeModifyIOZonePrivilegeGranted()
        {
            IBOUser user = Proxy.EntityManager.CurrentUser;
            if (user != null)
            {
                IsModifyIOZonePrivilegeGranted = PrivilegeHelper.IsGranted(Proxy, user, Privilege.ModifyZones);
            }
        }
        public static readonly DependencyProperty IsModifyIOZonePrivilegeGrantedProperty = DependencyProperty.Register("IsModifyIOZonePrivilegeGranted", typeof(bool), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(false));

        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register("Error", typeof(string), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsInMaintenanceProperty = DependencyProperty.Register("IsInMaintenance", typeof(bool), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(false, OnIsInMaintenancePropertyChanged));

        /// <summary>
        /// Values set here pass through CoerceIsEnabled before bindings see them.
        /// </summary>
        public static readonly DependencyProperty IsReactivationThresholdEnabledProperty = DependencyProperty.Register("IsReactivationThresholdEnabled", typeof(bool), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(false, null, CoerceIsEnabled));

        public static readonly DependencyProperty IsWarningMessageVisibleProperty = DependencyProperty.Register("IsWarningMessageVisible", typeof(bool), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(false));

        public static readonly DependencyProperty IsReactivationThresholdVisibleProperty = DependencyProperty.Register("IsReactivationThresholdVisible", typeof(bool), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(true));

        /// <summary>
        /// Every change runs OnPropertyFormulaValueChanged, which compiles and stores the formula
        /// once State is IsRefreshed.
        /// </summary>
        public static readonly DependencyProperty FormulaValueProperty = DependencyProperty.Register("FormulaValue", typeof(string), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(string.Empty, OnPropertyFormulaValueChanged));

        public static readonly DependencyProperty OutputBehaviorProperty = DependencyProperty.Register("OutputBehavior", typeof(Guid), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(Guid.Empty, OnOutputBehaviorPropertyChanged));

        public static readonly DependencyProperty ActiveActionOnDisarmedTroubleProperty = DependencyProperty.Register("ActiveActionOnDisarmedTrouble", typeof(bool), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(false, OnActiveActionOnDisarmedTroublePropertyChanged));

        public static readonly DependencyProperty OutputBehaviorInactiveProperty = DependencyProperty.Register("OutputBehaviorInactive", typeof(Guid), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(Guid.Empty, OnOutputBehaviorInactivePropertyChanged));

        /// <summary>
        /// The default of 1000 is the lowest value that produces no threshold warning in
        /// UpdateWarnings.
        /// </summary>
        public static readonly DependencyProperty ReactivationThresholdProperty = DependencyProperty.Register("ReactivationThreshold", typeof(int), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(1000, OnPropertyReactivationThresholdChanged));

        public static readonly DependencyProperty SelectedAccessControlUnitProperty = DependencyProperty.Register("SelectedAccessControlUnit", typeof(Guid), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(Guid.Empty, OnPropertySelectedAccessControlUnitChanged));

        public static readonly DependencyProperty SelectedActiveEventProperty = DependencyProperty.Register("SelectedActiveEvent", typeof(CustomEventComboItem), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(null, OnPropertySelectedActiveEventChanged));

        public static readonly DependencyProperty SelectedNormalEventProperty = DependencyProperty.Register("SelectedNormalEvent", typeof(CustomEventComboItem), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(null, OnPropertySelectedNormalEventChanged));

        public static readonly DependencyProperty SelectedTroubleEventProperty = DependencyProperty.Register("SelectedTroubleEvent", typeof(CustomEventComboItem), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(null, OnPropertySelectedTroubleEventChanged));

        public static readonly DependencyProperty WarningMessageProperty = DependencyProperty.Register("WarningMessage", typeof(string), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(string.Empty));

        public static readonly DependencyProperty WrongParentWarningMessageProperty = DependencyProperty.Register("WrongParentWarningMessage", typeof(string), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(string.Empty));

        public static readonly DependencyProperty WrongParentWarningMessageVisibleProperty = DependencyProperty.Register("WrongParentWarningMessageVisible", typeof(bool), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(false));

        /// <summary>
        /// Starts as true, but UpdateWarnings sets it to false before checking the unit again.
        /// </summary>
        public static readonly DependencyProperty IsUnitValidProperty = DependencyProperty.Register("IsUnitValid", typeof(bool), typeof(IOZonePropertyPagePresenter), new System.Windows.PropertyMetadata(true));

        /// <summary>
        /// Shared by all three event combo boxes. Bindings see it only through EventItems.
        /// </summary>
        private readonly ObservableCollection<CustomEventComboItem> m_eventItems = new ObservableCollection<CustomEventComboItem>();

        /// <summary>
        /// Kept sorted by VariableId by AddNewInput, which inserts into gaps. BuildFormula joins
        /// variables in this order.
        /// </summary>
        private readonly ObservableCollection<InputItem> m_inputItems = new ObservableCollection<InputItem>();

        private readonly ObservableCollection<OutputItem> m_outputItems = new ObservableCollection<OutputItem>();

        private readonly ObservableCollection<Guid> m_schedules = new ObservableCollection<Guid>();

        private readonly ObservableCollection<Guid> m_scheduleExceptions = new ObservableCollection<Guid>();

        public bool IsModifyIOZonePrivilegeGranted
        {
            get { return (bool)GetValue(IsModifyIOZonePrivilegeGrantedProperty); }
            set { SetValue(IsModifyIOZonePrivilegeGrantedProperty, value); }
        }

        public bool IsUnitValid
        {
            get { return (bool)GetValue(IsUnitValidProperty); }
            set { SetValue(IsUnitValidProperty, value); }
        }
        
        /// <summary>
        /// AddNewInput stops adding once the zone holds this many inputs. AddNewOutput uses the 512
        /// limit below in the same way.
        /// </summary>
        public const int MaximumInputsPerZone = 128;

        public const int MaximumOutputsPerZone = 512;

        public const int MaximumArmingSchedulePerZone = 10;

        /// <summary>
        /// Set only by RefreshData, from Entity; it is null when the entity is not a zone. Most
        /// methods then return early.
        /// </summary>
        private IBOZone m_zone;

        /// <summary>
        /// Cached firmware version of the selected unit, set by GetUnitVersion. It is null when no
        /// Synergis unit is selected or the version cannot be parsed.
        /// </summary>
        private Version m_unitVersion;

        /// <summary>
        /// Null until the first RefreshUnitsFromSameAccessManager call, after which it is never
        /// null again.
        /// </summary>
        private ICollection<Guid> m_units;

        public EntityType CoverageEntityType
        {
            get { return EntityType.EntityTypeArea; }
        }

        public string Error
        {
            get { return (string)GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }

        /// <summary>
        /// Each read creates a new read-only wrapper around the same list. Views see later changes
        /// but cannot change the list themselves.
        /// </summary>
        public ReadOnlyObservableCollection<CustomEventComboItem> EventItems
        {
            get { return new ReadOnlyObservableCollection<CustomEventComboItem>(m_eventItems); }
        }

        public ReadOnlyObservableCollection<InputItem> InputItems
        {
            get { return new ReadOnlyObservableCollection<InputItem>(m_inputItems); }
        }

        public ReadOnlyObservableCollection<OutputItem> OutputItems
        {
            get { return new ReadOnlyObservableCollection<OutputItem>(m_outputItems); }
        }

        public Guid OutputBehavior
        {
            get { return (Guid)GetValue(OutputBehaviorProperty); }
            set { SetValue(OutputBehaviorProperty, value); }
        }

        public bool ActiveActionOnDisarmedTrouble
        {
            get { return (bool)GetValue(ActiveActionOnDisarmedTroubleProperty); }
            set { SetValue(ActiveActionOnDisarmedTroubleProperty, value); }
        }

        public Guid OutputBehaviorInactive
        {
            get { return (Guid)GetValue(OutputBehaviorInactiveProperty); }
            set { SetValue(OutputBehaviorInactiveProperty, value); }
        }

        public bool IsInMaintenance
        {
            get { return (bool)GetValue(IsInMaintenanceProperty); }
            set { SetValue(IsInMaintenanceProperty, value); }
        }

        public bool IsReactivationThresholdEnabled
        {
            get { return (bool)GetValue(IsReactivationThresholdEnabledProperty); }
            set { SetValue(IsReactivationThresholdEnabledProperty, value); }
        }

        public bool IsWarningMessageVisible
        {
            get { return (bool)GetValue(IsWarningMessageVisibleProperty); }
            set { SetValue(IsWarningMessageVisibleProperty, value); }
        }

        public override int Priority
        {
            get { return 0; }
        }

        public string FormulaValue
        {
            get { return (string)GetValue(FormulaValueProperty); }
            set { SetValue(FormulaValueProperty, value); }
        }

        /// <summary>
        /// UpdateWarnings treats this value as milliseconds, warning when it is below 1000.
        /// RefreshData clamps the stored value into the minimum to maximum range below.
        /// </summary>
        public int ReactivationThreshold
        {
            get { return (int)GetValue(ReactivationThresholdProperty); }
            set { SetValue(ReactivationThresholdProperty, value); }
        }

        /// <summary>
        /// 6 Minutes
        /// </summary>
        public int ReactivationThresholdMaximum
        {
            get { return 360 * 1000; }
        }

        /// <summary>
        /// 0 Seconds
        /// </summary>
        public int ReactivationThresholdMinimum
        {
            get { return 0; }
        }

        public bool IsReactivationThresholdVisible
        {
            get { return (bool)GetValue(IsReactivationThresholdVisibleProperty); }
            set { SetValue(IsReactivationThresholdVisibleProperty, value); }
        }

        public Guid SelectedAccessControlUnit
        {
            get
            {
                // Every read from code also updates IsReactivationThresholdVisible. The threshold
                // field is hidden only for SDIV3000 units and shown when no unit is selected or
                // the unit cannot be found.
                Guid selectedUnit = (Guid)GetValue(SelectedAccessControlUnitProperty);

                if (selectedUnit != Guid.Empty)
                {
                    IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(selectedUnit);
                    if (unit != null)
                    {
                        IsReactivationThresholdVisible = !(unit.ExtensionType == AccessControlUnitExtensionType.AccessControlUnitExtensionTypeSDIV3000);
                    }
                    else
                    {
                        IsReactivationThresholdVisible = true;
                    }
                }
                else
                {
                    IsReactivationThresholdVisible = true;
                }

                return selectedUnit;
            }
            set { SetValue(SelectedAccessControlUnitProperty, value); }
        }

        public CustomEventComboItem SelectedActiveEvent
        {
            get { return (CustomEventComboItem)GetValue(SelectedActiveEventProperty); }
            set { SetValue(SelectedActiveEventProperty, value); }
        }

        public CustomEventComboItem SelectedNormalEvent
        {
            get { return (CustomEventComboItem)GetValue(SelectedNormalEventProperty); }
            set { SetValue(SelectedNormalEventProperty, value); }
        }

        public CustomEventComboItem SelectedTroubleEvent
        {
            get { return (CustomEventComboItem)GetValue(SelectedTroubleEventProperty); }
            set { SetValue(SelectedTroubleEventProperty, value); }
        }

        public override ImageSource TabImage
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.IOZone); }
        }

        /// <summary>
        /// Implements the IDataErrorInfo check for the three event selections only; every other
        /// property name returns null. The three selections must be pairwise different according to
        /// IsEventDifferent.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string result = null;

                if (name == "SelectedNormalEvent" || name == "SelectedActiveEvent" || name == "SelectedTroubleEvent")
                {
                    // Error is set as a side effect. SaveState reads it to block saving, and a
                    // later valid check resets it to null.
                    if (!IsEventDifferent(SelectedNormalEvent, SelectedActiveEvent) ||
                        !IsEventDifferent(SelectedTroubleEvent, SelectedActiveEvent) ||
                        !IsEventDifferent(SelectedNormalEvent, SelectedTroubleEvent))
                    {
                        Error = TLanguage.GetString(2601);
                        result = Error;
                    }
                    else
                    {
                        Error = null;
                    }
                }

                return result;
            }
        }
        public string WarningMessage
        {
            get { return (string)GetValue(WarningMessageProperty); }
            set { SetValue(WarningMessageProperty, value); }
        }

        public string WrongParentWarningMessage
        {
            get { return (string)GetValue(WrongParentWarningMessageProperty); }
            set { SetValue(WrongParentWarningMessageProperty, value); }
        }

        public bool WrongParentWarningMessageVisible
        {
            get { return (bool)GetValue(WrongParentWarningMessageVisibleProperty); }
            set { SetValue(WrongParentWarningMessageVisibleProperty, value); }
        }

        /// <summary>
        /// OnCurrentEntityInvalidated compares incoming update flags with this value, so only child
        /// changes reset the page state.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            get { return ValidFlags.FlagChildren; }
        }
    }
}

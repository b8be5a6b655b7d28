/*
 * Presents and edits the offline synchronization settings of an access control unit on a unit
 * configuration sub-page. RefreshData copies the unit's values into dependency properties with the
 * page state set to UnLoaded. It then derives the mode detail and the schedule, computes the next
 * sync times and button states, and finally sets the state to Loaded. SaveState writes the edited
 * values back to the unit. Several property change callbacks and the schedule-times collection
 * handler call FireConfigurationChanged only while the state is Loaded and a unit is present, so
 * loading never marks the page as changed. Changing the mode detail rewrites the stored mode and
 * frequency through its change callback. The collection handlers are attached in OnActivated and
 * removed in OnDeactivated.
 */
using Lantedor.Epsilon.ModuleAccessControl.Configurations;
using Lantedor.Platform.Common.Core.Actions;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations;

/// <summary>
/// Provides data for the access control unit synchronization page view.
/// </summary>
[EntityConfigurationSubPage(EntityType.Unit)]
public sealed class AccessControlUnitSynchronizationPagePresenter : ConfigurationSubPagePresenter
{

    #region Dependency property

    /// <summary>
    /// Offline synchronization butto is enable dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncButtonIsEnabledProperty =
        DependencyProperty.Register("OfflineSyncButtonIsEnabled",
        typeof(bool),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(true));


    /// <summary>
    /// Offline daily synchronization update the next time dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncDailyScheduleNextUpdateTimeProperty =
        DependencyProperty.Register("OfflineSyncDailyScheduleNextUpdateTime",
        typeof(Time),
        typeof(AccessControlUnitSynchronizationPagePresenter));

    /// <summary>
    /// Offline synchronization expiration dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncExpirationProperty =
        DependencyProperty.Register("OfflineSyncExpiration",
        typeof(DateTime),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(DateTime.Today, OnPropertyDependencyPropertyChanged));

    /// <summary>
    /// Offline synchronization frequency dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncFrequencyProperty =
        DependencyProperty.Register("OfflineSyncFrequency",
        typeof(WeekDaysResourceItem),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(new WeekDaysResourceItem(WeekDays.SUN, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Sunday)), OnPropertyDependencyPropertyChanged));

    /// <summary>
    /// Offline synchronization last updated dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncLastUpdateProperty =
        DependencyProperty.Register("OfflineSyncLastUpdate",
        typeof(DateTime),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(DateTime.Today, OnPropertyDependencyPropertyChanged));


    /// <summary>
    /// The offline synchronization mode detail dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncModeDetailProperty =
        DependencyProperty.Register("OfflineSyncModeDetail",
        typeof(OfflineSynchronizationModeDetail),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(OfflineSynchronizationModeDetail.Automatic, OnPropertyOfflineSyncModeDetailChanged));

    /// <summary>
    /// The offline synchronization mode dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncModeProperty =
        DependencyProperty.Register("OfflineSyncMode",
        typeof(OfflineSynchronizationMode),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(OfflineSynchronizationMode.Automatic));

    /// <summary>
    /// The offline sync mode warning dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncModeWarningProperty =
        DependencyProperty.Register("OfflineSyncModeWarning",
        typeof(string),
        typeof(AccessControlUnitSynchronizationPagePresenter), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Offline synchronization next updated dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncNextUpdateProperty =
        DependencyProperty.Register("OfflineSyncNextUpdate",
        typeof(DateTime),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(DateTime.Today));

    /// <summary>
    /// Offline synchronization schedule remove button is enable dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncScheduleRemoveButtonIsEnabledProperty =
        DependencyProperty.Register("OfflineSyncScheduleRemoveButtonIsEnabled",
        typeof(bool),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(false));

    /// <summary>
    /// Offline synchronization schedule time dependency property.
    /// </summary>
    public static readonly DependencyProperty OfflineSyncScheduleTimeProperty =
        DependencyProperty.Register("OfflineSyncScheduleTime",
        typeof(DateTime),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(DateTime.Today, OnPropertyDependencyPropertyChanged));

    /// <summary>
    /// Sync errors dependency property.
    /// </summary>
    public static readonly DependencyProperty SyncErrorsProperty =
        DependencyProperty.Register("SyncErrors",
        typeof(List<string>),
        typeof(AccessControlUnitSynchronizationPagePresenter), new UIPropertyMetadata(null));

    /// <summary>
    /// The property sync errors visible.
    /// </summary>
    public static readonly DependencyProperty SyncErrorsVisibleProperty =
        DependencyProperty.Register("SyncErrorsVisible", typeof(bool),
        typeof(AccessControlUnitSynchronizationPagePresenter), new UIPropertyMetadata(false));

    /// <summary>
    /// Vertx access control unit selected dependency property.
    /// </summary>
    public static readonly DependencyProperty VertxAccessControlUnitIsSelectedProperty =
        DependencyProperty.Register("VertxAccessControlUnitIsSelected",
        typeof(bool),
        typeof(AccessControlUnitSynchronizationPagePresenter),
        new PropertyMetadata(false));

    #endregion Dependency property

    #region Public properties

    /// <summary>
    /// Gets the access control unit.
    /// </summary>
    /// <value>The access control unit.</value>
    public IBOAccessControlUnit AccessControlUnit
    {
        // Set only by RefreshData from Entity, and null when that entity is not an
        // IBOAccessControlUnit; OnDependencyPropertyChanged fires no configuration change while it
        // is null.
        get;
        private set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether [offline synchronize button is enable].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [offline synchronize button is enable]; otherwise, <c>false</c>.
    /// </value>
    public bool OfflineSyncButtonIsEnabled
    {
        // Defaults to true. SynchronizeUnit sets it to false, and RefreshData recomputes it
        // through UpdateSyncButtonAvailability; it has no change callback, so toggling it never
        // counts as a configuration change.
        get => (bool)GetValue(OfflineSyncButtonIsEnabledProperty);
        set => SetValue(OfflineSyncButtonIsEnabledProperty, value);
    }

    /// <summary>
    /// Gets or sets the offline synchronize daily schedule update time.
    /// </summary>
    /// <value>The offline synchronize daily schedule update time.</value>
    public Time OfflineSyncDailyScheduleNextUpdateTime
    {
        // A reference-type Time that is null while the schedule list is empty.
        // UpdateNextOfflineSyncTimeOfDailySchedule writes it, and
        // GetNextOfflineSyncTimeFromDailySchedule turns it into a full date.
        get => (Time)GetValue(OfflineSyncDailyScheduleNextUpdateTimeProperty);
        set => SetValue(OfflineSyncDailyScheduleNextUpdateTimeProperty, value);
    }

    /// <summary>
    /// Gets or sets the offline synchronize expiration.
    /// </summary>
    /// <value>The offline synchronize expiration.</value>
    public DateTime OfflineSyncExpiration
    {
        // Its change callback fires a configuration change once the page is Loaded, and SaveState
        // copies it to the unit unchanged.
        get => (DateTime)GetValue(OfflineSyncExpirationProperty);
        set => SetValue(OfflineSyncExpirationProperty, value);
    }

    /// <summary>
    /// Gets or sets the offline synchronize frequency.
    /// </summary>
    /// <value>The offline synchronize frequency.</value>
    public WeekDaysResourceItem OfflineSyncFrequency
    {
        // RefreshData sets it to the WeekDaysResourceItems entry whose WeekDay matches the unit.
        // UpdateOfflineSyncMode forces it to ALL for daily schedules and replaces ALL with Sunday
        // for weekly schedules.
        get => (WeekDaysResourceItem)GetValue(OfflineSyncFrequencyProperty);
        set => SetValue(OfflineSyncFrequencyProperty, value);
    }

    /// <summary>
    /// Gets or sets the offline synchronize last update.
    /// </summary>
    /// <value>The offline synchronize last update.</value>
    public DateTime OfflineSyncLastUpdate
    {
        // SaveState copies this back to the unit only when it is neither DateTime.MinValue nor
        // DateTime.MaxValue.
        get => (DateTime)GetValue(OfflineSyncLastUpdateProperty);
        set => SetValue(OfflineSyncLastUpdateProperty, value);
    }

    /// <summary>
    /// Gets the offline synchronization mode.
    /// </summary>
    /// <value>The offline synchronization mode.</value>
    public OfflineSynchronizationMode OfflineSyncMode
    {
        // Has no change callback, so setting it alone fires no configuration change;
        // UpdateOfflineSyncMode keeps it in step with OfflineSyncModeDetail, and SaveState stores
        // it.
        get => (OfflineSynchronizationMode)GetValue(OfflineSyncModeProperty);
        set => SetValue(OfflineSyncModeProperty, value);
    }

    /// <summary>
    /// Gets or sets the offline synchronization mode detail.
    /// </summary>
    /// <value>The offline synchronization mode detail.</value>
    public OfflineSynchronizationModeDetail OfflineSyncModeDetail
    {
        // A four-way choice that the unit stores as a mode plus a frequency: Schedule with
        // frequency ALL maps to ScheduleDaily, and Schedule with any single weekday maps to
        // ScheduleWeekly.
        get => (OfflineSynchronizationModeDetail)GetValue(OfflineSyncModeDetailProperty);
        set => SetValue(OfflineSyncModeDetailProperty, value);
    }

    /// <summary>
    /// Gets or sets the offline synchronization mode warning.
    /// </summary>
    /// <value>The offline synchronization mode warning.</value>
    public string OfflineSyncModeWarning
    {
        // Holds a localized format string with the current mode name filled in, and is rebuilt by
        // UpdateOfflineSyncModeWarning whenever the mode detail changes and on refresh.
        get => (string)GetValue(OfflineSyncModeWarningProperty);
        set => SetValue(OfflineSyncModeWarningProperty, value);
    }

    /// <summary>
    /// Gets or sets the offline synchronize next update.
    /// </summary>
    /// <value>The offline synchronize next update.</value>
    public DateTime OfflineSyncNextUpdate
    {
        // DateTime.MinValue stands for no upcoming sync here: automatic mode, mode None, or a
        // daily schedule with no times.
        get => (DateTime)GetValue(OfflineSyncNextUpdateProperty);
        set => SetValue(OfflineSyncNextUpdateProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether [offline synchronize schedule remove button is enabled].
    /// </summary>
    /// <value><c>true</c> if [offline synchronize schedule remove button is enabled]; otherwise, <c>false</c>.</value>
    public bool OfflineSyncScheduleRemoveButtonIsEnabled
    {
        // Kept equal to "at least one schedule time is selected" by the selection handler, which
        // is only attached while the page is active.
        get => (bool)GetValue(OfflineSyncScheduleRemoveButtonIsEnabledProperty);
        set => SetValue(OfflineSyncScheduleRemoveButtonIsEnabledProperty, value);
    }

    /// <summary>
    /// Gets the offline synchronize schedule selected times.
    /// </summary>
    /// <value>The offline synchronize schedule selected times.</value>
    public ObservableCollection<Time> OfflineSyncScheduleSelectedTimes
    {
        // Only its count is read here; it gates the remove button.
        get;
        private set;
    }

    /// <summary>
    /// Gets or sets the offline synchronize schedule time.
    /// </summary>
    /// <value>The offline synchronize schedule time.</value>
    public DateTime OfflineSyncScheduleTime
    {
        // Only the time of day matters. RefreshData fills in today's UTC date, SaveState keeps
        // only TimeOfDay, and the weekly calculation reads its hour, minute and second.
        get => (DateTime)GetValue(OfflineSyncScheduleTimeProperty);
        set => SetValue(OfflineSyncScheduleTimeProperty, value);
    }

    /// <summary>
    /// Gets the offline synchronize schedule times.
    /// </summary>
    /// <value>The offline synchronize schedule times.</value>
    public SortableObservableCollection<Time> OfflineSyncScheduleTimes
    {
        // AddToOfflineSyncSchedule keeps this list free of duplicates, with seconds zeroed and
        // sorted ascending. The daily next-time search depends on that order.
        get;
        private set;
    }

    /// <inheritdoc />
    public override int Priority => 500;

    /// <summary>
    /// Gets or sets the synchronize errors.
    /// </summary>
    /// <value>The synchronize errors.</value>
    public List<string> SyncErrors
    {
        // RefreshData replaces this with a new list copied from the unit's OfflineSyncErrors.
        get => (List<string>)GetValue(SyncErrorsProperty);
        set => SetValue(SyncErrorsProperty, value);
    }

    /// <summary>
    /// Determines whether [is synchronize errors visible].
    /// </summary>
    /// <value><c>true</c> if [is synchronize errors visible]; otherwise, <c>false</c>.</value>
    public bool SyncErrorsVisible
    {
        // True when the unit reported at least one offline sync error at the last refresh.
        get => (bool)GetValue(SyncErrorsVisibleProperty);
        set => SetValue(SyncErrorsVisibleProperty, value);
    }

    /// <inheritdoc />
    public override ImageSource TabImage => ImageProvider.GetImageSource(SmallImage.SynchronizationTabImage);

    /// <summary>
    /// Gets or sets a value indicating whether [vertx access control unit is selected].
    /// </summary>
    /// <value><c>true</c> if [vertx access control unit is selected]; otherwise, <c>false</c>.</value>
    public bool VertxAccessControlUnitIsSelected
    {
        // Set in RefreshData by comparing the unit's ExtensionType with 3.
        get => (bool)GetValue(VertxAccessControlUnitIsSelectedProperty);
        set => SetValue(VertxAccessControlUnitIsSelectedProperty, value);
    }

    /// <summary>
    /// Gets the week days resource items.
    /// </summary>
    /// <value>The week days resource items.</value>
    public readonly System.Collections.ObjectModel.ReadOnlyCollection<WeekDaysResourceItem> WeekDaysResourceItems = new(new[]
        {
            new WeekDaysResourceItem(WeekDays.ALL, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Everyday)),
            new WeekDaysResourceItem(WeekDays.SUN, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Sunday)),
            new WeekDaysResourceItem(WeekDays.MON, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Monday)),
            new WeekDaysResourceItem(WeekDays.TUE, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Tuesday)),
            new WeekDaysResourceItem(WeekDays.WED, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Wedenesday)),
            new WeekDaysResourceItem(WeekDays.THU, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Thursday)),
            new WeekDaysResourceItem(WeekDays.FRI, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Friday)),
            new WeekDaysResourceItem(WeekDays.SAT, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Saturday))
        });

    /// <inheritdoc />
    protected override ValidFlags MonitoredValidFlags => ValidFlags.Checksum | ValidFlags.Offline;

    #endregion Public properties

    #region Events

    /// <summary>
    /// Occurs when [empty daily schedule event raised].
    /// </summary>
    public event EventHandler EmptyDailyScheduleEventRaised;

    /// <summary>
    /// Occurs when [property offline synchronize mode detail changed].
    /// </summary>
    public event EventHandler PropertyOfflineSyncModeDetailChanged;

    #endregion Events

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="AccessControlUnitSynchronizationPagePresenter"/> class.
    /// </summary>
    public AccessControlUnitSynchronizationPagePresenter()
    {
        // The two collections are created once per presenter and reused across refreshes; their
        // change handlers are attached only in OnActivated.
        Name = TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_SynchronizationSettings);
        OfflineSyncScheduleTimes = new SortableObservableCollection<Time>();
        OfflineSyncScheduleSelectedTimes = new ObservableCollection<Time>();
        OfflineSyncDailyScheduleNextUpdateTime = null;
    }

    #endregion Constructors

    #region Dependency property change callbacks

    /// <summary>
    /// Shared change callback for expiration, frequency, last update and schedule time. All of them
    /// route to OnDependencyPropertyChanged, which applies the Loaded guard.
    /// </summary>
    private static void OnPropertyDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is AccessControlUnitSynchronizationPagePresenter presenter)
        {
            presenter.OnDependencyPropertyChanged();
        }
    }

    /// <summary>
    /// Runs when OfflineSyncModeDetail changes. It first rewrites OfflineSyncMode and
    /// OfflineSyncFrequency to match, then rebuilds the warning, so event subscribers see a
    /// consistent mode.
    /// </summary>
    private static void OnPropertyOfflineSyncModeDetailChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is AccessControlUnitSynchronizationPagePresenter presenter)
        {
            presenter.UpdateOfflineSyncMode();
            presenter.UpdateOfflineSyncModeWarning();

            // Raised after mode and frequency are updated, including during RefreshData;
            // subscribers therefore cannot use it to tell user edits from loading.
            presenter.PropertyOfflineSyncModeDetailChanged?.Invoke(presenter, EventArgs.Empty);
        }

        // Fires the guarded configuration change for the mode detail itself. During RefreshData
        // the state is UnLoaded, so nothing is fired.
        OnPropertyDependencyPropertyChanged(d, e);
    }

    #endregion Dependency property change callbacks

    #region Implementation

    /// <summary>
    /// On activated.
    /// </summary>
    protected override void OnActivated()
    {
        // Handlers are attached after base activation. Each attach here is matched by a detach in
        // OnDeactivated.
        base.OnActivated();

        OfflineSyncScheduleTimes.CollectionChanged += OnOfflineSyncScheduleTimesCollectionChanged;
        OfflineSyncScheduleSelectedTimes.CollectionChanged += OnOfflineSyncScheduleSelectedTimesCollectionChanged;
    }

    /// <summary>
    /// On deactivated.
    /// </summary>
    protected override void OnDeactivated()
    {
        // Detaches before base deactivation, so collection edits made while inactive neither fire
        // configuration changes nor update the remove button.
        OfflineSyncScheduleTimes.CollectionChanged -= OnOfflineSyncScheduleTimesCollectionChanged;
        OfflineSyncScheduleSelectedTimes.CollectionChanged -= OnOfflineSyncScheduleSelectedTimesCollectionChanged;

        base.OnDeactivated();
    }

    /// <summary>
    /// The central dirty-marking path for property and collection changes.
    /// </summary>
    private void OnDependencyPropertyChanged()
    {
        // Skips notification while RefreshData is still loading (state UnLoaded), after a failed
        // load, or when no unit is bound. Otherwise copying entity values into properties would
        // flag the page as modified.
        if (State == ModelState.Loaded && AccessControlUnit is not null)
        {
            FireConfigurationChanged();
        }
    }

    /// <summary>
    /// Enables removal only while something is selected; for example, clearing the selection gives
    /// a count of 0 and disables the button.
    /// </summary>
    private void OnOfflineSyncScheduleSelectedTimesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        OfflineSyncScheduleRemoveButtonIsEnabled = OfflineSyncScheduleSelectedTimes.Count > 0;
    }

    /// <summary>
    /// Any change notification from the schedule list counts as a configuration change when Loaded,
    /// including the Clear and adds made by InitOfflineSyncScheduleTimesProperty. Those happen
    /// while UnLoaded and are therefore ignored.
    /// </summary>
    private void OnOfflineSyncScheduleTimesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        OnDependencyPropertyChanged();
    }

    /// <summary>
    /// Creates the offline sync schedule times from a start and end time and minute interval.
    /// </summary>
    /// <param name="startTime">The start time.</param>
    /// <param name="endTime">The end time.</param>
    /// <param name="minuteInterval">The increment between start and end times.</param>
    public void AddToOfflineSyncSchedule(Time startTime, Time endTime, int minuteInterval)
    {
        // Example: start 08:00, end 09:00, interval 20 gives 08:00, 08:20, 08:40 and 09:00, both
        // ends included. Each time is added without recomputing the next daily time, which is then
        // computed once after the loop.
        var timeSequence = ConstructTimeSequence(startTime, endTime, minuteInterval);
        foreach (var time in timeSequence)
        {
            // Passes false so the daily next time is not recomputed once per added entry.
            AddToOfflineSyncSchedule(time, false);
        }

        // Recomputes only the daily next time; OfflineSyncNextUpdate is left as it is.
        UpdateNextOfflineSyncTimeOfDailySchedule();
    }

    /// <summary>
    /// Adds to the offline synchronization schedule.
    /// </summary>
    /// <param name="time">The time.</param>
    /// <param name="updateNextSyncTimeOfDailySchedule">if set to <c>true</c> [update next synchronize time of daily schedule] otherwise, <c>false</c>.</param>
    public void AddToOfflineSyncSchedule(Time time, bool updateNextSyncTimeOfDailySchedule)
    {
        // Clears seconds before the duplicate check, so stored times have minute resolution.
        // Because Time is a reference type, this also changes the caller's instance.
        time.Second = 0;
        // A time already in the list is ignored, and the list is not re-sorted or recomputed.
        if (!OfflineSyncScheduleTimes.Contains(time))
        {
            OfflineSyncScheduleTimes.Add(time);
            // Re-sorts after every insert to keep ascending order.
            // UpdateNextOfflineSyncTimeOfDailySchedule relies on this order when it takes the
            // first later entry or falls back to index 0.
            OfflineSyncScheduleTimes.Sort(ts => ts, System.ComponentModel.ListSortDirection.Ascending);

            if (updateNextSyncTimeOfDailySchedule)
            {
                UpdateNextOfflineSyncTimeOfDailySchedule();
            }
        }
    }

    /// <summary>
    /// Creates the associate view.
    /// </summary>
    /// <returns>The associate view</returns>
    public override IConfigurationSubPageView CreateView()
    {
        // Each call returns a new page instance.
        return new AccessControlUnitSynchronizationPage();
    }

    /// <summary>
    /// Refresh the data.
    /// </summary>
    public override void RefreshData()
    {
        // Any exception raised while loading, such as an unknown mode thrown by
        // InitOfflineSyncModeDetailProperty, leaves the page in state Failed.
        try
        {
            // Set first so that the property setters below do not fire configuration changes
            // through OnDependencyPropertyChanged.
            State = ModelState.UnLoaded;

            AccessControlUnit = Entity as IBOAccessControlUnit;
            // If the entity is not an access control unit, nothing is loaded and the state stays
            // UnLoaded.
            if (AccessControlUnit is not null)
            {
                if (SpecificPage is not null)
                {
                    // Federated units get a disabled specific page, which makes their settings
                    // read-only here.
                    SpecificPage.IsEnabled = !AccessControlUnit.IsFederated;
                }

                OfflineSyncMode = AccessControlUnit.OfflineSyncMode;
                // FirstOrDefault yields null when no entry has the unit's weekday.
                OfflineSyncFrequency = WeekDaysResourceItems.FirstOrDefault(weekDaysResourceItem => weekDaysResourceItem.WeekDay == AccessControlUnit.OfflineSyncFrequency);
                OfflineSyncLastUpdate = AccessControlUnit.OfflineSyncLastUpdate;
                OfflineSyncExpiration = AccessControlUnit.OfflineSyncExpiration;

                // A provisional value; UpdateSyncButtonAvailability below overwrites it with a
                // value that also considers the statistics timestamps.
                OfflineSyncButtonIsEnabled = AccessControlUnit.Running;
                VertxAccessControlUnitIsSelected = AccessControlUnit.ExtensionType == 3;

                // Setting the mode detail triggers its callback, which normalizes OfflineSyncMode
                // and OfflineSyncFrequency and raises PropertyOfflineSyncModeDetailChanged while
                // still UnLoaded.
                InitOfflineSyncModeDetailProperty(OfflineSyncMode, OfflineSyncFrequency);
                // Loaded before UpdateNextOfflineSyncTime, because the daily calculation reads the
                // OfflineSyncDailyScheduleNextUpdateTime that this call sets.
                InitOfflineSyncScheduleTimesProperty(AccessControlUnit.OfflineSyncScheduleTimes);
                var offlineTimeSpan = AccessControlUnit.OfflineSyncScheduleTime;
                var now = DateTime.UtcNow;
                // Example: a stored span of 14:30:00 gives today's UTC date at 14:30:00. Only the
                // time-of-day part is used afterwards.
                OfflineSyncScheduleTime = new DateTime(now.Year, now.Month, now.Day, offlineTimeSpan.Hours, offlineTimeSpan.Minutes, offlineTimeSpan.Seconds);

                // Must follow the mode detail and schedule setup above, because it switches on
                // OfflineSyncModeDetail and reads the values those steps produce.
                UpdateNextOfflineSyncTime();
                UpdateSyncButtonAvailability();
                UpdateOfflineSyncModeWarning();
                ResetSyncWarnings();

                // From here on, property and schedule edits fire configuration changes.
                State = ModelState.Loaded;
            }
        }
        catch (Exception)
        {
            // Leaves the state Failed, so OnDependencyPropertyChanged stays silent until a later
            // refresh succeeds.
            State = ModelState.Failed;
        }
    }

    /// <summary>
    /// Synchronize the unit offline.
    /// </summary>
    public void SynchronizeUnit(bool resetFirmware = false)
    {
        // Disables the button before sending; it is re-enabled only when
        // UpdateSyncButtonAvailability runs again on a later refresh. Requires AccessControlUnit
        // to be set, because it is dereferenced without a check.
        OfflineSyncButtonIsEnabled = false;
        // The sync action is raised inside an event transaction that is begun and ended around the
        // call.
        var eventTransaction = Proxy.EventManager.BeginEventTransaction();
        AccessControlUnit.ThrowOfflineSyncAction(eventTransaction, resetFirmware);
        Proxy.EventManager.EndEventTransaction(eventTransaction);

        var sysConfig = Workspace.Proxy.EntityManager.SystemConfiguration;
        // The `== true` comparison treats a null system configuration as audit disabled. An audit
        // record is built only for entities whose type is Unit.
        if (sysConfig?.IsEnabledAuditLog(ActivityType.AccessSynchronizationRequest) == true &&
            AccessControlUnit?.Type == EntityType.Unit)
        {
            // The activity trail entry carries the unit's GUID and a description with an empty
            // parameter list.
            var activityTrailInfo = ActionsHelper.BuildActivityTrailInfo(Proxy, ActivityType.AccessSynchronizationRequest, AccessControlUnit.EntityGuid,
                new Directory.Proxy.Helpers.DescriptionHelper(new List<Synergis.Common.Interfaces.Parameter>(), 0));
            // When no trail info is built, the sync request has still been sent; only the audit
            // entry is skipped.
            if (activityTrailInfo != null)
            {
                var cfg = ActionsHelper.CreateActionInsertActivityTrails(Proxy, new List<ActivityTrailInfo> { activityTrailInfo });
                Proxy.EventManager.SendAction(cfg);
            }
        }
    }

    /// <summary>
    /// Update the next offline sync time.
    /// </summary>
    public void UpdateNextOfflineSyncTime()
    {
        // Re-evaluated only when called; nothing here reacts to the clock passing the computed
        // time.
        switch (OfflineSyncModeDetail)
        {
            case OfflineSynchronizationModeDetail.Automatic:
            case OfflineSynchronizationModeDetail.None:
                // MinValue means no next sync for automatic mode and for mode None.
                OfflineSyncNextUpdate = DateTime.MinValue;
                break;
            case OfflineSynchronizationModeDetail.ScheduleDaily:
                OfflineSyncNextUpdate = GetNextOfflineSyncTimeFromDailySchedule();
                break;
            case OfflineSynchronizationModeDetail.ScheduleWeekly:
                OfflineSyncNextUpdate = GetNextOfflineSyncTimeFromWeeklySchedule();
                break;
        }
    }

    /// <summary>
    /// Recalculates the next schedule time to receive an offline sync of the daily schedule synchronize mode
    /// The new time is shown where the Next Sync time of today's schedule is shown.
    /// </summary>
    public void UpdateNextOfflineSyncTimeOfDailySchedule()
    {
        // With no schedule times, both the daily next time and, through
        // GetNextOfflineSyncTimeFromDailySchedule, the next update become empty (null, then
        // MinValue).
        if (OfflineSyncScheduleTimes.Count == 0)
        {
            OfflineSyncDailyScheduleNextUpdateTime = null;
            return;
        }

        // Compares times of day only. Because the list is sorted, the first entry strictly later
        // than now is the earliest upcoming one.
        var now = Time.Now;
        Time early = null;
        for (var i = 0; i < OfflineSyncScheduleTimes.Count; i++)
        {
            var ts = OfflineSyncScheduleTimes[i];
            // Example: schedule 06:00, 12:00 and 18:00 at 13:05 gives 18:00. An entry equal to now
            // is skipped because the comparison is strict.
            if (ts > now)
            {
                early = ts;
                break;
            }
        }

        if (early is not null)
        {
            OfflineSyncDailyScheduleNextUpdateTime = early;
        }
        else
        {
            // No entry is later than now (for example at 19:00 in that schedule), so the next time
            // wraps to the earliest entry, 06:00, which falls on the next day.
            OfflineSyncDailyScheduleNextUpdateTime = OfflineSyncScheduleTimes[0];
        }
    }

    /// <inheritdoc />
    protected override bool ResetState(bool removeFromCache)
    {
        // After the base reset, the presenter reloads from the entity and returns the base result
        // whatever RefreshData does.
        var success = base.ResetState(removeFromCache);
        RefreshData();
        return success;
    }

    /// <inheritdoc />
    protected override bool SaveState(bool beforeUnloading)
    {
        // The last update is copied before the empty-schedule check below, so it is written to the
        // unit even when the save is then refused.
        if (OfflineSyncLastUpdate != DateTime.MinValue && OfflineSyncLastUpdate != DateTime.MaxValue)
        {
            AccessControlUnit.OfflineSyncLastUpdate = OfflineSyncLastUpdate;
        }

        // A daily schedule with no times is refused: listeners are notified, the configuration is
        // rolled back and false is returned, and none of the remaining fields are written.
        if (OfflineSyncModeDetail == OfflineSynchronizationModeDetail.ScheduleDaily &&
            OfflineSyncScheduleTimes.Count == 0)
        {
            EmptyDailyScheduleEventRaised?.Invoke(this, EventArgs.Empty);
            RollbackConfiguration();
            return false;
        }

        AccessControlUnit.OfflineSyncExpiration = OfflineSyncExpiration;
        // Saving the frequency assumes a non-null item, since WeekDay is read directly.
        AccessControlUnit.OfflineSyncFrequency = OfflineSyncFrequency.WeekDay;
        AccessControlUnit.OfflineSyncMode = OfflineSyncMode;
        // Only the time of day is stored; the UTC date set in RefreshData is dropped.
        AccessControlUnit.OfflineSyncScheduleTime = OfflineSyncScheduleTime.TimeOfDay;
        // The schedule is stored in its sorted ascending order, with seconds already zeroed.
        AccessControlUnit.OfflineSyncScheduleTimes = ConvertToListofTimespans(OfflineSyncScheduleTimes.ToList());

        // The base save runs only after all unit fields have been assigned.
        return base.SaveState(beforeUnloading);
    }

    /// <summary>
    /// Produces the inclusive sequence start, start+interval and so on, up to and including the end
    /// when a step lands on it.
    /// </summary>
    private IEnumerable<Time> ConstructTimeSequence(Time startTime, Time endTime, int minuteInterval)
    {
        var list = new List<Time>();
        var start = startTime.ToDateTime();
        var end = endTime.ToDateTime();

        // An end before the start is treated as crossing midnight. Example: 22:00 to 01:00 with an
        // interval of 60 gives 22:00, 23:00, 00:00 and 01:00.
        if (start > end)
        {
            end = end.AddDays(1);
        }

        while (start <= end)
        {
            // Each step becomes a new Time; AddToOfflineSyncSchedule later zeroes its seconds.
            list.Add(new Time(start));
            start = start.AddMinutes(minuteInterval);
        }

        return list;
    }

    /// <summary>
    /// Keeps the input order, so the saved spans follow the sorted schedule.
    /// </summary>
    private List<TimeSpan> ConvertToListofTimespans(List<Time> timeList)
    {
        var returnList = new List<TimeSpan>(timeList.Count);
        foreach (var time in timeList)
        {
            returnList.Add(time.ToTimeSpan());
        }
        return returnList;
    }

    /// <summary>
    /// Returns DateTime.MinValue when no daily time is set, otherwise the next local occurrence of
    /// that time of day.
    /// </summary>
    private DateTime GetNextOfflineSyncTimeFromDailySchedule()
    {
        if (OfflineSyncDailyScheduleNextUpdateTime is null)
        {
            return DateTime.MinValue;
        }

        var now = DateTime.Now;
        // Takes today's local date combined with the chosen time of day.
        var next = new DateTime(now.Year, now.Month, now.Day, OfflineSyncDailyScheduleNextUpdateTime.Hour, OfflineSyncDailyScheduleNextUpdateTime.Minute, OfflineSyncDailyScheduleNextUpdateTime.Second, DateTimeKind.Local);

        // An already passed time moves to tomorrow. Example: at 19:00 with a next time of 06:00,
        // the result is tomorrow at 06:00, which matches the wrap-around case above.
        if (next < now)
        {
            next = next.AddDays(1);
        }

        return next;
    }

    /// <summary>
    /// Returns the next local occurrence of OfflineSyncScheduleTime on the weekday held in
    /// OfflineSyncFrequency.
    /// </summary>
    private DateTime GetNextOfflineSyncTimeFromWeeklySchedule()
    {
        var now = DateTime.Now;
        // Starts from today at the scheduled time; the day offset computed below is added at the
        // end.
        var next = new DateTime(now.Year, now.Month, now.Day, OfflineSyncScheduleTime.Hour, OfflineSyncScheduleTime.Minute, OfflineSyncScheduleTime.Second, DateTimeKind.Local);

        DayOfWeek dayOfWeek;
        switch (OfflineSyncFrequency.WeekDay)
        {
            case WeekDays.SUN:
                dayOfWeek = DayOfWeek.Sunday;
                break;

            case WeekDays.MON:
                dayOfWeek = DayOfWeek.Monday;
                break;

            case WeekDays.TUE:
                dayOfWeek = DayOfWeek.Tuesday;
                break;

            case WeekDays.WED:
                dayOfWeek = DayOfWeek.Wednesday;
                break;

            case WeekDays.THU:
                dayOfWeek = DayOfWeek.Thursday;
                break;

            case WeekDays.FRI:
                dayOfWeek = DayOfWeek.Friday;
                break;

            case WeekDays.SAT:
                dayOfWeek = DayOfWeek.Saturday;
                break;

            // ALL and any other value fall back to today, so the offset starts at 0.
            default:
                dayOfWeek = now.DayOfWeek;
                break;
        }

        // Days from today to the target weekday, using DayOfWeek numbering (Sunday is 0).
        var dif = dayOfWeek - now.DayOfWeek;
        if (dif < 0)
        {
            // Wraps negative offsets forward. Example: today Friday (5) and target Monday (1) give
            // -4, so the next run is 3 days ahead.
            dif = 7 + dif;
        }
        else if (dif == 0)
        {
            // Is today, re-evaluate.
            Time n = new(now), sconf = new(OfflineSyncScheduleTime);
            if (n > sconf)
            {
                dif = 7;
            }
        }

        next = next.AddDays(dif);
        return next;
    }

    /// <summary>
    /// Maps the stored mode and frequency to the page's mode detail. Setting the property runs its
    /// change callback, which maps straight back to the same mode.
    /// </summary>
    private void InitOfflineSyncModeDetailProperty(OfflineSynchronizationMode mode, WeekDaysResourceItem item)
    {
        switch (mode)
        {
            case OfflineSynchronizationMode.Off:
                OfflineSyncModeDetail = OfflineSynchronizationModeDetail.None;
                break;

            case OfflineSynchronizationMode.Automatic:
                OfflineSyncModeDetail = OfflineSynchronizationModeDetail.Automatic;
                break;

            case OfflineSynchronizationMode.Schedule:
                // Frequency ALL means every day, so Schedule becomes ScheduleDaily; any single
                // weekday becomes ScheduleWeekly.
                OfflineSyncModeDetail = item.WeekDay == WeekDays.ALL ? OfflineSynchronizationModeDetail.ScheduleDaily : OfflineSynchronizationModeDetail.ScheduleWeekly;
                break;

            default:
                // An unknown mode throws, and RefreshData catches it and sets the state to Failed.
                throw new ArgumentOutOfRangeException(nameof(mode));
        }
    }

    /// <summary>
    /// Replaces the whole schedule with the unit's spans, then recomputes the daily next time once.
    /// </summary>
    private void InitOfflineSyncScheduleTimesProperty(IEnumerable<TimeSpan> tsList)
    {
        OfflineSyncScheduleTimes.Clear();

        foreach (var ts in tsList)
        {
            // Going through AddToOfflineSyncSchedule zeroes seconds, drops duplicate spans and
            // keeps the list sorted.
            AddToOfflineSyncSchedule(new Time(ts), false);
        }

        UpdateNextOfflineSyncTimeOfDailySchedule();
    }

    private void ResetSyncWarnings()
    {
        // Visible only when the unit has at least one offline sync error.
        SyncErrorsVisible = AccessControlUnit.OfflineSyncErrors.Count > 0;
        // A new list is assigned, so the property value changes on every refresh even when the
        // content is the same.
        SyncErrors = new List<string>(AccessControlUnit.OfflineSyncErrors);
    }

    /// <summary>
    /// Writes the mode detail back into the stored mode and frequency. Frequency changes here fire
    /// configuration changes once the page is Loaded.
    /// </summary>
    private void UpdateOfflineSyncMode()
    {
        switch (OfflineSyncModeDetail)
        {
            case OfflineSynchronizationModeDetail.Automatic:
                OfflineSyncMode = OfflineSynchronizationMode.Automatic;
                break;

            case OfflineSynchronizationModeDetail.None:
                OfflineSyncMode = OfflineSynchronizationMode.Off;
                break;

            case OfflineSynchronizationModeDetail.ScheduleDaily:
                OfflineSyncMode = OfflineSynchronizationMode.Schedule;
                // Daily scheduling is stored as frequency ALL.
                OfflineSyncFrequency = WeekDaysResourceItems.First(item => item.WeekDay == WeekDays.ALL);
                break;

            case OfflineSynchronizationModeDetail.ScheduleWeekly:
                OfflineSyncMode = OfflineSynchronizationMode.Schedule;

                // A weekly schedule needs a single weekday, so an ALL left over from daily mode
                // becomes Sunday; any other chosen day is kept.
                if (OfflineSyncFrequency.WeekDay == WeekDays.ALL)
                {
                    OfflineSyncFrequency = WeekDaysResourceItems.First(item => item.WeekDay == WeekDays.SUN);
                }

                break;
        }
    }

    private void UpdateOfflineSyncModeWarning()
    {
        // A localized format string with one placeholder that receives the localized mode name
        // below.
        var warningMessage = TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_WarningSynchronizationModeX);

        switch (OfflineSyncModeDetail)
        {
            case OfflineSynchronizationModeDetail.Automatic:
                OfflineSyncModeWarning = string.Format(warningMessage, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_Automatic));
                break;

            case OfflineSynchronizationModeDetail.None:
                OfflineSyncModeWarning = string.Format(warningMessage, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_Common_None));
                break;

            case OfflineSynchronizationModeDetail.ScheduleDaily:
            case OfflineSynchronizationModeDetail.ScheduleWeekly:
                // Daily and weekly schedules share the same scheduled text.
                OfflineSyncModeWarning = string.Format(warningMessage, TLanguage.GetString((int)TextLanguageResourceString.ToBeDefiened_TextString_ToBeDefiened_Common_Scheduled));
                break;
        }
    }

    /// <summary>
    /// Enables the sync button only for a running unit whose statistics do not indicate a sync in
    /// progress; when no unit is bound or the unit is not running, the button is disabled.
    /// </summary>
    private void UpdateSyncButtonAvailability()
    {
        if (AccessControlUnit is not null && AccessControlUnit.Running)
        {
            // Missing statistics entries leave these at DateTime.MinValue.
            var automaticSyncEnabled = DateTime.MinValue;
            var offlineSyncScheduleLastRun = DateTime.MinValue;

            // Reads the timestamp of statistics entry 0.
            var statisticsEntry = AccessControlUnit.GetStats(0);
            if (statisticsEntry is not null)
            {
                automaticSyncEnabled = statisticsEntry.Timestamp;
            }

            // Reads the timestamp of statistics entry 1.
            statisticsEntry = AccessControlUnit.GetStats(1);
            if (statisticsEntry is not null)
            {
                offlineSyncScheduleLastRun = statisticsEntry.Timestamp;
            }

            var synchronizationInProgress = false;
            if (automaticSyncEnabled != DateTime.MinValue)
            {
                // In progress when entry 1 is older than entry 0. Example: entry 0 at 10:00 and
                // entry 1 at 09:00 disable the button, while entry 1 at 10:05 enables it. Without
                // an entry 0 timestamp, the unit is never treated as busy.
                synchronizationInProgress = offlineSyncScheduleLastRun < automaticSyncEnabled;
            }

            OfflineSyncButtonIsEnabled = !synchronizationInProgress;
        }
        else
        {
            OfflineSyncButtonIsEnabled = false;
        }
    }
    #endregion Implementation
}

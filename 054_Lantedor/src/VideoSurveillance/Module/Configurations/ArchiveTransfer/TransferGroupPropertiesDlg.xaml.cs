/*
 * Provides the code-behind for a modal dialog that edits one transfer group. Initialize sets
 * TransferGroupItem, and its change callback copies the item's stored name, type, destination,
 * sources, schedule and criteria into the dialog's dependency properties and into the Schedule and
 * Criterias helper objects. The user edits those values. The Add and Delete commands change the
 * m_sources list, and every change to that list, to the destination or to the name text re-runs
 * validation into IsConfigValid. On save, the process runs the other way: values are converted
 * back into minutes, flags and times on the same TransferGroupItem before the dialog closes with a
 * true result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Windows.Controls;
using Workspace = Lantedor.Epsilon.Common.Interfaces.Workspace;
using TimeRangeMode = Lantedor.Platform.Windows.Controls.TimeRangePicker.RangeMode;
using TimeRangeUnit = Lantedor.Platform.Windows.Controls.TimeRangePicker.TimeUnit;
using Define = Lantedor.Synergis.Common.Config.Define;
using System.Windows.Input;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    /// <summary>
    /// Logic behind the Transfer Group Properties.
    /// </summary>
    public partial class TransferGroupPropertiesDlg
    {
        #region Enums

        /// <summary>
        /// Defines the different recurrence types used to start a transfer.
        /// </summary>
        public enum RecurrenceType
        {
            /// <summary>
            /// The transfer is run only manually.
            /// </summary>
            [Enumeration(ResourceId = 9968)]
            Manual,

            /// <summary>
            /// The transfer is run every x minutes.
            /// </summary>
            [Enumeration(ResourceId = 10886)]
            Minutely,

            /// <summary>
            /// The transfer is run every x hours.
            /// </summary>
            [Enumeration(ResourceId = 2169)]
            Hourly,

            /// <summary>
            /// The transfer is run every x days.
            /// </summary>
            [Enumeration(ResourceId = 2170)]
            Daily,

            /// <summary>
            /// The transfer is run on some days of the week.
            /// </summary>
            [Enumeration(ResourceId = 2171)]
            Weekly,
        }
        #endregion

        #region Constants

        /// <summary>
        /// Number of minutes in one day (1440). It is the stored frequency for daily and weekly
        /// schedules, and it is the divisor used to recognise whole days when a schedule or time
        /// range is loaded.
        /// </summary>
        private const int MinutesPerDay = 24 * 60;
        /// <summary>
        /// Divisor used to recognise whole hours when stored minute counts are turned back into an
        /// hourly frequency or an hours period. For example, 180 minutes gives 3 hours.
        /// </summary>
        private const int MinutesPerHour = 60;
        /// <summary>
        /// Number of minutes in one week (10080). It is used only when loading a schedule flagged
        /// as weekly, where the stored frequency is divided by it.
        /// </summary>
        private const int MinutesPerWeek = 7 * MinutesPerDay;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// <see cref="AreDaysToIgnoreEnabled"/>
        /// </summary>
        public static readonly DependencyProperty AreDaysToIgnoreEnabledProperty = DependencyProperty.Register(nameof(AreDaysToIgnoreEnabled), typeof(bool), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(false));

        /// <summary>
        /// <see cref="Criterias"/>
        /// </summary>
        public static readonly DependencyProperty CriteriasProperty = DependencyProperty.Register(nameof(Criterias), typeof(TransferGroupCriteria), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(null));

        /// <summary>
        /// <see cref="DaysToIgnore"/>
        /// </summary>
        public static readonly DependencyProperty DaysToIgnoreProperty = DependencyProperty.Register(nameof(DaysToIgnore), typeof(int), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(1));

        /// <summary>
        /// <see cref="DestinationArchiver"/>
        /// </summary>
        public static readonly DependencyProperty DestinationArchiverProperty = DependencyProperty.Register(nameof(DestinationArchiver), typeof(Guid), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(Guid.Empty, OnPropertyDestinationArchiverChanged));

        /// <summary>
        /// <see cref="IsConfigValid"/>
        /// </summary>
        public static readonly DependencyProperty IsConfigValidProperty = DependencyProperty.Register(nameof(IsConfigValid), typeof(bool), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(false));

        /// <summary>
        /// <see cref="IsDestinationArchiverValid"/>
        /// </summary>
        public static readonly DependencyProperty IsDestinationArchiverValidProperty = DependencyProperty.Register(nameof(IsDestinationArchiverValid), typeof(bool), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(true));

        /// <summary>
        /// <see cref="IsCoverageSelectionEnabled"/>
        /// </summary>
        public static readonly DependencyProperty IsCoverageSelectionEnabledProperty = DependencyProperty.Register(nameof(IsCoverageSelectionEnabled), typeof(bool), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(true));

        /// <summary>
        /// <see cref="Schedule"/>
        /// </summary>
        public static readonly DependencyProperty ScheduleProperty = DependencyProperty.Register(nameof(Schedule), typeof(TransferGroupSchedule), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(null));

        /// <summary>
        /// <see cref="SimultaneousDownload"/>
        /// </summary>
        public static readonly DependencyProperty SimultaneousDownloadProperty = DependencyProperty.Register(nameof(SimultaneousDownload), typeof(int), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(1));

        /// <summary>
        /// <see cref="TransferGroupItem"/>
        /// </summary>
        public static readonly DependencyProperty TransferGroupItemProperty = DependencyProperty.Register(nameof(TransferGroupItem), typeof(TransferGroupItem), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(null, OnPropertyTransferGroupItemChanged));

        /// <summary>
        /// <see cref="TransferGroupName"/>
        /// </summary>
        public static readonly DependencyProperty TransferGroupNameProperty = DependencyProperty.Register(nameof(TransferGroupName), typeof(string), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(string.Empty));

        /// <summary>
        /// <see cref="TransferType"/>
        /// </summary>
        public static readonly DependencyProperty TransferTypeProperty = DependencyProperty.Register(nameof(TransferType), typeof(TransferGroupType), typeof(TransferGroupPropertiesDlg), new PropertyMetadata(TransferGroupType.EdgeTricklingTransfer, OnPropertyTransferTypeChanged));
        #endregion

        #region Member Variables

        /// <summary>
        /// Entities to hide in the source browser, appended by Initialize. They are handed to the
        /// browser only for edge trickling and archive transfer types.
        /// </summary>
        private readonly List<Guid> m_excludedEntities = new List<Guid>();
        /// <summary>
        /// Working list of sources edited by the dialog. Every change raises
        /// OnSourcesCollectionChanged, which revalidates the destination and the overall
        /// configuration. It replaces TransferGroupItem.Sources only when the user saves.
        /// </summary>
        private readonly ObservableCollection<EntityItem> m_sources = new ObservableCollection<EntityItem>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the box value indicating if the days to ignore loading is enabled.
        /// </summary>
        public bool AreDaysToIgnoreEnabled
        {
            // When false, saving stores zero minutes to ignore whatever DaysToIgnore holds.
            // Loading sets it to true only when the stored value covers at least one whole day.
            get => (bool)GetValue(AreDaysToIgnoreEnabledProperty);
            set => SetValue(AreDaysToIgnoreEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets the criterias for archive transfer.
        /// </summary>
        internal TransferGroupCriteria Criterias
        {
            get => (TransferGroupCriteria)GetValue(CriteriasProperty);
            set => SetValue(CriteriasProperty, value);
        }

        /// <summary>
        /// Gets or sets the value that represents the number of days to ignore.
        /// </summary>
        public int DaysToIgnore
        {
            // Whole days converted to minutes on save. The default is 1, and loading resets it to
            // 1 when the feature is off, so the editor never shows zero.
            get => (int)GetValue(DaysToIgnoreProperty);
            set => SetValue(DaysToIgnoreProperty, value);
        }

        /// <summary>
        /// Gets or sets the destination archiver guid.
        /// </summary>
        public Guid DestinationArchiver
        {
            // Setting this runs OnDestinationArchiverChanged through the property metadata, which
            // revalidates the destination against the role sources and then refreshes
            // IsConfigValid.
            get => (Guid)GetValue(DestinationArchiverProperty);
            set => SetValue(DestinationArchiverProperty, value);
        }

        /// <summary>
        /// Gets or sets the status indicating if the configuration is valid.
        /// </summary>
        public bool IsConfigValid
        {
            // Recomputed only by RefreshIsConfigValid. It combines the name text, the source count
            // and IsDestinationArchiverValid.
            get => (bool)GetValue(IsConfigValidProperty);
            set => SetValue(IsConfigValidProperty, value);
        }

        /// <summary>
        /// Gets or sets the status indicating if the destination archiver is valid or not.
        /// </summary>
        public bool IsDestinationArchiverValid
        {
            // False only when an archiver trickling group lists its own destination archiver among
            // its role sources. It feeds directly into IsConfigValid.
            get => (bool)GetValue(IsDestinationArchiverValidProperty);
            set => SetValue(IsDestinationArchiverValidProperty, value);
        }

        /// <summary>
        /// Gets or sets if the coverage selection is enabled.
        /// </summary>
        public bool IsCoverageSelectionEnabled
        {
            // Turned off for archive and edge trickling types by Initialize, by
            // OnTransferGroupItemChanged and, while sources are scanned, by OnTransferTypeChanged.
            get => (bool)GetValue(IsCoverageSelectionEnabledProperty);
            set => SetValue(IsCoverageSelectionEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets the schedule parameter of the transfer.
        /// </summary>
        internal TransferGroupSchedule Schedule
        {
            // Editable schedule model, created in the constructor. Loading fills it from the
            // stored schedule, and saving converts it back into frequency, start time and
            // duration.
            get => (TransferGroupSchedule)GetValue(ScheduleProperty);
            set => SetValue(ScheduleProperty, value);
        }

        /// <summary>
        /// Gets or sets the number of simultaneous downloads.
        /// </summary>
        public int SimultaneousDownload
        {
            // Copied straight through in both directions, with no conversion or range check in
            // this code.
            get => (int)GetValue(SimultaneousDownloadProperty);
            set => SetValue(SimultaneousDownloadProperty, value);
        }

        /// <summary>
        /// Gets all the sources.
        /// </summary>
        public ReadOnlyObservableCollection<EntityItem> Sources => new ReadOnlyObservableCollection<EntityItem>(m_sources);

        /// <summary>
        /// Gets or sets the transfergroup item.
        /// </summary>
        public TransferGroupItem TransferGroupItem
        {
            // The setter is private, so only Initialize assigns the item. The assignment fires
            // OnTransferGroupItemChanged, which populates all the other properties from it.
            get => (TransferGroupItem)GetValue(TransferGroupItemProperty);
            private set => SetValue(TransferGroupItemProperty, value);
        }

        /// <summary>
        /// Gets or sets the transfer group name.
        /// </summary>
        public string TransferGroupName
        {
            // Saving writes the name from this property, while RefreshIsConfigValid checks
            // m_tbName.Text instead.
            get => (string)GetValue(TransferGroupNameProperty);
            set => SetValue(TransferGroupNameProperty, value);
        }

        /// <summary>
        /// Gets or sets the type of the transfer group that is configured by this form.
        /// </summary>
        public TransferGroupType TransferType
        {
            // Each change runs OnTransferTypeChanged, which may drop sources that are unsupported
            // for the new type and show a warning.
            get => (TransferGroupType)GetValue(TransferTypeProperty);
            set => SetValue(TransferTypeProperty, value);
        }
        #endregion

        #region Constructors / Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferGroupPropertiesDlg"/> class.
        /// </summary>
        public TransferGroupPropertiesDlg()
        {
            // Both helper objects are created before InitializeComponent, so they already exist
            // while the visual tree is built and whenever later handlers touch them.
            Schedule = new TransferGroupSchedule();
            Criterias = new TransferGroupCriteria();

            // The handler is attached before anything fills m_sources, so every later add or
            // remove goes through validation.
            m_sources.CollectionChanged += OnSourcesCollectionChanged;

            InitializeComponent();

            // OnLoaded runs once the window is shown and supplies a default name for new groups.
            Loaded += OnLoaded;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged
        /// resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed disposal releases the archiver combo browser. The field is then set to
            // null.
            if (disposing)
            {
                m_cbBrowserArchivers.Dispose();
                m_cbBrowserArchivers = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when the value of <see cref="DestinationArchiver"/> property has been changed.
        /// </summary>
        private static void OnPropertyDestinationArchiverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TransferGroupPropertiesDlg)?.OnDestinationArchiverChanged();
        }

        /// <summary>
        /// Called when the value of <see cref="TransferGroupItem"/> property has been changed.
        /// </summary>
        private static void OnPropertyTransferGroupItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TransferGroupPropertiesDlg)?.OnTransferGroupItemChanged();
        }

        /// <summary>
        /// Called when the value of <see cref="TransferType"/> property has been changed.
        /// </summary>
        private static void OnPropertyTransferTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TransferGroupPropertiesDlg)?.OnTransferTypeChanged();
        }

        /// <summary>
        /// Happens when the user clicked on the button save or pressed the key Enter.
        /// </summary>
        private void OnButtonSaveClicked(object sender, RoutedEventArgs e)
        {
            // The true result is recorded before the item is updated. Close is called only at the
            // very end of this handler.
            DialogResult = true;

            TransferGroupItem.Name = TransferGroupName;
            TransferGroupItem.Type = TransferType;
            // A destination is kept only for the two trickling types. Every other type stores
            // Guid.Empty, even if an archiver was picked earlier.
            TransferGroupItem.TransferGroupXml.Destination = TransferType == TransferGroupType.ArchiverTrickling || TransferType == TransferGroupType.EdgeTricklingTransfer ? DestinationArchiver : Guid.Empty;
            // Days become minutes. For example, 3 days gives 4320 minutes, while a disabled
            // setting stores 0.
            TransferGroupItem.TransferGroupXml.MinutesToIgnore = AreDaysToIgnoreEnabled ? (int)TimeSpan.FromDays(DaysToIgnore).TotalMinutes : 0;
            TransferGroupItem.TransferGroupXml.SimultaneousDownload = SimultaneousDownload;

            // The stored sources are rebuilt from scratch in the order shown in the list, so
            // removed entries do not survive.
            TransferGroupItem.Sources.Clear();
            foreach (var sourceItem in m_sources)
            {
                TransferGroupItem.Sources.Add(sourceItem.Guid);
            }

            // Any recurrence other than Manual turns the schedule on. Manual leaves it disabled,
            // and the block below is then skipped.
            TransferGroupItem.TransferGroupSchedule.Enabled = Schedule.RecurrenceType != RecurrenceType.Manual;
            // Both flags are reset first. The weekly case is the only one that sets UseDaysOfWeek
            // back to true.
            TransferGroupItem.TransferGroupSchedule.UseDaysOfWeek = false;
            TransferGroupItem.TransferGroupSchedule.OnlyOnce = false;

            if (TransferGroupItem.TransferGroupSchedule.Enabled)
            {
                // Local now is only a default. Every recurrence reachable inside this enabled
                // block assigns its own start time.
                var startTime = DateTime.Now;
                var durationMinutes = 0;
                switch (Schedule.RecurrenceType)
                {
                    case RecurrenceType.Weekly:
                        {
                            var now = DateTime.Now;
                            // The start and end are today's local date combined with the chosen
                            // time of day. Only their difference and the start's time of day
                            // matter for the stored values.
                            startTime = new DateTime(now.Year, now.Month, now.Day, Schedule.StartTime.Hour, Schedule.StartTime.Minute, Schedule.StartTime.Second);
                            var endTime = new DateTime(now.Year, now.Month, now.Day, Schedule.EndTime.Hour, Schedule.EndTime.Minute, Schedule.EndTime.Second);

                            // The end time it's the next day
                            if (endTime <= startTime)
                            {
                                // An end at or before the start is treated as the next day. For
                                // example, 22:00 to 02:00 becomes 22:00 to 02:00 (+1 day), a
                                // 240-minute window. An equal start and end gives 1440 minutes.
                                endTime += TimeSpan.FromHours(24);
                            }

                            // Zero duration means no time window is stored. Loading reads zero as
                            // a disabled duration.
                            durationMinutes = Schedule.IsDurationEnabled ? (int)(endTime - startTime).TotalMinutes : 0;

                            // The selected days are copied one by one onto the stored schedule.
                            // These flags matter only because UseDaysOfWeek is set to true below.
                            TransferGroupItem.TransferGroupSchedule.Sunday = Schedule.Sunday;
                            TransferGroupItem.TransferGroupSchedule.Monday = Schedule.Monday;
                            TransferGroupItem.TransferGroupSchedule.Tuesday = Schedule.Tuesday;
                            TransferGroupItem.TransferGroupSchedule.Wednesday = Schedule.Wednesday;
                            TransferGroupItem.TransferGroupSchedule.Thursday = Schedule.Thursday;
                            TransferGroupItem.TransferGroupSchedule.Friday = Schedule.Friday;
                            TransferGroupItem.TransferGroupSchedule.Saturday = Schedule.Saturday;

                            // A weekly schedule is stored as a daily frequency restricted by day
                            // flags. UseDaysOfWeek is what lets loading recognise it as weekly
                            // again.
                            TransferGroupItem.TransferGroupSchedule.Frequency = MinutesPerDay;
                            TransferGroupItem.TransferGroupSchedule.UseDaysOfWeek = true;
                        }
                        break;
                    case RecurrenceType.Daily:
                        {
                            var now = DateTime.Now;
                            // The time window is computed the same way as in the weekly case,
                            // including the next-day rollover.
                            startTime = new DateTime(now.Year, now.Month, now.Day, Schedule.StartTime.Hour, Schedule.StartTime.Minute, Schedule.StartTime.Second);
                            var endTime = new DateTime(now.Year, now.Month, now.Day, Schedule.EndTime.Hour, Schedule.EndTime.Minute, Schedule.EndTime.Second);

                            // The end time it's the next day
                            if (endTime <= startTime)
                            {
                                endTime += TimeSpan.FromHours(24);
                            }

                            durationMinutes = Schedule.IsDurationEnabled ? (int)(endTime - startTime).TotalMinutes : 0;

                            // The stored frequency is always one day (1440 minutes).
                            // Schedule.Frequency is not used in this case.
                            TransferGroupItem.TransferGroupSchedule.Frequency = MinutesPerDay;
                        }
                        break;
                    case RecurrenceType.Hourly:
                        // The start is recomputed only for a new schedule (StartTime of MinValue)
                        // or when the interval changed. For example, a frequency of 2 compares the
                        // stored value against 120 minutes.
                        if (TransferGroupItem.TransferGroupSchedule.StartTime == DateTime.MinValue ||
                            TransferGroupItem.TransferGroupSchedule.Frequency != Schedule.Frequency * MinutesPerHour)
                        {
                            // Start exactly at now and recurrence every hour
                            var now = DateTime.UtcNow;
                            // The start is the current UTC time truncated to the hour. For
                            // example, 14:37:12 UTC becomes 14:00:00 UTC, keeping the UTC kind.
                            startTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, now.Kind);
                            TransferGroupItem.TransferGroupSchedule.Frequency = Schedule.Frequency * MinutesPerHour;
                        }
                        else
                        {
                            // The recurrence did not change so we don't have to reschedule
                            startTime = TransferGroupItem.TransferGroupSchedule.StartTime;
                        }
                        break;
                    case RecurrenceType.Minutely:
                        // Same rule as the hourly case, but the frequency compared and stored is
                        // in raw minutes.
                        if (TransferGroupItem.TransferGroupSchedule.StartTime == DateTime.MinValue ||
                            TransferGroupItem.TransferGroupSchedule.Frequency != Schedule.Frequency)
                        {
                            // Start exactly at now
                            var now = DateTime.UtcNow;
                            // The start is the current UTC time truncated to the minute. For
                            // example, 14:37:12 becomes 14:37:00.
                            startTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, now.Kind);
                            TransferGroupItem.TransferGroupSchedule.Frequency = Schedule.Frequency;
                        }
                        else
                        {
                            // The recurrence did not change so we don't have to reschedule
                            startTime = TransferGroupItem.TransferGroupSchedule.StartTime;
                        }
                        break;
                    case RecurrenceType.Manual:
                        // Manual has Enabled false, so this block is skipped for it. This case
                        // only clears the frequency and weekday flag.
                        TransferGroupItem.TransferGroupSchedule.Frequency = 0;
                        TransferGroupItem.TransferGroupSchedule.UseDaysOfWeek = false;
                        break;
                }

                // The start time is in local time for daily and weekly schedules, in UTC for newly
                // computed hourly or minutely ones, or the previously stored value when unchanged.
                // Duration is non-zero only for daily or weekly schedules with a duration.
                TransferGroupItem.TransferGroupSchedule.StartTime = startTime;
                TransferGroupItem.TransferGroupSchedule.Duration = durationMinutes;
                // The touch timestamp is updated only when a recurring schedule is saved.
                TransferGroupItem.TransferGroupXml.LastTouchedTime = DateTime.UtcNow;
            }

            // The connection-triggered start is independent of the recurrence. The wait time is
            // written only when it is enabled, so a disabled setting leaves the previously stored
            // wait time in place.
            TransferGroupItem.TransferGroupSchedule.OnConnection = Schedule.IsOnConnectionEnabled;
            if (Schedule.IsOnConnectionEnabled)
            {
                TransferGroupItem.TransferGroupSchedule.OnConnectionWaitTime = Schedule.OnConnectionWaitTime;
            }

            // The schedule object is replaced by a new TransferGroupScheduleXml built from the one
            // just edited. That new object is what gets attached to TransferGroupXml further down.
            TransferGroupItem.TransferGroupSchedule = new TransferGroupScheduleXml(TransferGroupItem.TransferGroupSchedule);

            // No criterion ticked means everything is transferred. This also changes the dialog's
            // own Criterias, so the choice is reflected in the editor.
            if (!Criterias.AreAlarmsEnabled &&
                !Criterias.AreVideoAnalyticsEventsEnabled &&
                !Criterias.AreMotionEventsEnabled &&
                !Criterias.AreBookmarksEnabled &&
                !Criterias.AreInputTriggersEnabled &&
                !Criterias.AreOfflineArchivesEnabled &&
                !Criterias.AreAdditionalTimeRangesEnabled &&
                !Criterias.AreProtectedVideosEnabled)
            {
                Criterias.IsEverything = true;
            }

            // When Everything is true, the individual flags and the time range below are not
            // written and keep their previously stored values.
            TransferGroupItem.TransferGroupCriteria.Everything = Criterias.IsEverything;
            if (!Criterias.IsEverything)
            {
                TransferGroupItem.TransferGroupCriteria.Alarms = Criterias.AreAlarmsEnabled;
                TransferGroupItem.TransferGroupCriteria.VideoAnalyticsEvents = Criterias.AreVideoAnalyticsEventsEnabled;
                TransferGroupItem.TransferGroupCriteria.MotionEvents = Criterias.AreMotionEventsEnabled;
                TransferGroupItem.TransferGroupCriteria.Bookmarks = Criterias.AreBookmarksEnabled;
                TransferGroupItem.TransferGroupCriteria.InputTriggers = Criterias.AreInputTriggersEnabled;
                TransferGroupItem.TransferGroupCriteria.AllArchiveswhenTheCameraWasOffline = Criterias.AreOfflineArchivesEnabled;
                TransferGroupItem.TransferGroupCriteria.ProtectedVideos = Criterias.AreProtectedVideosEnabled;

                // The additional range is enabled or disabled before its details. Those details
                // are rewritten only when the range is on.
                TransferGroupItem.TransferGroupCriteria.AdditionalTimeRange.IsEnable = Criterias.AreAdditionalTimeRangesEnabled;
                if (Criterias.AreAdditionalTimeRangesEnabled)
                {
                    TransferGroupAdditionalTimeRangeXml additionalTimeRange = TransferGroupItem.TransferGroupCriteria.AdditionalTimeRange;
                    // Time mode stores a fixed daily interval and a zero period. Period mode
                    // stores MinValue interval bounds and a period in minutes. Loading uses the
                    // MinValue start to tell the two modes apart.
                    switch (Criterias.TimeRangeMode)
                    {
                        case TimeRangeMode.Time:
                            additionalTimeRange.LastPeriodInMinute = 0;
                            // Only the time of day is kept, anchored on today. For example, 08:30
                            // to 17:00 stores today 08:30 and today 17:00.
                            additionalTimeRange.IntervalStart = DateTime.Today + Criterias.TimeRangeStart.TimeOfDay;
                            additionalTimeRange.IntervalStop = DateTime.Today + Criterias.TimeRangeStop.TimeOfDay;
                            break;
                        case TimeRangeMode.Period:
                            // The MinValue bounds are the marker that loading uses to reopen this
                            // range in Period mode.
                            additionalTimeRange.IntervalStart = DateTime.MinValue;
                            additionalTimeRange.IntervalStop = DateTime.MinValue;
                            // don't allow 0 to be saved, since the textbox disallows editing to 0
                            if (Criterias.TimeRangePeriodValue == 0)
                            {
                                // A zero period is raised to 1 here, which also updates the
                                // editor's value.
                                Criterias.TimeRangePeriodValue = 1;
                            }

                            // The period is converted to minutes. For example, 3 Hours gives 180
                            // and 2 Days gives 2880. Any other unit leaves the previous
                            // LastPeriodInMinute unchanged.
                            switch (Criterias.TimeRangePeriodUnit)
                            {
                                case TimeRangeUnit.Minutes:
                                    additionalTimeRange.LastPeriodInMinute = Criterias.TimeRangePeriodValue;
                                    break;
                                case TimeRangeUnit.Hours:
                                    additionalTimeRange.LastPeriodInMinute = Criterias.TimeRangePeriodValue * 60;
                                    break;
                                case TimeRangeUnit.Days:
                                    additionalTimeRange.LastPeriodInMinute = Criterias.TimeRangePeriodValue * 1440;
                                    break;
                            }
                            break;
                    }
                }

                // Offload times are copied straight from the editor and are saved only when the
                // criteria are not Everything.
                TransferGroupItem.TransferGroupCriteria.OffloadAfter = Criterias.RecordAfterEventTime;
                TransferGroupItem.TransferGroupCriteria.OffloadBefore = Criterias.RecordBeforeEventTime;
            }

            // The freshly built schedule and the criteria are attached to the XML model that
            // represents the whole group.
            TransferGroupItem.TransferGroupXml.Schedule = TransferGroupItem.TransferGroupSchedule;
            TransferGroupItem.TransferGroupXml.Criterias = TransferGroupItem.TransferGroupCriteria;
            Close();
        }

        #region Commands

        /// <summary>
        /// Determines if the can-execute delegate method can be executed.
        /// </summary>
        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding is always allowed. The browser itself hides entities that are already
            // present.
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Contains a declaration of the stub for a command execution event handler.
        /// </summary>
        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The entity browser is disposed as soon as the user closes it, whatever the result.
            using (var dlg = new EntityBrowserDlg())
            {
                dlg.Initialize(Workspace);
                dlg.CanSelectEntityType = true;
                dlg.Title = TLanguage.GetString(10220); // Pick Entity Dlg
                dlg.ActionText = TLanguage.GetString(15); // Close

                // Each transfer type gets its own browser views for cameras, roles or all
                // entities. The caller's excluded entities are applied only for edge trickling and
                // archive types.
                switch (TransferType)
                {
                    case TransferGroupType.EdgeTricklingTransfer:
                        dlg.OverrideProvider(EntityType.Camera, typeof(TransferGroupEdgeTricklingSourceEntityBrowserView));
                        dlg.ExcludedEntities.AddRange(m_excludedEntities);
                        break;

                    case TransferGroupType.ArchiverTrickling:
                        dlg.OverrideProvider(EntityType.Camera, typeof(TransferGroupArchiverTricklingSourceEntityBrowserView));
                        dlg.OverrideProvider(EntityType.Role, typeof(TransferGroupRoleSourceEntityBrowserView));
                        dlg.OverrideProvider(EntityType.Unknown, typeof(TransferGroupArchiverTricklingAllSourceEntityBrowserView));
                        break;

                    case TransferGroupType.Archive:
                        dlg.OverrideProvider(EntityType.Role, typeof(TransferGroupArchiverConsolidationEntityBrowserView));
                        dlg.ExcludedEntities.AddRange(m_excludedEntities);
                        break;

                    case TransferGroupType.Backup:
                        dlg.OverrideProvider(EntityType.Camera, typeof(TransferGroupBackupSourceEntityBrowserView));
                        dlg.OverrideProvider(EntityType.Role, typeof(TransferGroupBackupRoleSourceEntityBrowserView));
                        dlg.OverrideProvider(EntityType.Unknown, typeof(TransferGroupBackupAllSourceEntityBrowserView));
                        break;
                }

                // Both type lists are emptied so that only the kinds allowed for this transfer
                // type are added below.
                dlg.EntityTypes.Clear();
                dlg.SelectableEntityTypes.Clear();

                // Every type except archive can browse and pick root folders, cameras and folders,
                // defaulting to the folder view. Archive groups are left with archiver roles only.
                if (TransferType != TransferGroupType.Archive)
                {
                    dlg.EntityTypes.Add(EntityType.RootFolder, new byte[0]);
                    dlg.EntityTypes.Add(EntityType.Camera, new byte[0]);
                    dlg.EntityTypes.Add(EntityType.Folder, new byte[0]);

                    dlg.SelectableEntityTypes.Add(EntityType.RootFolder);
                    dlg.SelectableEntityTypes.Add(EntityType.Camera);
                    dlg.SelectableEntityTypes.Add(EntityType.Folder);
                    dlg.DefaultEntityType = EntityType.Folder;
                }
                // Entities already in the list are hidden, so the same source cannot be added
                // twice through the browser.
                dlg.ExcludedEntities.AddRange(m_sources.Select(x => x.Guid));

                // Archiver roles are offered for every type except edge trickling. As a result,
                // edge trickling allows cameras and folders only, archive allows roles only, and
                // archiver trickling and backup allow both.
                if (TransferType != TransferGroupType.EdgeTricklingTransfer)
                {
                    dlg.EntityTypes.Add(EntityType.Role, new byte[0]);
                    dlg.SelectableEntityTypes.Add(EntityType.Role);
                    dlg.RoleTypes.Clear();
                    dlg.RoleTypes.Add(Define.RoleGuids.Archiver);
                }

                // Display the Entity Browser...
                var result = dlg.ShowDialog();
                // Only a confirmed selection is added. Each add raises CollectionChanged, so
                // validation runs once per new source.
                if (result == true)
                {
                    foreach (var entityGuid in dlg.SelectedEntities)
                    {
                        m_sources.Add(new EntityItem(Proxy, entityGuid));
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the can-execute delegate method can be executed.
        /// </summary>
        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deleting requires at least one selected entry in the list box.
            e.CanExecute = m_lbItems.SelectedItems != null && m_lbItems.SelectedItems.Count > 0;
            e.Handled = true;
        }

        /// <summary>
        /// Contains a declaration of the stub for a command execution event handler.
        /// </summary>
        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_lbItems.SelectedItems == null || m_lbItems.SelectedItems.Count == 0)
            {
                return;
            }

            // The selection is copied first so the loop never enumerates SelectedItems while
            // removals from m_sources change it.
            var items = new List<EntityItem>();
            items.AddRange(m_lbItems.SelectedItems.OfType<EntityItem>());

            foreach (var item in items)
            {
                m_sources.Remove(item);
            }
        }
        #endregion

        /// <summary>
        /// Called when the destination archiver has been changed.
        /// </summary>
        private void OnDestinationArchiverChanged()
        {
            // The destination is validated first because RefreshIsConfigValid reads the
            // IsDestinationArchiverValid value that this step sets.
            ValidateDestinationArchiver();
            RefreshIsConfigValid();
        }

        /// <summary>
        /// Called when the link to change the connection wait time is clicked.
        /// </summary>
        private void OnLinkChangeConnectionWaitTimeClicked(object sender, RoutedEventArgs e)
        {
            // Each link only switches an editing flag on Criterias. The editor shown for it
            // depends on that flag.
            Criterias.IsEditingConnectionWaitTime = true;
        }

        /// <summary>
        /// Called when the link to change the event times is clicked.
        /// </summary>
        private void OnLinkChangeOffloadTimesClicked(object sender, RoutedEventArgs e)
        {
            Criterias.IsEditingEventTimes = true;
        }

        /// <summary>
        /// Called when the link to change the simultaneous transfers is clicked.
        /// </summary>
        private void OnLinkChangeSimultaneousTransferClicked(object sender, RoutedEventArgs e)
        {
            Criterias.IsEditingSimultaneousDownload = true;
        }

        /// <summary>
        /// Consider the loading of the dialog completed
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // If a new group, default "New Group" is set
            if (string.IsNullOrEmpty(TransferGroupName))
            {
                // A new group gets a localized default name. The text is focused and selected so
                // typing replaces it at once.
                TransferGroupName = TLanguage.GetString(10778);     // New group
                m_tbName.Focus();
                m_tbName.SelectAll();
            }
        }

        /// <summary>
        /// Called when the recurrence is changed.
        /// </summary>
        private void OnRecurrenceTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This is done to force the input in the NumericUpDown to help the on/off period text to be pluralized
            if (m_nudFrequency != null)
            {
                // Changing the value up by one and back makes the control raise value changes even
                // though the final value is the same.
                var before = m_nudFrequency.Value;
                // Add one to force a value change
                m_nudFrequency.Value += 1;
                // Set back the value
                m_nudFrequency.Value = before;
            }
        }

        /// <summary>
        /// Called when the collection of sources has been changed.
        /// </summary>
        private void OnSourcesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Same order as for a destination change: the destination check runs first, then
            // overall validity is recomputed.
            ValidateDestinationArchiver();
            RefreshIsConfigValid();
        }

        /// <summary>
        /// Called when the text in the textbox name has been changed.
        /// </summary>
        private void OnTextboxNameTextChanged(object sender, TextChangedEventArgs e)
        {
            // Validity uses the live text box content, so it updates while the user types.
            RefreshIsConfigValid();
        }

        /// <summary>
        /// Invalidate the TransferGroupItem when coming from dependency Property.
        /// </summary>
        private void OnTransferGroupItemChanged()
        {
            // A null item leaves every field at its current value.
            if (TransferGroupItem == null)
            {
                return;
            }

            // Setting TransferType here fires OnTransferTypeChanged while m_sources still holds
            // the earlier contents. Those contents are cleared and reloaded further down.
            TransferGroupName = TransferGroupItem.Name;
            TransferType = TransferGroupItem.Type;

            DestinationArchiver = TransferGroupItem.TransferGroupXml.Destination;
            SimultaneousDownload = TransferGroupItem.TransferGroupXml.SimultaneousDownload;
            // Minutes are truncated to whole days. For example, 4320 gives 3 days, enabled. Both
            // 1000 and 0 give 0 days, which disables the feature and shows 1 day.
            var days = (int)TimeSpan.FromMinutes(TransferGroupItem.TransferGroupXml.MinutesToIgnore).TotalDays;
            AreDaysToIgnoreEnabled = days > 0;
            DaysToIgnore = AreDaysToIgnoreEnabled ? days : 1;
            IsCoverageSelectionEnabled = TransferGroupItem.Type != TransferGroupType.Archive && TransferGroupItem.Type != TransferGroupType.EdgeTricklingTransfer;

            // With no stored destination, the archiver combo is told to select its first entity.
            if (DestinationArchiver == Guid.Empty)
            {
                m_cbBrowserArchivers.SelectFirstEntity();
            }

            // Sources are reloaded from the item. Each add runs validation with the destination
            // already set above.
            m_sources.Clear();
            foreach (var guid in TransferGroupItem.Sources)
            {
                m_sources.Add(new EntityItem(Proxy, guid));
            }

            // Enabled schedules start out as Minutely. The checks below then refine this into
            // weekly, daily or hourly.
            Schedule.RecurrenceType = TransferGroupItem.TransferGroupSchedule.Enabled ? RecurrenceType.Minutely : RecurrenceType.Manual;

            if (Schedule.RecurrenceType != RecurrenceType.Manual)
            {
                int recurrenceMinutes = TransferGroupItem.TransferGroupSchedule.Frequency;

                // The checks run in order: the weekday flag, then whole days, then whole hours,
                // then raw minutes. For example, 2880 gives Daily 2, 180 gives Hourly 3, 90 gives
                // Minutely 90, and 1440 gives Daily 1.
                if (TransferGroupItem.TransferGroupSchedule.UseDaysOfWeek)
                {
                    Schedule.RecurrenceType = RecurrenceType.Weekly;
                    // Weekly frequency is the stored minutes divided by 10080, using integer
                    // division.
                    Schedule.Frequency = recurrenceMinutes / TransferGroupPropertiesDlg.MinutesPerWeek;
                    Schedule.Sunday = TransferGroupItem.TransferGroupSchedule.Sunday;
                    Schedule.Monday = TransferGroupItem.TransferGroupSchedule.Monday;
                    Schedule.Tuesday = TransferGroupItem.TransferGroupSchedule.Tuesday;
                    Schedule.Wednesday = TransferGroupItem.TransferGroupSchedule.Wednesday;
                    Schedule.Thursday = TransferGroupItem.TransferGroupSchedule.Thursday;
                    Schedule.Friday = TransferGroupItem.TransferGroupSchedule.Friday;
                    Schedule.Saturday = TransferGroupItem.TransferGroupSchedule.Saturday;
                }
                else if (recurrenceMinutes % MinutesPerDay == 0)
                {
                    Schedule.RecurrenceType = RecurrenceType.Daily;
                    Schedule.Frequency = recurrenceMinutes / TransferGroupPropertiesDlg.MinutesPerDay;
                }
                else if (recurrenceMinutes % MinutesPerHour == 0)
                {
                    Schedule.RecurrenceType = RecurrenceType.Hourly;
                    Schedule.Frequency = recurrenceMinutes / TransferGroupPropertiesDlg.MinutesPerHour;
                }
                else
                {
                    Schedule.RecurrenceType = RecurrenceType.Minutely;
                    Schedule.Frequency = recurrenceMinutes;
                }

                // The end is rebuilt as the start plus the duration. For example, a 22:00 start
                // with 240 minutes gives 02:00 the next day. A zero duration gives an end equal to
                // the start, with the duration disabled.
                Schedule.StartTime = TransferGroupItem.TransferGroupSchedule.StartTime;
                var durationMinutes = TransferGroupItem.TransferGroupSchedule.Duration;
                Schedule.IsDurationEnabled = durationMinutes != 0;
                Schedule.EndTime = Schedule.StartTime + TimeSpan.FromMinutes(durationMinutes);
            }

            // The wait time is loaded only when connection-triggered transfers are on. Otherwise
            // the Schedule default stays.
            Schedule.IsOnConnectionEnabled = TransferGroupItem.TransferGroupSchedule.OnConnection;
            if (Schedule.IsOnConnectionEnabled)
            {
                Schedule.OnConnectionWaitTime = TransferGroupItem.TransferGroupSchedule.OnConnectionWaitTime;
            }

            // Individual criteria are read only when Everything is false. Otherwise the editor
            // keeps its defaults.
            Criterias.IsEverything = TransferGroupItem.TransferGroupCriteria.Everything;
            if (!Criterias.IsEverything)
            {
                Criterias.AreAlarmsEnabled = TransferGroupItem.TransferGroupCriteria.Alarms;
                Criterias.AreOfflineArchivesEnabled = TransferGroupItem.TransferGroupCriteria.AllArchiveswhenTheCameraWasOffline;
                Criterias.AreBookmarksEnabled = TransferGroupItem.TransferGroupCriteria.Bookmarks;
                Criterias.AreInputTriggersEnabled = TransferGroupItem.TransferGroupCriteria.InputTriggers;
                Criterias.AreMotionEventsEnabled = TransferGroupItem.TransferGroupCriteria.MotionEvents;
                Criterias.AreVideoAnalyticsEventsEnabled = TransferGroupItem.TransferGroupCriteria.VideoAnalyticsEvents;
                Criterias.AreAdditionalTimeRangesEnabled = TransferGroupItem.TransferGroupCriteria.AdditionalTimeRange.IsEnable;
                Criterias.AreProtectedVideosEnabled = TransferGroupItem.TransferGroupCriteria.ProtectedVideos;

                if (Criterias.AreAdditionalTimeRangesEnabled)
                {
                    TransferGroupAdditionalTimeRangeXml additionalTimeRange = TransferGroupItem.TransferGroupCriteria.AdditionalTimeRange;
                    Criterias.TimeRangeStart = additionalTimeRange.IntervalStart;
                    Criterias.TimeRangeStop = additionalTimeRange.IntervalStop;
                    // A MinValue start marks Period mode. The stored minutes are then split into
                    // the largest whole unit: 2880 gives 2 Days, 180 gives 3 Hours and 45 gives 45
                    // Minutes. A stored 0 matches the day test and gives 0 Days.
                    if (Criterias.TimeRangeStart == DateTime.MinValue)
                    {
                        Criterias.TimeRangeMode = TimeRangeMode.Period;
                        if (additionalTimeRange.LastPeriodInMinute % MinutesPerDay == 0)
                        {
                            Criterias.TimeRangePeriodValue = additionalTimeRange.LastPeriodInMinute / MinutesPerDay;
                            Criterias.TimeRangePeriodUnit = TimeRangeUnit.Days;
                        }
                        else if (additionalTimeRange.LastPeriodInMinute % MinutesPerHour == 0)
                        {
                            Criterias.TimeRangePeriodValue = additionalTimeRange.LastPeriodInMinute / MinutesPerHour;
                            Criterias.TimeRangePeriodUnit = TimeRangeUnit.Hours;
                        }
                        else
                        {
                            Criterias.TimeRangePeriodValue = additionalTimeRange.LastPeriodInMinute;
                            Criterias.TimeRangePeriodUnit = TimeRangeUnit.Minutes;
                        }
                    }
                    else
                    {
                        // Time mode keeps the interval bounds read above, including their stored
                        // dates.
                        Criterias.TimeRangeMode = TimeRangeMode.Time;
                    }
                }

                // Offload times are restored alongside the other criteria only when the group is
                // not Everything.
                Criterias.RecordAfterEventTime = TransferGroupItem.TransferGroupCriteria.OffloadAfter;
                Criterias.RecordBeforeEventTime = TransferGroupItem.TransferGroupCriteria.OffloadBefore;
            }
        }

        /// <summary>
        /// Called when the property TransferType has been changed.
        /// </summary>
        private void OnTransferTypeChanged()
        {
            // Records whether any source was dropped, so the warning is shown only once at most.
            var removed = false;
            // The loop runs over a copy because removing items from m_sources while enumerating it
            // directly would throw.
            foreach (var entityItem in new List<EntityItem>(m_sources))
            {
                // Sources that the entity manager cannot resolve are skipped and kept in the list.
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityItem.Guid);
                if (entity == null)
                {
                    continue;
                }

                var camera = entity as IBOCamera;

                switch (TransferType)
                {
                    case TransferGroupType.EdgeTricklingTransfer:
                        // The coverage flag is set inside the loop, so it changes only if at least
                        // one source resolves to an entity.
                        IsCoverageSelectionEnabled = false;
                        // Only cameras supported
                        if (camera != null)
                        {
                            // Edge trickling keeps cameras that support primary archiving. It
                            // drops other cameras and any role, and keeps other entity kinds.
                            if (!camera.IsFeatureSupported(CameraFeatureCapabilties.PrimaryArchiving))
                            {
                                m_sources.Remove(entityItem);
                                removed = true;
                            }
                        }
                        else if (entity.Type == EntityType.Role)
                        {
                            m_sources.Remove(entityItem);
                            removed = true;
                        }
                        break;

                    case TransferGroupType.ArchiverTrickling:
                        // Cameras: archive all
                        // Roles: archiver only
                        // Other archivers can be selected (since the dropdownlist contains them all)
                        if (camera != null && !camera.IsFeatureSupported(CameraFeatureCapabilties.Storage))
                        {
                            m_sources.Remove(entityItem);
                            removed = true;
                        }
                        break;

                    case TransferGroupType.Archive:
                        // No source is dropped for archive transfers.
                        IsCoverageSelectionEnabled = false;
                        break;

                    case TransferGroupType.Backup:
                        // Field camera: NOT Supported
                        if (camera != null && !camera.IsFeatureSupported(CameraFeatureCapabilties.StorageBackup))
                        {
                            m_sources.Remove(entityItem);
                            removed = true;
                        }
                        break;
                }
            }

            // A single localized warning covers every source removed in this pass.
            if (removed)
            {
                // Display warning if source(s) removed
                EmoMessageBox.Show(TLanguage.GetString(268435666), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Initialize the ModalWindow.
        /// </summary>
        /// <param name="workspace">The host workspace</param>
        /// <param name="transferGroupItem">the edited transfer group.</param>
        /// <param name="excludedEntities">The entities that should be excluded from UI.</param>
        public void Initialize(Workspace.IWorkspace workspace, TransferGroupItem transferGroupItem, List<Guid> excludedEntities)
        {
            // The order matters: the window and the archiver combo are initialized before
            // TransferGroupItem is set, because its change callback may call SelectFirstEntity on
            // the combo.
            Initialize(workspace);
            InitializeArchiverComboBrowser();

            TransferGroupItem = transferGroupItem;
            // The coverage flag is set again from the item's type after loading, matching the rule
            // used in OnTransferGroupItemChanged.
            IsCoverageSelectionEnabled = transferGroupItem.Type != TransferGroupType.EdgeTricklingTransfer && transferGroupItem.Type != TransferGroupType.Archive;
            // Entities are appended, so calling Initialize more than once accumulates exclusions.
            m_excludedEntities.AddRange(excludedEntities);
        }

        /// <summary>
        /// Initialize the combo browser for archiver
        /// </summary>
        private void InitializeArchiverComboBrowser()
        {
            // The destination picker is limited to role entities and shown through the destination
            // view. Refresh is called after the type lists are rebuilt.
            m_cbBrowserArchivers.Initialize(Workspace);
            m_cbBrowserArchivers.ViewType = typeof(TransferGroupRoleDestinationEntityBrowserView);

            m_cbBrowserArchivers.EntityTypes.Clear();
            m_cbBrowserArchivers.SelectableEntityTypes.Clear();

            m_cbBrowserArchivers.EntityTypes.Add(EntityType.Role, new byte[0]);
            m_cbBrowserArchivers.SelectableEntityTypes.Add(EntityType.Role);

            m_cbBrowserArchivers.Refresh();
        }

        /// <summary>
        /// Checks if this configuration is valid.
        /// </summary>
        private void RefreshIsConfigValid()
        {
            // The configuration is valid only with a non-empty name, at least one source and a
            // valid destination. For example, removing the last source makes it invalid.
            IsConfigValid = !string.IsNullOrEmpty(m_tbName.Text) &&
                            m_sources.Count > 0 &&
                            IsDestinationArchiverValid;
        }

        /// <summary>
        /// Validate that the destination archiver may be a source depending on the transfer group type.
        /// </summary>
        private void ValidateDestinationArchiver()
        {
            // Only archiver trickling can conflict with its destination. Every other type always
            // ends as valid.
            if (TransferType == TransferGroupType.ArchiverTrickling)
            {
                // Validate that if sources has some and destination archiver is configured, that archiver is not part of sources
                if (m_sources.Count > 0 && DestinationArchiver != Guid.Empty)
                {
                    // If the guid attached to any archiver entityitem is destination archiver, the configuration is invalid
                    if (m_sources.Where(s => s.Type == EntityType.Role).Any(entityItem => entityItem.Guid == DestinationArchiver))
                    {
                        IsDestinationArchiverValid = false;
                        return;
                    }
                }
            }

            // Reached when there is no conflict, when there are no sources, or when no destination
            // is set.
            IsDestinationArchiverValid = true;
        }
        #endregion
    }
}

/*
 * Keeps a WPF offline-sync schedule view in step with its presenter. Buttons and the Delete key
 * edit the presenter's schedule times, and list selection changes are mirrored into the
 * presenter's selected-times set. Initialize must run before the handlers that use m_presenter
 * fire, because it casts the presenter and attaches the presenter handlers. A threading timer,
 * created stopped, runs only while the presenter is active and in daily-schedule mode, and each
 * tick refreshes the next sync time on the UI dispatcher. Dispose releases that timer once.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using Lantedor.Epsilon.ModuleAccessControl.Configurations.AccessControlUnit;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using System.Threading;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    public partial class AccessControlUnitSynchronizationPage
    {
        #region Constants

        /// <summary>
        /// Period in seconds, multiplied by 1000 when the timer starts, so 60 gives a 60000 ms
        /// period.
        /// </summary>
        public const int OfflineSyncScheduleVisualCueUpdateInterval = 60;

        #endregion

        #region Member Variables

        private bool m_disposed; // (false is the default value)
        /// <summary>
        /// Created in the constructor and set to null only in Dispose.
        /// </summary>
        private Timer m_offlineSyncScheduleTimer;
        /// <summary>
        /// Stays null until Initialize casts the base Presenter into it.
        /// </summary>
        private AccessControlUnitSynchronizationPagePresenter m_presenter;

        #endregion

        #region Constructors

        public AccessControlUnitSynchronizationPage()
        {
            InitializeComponent();

            // Create a timer that is initially stopped.
            TimerCallback timerCallback = UpdateNextSynchTimeVisualCue;
            // Infinite due time and period mean no callback fires until
            // OnPropertyOfflineSyncModeDetailChanged calls Change.
            m_offlineSyncScheduleTimer = new Timer(timerCallback, null, Timeout.Infinite, Timeout.Infinite);

            // Register to the collection changed event.
            ((INotifyCollectionChanged)m_offlineSyncScheduleListBox.Items).CollectionChanged += OnOfflineSyncScheduleCollectionChanged;
        }

        

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated calls no-ops, so base.Dispose runs only once.
            if (!m_disposed)
            {
                // The timer is released only on explicit disposal, not when disposing is false.
                if (disposing && m_offlineSyncScheduleTimer != null)
                {
                    // Dispose our timer if still not disposed.
                    m_offlineSyncScheduleTimer.Dispose();

                    // Nullify for a better safeguard.
                    m_offlineSyncScheduleTimer = null;
                }

                base.Dispose(disposing);
                m_disposed = true;
            }
        }

        #endregion

        #region Event Handling

        void OnOfflineSyncScheduleAddTimeButtonClicked(object sender, RoutedEventArgs e)
        {
            // Display a modal dialog to get the right informations
            using (AccessControlUnitSynchronizationScheduleDlg dialog = new AccessControlUnitSynchronizationScheduleDlg())
            {
                // The dialog gets the presenter so it can work on the schedule, and the using
                // block disposes the dialog after the modal ShowDialog returns.
                dialog.Initialize(Workspace, m_presenter);
                dialog.ShowDialog();
            }
        }

        void OnOfflineSyncScheduleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions scroll, and when several items arrive together only the first is
            // brought into view.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Scroll into new interval if new schedule time is added
                m_offlineSyncScheduleListBox.ScrollIntoView(e.NewItems[0]);
            }
        }

        void OnOfflineSyncScheduleListBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                RemoveSelectedTimesFromOfflineSyncSchedule();
            }
        }

        void OnOfflineSyncScheduleListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Update the interval items.
            foreach (var item in e.RemovedItems)
            {
                // Removals come before additions so the set ends up matching the new selection,
                // and both casts require every list item to be a Time.
                m_presenter.OfflineSyncScheduleSelectedTimes.Remove((Sentinel.Common.Config.Time)item);
            }
            foreach (var item in e.AddedItems)
            {
                m_presenter.OfflineSyncScheduleSelectedTimes.Add((Sentinel.Common.Config.Time)item);
            }
        }

        void OnOfflineSyncScheduleRemoveTimeButtonClicked(object sender, RoutedEventArgs e)
        {
            RemoveSelectedTimesFromOfflineSyncSchedule();
        }

        void OnPresenterEmptyDailyScheduleEventRaised(object sender, EventArgs eventArgs)
        { 
            // Warns when the presenter reports an empty daily schedule; the box takes no input and
            // the result is ignored.
            EmoMessageBox.Show( Sentinel.Resources.TLanguage.GetString(9966), 
                                string.Empty,
                                TLanguage.GetString(25),
                                string.Empty,
                                EmoMessageBoxImage.Warning,
                                EmoMessageBoxInput.NoInput,
                                null);
        }

        void OnPresenterIsActiveChanged(object sender, EventArgs e)
        {
            // Forwards only presenter-raised changes, so timer state also follows activation and
            // not just mode changes.
            if (sender is AccessControlUnitSynchronizationPagePresenter)
            {
                OnPropertyOfflineSyncModeDetailChanged(sender, e);
            }
        }

        void OnPropertyOfflineSyncModeDetailChanged(object sender, EventArgs e)
        {
            // A sender of any other type gives null and the change is ignored.
            var presenter = sender as AccessControlUnitSynchronizationPagePresenter;

            if (presenter != null)
            {
                // Activate or not the timer
                if (presenter.IsActive && (presenter.OfflineSyncModeDetail == OfflineSynchronizationModeDetail.ScheduleDaily))
                {
                    // A due time of 0 refreshes at once, then every 60 × 1000 = 60000 ms while the
                    // page stays active in daily mode.
                    m_offlineSyncScheduleTimer.Change(0, OfflineSyncScheduleVisualCueUpdateInterval * 1000);
                }
                else
                {
                    // Any other state, inactive or a non-daily mode, stops the timer without
                    // releasing it.
                    m_offlineSyncScheduleTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        void OnSynchronizedButtonClicked(object sender, RoutedEventArgs e)
        {
            // A plain synchronize that needs no confirmation, unlike the restart variant below.
            m_presenter.SynchronizeUnit(resetFirmware: false);
        }

        void OnSynchronizeAndRestartButtonClicked(object sender, RoutedEventArgs e)
        {
            var synchronizeAndRestartText = string.Format("\"{0}\"", Sentinel.Resources.TLanguage.GetString(11761));
            // If the confirmation reports ModalData as its input the method returns; any other
            // outcome goes on to synchronize with resetFirmware set to true.
            if (EmoMessageBox.Show(TLanguage.GetString(871),
                                   string.Format(TLanguage.GetString(9967), synchronizeAndRestartText),
                                   TLanguage.GetString(1739),
                                   TLanguage.GetString(1740),
                                   EmoMessageBoxImage.Question,
                                   EmoMessageBoxInput.ModalData,
                                   null).Input == EmoMessageBoxInput.ModalData)
            {
                return;
            }

            m_presenter.SynchronizeUnit(resetFirmware: true);
        }

        #endregion

        #region Timer

        public void UpdateNextSynchTimeVisualCue(object state)
        {
            // Timer callbacks run on thread-pool threads, so CheckAccess is false there and the
            // refresh is queued on the UI dispatcher instead of touching bound state off-thread.
            if (Dispatcher.CheckAccess())
            { 
                m_presenter.UpdateNextOfflineSyncTimeOfDailySchedule();
            }
            else
            {
                // Allow to update UI with the worker thread
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(()=> m_presenter.UpdateNextOfflineSyncTimeOfDailySchedule()));
            }
        }

        #endregion

        #region Overrides

        protected override void Initialize()
        {
            base.Initialize();

            // Get a reference to the presenter
            m_presenter = (AccessControlUnitSynchronizationPagePresenter)Presenter;

            // Bind to the weekdays for editing
            m_dayOfWeekDayComboBox.ItemsSource = m_presenter.WeekDaysResourceItems.Where( weekDayResourceItem => weekDayResourceItem.WeekDay !=  WeekDays.WeekDayFlags);
            
            // The converter from the page resources needs the entity guid and the time zone
            // service to convert times; it is skipped if the resource is missing or of another
            // type.
            var converter = Resources["UtcTimeToLocalStringConverter"] as UtcTimeToLocalStringConverter;
            if (converter != null)
            {
                converter.EntityGuid = m_presenter.EntityGuid;
                converter.TimeZoneService = Workspace.Services.Get<ITimeZoneService>();
            }

            // Calls the override below so the presenter handlers are attached.
            SubscribePresenter();
        }

        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();

            // The null check means nothing is attached while the presenter has not been cast yet.
            if (m_presenter != null)
            {
                m_presenter.PropertyOfflineSyncModeDetailChanged += OnPropertyOfflineSyncModeDetailChanged;
                m_presenter.IsActiveChanged += OnPresenterIsActiveChanged;
                m_presenter.EmptyDailyScheduleEventRaised += OnPresenterEmptyDailyScheduleEventRaised;
            }
        }

        protected override void UnsubscribePresenter()
        {
            if (m_presenter != null)
            {
                m_presenter.PropertyOfflineSyncModeDetailChanged -= OnPropertyOfflineSyncModeDetailChanged;
                m_presenter.IsActiveChanged -= OnPresenterIsActiveChanged;
                m_presenter.EmptyDailyScheduleEventRaised -= OnPresenterEmptyDailyScheduleEventRaised;
                // base.UnsubscribePresenter is reached only when a presenter was set.
                base.UnsubscribePresenter();
            }
        }

        private void RemoveSelectedTimesFromOfflineSyncSchedule()
        {
            // An empty selection returns without removing anything or refreshing the next sync
            // time.
            if (m_presenter.OfflineSyncScheduleSelectedTimes.Count == 0)
            {
                return;
            }

            // Copy the list to a list a so we can modify the original
            var selectionList = new Sentinel.Common.Config.Time[m_presenter.OfflineSyncScheduleSelectedTimes.Count];
            // Iterates over a snapshot, since removing times can change the list selection and,
            // through the selection handler, the selected set itself.
            m_presenter.OfflineSyncScheduleSelectedTimes.CopyTo(selectionList, 0);

            // Remove intervals from the collection
            foreach (Sentinel.Common.Config.Time time in selectionList)
            {
                m_presenter.OfflineSyncScheduleTimes.Remove(time);
            }

            // Recomputes the next sync time at once rather than waiting for the next timer tick.
            m_presenter.UpdateNextOfflineSyncTimeOfDailySchedule();
        }

        #endregion
    }
}

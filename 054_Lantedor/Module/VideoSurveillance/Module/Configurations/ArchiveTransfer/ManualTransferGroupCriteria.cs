// Written from its callers in 054 (the manual transfer dialog's criteria, bound by its XAML and copied into the
// transfer group's configuration when the transfer starts).
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    public class ManualTransferGroupCriteria : INotifyPropertyChanged
    {
        /// <summary>
        /// A new instance starts with IsEverything true and every other flag false. The ints start
        /// at 0, the dates at DateTime.MinValue and the enums at their zero value.
        /// </summary>
        private bool m_isEverything = true;
        private bool m_areAlarmsEnabled, m_areBookmarksEnabled, m_areInputTriggersEnabled, m_areMotionEventsEnabled;
        private bool m_areVideoAnalyticsEventsEnabled, m_areOfflineArchivesEnabled, m_areProtectedVideosEnabled;
        private bool m_areAdditionalTimeRangesEnabled;
        /// <summary>
        /// Nothing here checks the range of these ints. Any value, including zero or a negative
        /// one, is stored and reported as changed.
        /// </summary>
        private int m_recordBeforeEventTime, m_recordAfterEventTime, m_timeRangePeriodValue;
        private bool m_isEditingConnectionWaitTime, m_isEditingEventTimes, m_isEditingSimultaneousDownload;
        private TimeRangePicker.RangeMode m_timeRangeMode;
        private TimeRangePicker.TimeUnit m_timeRangePeriodUnit;
        private DateTime m_timeRangeStart, m_timeRangeStop;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// IsEverything is stored on its own: setting it neither clears nor sets the event flags
        /// below, so a reader must decide which one wins when both are set.
        /// </summary>
        public bool IsEverything { get => m_isEverything; set => Set(ref m_isEverything, value); }
        public bool AreAlarmsEnabled { get => m_areAlarmsEnabled; set => Set(ref m_areAlarmsEnabled, value); }
        public bool AreBookmarksEnabled { get => m_areBookmarksEnabled; set => Set(ref m_areBookmarksEnabled, value); }
        public bool AreInputTriggersEnabled { get => m_areInputTriggersEnabled; set => Set(ref m_areInputTriggersEnabled, value); }
        public bool AreMotionEventsEnabled { get => m_areMotionEventsEnabled; set => Set(ref m_areMotionEventsEnabled, value); }
        public bool AreVideoAnalyticsEventsEnabled { get => m_areVideoAnalyticsEventsEnabled; set => Set(ref m_areVideoAnalyticsEventsEnabled, value); }
        public bool AreOfflineArchivesEnabled { get => m_areOfflineArchivesEnabled; set => Set(ref m_areOfflineArchivesEnabled, value); }
        public bool AreProtectedVideosEnabled { get => m_areProtectedVideosEnabled; set => Set(ref m_areProtectedVideosEnabled, value); }
        public bool AreAdditionalTimeRangesEnabled { get => m_areAdditionalTimeRangesEnabled; set => Set(ref m_areAdditionalTimeRangesEnabled, value); }

        /// <summary>How much video before an event is transferred with it (the transfer group's offload before).</summary>
        public int RecordBeforeEventTime { get => m_recordBeforeEventTime; set => Set(ref m_recordBeforeEventTime, value); }
        /// <summary>How much video after an event is transferred with it.</summary>
        public int RecordAfterEventTime { get => m_recordAfterEventTime; set => Set(ref m_recordAfterEventTime, value); }

        /// <summary>
        /// The five time-range values are independent. Nothing here keeps start before stop or ties
        /// start, stop, period value or unit to the chosen mode.
        /// </summary>
        public TimeRangePicker.RangeMode TimeRangeMode { get => m_timeRangeMode; set => Set(ref m_timeRangeMode, value); }
        public DateTime TimeRangeStart { get => m_timeRangeStart; set => Set(ref m_timeRangeStart, value); }
        public DateTime TimeRangeStop { get => m_timeRangeStop; set => Set(ref m_timeRangeStop, value); }
        public int TimeRangePeriodValue { get => m_timeRangePeriodValue; set => Set(ref m_timeRangePeriodValue, value); }
        public TimeRangePicker.TimeUnit TimeRangePeriodUnit { get => m_timeRangePeriodUnit; set => Set(ref m_timeRangePeriodUnit, value); }

        /// <summary>True while the user edits the connection wait time, the event times or the simultaneous transfers.</summary>
        public bool IsEditingConnectionWaitTime { get => m_isEditingConnectionWaitTime; set => Set(ref m_isEditingConnectionWaitTime, value); }
        public bool IsEditingEventTimes { get => m_isEditingEventTimes; set => Set(ref m_isEditingEventTimes, value); }
        public bool IsEditingSimultaneousDownload { get => m_isEditingSimultaneousDownload; set => Set(ref m_isEditingSimultaneousDownload, value); }

        /// <summary>
        /// Set compares with object.Equals, which boxes value types, and returns early on an equal
        /// value, so setting a property to what it already holds raises nothing. [CallerMemberName]
        /// fills name with the calling property's name, so each setter reports itself. For example,
        /// setting AreAlarmsEnabled from false to true stores true and raises "AreAlarmsEnabled";
        /// setting it to true again does nothing.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            // The field is assigned before the event fires, so a handler that reads the property
            // sees the new value. The null-conditional call skips the event when there are no
            // subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

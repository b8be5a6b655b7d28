/*
 * Dialog for adding one offline-synchronization schedule entry through the presenter handed to
 * Initialize, either one single time or a repeating series between a start and end time at a fixed
 * interval. The two radio buttons switch which input panel is enabled, and the Save handler reads
 * the checked one to choose which presenter overload to call. The time-scale combo box sets the
 * allowed range of the interval spinner, and GetTimeIntervalInMinute turns spinner plus scale into
 * minutes. Initialize must run before Save, since both add methods use the stored presenter.
 */
#region

using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config;
using Button = System.Windows.Controls.Button;
using RadioButton = System.Windows.Controls.RadioButton;
using StackPanel = System.Windows.Controls.StackPanel;

#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations.AccessControlUnit
{
    /// <summary>
    /// Interaction logic for AccessControlUnitSynchronizationScheduleDlg.xaml
    /// </summary>
    public partial class AccessControlUnitSynchronizationScheduleDlg
    {
        public enum TimeScale
        {
            [Lantedor.Synergis.Common.Enumerations.Enumeration(ResourceId = 3729)]
            Minutes,
            [Lantedor.Synergis.Common.Enumerations.Enumeration(ResourceId = 777)]
            Hours
        }

        private AccessControlUnitSynchronizationPagePresenter m_presenter;

        /// <summary>
        /// Defaults open on a single occurrence with a one-hour interval whose range is 1 to 24
        /// hours, matching the Hours branch of the time-scale handler.
        /// </summary>
        public AccessControlUnitSynchronizationScheduleDlg()
        {
            InitializeComponent();
            m_singleRecurrenceRadioButton.IsChecked = true;
            m_timeScaleComboBox.Enumeration = typeof(TimeScale);
            m_timeScaleComboBox.SelectedItem = TimeScale.Hours;
            m_timeIntervalNumUpDown.Value = 1;
            m_timeIntervalNumUpDown.Minimum = 1;
            m_timeIntervalNumUpDown.Maximum = 24;
            var now = DateTime.Now;
            // The recurring period defaults to cover all of today, from 00:00:00 to 23:59:59.
            m_startPeriodDateTimePicker.Value = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            m_endPeriodDateTimePicker.Value = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
        }
        #region Initialization and Workspace interface's implementations

        /// <summary>
        /// Keeps the presenter that receives the new schedule entries; the add methods dereference
        /// it without a null check.
        /// </summary>
        public void Initialize(IWorkspace workspace, AccessControlUnitSynchronizationPagePresenter presenter)
        {
            base.Initialize(workspace);
            m_presenter = presenter;
        }
        #endregion

        #region Operations

        /// <summary>
        /// Get the time continuum in minutes
        /// </summary>
        /// <returns></returns>
        private int GetTimeIntervalInMinute()
        {
            // Unlike the selection-changed handler, which returns quietly, a missing or foreign
            // selection here is an error, because no interval can be computed.
            if (!(m_timeScaleComboBox.SelectedItem is TimeScale))
            {
                throw new InvalidCastException();
            }

            var timeScale = (TimeScale)m_timeScaleComboBox.SelectedItem;
            var timeInterval = (int)m_timeIntervalNumUpDown.Value;

            switch (timeScale)
            {
                case TimeScale.Minutes:
                    return timeInterval;
                case TimeScale.Hours:
                    // Hours are scaled to minutes, so a spinner value of 3 with Hours selected
                    // gives 180.
                    return timeInterval * 60;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Add a single occurrence schedule to schedule configuration manager.
        /// </summary>
        private void AddSingleTimeToOfflineSyncSchedule()
        {
            m_presenter.AddToOfflineSyncSchedule(new Time(m_singleTimeDateTimePicker.Value), true);
        }

        /// <summary>
        /// Add a recurring schedule to schedule configuration manager with a specified start time, end time, and interval.
        /// </summary>
        private void AddTimeSequenceToOfflineSyncSchedule()
        {
            // The interval passed is always in minutes, whichever scale the user picked.
            m_presenter.AddToOfflineSyncSchedule(new Time(m_startPeriodDateTimePicker.Value), new Time(m_endPeriodDateTimePicker.Value), GetTimeIntervalInMinute());
        }
        #endregion

        #region Events

        /// <summary>
        /// Triggered when clicking on the <i>Cancel</i> button. Close this schedule editor.
        /// </summary>
        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        /// <summary>
        /// Triggered when clicking on the <i> Save </i> Button. Save changes on the created or edited schedule and close this schedule editor.
        /// </summary>
        private void OnButtonSaveAndCloseClicked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both null and false count as unchecked.
            if (m_singleRecurrenceRadioButton.IsChecked != null && m_singleRecurrenceRadioButton.IsChecked.Value)
            {
                AddSingleTimeToOfflineSyncSchedule();
            }
            else if (m_multiRecurrenceRadioButton.IsChecked != null && m_multiRecurrenceRadioButton.IsChecked.Value)
            {
                AddTimeSequenceToOfflineSyncSchedule();
            }

            // The dialog reports success even when neither radio button is checked and nothing was
            // added.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Triggered when selecting the single occurrence recurrence.
        /// </summary>
        private void OnRadioSingleRecurrenceChecked(object sender, RoutedEventArgs e)
        {
            m_singleRecurrencePanel.IsEnabled = true;
            m_multiRecurrencePanel.IsEnabled = false;
        }

        /// <summary>
        /// Triggered when selecting the multiple occurrences recurrence.
        /// </summary>
        private void OnRadioMultiReccurenceChecked(object sender, RoutedEventArgs e)
        {
            m_singleRecurrencePanel.IsEnabled = false;
            m_multiRecurrencePanel.IsEnabled = true;
        }

        /// <summary>
        /// Narrows or widens the interval spinner's bounds to the selected unit, so the same number
        /// means minutes or hours.
        /// </summary>
        private void OnComboBoxTimeScaleSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!(m_timeScaleComboBox.SelectedItem is TimeScale))
            {
                return;
            }

            var timeScale = (TimeScale)m_timeScaleComboBox.SelectedItem;

            switch (timeScale)
            {
                case TimeScale.Minutes:
                    // In minutes the interval ranges from 15 to 60; in hours it ranges from 1 to
                    // 24.
                    m_timeIntervalNumUpDown.Maximum = 60;
                    m_timeIntervalNumUpDown.Minimum = 15;
                    break;

                case TimeScale.Hours:
                    m_timeIntervalNumUpDown.Minimum = 1;
                    m_timeIntervalNumUpDown.Maximum = 24;
                    break;
            }
        }
        #endregion
    }
}

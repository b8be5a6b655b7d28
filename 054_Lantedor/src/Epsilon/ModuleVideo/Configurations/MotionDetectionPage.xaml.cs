/*
 * Hosts the motion detection settings page, which shows one tab per schedule and edits the motion
 * detection and zones for the selected schedule through two child controls, then sends every user
 * change to the presenter. The presenter holds the data per schedule: UpdateMotionDetections
 * rebuilds the schedule tabs from it, and schedule or zone selection loads the matching entry into
 * the controls. A single zone control instance is moved between tab items with SetContent rather
 * than created per tab. The m_isRefreshing flag is set during rebuilds and disposal so that events
 * raised by the controls then are not written back to the presenter. A calibration flag disables
 * the page and starts a zone test while sensitivity calibration runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Configuration;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.Themes;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// Event data raised when sensitivity calibration starts; the page reads only the mode to
    /// choose which zone test to run.
    /// </summary>
    public class SensitivityCalibrationStartedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Set only by the constructor, so the mode cannot change after the event is raised.
        /// </summary>
        public SensitivityCalibrationMode CalibrationMode { get; private set; }

        #endregion

        #region Constructors

        public SensitivityCalibrationStartedEventArgs(SensitivityCalibrationMode calibrationMode)
        {
            this.CalibrationMode = calibrationMode;
        }
        #endregion
    }

    /// <summary>
    /// Interaction logic for MotionDetectionPage.xaml
    /// </summary>
    public partial class MotionDetectionPage : ConfigurationSubPageView
    {
        #region Fields

        /// <summary>
        /// Typed view of the base Presenter, assigned in Initialize; every handler that reads it
        /// needs Initialize to have run first.
        /// </summary>
        private MotionDetectionPagePresenter m_presenter;
        private bool m_isRefreshing = false; // Indicates if the control is currently refreshing.
        private bool m_isSensitivityCalibrationActive = false; // Indicates if sensitivity calibration is active.
        /// <summary>
        /// Created lazily by UpdateMotionDetections and set to null again by Dispose, so it stays
        /// null until the first rebuild.
        /// </summary>
        private MotionDetectionConfigurationCtl m_motionDetecionConfigurationCtl;
        /// <summary>
        /// Kept so that UpdateMotionDetections can hand it to the detection control when it is
        /// created; SetVideoMotion must come before the rebuild, or null is passed.
        /// </summary>
        private IVideoMotion m_videoMotion;
        /// <summary>
        /// Created with the page and shared by every schedule and zone tab; it is re-parented with
        /// SetContent instead of being recreated.
        /// </summary>
        private MotionZoneConfigurationCtl m_motionZoneConfigurationCtl = new MotionZoneConfigurationCtl();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionDetectionPage"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public MotionDetectionPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tears down the child controls after the base disposal, removing handlers before
        /// disposing each control so that no callback reaches a disposed page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Any event the controls raise while being cleared or disposed is ignored by the
                // handlers instead of being sent to the presenter; the finally block restores the
                // flag even if a disposal throws.
                m_isRefreshing = true;

                try
                {
                    UnsubscribeMotionZoneConfigurationCtl();

                    if (m_motionZoneConfigurationCtl != null)
                    {
                        m_motionZoneConfigurationCtl.Dispose();
                        m_motionZoneConfigurationCtl = null;
                    }

                    UnsubscribeMotionDetectionConfigurationCtl();

                    if (m_motionDetecionConfigurationCtl != null)
                    {
                        m_motionDetecionConfigurationCtl.Dispose();
                        m_motionDetecionConfigurationCtl = null;
                    }

                    if (m_scheduleTabControl != null)
                    {
                        m_scheduleTabControl.Clear();
                        m_scheduleTabControl.Dispose();
                        m_scheduleTabControl = null;
                    }
                }
                finally
                {
                    m_isRefreshing = false;
                }
            }
        }

        #region Configuration changed

        /// <summary>
        /// While refreshing or calibrating, the edit is not sent to the presenter, but the zone
        /// control is still given the current motion detection so both controls show the same
        /// object.
        /// </summary>
        private void OnMotionDetectionConfigurationChanged(object sender, EventArgs e)
        {
            if(m_isRefreshing == false && m_isSensitivityCalibrationActive == false)
            {
                m_presenter.UpdateMotionDetection(m_presenter.CurrentSchedule, m_motionDetecionConfigurationCtl.MotionDetection);
            }
            m_motionZoneConfigurationCtl.MotionDetection = m_motionDetecionConfigurationCtl.MotionDetection;
        }

        /// <summary>
        /// Adding a zone uses the same path as any other configuration change.
        /// </summary>
        private void OnMotionDetectionZoneAdded(object sender, EventArgs e)
        {
            OnMotionDetectionConfigurationChanged(sender, e);
        }

        /// <summary>
        /// Unlike the general change handler, this checks only the refresh flag, so zone edits
        /// reach the presenter even while calibration is active.
        /// </summary>
        private void OnMotionDetectionZoneChanged(object sender, EventArgs e)
        {
            if (m_isRefreshing == false)
            {
                m_presenter.UpdateMotionDetection(m_presenter.CurrentSchedule, m_motionDetecionConfigurationCtl.MotionDetection);
            }
        }

        private void OnMotionDetectionZoneRemoved(object sender, EventArgs e)
        {
            OnMotionDetectionConfigurationChanged(sender, e);
        }

        /// <summary>
        /// With no current schedule (Guid.Empty) there is no motion detection to show, so the zone
        /// tab is left empty.
        /// </summary>
        private void OnMotionDetectionZoneSelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            if (m_presenter.CurrentSchedule != Guid.Empty)
            {
                m_motionZoneConfigurationCtl.UpdateMotionDetectionZone(m_motionDetecionConfigurationCtl.SelectedMotionZone);
                e.Item.SetContent(m_motionZoneConfigurationCtl);
            }
        }

        #endregion

        #region Schedule changed

        /// <summary>
        /// Looks up the schedule entity that was just added as a tab; a schedule found with
        /// IsArchiverFriendly false is taken off again and a warning lists the reasons, built from
        /// resource strings as lines that start with "- ".
        /// </summary>
        private void OnScheduleAdded(object sender, EntityTabAddedEventArgs e)
        {
            IBOSchedule schedule = base.Presenter.Proxy.EntityManager.GetEntity<IBOSchedule>(e.EntityGuid);
            
            if (schedule != null && !schedule.IsArchiverFriendly)
            {
                m_scheduleTabControl.RemoveSchedule(e.EntityGuid);
                EmoMessageBox.Show(TLanguage.GetString(6934), TLanguage.GetString(6935) + "\r\n"
                                        + @"- " + TLanguage.GetString(6936) + "\r\n"
                                        + @"- " + TLanguage.GetString(6937) + "\r\n"
                                        + @"- " + TLanguage.GetString(6938), 
                                        TLanguage.GetString(25), EmoMessageBoxImage.Warning);
            }
            else
            {
                // During a rebuild, tabs are added for entries the presenter already holds, so the
                // flag stops them from being added to it a second time.
                if (m_isRefreshing == false)
                {
                    m_presenter.AddMotionDetection(e.EntityGuid);
                }
            }
        }

        /// <summary>
        /// As with adding, removals during a refresh or teardown are not forwarded to the
        /// presenter.
        /// </summary>
        private void OnScheduleRemoved(object sender, EntityTabRemovedEventArgs e)
        {
            if (m_isRefreshing == false)
            {
                m_presenter.RemoveMotionDetection(e.EntityGuid);
            }
        }

        /// <summary>
        /// An empty Guid means no tab is selected, so the current schedule keeps its earlier value.
        /// </summary>
        private void OnScheduleSelectionChanged(object sender, TabSelectionChangedEventArgs e)
        {
            if (m_scheduleTabControl.SelectedEntity == Guid.Empty)
            {
                return;
            }

            m_presenter.CurrentSchedule = m_scheduleTabControl.SelectedEntity;

            // Schedules with no entry in the presenter's dictionary leave the tab without content.
            if (m_presenter.MotionDetections.ContainsKey(m_presenter.CurrentSchedule))
            {
                // The zone control is fed first so that it already has the motion detection and
                // capabilities when the detection control below selects a zone tab.
                m_motionZoneConfigurationCtl.MotionDetection = m_presenter.MotionDetections[m_presenter.CurrentSchedule];
                m_motionZoneConfigurationCtl.Capabilities = m_presenter.MotionDetectionCapabilities;

                // Encryption is read from the device's EncryptionEnabled flag, as in the rebuild.
                bool encryptionEnabled = m_presenter.Device != null && m_presenter.Device.EncryptionEnabled;

                m_motionDetecionConfigurationCtl.UpdateMotionDetection(
                    m_presenter.MotionDetections[m_presenter.CurrentSchedule],
                    m_presenter.MotionDetectionCapabilities,
                    m_presenter.CameraApplicationAnalyticsCapabilities,
                    m_presenter.MotionDetectionMaximumZoneNumber,
                    m_presenter.MotionDetectionDefaultSensitivity,
                    encryptionEnabled);

                // The detection control moves into the newly selected schedule tab; as a single
                // instance it can belong to only one tab at a time.
                e.Item.SetContent(m_motionDetecionConfigurationCtl);

                // The detection control may have no selected zone tab, for example when the
                // schedule has no zones, in which case the zone control is not placed.
                ConfigurationTabItem zoneTabItem = m_motionDetecionConfigurationCtl.SelectedMotionZoneTabItem;

                if (zoneTabItem != null)
                {
                    m_motionZoneConfigurationCtl.UpdateMotionDetectionZone(m_motionDetecionConfigurationCtl.SelectedMotionZone);
                    zoneTabItem.SetContent(m_motionZoneConfigurationCtl);
                }
            }
        }
        #endregion

        #region Calibration

        /// <summary>
        /// Calibration blocks any push to the presenter from the configuration change handler and
        /// disables the whole page until the end event arrives.
        /// </summary>
        private void OnMotionDetectionSensitivityCalibrationStarted(object sender, SensitivityCalibrationStartedEventArgs e)
        {
            m_isSensitivityCalibrationActive = true;
            // Disable the control to prevent any other action while the calibration is active.
            IsEnabled = !m_isSensitivityCalibrationActive;

            // Stop detection test mode if active
            if (m_motionZoneConfigurationCtl.IsTesting)
            {
                // A test that is still running is stopped first so that only the test chosen by
                // the calibration mode is active.
                m_motionZoneConfigurationCtl.StopTest();
            }

            // A mode that matches none of the three cases leaves the page disabled with no test
            // running.
            switch (e.CalibrationMode)
            {
                case SensitivityCalibrationMode.CurrentZone:
                    m_motionZoneConfigurationCtl.TestZone();
                    break;
                case SensitivityCalibrationMode.AllZones:
                    m_motionZoneConfigurationCtl.TestAllZones();
                    break;
                case SensitivityCalibrationMode.AllMotion:
                    m_motionZoneConfigurationCtl.ViewAllMotion();
                    break;
            }
        }

        private void OnMotionDetectionSensitivityCalibrationEnded(object sender, EventArgs e)
        {
            m_isSensitivityCalibrationActive = false;
            // When calibration is no longer active, the control is enabled and detection test mode is stopped.
            IsEnabled = !m_isSensitivityCalibrationActive;
            // StopTest is called with no IsTesting check, so it also runs when the calibration
            // mode started no test.
            m_motionZoneConfigurationCtl.StopTest();
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Forwards activation to the zone control, the only child that keeps a video motion
        /// source.
        /// </summary>
        public void Activate()
        {
            m_motionZoneConfigurationCtl.Activate();
        }

        /// <summary>
        /// Only the zone control's source is released; m_videoMotion still holds the reference for
        /// the next rebuild.
        /// </summary>
        public void ReleaseVideoMotion()
        {
            m_motionZoneConfigurationCtl.ReleaseVideoMotion();
        }

        /// <summary>
        /// The zone control gets the source at once, while the detection control receives it only
        /// on the next UpdateMotionDetections.
        /// </summary>
        public void SetVideoMotion(IVideoMotion videoMotion)
        {
            m_motionZoneConfigurationCtl.SetVideoMotion(videoMotion);
            m_videoMotion = videoMotion;
        }

        /// <summary>
        /// Stop calibration
        /// </summary>
        public void StopSensitivityCalibration()
        {
            // Only forwards when a calibration is running, so calling this at other times does
            // nothing.
            if (m_isSensitivityCalibrationActive)
            {
                m_motionDetecionConfigurationCtl.StopSensitivityCalibration();
            }
        }

        /// <summary>
        /// Updates the motion detection mask.
        /// </summary>
        public void UpdateMotionDetectionMask()
        {
            // Delegates to the zone control, which draws the mask for the motion detection it
            // currently holds.
            m_motionZoneConfigurationCtl.UpdateMotionDetectionMask();
        }

        /// <summary>
        /// Updates all the motion detection in the view.
        /// </summary>
        public void UpdateMotionDetections()
        {
            // Rebuilds the schedule tabs from the presenter's dictionary; the flag makes the
            // handlers skip presenter updates for tab adds, clears and reselection raised during
            // the rebuild.
            m_isRefreshing = true;
            try
            {
                // Saved before Clear so that the same schedule can be selected again after the
                // tabs are recreated.
                Guid currentSchedule = m_scheduleTabControl.SelectedEntity;

                m_scheduleTabControl.Clear();

                // Handlers are removed before Initialize and added back afterwards, so repeated
                // rebuilds do not attach each handler more than once.
                UnsubscribeMotionDetectionConfigurationCtl();

                if(m_motionDetecionConfigurationCtl == null)
                    m_motionDetecionConfigurationCtl = new MotionDetectionConfigurationCtl();

                m_motionDetecionConfigurationCtl.SetVideoMotion(m_videoMotion);

                // Each connection value falls back to a default when the presenter has no unit,
                // device or stream: empty strings, Guid.Empty, input 0 and an Unknown encoder.
                string ipAddress = m_presenter.Unit != null ? m_presenter.Unit.IPAddress : string.Empty;
                string userName = m_presenter.Unit != null ? m_presenter.Unit.Username : string.Empty;
                string password = m_presenter.Unit?.Password?.ToUnsecureString();
                Guid extensionId = m_presenter.Unit != null ? m_presenter.Unit.ExtensionId : Guid.Empty;
                int inputId = m_presenter.Device != null ? m_presenter.Device.InputNumber : 0;
                VideoCompressionAlgorithm encoder = m_presenter.Stream != null ? m_presenter.Stream.VideoCompressionAlgorithm : VideoCompressionAlgorithm.Unknown;
                string configurationContent = String.Empty;
                bool encryptionEnabled = m_presenter.Device != null && m_presenter.Device.EncryptionEnabled;
                // The device's XML configuration is passed only when both unit and device exist
                // and the unit's manufacturer matches one fixed name; otherwise an empty string is
                // passed.
                if (m_presenter.Device != null && m_presenter.Unit != null)
                {
                    if (m_presenter.Unit.Manufacturer == "Axis")
                        configurationContent = m_presenter.Device.XmlConfig;
                }

                m_motionDetecionConfigurationCtl.Initialize(Workspace, extensionId, encoder, userName, password, ipAddress, inputId, configurationContent, encryptionEnabled);

                SubscribeMotionDetectionConfigurationCtl();

                // The binding source is a bool computed once here, so the enabled state reflects
                // the read-only setting at rebuild time and does not follow later changes.
                m_motionDetecionConfigurationCtl.SetBinding(UIElement.IsEnabledProperty, new System.Windows.Data.Binding { Source = !ControlBehavior.GetIsReadOnly(this) });

                // One tab is added per presenter entry, in the dictionary's enumeration order.
                foreach(KeyValuePair<Guid, IMotionDetection> motionDetection in m_presenter.MotionDetections)
                {
                    m_scheduleTabControl.AddSchedule(motionDetection.Key);
                }

                m_scheduleTabControl.SelectEntity(currentSchedule);
            }
            finally
            {
                m_isRefreshing = false;
            }
        }

        /// <summary>
        /// Does nothing after Dispose has set the zone control to null.
        /// </summary>
        public void UpdateRecording()
        {
            if (m_motionZoneConfigurationCtl != null)
            {
                m_motionZoneConfigurationCtl.Recording = m_presenter.Recording;
            }
        }
        #endregion

        /// <summary>
        /// Must run before any handler or update method, because those read m_presenter and the
        /// initialized tab and zone controls.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            m_presenter = (MotionDetectionPagePresenter)Presenter;

            m_scheduleTabControl.Initialize(Workspace);
            m_motionZoneConfigurationCtl.Initialize(Workspace);

            // The zone control is subscribed once here for the page's life, whereas the detection
            // control is subscribed on each rebuild.
            SubscribeMotionZoneConfigurationCtl();
        }

        /// <summary>
        /// Subscribes the motion detection configuration control events.
        /// </summary>
        private void SubscribeMotionDetectionConfigurationCtl()
        {
            // Does nothing until UpdateMotionDetections has created the control.
            if(m_motionDetecionConfigurationCtl != null)
            {
                m_motionDetecionConfigurationCtl.MotionDetectionConfigurationChanged += OnMotionDetectionConfigurationChanged;
                m_motionDetecionConfigurationCtl.MotionDetectionZoneAdded += OnMotionDetectionZoneAdded;
                m_motionDetecionConfigurationCtl.MotionDetectionZoneRemoved += OnMotionDetectionZoneRemoved;
                m_motionDetecionConfigurationCtl.MotionDetectionZoneSelectionChanged += OnMotionDetectionZoneSelectionChanged;
                m_motionDetecionConfigurationCtl.SensitivityCalibrationEnded += OnMotionDetectionSensitivityCalibrationEnded;
                m_motionDetecionConfigurationCtl.SensitivityCalibrationStarted += OnMotionDetectionSensitivityCalibrationStarted;
            }
        }
    
        /// <summary>
        /// Subscribes the motion detection zone configuration control events.
        /// </summary>
        private void SubscribeMotionZoneConfigurationCtl()
        {
            // Paired with UnsubscribeMotionZoneConfigurationCtl, which Dispose calls before
            // disposing the control.
            m_motionZoneConfigurationCtl.MotionDetectionZoneChanged += OnMotionDetectionZoneChanged;
        }

        /// <summary>
        /// Unsubscribes the motion detection configuration control events.
        /// </summary>
        private void UnsubscribeMotionDetectionConfigurationCtl()
        {
            // Null check allows this to run in the first rebuild and in Dispose, before the
            // control exists or after it has been released.
            if (m_motionDetecionConfigurationCtl != null)
            {
                m_motionDetecionConfigurationCtl.MotionDetectionConfigurationChanged -= OnMotionDetectionConfigurationChanged;
                m_motionDetecionConfigurationCtl.MotionDetectionZoneAdded -= OnMotionDetectionZoneAdded;
                m_motionDetecionConfigurationCtl.MotionDetectionZoneRemoved -= OnMotionDetectionZoneRemoved;
                m_motionDetecionConfigurationCtl.MotionDetectionZoneSelectionChanged -= OnMotionDetectionZoneSelectionChanged;
                m_motionDetecionConfigurationCtl.SensitivityCalibrationEnded -= OnMotionDetectionSensitivityCalibrationEnded;
                m_motionDetecionConfigurationCtl.SensitivityCalibrationStarted -= OnMotionDetectionSensitivityCalibrationStarted;
            }
        }

        /// <summary>
        /// Unsubscribes the motion detection zone configuration control events.
        /// </summary>
        private void UnsubscribeMotionZoneConfigurationCtl()
        {
            // No null check, so this must run before Dispose sets the zone control to null.
            m_motionZoneConfigurationCtl.MotionDetectionZoneChanged -= OnMotionDetectionZoneChanged;
        }

        #endregion
    }
}

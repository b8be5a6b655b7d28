/*
 * Lets the user choose how cameras record and, when the wizard finishes, writes that choice into
 * the archiver role configuration. Initialize binds the recording control to a schedule list that
 * CleanUp seeds with a single all-week "always" item, and the add, edit and delete commands change
 * that list through RecordingScheduleDlg. In the compact edition the control shows a detailed
 * view. There, LoadRole finds the archiver role and its agent, and LoadRecordingInfo and
 * LoadDefaultDisk fill VideoRecording and the remote path, which Save later writes back through
 * SaveDefaultDisk and SaveRecordingInfo. Otherwise Save turns the chosen mode, or each listed
 * schedule, into a map from schedule id to archiving mode and applies that map to each archiver
 * role the entity query returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Windows.Data.Certificates;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Windows.Data;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Module.Configurations.Camera;
using Lantedor.VideoSurveillance.Module.Wizards.InitialConfiguration;
using Lantedor.VideoSurveillance.Windows.Controls.Recording.RecordingSchedule;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs.InitialConfigurationWizard
{
    /// <summary>
    /// Interaction logic for RecordingSettingsPage.xaml
    /// </summary>
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    public partial class RecordingSettingsPage : Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase, IInitialConfigurationWizardPage
    {
        /// <summary>
        /// Schedules shown in the control's scheduled archiving list, bound in Initialize. After
        /// CleanUp it holds just the shared always item. The add command only appends items with
        /// IsAlwaysSchedule false, and the delete command refuses the always item, so the list
        /// never holds more than one always item.
        /// </summary>
        private ObservableCollection<RecordingScheduleItem> m_recordingSchedules = new ObservableCollection<RecordingScheduleItem>();

        public static readonly DependencyProperty RecordingModeProperty = DependencyProperty.Register("RecordingMode", typeof(RecordingMode), typeof(RecordingSettingsPage));

        public static readonly DependencyProperty VideoRecordingProperty = DependencyProperty.Register(nameof(VideoRecording), typeof(VideoRecordingInfo), typeof(RecordingSettingsPage), new PropertyMetadata());

        /// <summary>
        /// Gets an indicator specifying if the page is available to be shown
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// You must override have this property to let the wizard control know that it can proceed to the next screen.
        /// </summary>
        public override bool IsStateValid
        {
            get { return true; }
        }

        /// <summary>
        /// Controls the general positioning for all of the wizardPage controls in the entire Initial Configuration Wizard
        /// The wizard will sort the controls according to their priority value. (Numeric 0 - and up)
        /// </summary>
        public int Priority
        {
            get { return 260; }
        }

        /// <summary>
        /// The selected recording mode
        /// </summary>
        public RecordingMode RecordingMode
        {
            get { return (RecordingMode)GetValue(RecordingModeProperty); }
            set { SetValue(RecordingModeProperty, value); }
        }

        /// <summary>
        /// The scheuled archiving page title
        /// </summary>
        public override string StepTitle => TLanguage.GetString(5412);

        public VideoRecordingInfo VideoRecording
        {
            get => (VideoRecordingInfo)GetValue(VideoRecordingProperty);
            set => SetValue(VideoRecordingProperty, value);
        }

        public RecordingSettingsPage()
        {
            InitializeComponent();

            // Gives VideoRecording an object from the start, so LoadFrom in LoadRecordingInfo and
            // the detailed branch of Save have something to fill or read even before any role data
            // is loaded.
            VideoRecording = new VideoRecordingInfo();
        }

        private void OnCommandAddCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Adding is always allowed; marking the event handled stops the routed query from
            // bubbling further up the tree.
            e.CanExecute = true;
            e.Handled = true;
        }

        private void OnCommandAddExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            using (var recordingSchedulDlg = new RecordingScheduleDlg())
            {
                recordingSchedulDlg.Initialize(Workspace);
                // A schedule is added only when the dialog returns true. A cancelled or closed
                // dialog leaves the list unchanged. New items are never flagged as the always
                // schedule.
                if (recordingSchedulDlg.ShowDialog() == true)
                {
                    m_recordingSchedules.Add(new RecordingScheduleItem(
                        recordingSchedulDlg.ScheduleName,
                        recordingSchedulDlg.ArchivingMode,
                        recordingSchedulDlg.Coverage));
                }
            }
        }
        private void OnCommandDeleteCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // With nothing selected, CanExecute keeps its default of false, so delete is disabled.
            // With the always item selected it is also disabled, which keeps that item in the
            // list.
            var schedule = m_camerasRecordingControl.SelectedItem as RecordingScheduleItem;
            if (schedule != null)
            {
                e.CanExecute = !schedule.IsAlwaysSchedule;
            }
            e.Handled = true;
        }

        private void OnCommandDeleteExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var schedule = m_camerasRecordingControl.SelectedItem as RecordingScheduleItem;
            // The selection is checked again here because the command can run with a stale or
            // empty selection.
            if (schedule != null)
            {
                m_recordingSchedules.Remove(schedule);
            }
        }

        private void OnCommandEditCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_camerasRecordingControl.SelectedItem != null;
            e.Handled = true;
        }

        private void OnCommandEditExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var schedule = m_camerasRecordingControl.SelectedItem as RecordingScheduleItem;
            if (schedule != null)
            {
                using (var recordingSchedulDlg = new RecordingScheduleDlg())
                {
                    recordingSchedulDlg.Initialize(Workspace);
                    recordingSchedulDlg.ScheduleName = schedule.Name;
                    recordingSchedulDlg.ArchivingMode = schedule.ArchivingMode;
                    recordingSchedulDlg.Coverage = schedule.Coverage;
                    // The always item opens with IsScheduleReadOnly set, while its name, mode and
                    // coverage are still passed in like any other item's.
                    recordingSchedulDlg.IsScheduleReadOnly = schedule.IsAlwaysSchedule;

                    // Changes are copied back only on a true result. Because Name, ArchivingMode
                    // and Coverage are dependency properties, the bound list view updates in place
                    // without re-adding the item.
                    if (recordingSchedulDlg.ShowDialog() == true)
                    {
                        schedule.Name = recordingSchedulDlg.ScheduleName;
                        schedule.ArchivingMode = recordingSchedulDlg.ArchivingMode;
                        schedule.Coverage = recordingSchedulDlg.Coverage;

                    }
                }
            }
        }

        /// <summary>
        /// Build a summary for the review page.
        /// This function does not need to call the parent wizard page
        /// </summary>
        /// <param name="summary"></param>
        public override void BuildSummary(ref Collection<TreeViewItem> summary)
        {
            // The summary line is the label followed by the display name of the selected mode;
            // that name comes from the resource id on the enum value's attribute.
            var recordingMode = string.Format("{0}: {1}", TLanguage.GetString(268435604),
                    TLanguage.GetString(RecordingMode.GetEnumerationAttribute().ResourceId));

            summary.Add(new TreeViewItem { Header = recordingMode });
        }

        /// <summary>
        /// Drive groups from the agent whose id is the default group id. SaveDefaultDisk serializes
        /// exactly this list back onto the agent.
        /// </summary>
        private readonly List<XmlDriveGroup> m_diskGroups = new List<XmlDriveGroup>();
        /// <summary>
        /// Built once and reused by each CleanUp call, so edits made to the always item's mode
        /// remain on the same instance.
        /// </summary>
        private RecordingScheduleItem m_alwaysSchedule;
        /// <summary>
        /// First archiver role found by LoadRole, together with the agent from that role's first
        /// agent id; both stay null until an archiver role is found.
        /// </summary>
        private IBORole m_role;
        private IBOArchiverAgent m_agent;
        /// <summary>
        /// First enabled drive of the default group; its parent folder becomes the control's
        /// RemotePath.
        /// </summary>
        private XmlDrive m_defaultDisk;

        public override void Initialize()
        {
            base.Initialize();

            // The control must be initialized with the workspace before its enum and list sources
            // are replaced below.
            m_camerasRecordingControl.Initialize(Workspace);

            if (FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                // The compact edition drops Scheduled and RemoteEvent from the choices. For that
                // reason the detailed branch of Save only has to handle the remaining always-style
                // modes and None.
                m_camerasRecordingControl.m_recordingEnum.ItemsSource = System.Enum.GetValues(typeof(RecordingMode)).Cast<RecordingMode>().Except(new[]
                {
                    RecordingMode.Scheduled, RecordingMode.RemoteEvent
                }).ToArray();
            }

            m_camerasRecordingControl.m_lvScheduledArchivingModes.ItemsSource = m_recordingSchedules;

            // CleanUp runs last because it fills the list that was just bound and reads the
            // control's detailed-view flag, which it also sets.
            CleanUp();
        }

        /// <summary>
        /// This function is invoked when a user clicks "finish" on the wizard
        /// </summary>
        public override void Save()
        {
            base.Save();

            // Without a proxy there is no entity manager to write to, so nothing beyond the base
            // save happens.
            if (Proxy == null)
            {
                return;
            }

            if (m_camerasRecordingControl.ShowDetailedConfig)
            {
                // Only the first scheduled archiving mode loaded from the role is rewritten, and
                // only for the three modes listed below. Any other mode leaves the loaded modes as
                // they are.
                if (VideoRecording.ScheduledArchivingModes != null && VideoRecording.ScheduledArchivingModes.Count >= 1)
                {
                    switch (RecordingMode)
                    {
                        case RecordingMode.AlwaysNoVideoAnalytics:
                            VideoRecording.ScheduledArchivingModes[0].ArchivingMode = ArchivingMode.ActivatedNoVideoAnalytics;
                            break;

                        case RecordingMode.AlwaysVideoAnalyticsOnly:
                            VideoRecording.ScheduledArchivingModes[0].ArchivingMode = ArchivingMode.VideoAnalyticsOnly;
                            break;

                        case RecordingMode.None:
                            VideoRecording.ScheduledArchivingModes[0].ArchivingMode = ArchivingMode.Disabled;
                            break;
                    }
                }

                // The disk is saved before the recording settings. Each of the two methods shows
                // its own warning and returns false on failure, and the other is still attempted.
                SaveDefaultDisk();
                SaveRecordingInfo();

                return;
            }

            // Maps each schedule id to the archiving mode used while that schedule is active.
            // Dictionary.Add throws on a repeated key, which the single always item in the list
            // avoids.
            var recordingSchedules = new Dictionary<Guid, ArchivingMode>();
            switch (RecordingMode)
            {
                case RecordingMode.None:
                    recordingSchedules.Add(Guids.AlwaysSchedule, ArchivingMode.Disabled);
                    break;

                case RecordingMode.AlwaysVideoAnalyticsOnly:
                    recordingSchedules.Add(Guids.AlwaysSchedule, ArchivingMode.VideoAnalyticsOnly);
                    break;

                case RecordingMode.AlwaysNoVideoAnalytics:
                    recordingSchedules.Add(Guids.AlwaysSchedule, ArchivingMode.ActivatedNoVideoAnalytics);
                    break;

                case RecordingMode.RemoteEvent:
                    // Remote event recording is stored as the always schedule running in
                    // ActivatedVideoAnalytics mode.
                    recordingSchedules.Add(Guids.AlwaysSchedule, ArchivingMode.ActivatedVideoAnalytics);
                    break;

                case RecordingMode.Scheduled:

                    foreach (var recordingSchedule in m_recordingSchedules)
                    {
                        if (recordingSchedule.IsAlwaysSchedule)
                        {
                            recordingSchedules.Add(Guids.AlwaysSchedule, recordingSchedule.ArchivingMode);
                        }
                        else
                        {
                            // Every user-defined schedule becomes a new recording schedule entity.
                            // Its coverage is serialized into XmlData, and its entity guid becomes
                            // the key that ties the archiving mode to it.
                            var schedule = Proxy.EntityManager.CreateEntity<IBOSchedule>(EntityType.Schedule);
                            schedule.Name = recordingSchedule.Name;
                            schedule.CoverageType = CoverageType.Undefined;
                            schedule.ScheduleType = ScheduleType.Recording;
                            schedule.XmlData = CoverageSerializer.Serialize(recordingSchedule.Coverage);

                            recordingSchedules.Add(schedule.EntityGuid, recordingSchedule.ArchivingMode);
                        }
                    }
                    break;
            }

            // Asks for role entities limited to the Archiver external system type, so the schedule
            // map is applied to each archiver role the query returns.
            var query = new EntityPageQuery();
            query.EntityTypes.Add(EntityType.Role, Array.Empty<byte>());
            query.EntityExternalSystemTypes = new List<ExternalSystemType> { ExternalSystemType.Archiver };

            var result = Proxy.EntityManager.ExecuteEntityQuery(query);
            if (result != null)
            {
                foreach (Guid guid in result.Results)
                {
                    ApplyArchivingSchedules(guid, recordingSchedules);
                }
            }
        }

        /// <summary>
        /// Replaces the complete list of scheduled archiving modes stored in one role's specific
        /// XML with the entries of the map. Roles with empty XML, or XML that fails to deserialize,
        /// are left untouched.
        /// </summary>
        private void ApplyArchivingSchedules(Guid archiverGuid, Dictionary<Guid, ArchivingMode> recordingSchedules)
        {
            var role = Proxy.EntityManager.GetEntity<IBORole>(archiverGuid);
            if (role != null)
            {
                var specificXml = role.SpecificXml;
                if (!string.IsNullOrEmpty(specificXml))
                {
                    // Get Previous Video Archiver Role legacy data
                    var archiverRole = XmlArchiverRole.Deserialize(specificXml);

                    if (archiverRole != null)
                    {
                        // Older role data can lack a recording section, so one is created before
                        // the list is cleared and refilled.
                        if (archiverRole.Recording == null)
                        {
                            archiverRole.Recording = new VideoRecordingXml();
                        }

                        archiverRole.Recording.ScheduledArchivingModes.Clear();
                        foreach (var recordingSchedule in recordingSchedules)
                        {
                            archiverRole.Recording.ScheduledArchivingModes.Add(
                                new ScheduledArchivingModeXml(recordingSchedule.Key, recordingSchedule.Value));
                        }

                        // Assigning SpecificXml is the only step that changes the role. Every step
                        // before it works on the deserialized copy.
                        role.SpecificXml = XmlBusinessObjectBase.Serialize(archiverRole, typeof(XmlArchiverRole), true);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the page to its defaults: the list holds only the always item, the mode is
        /// AlwaysNoVideoAnalytics, and in the detailed view the current role settings and default
        /// disk are loaded.
        /// </summary>
        private void CleanUp()
        {
            m_recordingSchedules.Clear();

            if (m_alwaysSchedule == null)
            {
                var weeklyCoverage = new WeeklyCoverage();
                // Each day of the week gets its own clone of the all-day coverage, so the seven
                // days do not share one object.
                foreach (DayOfWeek item in Enum.GetValues(typeof(DayOfWeek)))
                {
                    weeklyCoverage[item] = (DailyCoverage)DailyCoverage.AllDay.Clone();
                }

                m_alwaysSchedule = new RecordingScheduleItem(TLanguage.GetString(73),
                    ArchivingMode.ActivatedNoVideoAnalytics,
                    weeklyCoverage);
                        m_alwaysSchedule.IsAlwaysSchedule = true;
            }

            m_recordingSchedules.Add(m_alwaysSchedule);

            // The detailed view is shown exactly when the compact edition is active, matching the
            // reduced mode list set up in Initialize.
            m_camerasRecordingControl.ShowDetailedConfig = FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact;

            RecordingMode = RecordingMode.AlwaysNoVideoAnalytics;

            if (m_camerasRecordingControl.ShowDetailedConfig)
            {
                // LoadRecordingInfo has to run first, because it calls LoadRole, which sets the
                // m_agent that LoadDefaultDisk reads.
                LoadRecordingInfo();
                LoadDefaultDisk();
            }
        }

        private void LoadDefaultDisk()
        {
            m_diskGroups.Clear();

            var proxy = Workspace.Proxy;

            var driveGroups = new List<XmlDriveGroup>();
            if (m_agent != null)
            {
                // Drive groups that fail to deserialize are skipped, and with no agent the list
                // stays empty, so no default disk is found.
                foreach (var serializedDriveGroup in m_agent.DriveGroups)
                {
                    var driveGroup = XmlDriveGroup.Deserialize(serializedDriveGroup);
                    if (driveGroup != null)
                    {
                        driveGroups.Add(driveGroup);
                    }
                }
            }

            var query = new EntityGuidQuery();
            foreach (XmlDriveGroup driveGroup in driveGroups)
            {
                if (driveGroup.AssociatedCameras != null)
                {
                    foreach (XmlEncoderDiskInfo encoderDiskInfo in driveGroup.AssociatedCameras)
                    {
                        query.AddQuery(encoderDiskInfo.EncoderId, EntityType.Camera, (ValidFlags.Name | ValidFlags.Enabled | ValidFlags.EntityView));
                    }
                }
            }

            //Resolver all entities GUIDs in a single shot before processing data  (will ensure that Missing DM Entities will be requested by cache if necessary)
            proxy.EntityManager.ExecuteEntityQuery(query);

            foreach (XmlDriveGroup driveGroup in driveGroups)
            {
                // Only groups with the default group id are kept, both for display here and for
                // writing back in SaveDefaultDisk.
                if (driveGroup.Id == XmlDriveGroup.DefaultDiskGroupId)
                {
                    m_diskGroups.Add(driveGroup);

                    var disk = driveGroup.Drives.FirstOrDefault(x => x.Enabled);
                    if (disk != null)
                    {
                        m_defaultDisk = disk;
                        // RemotePath becomes the drive's full path cut at the last backslash. For
                        // "D:\Video\Archive" the index is 8 and the result is "D:\Video". For
                        // "D:\Video" the index is 2, which is bumped to 3 so the result keeps the
                        // backslash as "D:\".
                        var lastIndex = disk.FullPath.LastIndexOf(@"\", StringComparison.InvariantCulture);

                        if (lastIndex.Equals(0x2))
                        {
                            ++lastIndex;
                        }

                        m_camerasRecordingControl.RemotePath = disk.FullPath.Remove(lastIndex, disk.FullPath.Length - lastIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the archiver role's recording and encryption settings into VideoRecording. When
        /// the role XML is empty or has no recording section, an empty VideoRecordingXml is used
        /// instead.
        /// </summary>
        private void LoadRecordingInfo()
        {
            LoadRole();

            if (m_role != null)
            {
                var recording = new VideoRecordingXml();
                var schedules = new List<ScheduledArchivingMode>();

                var specificXml = m_role.SpecificXml;
                XmlArchiverRole xmlArchiverRole = null;
                if (!string.IsNullOrEmpty(specificXml))
                {
                    xmlArchiverRole = XmlArchiverRole.Deserialize(specificXml);
                    if (xmlArchiverRole != null && xmlArchiverRole.Recording != null)
                    {
                        recording = xmlArchiverRole.Recording;
                    }
                }

                foreach (var scheduledArchivingMode in recording.ScheduledArchivingModes)
                {
                    // Schedules that no longer resolve to an entity are left out of the display
                    // list. The recording object passed to LoadFrom still contains their entries.
                    var schedule = Workspace.Proxy.EntityManager.GetEntity<IBOSchedule>(scheduledArchivingMode.Schedule);

                    if (schedule != null)
                    {
                        var mode = new ScheduledArchivingMode();
                        mode.ArchivingMode = scheduledArchivingMode.ArchivingMode;
                        mode.ScheduleId = scheduledArchivingMode.Schedule;
                        mode.ScheduleName = schedule.Name;
                        mode.Icon = EntityImage.GetSmallImage(Workspace.Proxy, scheduledArchivingMode.Schedule);
                        schedules.Add(mode);
                    }
                }

                VideoRecording.LoadFrom(recording, schedules);
                // Encryption state and certificates are loaded only when the role XML has an
                // encryption section; otherwise VideoRecording keeps its current values.
                if (xmlArchiverRole != null && xmlArchiverRole.Encryption != null)
                {
                    VideoRecording.IsEncryptionEnabled = xmlArchiverRole.Encryption.Enabled;
                    VideoRecording.SetCertificates(xmlArchiverRole.Encryption.EncryptionCertificates);
                }
            }
        }

        /// <summary>
        /// Scans the main server's roles in order and keeps the first one whose role type is
        /// Archiver. If none matches, m_role and m_agent keep whatever they held before.
        /// </summary>
        private void LoadRole()
        {
            foreach (Guid roleGuid in Proxy.EntityManager.MainServer.Roles)
            {
                var role = Proxy.EntityManager.GetEntity<IBORole>(roleGuid);

                if (role != null)
                {
                    if (role.RoleType == RoleGuids.Archiver)
                    {
                        m_role = role;

                        if (m_role != null)
                        {
                            m_agent = Proxy.EntityManager.GetEntity<IBOArchiverAgent>(m_role.Agents.FirstOrDefault());
                        }

                        break;
                    }
                }
            }
        }

        private void RebootRole()
        {
            if (m_role != null && Workspace != null && Workspace.Proxy != null)
            {
                // Make a quick disabling enabling to generate a role change notification that will reboot the archiver
                m_role.Disabled = true;
                // The disabled state is pushed with UpdateDS before the role is enabled again.
                Workspace.Proxy.EntityManager.UpdateDS();
                m_role.Disabled = false;
            }
        }

        private bool SaveDefaultDisk()
        {
            // An invalid path stops the disk save with a warning before any drive setting is
            // changed.
            if (!m_camerasRecordingControl.IsPathValid)
            {
                EmoMessageBox.Show(TLanguage.GetString(6925), string.Empty, TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                return false;
            }

            // The drive groups are rewritten and the role restarted only when a default disk
            // exists and its file path differs from the path entered in the control.
            if (m_defaultDisk != null && !m_defaultDisk.FilePath.Equals(m_camerasRecordingControl.RemotePath))
            {
                m_defaultDisk.FilePath = m_camerasRecordingControl.RemotePath;
                m_defaultDisk.MinDriveSpace = 2048; //hard coding 2048 in MB, this is needed to be consistent with the Archiver wizard

                var serializedGroups = m_diskGroups.Select(group => group.Serialize()).ToList();
                if (m_agent != null)
                {
                    // The agent's drive groups are replaced by the serialized groups in
                    // m_diskGroups, which holds only the default groups loaded earlier.
                    m_agent.DriveGroups = serializedGroups;
                }

                RebootRole();
            }

            return true;
        }

        private bool SaveRecordingInfo()
        {
            LoadRole(); // Make sure m_role is not null. Thick client sometimes does not loads it.

            // When the role has no XML, a fresh XmlArchiverRole is filled, so the role receives
            // the page's settings on a blank configuration.
            var xmlArchiverRole = new XmlArchiverRole();
            if (m_role != null)
            {
                var specificXml = m_role.SpecificXml;
                if (!string.IsNullOrEmpty(specificXml))
                {
                    xmlArchiverRole = XmlArchiverRole.Deserialize(specificXml);
                }

                if (xmlArchiverRole != null)
                {
                    if (xmlArchiverRole.Recording == null)
                    {
                        xmlArchiverRole.Recording = new VideoRecordingXml();
                    }
                    if (xmlArchiverRole.Encryption == null)
                    {
                        xmlArchiverRole.Encryption = new EncryptionXml();
                    }
                    VideoRecording.ExportTo(xmlArchiverRole.Recording);
                    xmlArchiverRole.Encryption.Enabled = VideoRecording.IsEncryptionEnabled;
                    // With encryption on, at least one certificate must expire after the current
                    // UTC time. For example, a single certificate that expired yesterday makes Any
                    // false, so the method warns and returns false before SpecificXml is written
                    // and the role is left unchanged.
                    if (VideoRecording.IsEncryptionEnabled &&
                        VideoRecording.Certificates.Any(x => x.ExpirationTime.ToUniversalTime() > DateTime.UtcNow) == false)
                    {
                        EmoMessageBox.Show("Make sure to add at least one valid encryption certificate.", string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                        return false;
                    }
                    // The stored certificate list is cleared and rebuilt from every certificate on
                    // VideoRecording, including expired ones, as long as one valid certificate
                    // exists.
                    xmlArchiverRole.Encryption.EncryptionCertificates.Clear();
                    foreach (var certificate in VideoRecording.Certificates.Select(x => x.CertificateString))
                    {
                        xmlArchiverRole.Encryption.EncryptionCertificates.Add(certificate);
                    }
                    m_role.SpecificXml = XmlBusinessObjectBase.Serialize(xmlArchiverRole, typeof(XmlArchiverRole), true);
                    return true;
                }
            }

            return false;
        }

        #region RecordingSchedule

        /// <summary>
        /// One row in the schedule list. Name, mode and coverage are dependency properties so that
        /// edits made in place refresh the bound view, while IsAlwaysSchedule is a plain flag that
        /// is set once, for the shared always item.
        /// </summary>
        class RecordingScheduleItem : DependencyObject
        {
            public static readonly DependencyProperty ArchivingModeProperty = DependencyProperty.Register("ArchivingMode", typeof(ArchivingMode), typeof(RecordingScheduleItem));
            public static readonly DependencyProperty CoverageProperty = DependencyProperty.Register("Coverage", typeof(WeeklyCoverage), typeof(RecordingScheduleItem));
            public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(RecordingScheduleItem));

            public ArchivingMode ArchivingMode
            {
                get { return (ArchivingMode)GetValue(ArchivingModeProperty); }
                set { SetValue(ArchivingModeProperty, value); }
            }
            public WeeklyCoverage Coverage
            {
                get { return (WeeklyCoverage)GetValue(CoverageProperty); }
                set { SetValue(CoverageProperty, value); }
            }
            public bool IsAlwaysSchedule { get; set; }
            public string Name
            {
                get { return (string)GetValue(NameProperty); }
                set { SetValue(NameProperty, value); }
            }
            public RecordingScheduleItem(string name, ArchivingMode archivingMode, WeeklyCoverage coverage)
            {
                ArchivingMode = archivingMode;
                Coverage = coverage;
                Name = name;
            }
        }

        #endregion
    }
}

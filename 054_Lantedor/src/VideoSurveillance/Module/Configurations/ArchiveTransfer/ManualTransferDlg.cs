/*
 * Collects the settings for a one-off archive transfer, either a backup or a trickling transfer to
 * a destination archiver, and on OK turns them into a start-transfer action passed to the archive
 * transfer service. Times, destination, transfer type and counters are dependency properties,
 * while the chosen sources live in a private observable collection. Changes to the sources, the
 * start or end time, the destination, or the destination's running state each re-run the
 * validation that sets IsConfigValid. Initialize must be called with the workspace and service
 * before OK is pressed, because it stores the service and fills the archiver picker and the
 * transfer type list. On OK, the selected type picks one of two builders, and both serialize the
 * same criteria produced by GetTransferGroupConfig.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.BusinessObjects;
using Lantedor.Platform.BusinessObjects.Definition.Roles;
using Lantedor.Platform.Common.Interfaces.Reportbase.Restrictions;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Data;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Windows.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    /// <summary>
    /// Interaction logic for ManualTransferDlg.xaml. Dialog box to set the properties
    /// when starting a manual archive transfer.
    /// </summary>
    public partial class ManualTransferDlg : WorkspaceWindow
    {
        /// <summary>
        /// Holds the event filters, time ranges and editing flags for the transfer. Every handler
        /// and builder below reads it or writes to it, so the constructor assigns it before
        /// anything else can run.
        /// </summary>
        internal ManualTransferGroupCriteria Criterias
        {
            get
            {
                return (ManualTransferGroupCriteria)GetValue(CriteriasProperty);
            }
            set
            {
                SetValue(CriteriasProperty, value);
            }
        }

        /// <summary>
        /// The sources handler is attached before InitializeComponent so that any change made to
        /// the collection while the XAML loads still triggers validation. Loaded is attached last,
        /// so the defaults for times and transfer type are applied only once the window is
        /// displayed.
        /// </summary>
        public ManualTransferDlg()
        {
            //Default settings
            Criterias = new ManualTransferGroupCriteria();

            m_sources.CollectionChanged += OnSourcesCollectionChanged;
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Releases the archiver picker only when disposing explicitly. The field is nulled
        /// afterwards so that the control is not used again once it has been released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_cbBrowserArchivers.Dispose();
                m_cbBrowserArchivers = null;
            }
            base.Dispose(disposing);
        }

        public Guid DestinationArchiver
        {
            get
            {
                return (Guid)GetValue(DestinationArchiverProperty);
            }
            set
            {
                SetValue(DestinationArchiverProperty, value);
            }
        }

        /// <summary>
        /// Starts as Guid.Empty, which means no destination is chosen. Each change revalidates both
        /// the destination and the overall configuration.
        /// </summary>
        public static readonly DependencyProperty DestinationArchiverProperty = DependencyProperty.Register("DestinationArchiver", typeof(Guid), typeof(ManualTransferDlg),
                                                                              new PropertyMetadata(Guid.Empty, OnPropertyDestinationArchiverChanged));

        public static readonly DependencyProperty CriteriasProperty = DependencyProperty.Register("Criterias", typeof(ManualTransferGroupCriteria), typeof(ManualTransferDlg),
                                                                              new PropertyMetadata(null));

        /// <summary>
        /// Static dependency-property callback. It forwards to the instance, and ignores any object
        /// that is not this dialog.
        /// </summary>
        private static void OnPropertyDestinationArchiverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as ManualTransferDlg;
            if (self != null)
            {
                self.OnDestinationArchiverChanged();
            }
        }

        public DateTime EndTime
        {
            get
            {
                return (DateTime)GetValue(EndTimeProperty);
            }
            set
            {
                SetValue(EndTimeProperty, value);
            }
        }

        /// <summary>
        /// Defaults to DateTime.MaxValue, and StartTime defaults to DateTime.MinValue, until
        /// OnLoaded replaces both. Changing either one re-runs RefreshIsConfigValid.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(DateTime), typeof(ManualTransferDlg), new PropertyMetadata(DateTime.MaxValue, OnPropertyTimeChangeChanged));

        /// <summary>
        /// Computed only by RefreshIsConfigValid. It starts false, so the dialog stays invalid
        /// until the first refresh finds at least one source and a valid time range.
        /// </summary>
        public bool IsConfigValid
        {
            get
            {
                return (bool)GetValue(IsConfigValidProperty);
            }
            set
            {
                SetValue(IsConfigValidProperty, value);
            }
        }

        /// <summary>
        /// Set only by ValidateDestinationArchiver. It defaults to true, because without a
        /// destination or without sources there is nothing that could conflict.
        /// </summary>
        public bool IsDestinationArchiverValid
        {
            get
            {
                return (bool)GetValue(IsDestinationArchiverValidProperty);
            }
            set
            {
                SetValue(IsDestinationArchiverValidProperty, value);
            }
        }

        /// <summary>
        /// Each read returns a new read-only wrapper over the same collection. Callers see later
        /// changes to it but cannot add or remove items themselves.
        /// </summary>
        public ReadOnlyObservableCollection<EntityItem> Sources
        {
            get
            {
                return new ReadOnlyObservableCollection<EntityItem>(m_sources);
            }
        }

        public DateTime StartTime
        {
            get
            {
                return (DateTime)GetValue(StartTimeProperty);
            }
            set
            {
                SetValue(StartTimeProperty, value);
            }
        }

        public TransferGroupType TransferType
        {
            get
            {
                return (TransferGroupType)GetValue(TransferTypeProperty);
            }
            set
            {
                SetValue(TransferTypeProperty, value);
            }
        }

        public string TransferTypeDescription
        {
            get
            {
                return (string)GetValue(TransferTypeDescriptionProperty);
            }
            set
            {
                SetValue(TransferTypeDescriptionProperty, value);
            }
        }

        /// <summary>
        /// The default depends on the transfer type, 3 for trickling and 1 for backup, and
        /// UpdateTransferTypeDescriptionDefaults resets it whenever the type changes.
        /// </summary>
        public int SimultaneousDownload
        {
            get
            {
                return (int)GetValue(SimultaneousDownloadProperty);
            }
            set
            {
                SetValue(SimultaneousDownloadProperty, value);
            }
        }

        /// <summary>
        /// The service must be stored here before OK is pressed, because OnButtonOkClicked calls it
        /// without a null check. The archiver queries need the workspace proxy, so the base
        /// Initialize(workspace) runs first.
        /// </summary>
        public void Initialize(IWorkspace workspace, IArchiveTransferService archiveTransferService)
        {
            Initialize(workspace);
            m_archiveTransferService = archiveTransferService;

            PrefetchArchivers();
            InitializeArchiverComboBrowser();
        }

        /// <summary>
        /// Decides whether trickling is offered, by counting valid streaming archiver roles and,
        /// where needed, related playback or unit entities. Backup is not added here, because
        /// OnLoaded adds it unconditionally.
        /// </summary>
        private void PrefetchArchivers()
        {
            //Query archivers
            var query = new ExternalSystemPageQuery { ExternalSystemTypes = { ExternalSystemType.StreamingArchiver } };
            query.ValidFlag = ValidFlags.Logical | ValidFlags.Physical;
            var queryResult = Workspace.Proxy.EntityManager.ExecuteEntityQuery(query);

            // With two or more archivers there is always a possible source and a separate
            // destination, so trickling is offered with no further checks.
            if (queryResult.ResultCount > 1)
            {
                //If more than 1, user can select between trickle or backup
                m_cbTransfertType.Enumerations.Add(TransferGroupType.ArchiverTrickling);
            }
            else if (queryResult.ResultCount == 1)
            {
                //If there is only one, must not have a NVR with integrated archiver
                //Trickling only if there is a source unit
                var queryStreamingPlayback = new ExternalSystemPageQuery { ExternalSystemTypes = { ExternalSystemType.StreamingPlayback } };
                queryStreamingPlayback.ValidFlag = ValidFlags.Logical | ValidFlags.Physical;
                // With exactly one archiver, any valid streaming playback system is enough to
                // offer trickling.
                if (Workspace.Proxy.EntityManager.ExecuteEntityQuery(queryStreamingPlayback).ResultCount > 0)
                {
                    m_cbTransfertType.Enumerations.Add(TransferGroupType.ArchiverTrickling);
                }
                else
                {
                    //For roles using internal archiver, trickling is possible if the source unit is in Bridged storage mode.
                    var querySourceUnit = new ExternalSystemPageQuery { ExternalSystemTypes = { ExternalSystemType.unit } };
                    querySourceUnit.ValidFlag = ValidFlags.Logical | ValidFlags.Physical;
                    // Otherwise trickling is offered only if at least one valid unit exists. With
                    // zero archivers no branch runs, and backup stays the only type.
                    if (Workspace.Proxy.EntityManager.ExecuteEntityQuery(querySourceUnit).ResultCount > 0)
                    {
                        m_cbTransfertType.Enumerations.Add(TransferGroupType.ArchiverTrickling);
                    }
                }
            }
        }

        /// <summary>
        /// Shared callback for both StartTime and EndTime, so either bound changing recomputes
        /// IsConfigValid.
        /// </summary>
        private static void OnPropertyTimeChangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as ManualTransferDlg;
            if (self != null)
            {
                self.RefreshIsConfigValid();
            }
        }

        public TimeSpan TimeOfDay
        {
            get
            {
                return (TimeSpan)GetValue(TimeOfDayProperty);
            }
            set
            {
                SetValue(TimeOfDayProperty, value);
            }
        }

        public TransferDateFlag DaysOfWeek
        {
            get
            {
                return (TransferDateFlag)GetValue(DaysOfWeekProperty);
            }
            set
            {
                SetValue(DaysOfWeekProperty, value);
            }
        }

        /// <summary>
        /// TimeOfDay and DaysOfWeek are only declared here. No other member in this class reads
        /// them, so they take no part in the config that is sent.
        /// </summary>
        public static readonly DependencyProperty TimeOfDayProperty =
            DependencyProperty.Register("TimeOfDay", typeof(TimeSpan), typeof(ManualTransferDlg), new PropertyMetadata(TimeSpan.Zero));

        public static readonly DependencyProperty DaysOfWeekProperty =
            DependencyProperty.Register("DaysOfWeek", typeof(TransferDateFlag), typeof(ManualTransferDlg), new PropertyMetadata(TransferDateFlag.None));

        /// <summary>
        /// Starts as backup. Each change reloads the description and the default simultaneous
        /// download count, but does not re-run validation.
        /// </summary>
        public static readonly DependencyProperty TransferTypeProperty =
            DependencyProperty.Register("TransferType", typeof(TransferGroupType), typeof(ManualTransferDlg),
            new PropertyMetadata(TransferGroupType.ArchiverBackup, OnPropertyTransferTypeChanged));

        public static readonly DependencyProperty IsConfigValidProperty =
            DependencyProperty.Register("IsConfigValid", typeof(bool), typeof(ManualTransferDlg), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true, matching the state where no conflict between the destination and the
        /// sources is possible.
        /// </summary>
        public static readonly DependencyProperty IsDestinationArchiverValidProperty =
            DependencyProperty.Register("IsDestinationArchiverValid", typeof(bool), typeof(ManualTransferDlg), new PropertyMetadata(true));

        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.Register("StartTime", typeof(DateTime), typeof(ManualTransferDlg),
            new PropertyMetadata(DateTime.MinValue, OnPropertyTimeChangeChanged));

        public static readonly DependencyProperty TransferTypeDescriptionProperty =
            DependencyProperty.Register("TransferTypeDescription", typeof(string), typeof(ManualTransferDlg), new PropertyMetadata(""));

        /// <summary>
        /// Defaults to the trickling limit of 3, even though the initial transfer type is backup.
        /// UpdateTransferTypeDescriptionDefaults, called from OnLoaded, then sets it to 1.
        /// </summary>
        public static readonly DependencyProperty SimultaneousDownloadProperty =
            DependencyProperty.Register("SimultaneousDownload", typeof(int), typeof(ManualTransferDlg), new PropertyMetadata(DefaultMaxSimultaneousArchiverTrickling));

        /// <summary>
        /// Builds an action for the current type and starts it. If no action is built, the dialog
        /// simply stays open.
        /// </summary>
        private void OnButtonOkClicked(object sender, RoutedEventArgs e)
        {
            StartArchiverTransferAction action = null;

            // A type with no case here leaves action null, so OK does nothing for it.
            switch (TransferType)
            {
                case TransferGroupType.ArchiverTrickling:
                    TransferResultCode tricklingResultCode;
                    var tricklingAction = BuildTricklingAction(out tricklingResultCode);
                    if (tricklingAction != null && tricklingResultCode == TransferResultCode.Successful)
                    {
                        action = tricklingAction;
                    }
                    break;

                case TransferGroupType.ArchiverBackup:
                    TransferResultCode backupResultCode;
                    var backupAction = BuildBackupAction(out backupResultCode);
                    if (backupAction != null && backupResultCode == TransferResultCode.Successful)
                    {
                        action = backupAction;
                    }
                    break;
            }

            // Setting DialogResult to true closes the window when it is shown modally, and reports
            // success to the caller of ShowDialog.
            if (action != null)
            {
                m_archiveTransferService.StartManualTransfer(action.TransferGroupId, action);
                DialogResult = true;
            }
        }

        #region Commands

        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Opens an entity browser set up for the current transfer type, and adds each entity the
        /// user picks as a source.
        /// </summary>
        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            using (var dlg = new EntityBrowserDlg())
            {
                dlg.Initialize(Workspace);
                dlg.CanSelectEntityType = true;
                dlg.Title = TLanguage.GetString(10220);
                dlg.ActionText = TLanguage.GetString(15);

                switch (TransferType)
                {
                    case TransferGroupType.ArchiverTrickling:
                        dlg.OverrideProvider(EntityType.Partition, typeof(TransferGroupArchiverTricklingSourceEntityBrowserView));
                        dlg.OverrideProvider(EntityType.Role, typeof(TransferGroupRoleSourceEntityBrowserView));
                        dlg.OverrideProvider(EntityType.None, typeof(TransferGroupAllSourceEntityBrowserView));
                        break;

                    case TransferGroupType.ArchiverBackup:
                        dlg.OverrideProvider(EntityType.Partition, typeof(TransferGroupBackupSourceEntityBrowserView));
                        dlg.OverrideProvider(EntityType.Role, typeof(TransferGroupBackupRoleSourceEntityBrowserView));
                        dlg.OverrideProvider(EntityType.None, typeof(TransferGroupBackupAllSourceEntityBrowserView));
                        // For backup, the browser views are swapped and synchronized entities are
                        // hidden, so only entities suitable for backup can be chosen.
                        dlg.AllowSynchronizedEntities = false;
                        break;
                }

                // The type lists are cleared first, so only systems, partitions, areas and
                // archiver roles are shown and selectable, whatever defaults the browser started
                // with.
                dlg.EntityTypes.Clear();
                dlg.SelectableEntityTypes.Clear();
                dlg.EntityTypes.Add(EntityType.System);
                dlg.EntityTypes.Add(EntityType.Partition);
                dlg.EntityTypes.Add(EntityType.Area);
                dlg.SelectableEntityTypes.Add(EntityType.System);
                dlg.SelectableEntityTypes.Add(EntityType.Partition);
                dlg.SelectableEntityTypes.Add(EntityType.Area);

                // Entities that are already sources are excluded, which keeps the same guid from
                // being added twice through this browser.
                dlg.ExcludedEntities.AddRange(m_sources.Select(x => x.Guid));

                dlg.EntityTypes.Add(EntityType.Role);
                dlg.SelectableEntityTypes.Add(EntityType.Role);
                dlg.RoleTypes.Clear();
                dlg.RoleTypes.Add(RoleGuids.Archiver);
                // Each Add raises CollectionChanged, so validation runs once for every new source.
                bool? result = dlg.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    foreach (Guid guid in dlg.SelectedEntities)
                    {
                        m_sources.Add(new EntityItem(Proxy, guid));
                    }
                }
            }
        }

        /// <summary>
        /// Delete is enabled only while at least one list item is selected.
        /// </summary>
        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (m_lbItems.SelectedItems != null) && (m_lbItems.SelectedItems.Count > 0);
            e.Handled = true;
        }

        /// <summary>
        /// Removes the selected list entries from the sources. Each removal raises
        /// CollectionChanged and therefore triggers revalidation.
        /// </summary>
        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_lbItems.SelectedItems != null && m_lbItems.SelectedItems.Count > 0)
            {
                // The selection is copied first, because removing sources can change SelectedItems
                // while the loop is still running. Only items that are EntityItem are kept.
                var items = new List<EntityItem>();
                items.AddRange(m_lbItems.SelectedItems.OfType<EntityItem>());
                foreach (var item in items)
                {
                    m_sources.Remove(item);
                }
            }
        }

        #endregion Commands

        #region Event handling

        /// <summary>
        /// A new destination may now match, or stop matching, a role in the sources, and may have a
        /// different running state, so both checks run in that order.
        /// </summary>
        private void OnDestinationArchiverChanged()
        {
            ValidateDestinationArchiver();
            RefreshIsConfigValid();
        }

        /// <summary>
        /// These link handlers only switch Criterias into edit mode for one group of settings.
        /// Nothing is changed until the user edits the values themselves.
        /// </summary>
        private void OnLinkChangeConnectionWaitTimeClicked(object sender, RoutedEventArgs e)
        {
            Criterias.IsEditingConnectionWaitTime = true;
        }

        private void OnLinkChangeOffloadTimesClicked(object sender, RoutedEventArgs e)
        {
            Criterias.IsEditingEventTimes = true;
        }

        private void OnLinkChangeSimultaneousTransferClicked(object sender, RoutedEventArgs e)
        {
            Criterias.IsEditingSimultaneousDownload = true;
        }

        /// <summary>
        /// Sets the default window to the last hour, ending at load time, and always adds backup to
        /// the transfer type list. Assigning StartTime second leaves it one hour before EndTime, so
        /// the range is valid.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            EndTime = DateTime.Now;
            StartTime = EndTime.AddHours(-1);
            m_cbTransfertType.Enumerations.Add(TransferGroupType.ArchiverBackup);

            UpdateTransferTypeDescriptionDefaults();
        }

        /// <summary>
        /// Sources suited to one transfer type are not valid for the other, so they are dropped
        /// whenever the type changes. Clearing also raises CollectionChanged, which revalidates.
        /// </summary>
        private void OnManualBackupOrTransferTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clear sources in case switching back and forth
            // between trickling and backup
            m_sources.Clear();
        }

        /// <summary>
        /// Watches for updates from the proxy. Only a state change on the current destination
        /// matters, because RefreshIsConfigValid reads that archiver's Running flag.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            foreach (EventUpdateData data in e.Updates)
            {
                if (data.ValidFlag.HasFlag(ValidFlags.State) && DestinationArchiver == data.EntityGuid)
                {
                    RefreshIsConfigValid();
                }
            }
        }

        /// <summary>
        /// Every add, remove or clear revalidates the destination first, because
        /// RefreshIsConfigValid depends on IsDestinationArchiverValid.
        /// </summary>
        private void OnSourcesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ValidateDestinationArchiver();
            RefreshIsConfigValid();
        }

        #endregion Event handling

        /// <summary>
        /// 60 * 24 = 1440 minutes, which is used to convert a period given in days.
        /// </summary>
        private const int MinutesPerDay = 60 * 24;
        private const int MinutesPerHour = 60;
        private const int DefaultMaxSimultaneousArchiverTrickling = 3;
        private const int DefaultMaxSimultaneousBackups = 1;

        /// <summary>
        /// The list of sources the user has chosen. It is read-only, so its handler stays attached
        /// for the dialog's whole lifetime.
        /// </summary>
        private readonly ObservableCollection<EntityItem> m_sources = new ObservableCollection<EntityItem>();
        private IArchiveTransferService m_archiveTransferService;

        /// <summary>
        /// Copies the Criterias filters and the time settings into a new transfer group config.
        /// Scheduling is always off, because this transfer runs once.
        /// </summary>
        private TransferGroupXml GetTransferGroupConfig()
        {
            var transferGroupConfig = new TransferGroupXml();

            transferGroupConfig.Schedule.Enabled = false;
            transferGroupConfig.Criterias.Alarms = Criterias.AreAlarmsEnabled;
            transferGroupConfig.Criterias.Bookmarks = Criterias.AreBookmarksEnabled;
            transferGroupConfig.Criterias.InputTriggers = Criterias.AreInputTriggersEnabled;
            transferGroupConfig.Criterias.MotionEvents = Criterias.AreMotionEventsEnabled;
            transferGroupConfig.Criterias.OffloadAfter = Criterias.RecordAfterEventTime;
            transferGroupConfig.Criterias.OffloadBefore = Criterias.RecordBeforeEventTime;
            transferGroupConfig.Criterias.Everything = Criterias.IsEverything;
            transferGroupConfig.Criterias.VideoAnalyticsEvents = Criterias.AreVideoAnalyticsEventsEnabled;
            transferGroupConfig.Criterias.AllArchiveswhenTheCameraWasOffline = Criterias.AreOfflineArchivesEnabled;
            transferGroupConfig.Criterias.ProtectedVideos = Criterias.AreProtectedVideosEnabled;
            transferGroupConfig.SimultaneousDownload = SimultaneousDownload;

            transferGroupConfig.Criterias.AdditionalTimeRange.IsEnable = Criterias.AreAdditionalTimeRangesEnabled;

            // When the additional time range is disabled, only its IsEnable flag is written, and
            // the interval and period fields keep their new-object values.
            if (Criterias.AreAdditionalTimeRangesEnabled)
            {
                TransferGroupAdditionalTimeRangeXml timeXml = transferGroupConfig.Criterias.AdditionalTimeRange;
                switch (Criterias.TimeRangeMode)
                {
                    case TimeRangePicker.RangeMode.Range:
                        timeXml.LastPeriodInMinute = 0;
                        // Only the time of day from each picker is kept, moved onto today. For
                        // example, 08:30 to 17:00 becomes today 08:30 to today 17:00.
                        timeXml.IntervalStart = DateTime.Today + Criterias.TimeRangeStart.TimeOfDay;
                        timeXml.IntervalStop = DateTime.Today + Criterias.TimeRangeStop.TimeOfDay;
                        break;

                    case TimeRangePicker.RangeMode.Period:
                        // In period mode the fixed interval is cleared, and only the length in
                        // minutes is used.
                        timeXml.IntervalStart = DateTime.MinValue;
                        timeXml.IntervalStop = DateTime.MinValue;

                        // A period of zero is raised to 1 and written back to Criterias, so the
                        // dialog then shows the value that was actually sent.
                        if (Criterias.TimeRangePeriodValue == 0)
                            Criterias.TimeRangePeriodValue = 1;

                        // A unit not listed here leaves LastPeriodInMinute at its initial value.
                        switch (Criterias.TimeRangePeriodUnit) // TimeRangePicker.TimeUnit does not offer to use Minutes
                        {
                            case TimeRangePicker.TimeUnit.Months: // Note that Months has the same value as Minutes (no typo)
                                timeXml.LastPeriodInMinute = Criterias.TimeRangePeriodValue;
                                break;

                            case TimeRangePicker.TimeUnit.Hours:
                                // For example, 2 hours gives 2 × 60 = 120 minutes.
                                timeXml.LastPeriodInMinute = Criterias.TimeRangePeriodValue * MinutesPerHour;
                                break;

                            case TimeRangePicker.TimeUnit.Days:
                                // For example, 3 days gives 3 × 1440 = 4320 minutes.
                                timeXml.LastPeriodInMinute = Criterias.TimeRangePeriodValue * MinutesPerDay;
                                break;
                        }
                        break;
                }
            }

            // This is required but not used. This information is overwritten by the local date time set for the drive:
            // DateTime.Now - TimeRangePeriod.
            var dateTimeRange = new DateTimeRange(StartTime.ToUniversalTime(), EndTime.ToUniversalTime());

            // Local start and end times are converted to UTC before being stored as the only
            // absolute range.
            transferGroupConfig.Criterias.AbsoluteRanges.Add(dateTimeRange);

            return transferGroupConfig;
        }

        /// <summary>
        /// Sets up the destination picker to list only roles, shown through the destination view.
        /// When no destination is set yet, the first entity is selected automatically.
        /// </summary>
        private void InitializeArchiverComboBrowser()
        {
            m_cbBrowserArchivers.Initialize(Workspace);
            m_cbBrowserArchivers.ViewType = typeof(TransferGroupRoleDestinationEntityBrowserView);

            m_cbBrowserArchivers.EntityTypes.Clear();
            m_cbBrowserArchivers.SelectableEntityTypes.Clear();

            m_cbBrowserArchivers.EntityTypes.Add(EntityType.Role);
            m_cbBrowserArchivers.SelectableEntityTypes.Add(EntityType.Role);

            m_cbBrowserArchivers.Refresh();

            // SelectFirstEntity presumably updates the bound DestinationArchiver, which would set
            // off destination validation. A destination that is already set is left as it is.
            if (DestinationArchiver == Guid.Empty)
            {
                m_cbBrowserArchivers.SelectFirstEntity();
            }
        }

        /// <summary>
        /// IsConfigValid requires at least one source, StartTime strictly before EndTime, a running
        /// destination for trickling, and no conflict between the destination and the sources.
        /// </summary>
        private void RefreshIsConfigValid()
        {
            bool configValid = true;
            // Only trickling sends video to a destination archiver, so the running check is
            // skipped for backup and whenever no destination is chosen.
            if (DestinationArchiver != Guid.Empty && TransferType == TransferGroupType.ArchiverTrickling)
            {
                // Check if the selected archiver is running
                var selectedArchiver = Proxy.EntityManager.GetEntity<IBOEntity>(DestinationArchiver);
                if (selectedArchiver != null)
                {
                    // If the proxy cannot find the entity, configValid stays true, and only a
                    // found archiver that is stopped makes the configuration invalid.
                    configValid = selectedArchiver.Running;
                }
            }

            // For example, with 2 sources, 10:00 to 11:00 and a running destination, the result is
            // true. With equal start and end times it is false.
            IsConfigValid = (m_sources.Count > 0 && StartTime < EndTime) && configValid && IsDestinationArchiverValid;
        }

        /// <summary>
        /// For trickling, the destination archiver must not also be a Role entry among the sources.
        /// Otherwise, or when there are no sources or no destination, the result is true.
        /// </summary>
        private void ValidateDestinationArchiver()
        {
            if (TransferType == TransferGroupType.ArchiverTrickling && m_sources.Count > 0 && DestinationArchiver != Guid.Empty)
            {
                // Only Role entries are compared, so a source of another type with the same guid
                // does not count as a conflict.
                if (m_sources.Where(s => s.Type == EntityType.Role).Any(entityItem => entityItem.Guid == DestinationArchiver))
                {
                    IsDestinationArchiverValid = false;
                    return;
                }
            }
            IsDestinationArchiverValid = true;
        }

        /// <summary>
        /// Static callback for TransferType. It forwards to the instance to reload the
        /// type-specific defaults.
        /// </summary>
        private static void OnPropertyTransferTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as ManualTransferDlg;
            if (self != null)
            {
                self.UpdateTransferTypeDescriptionDefaults();
            }
        }

        /// <summary>
        /// Closes the simultaneous download editor and resets the text and the count to the
        /// defaults for the current type. Any other type leaves both unchanged.
        /// </summary>
        private void UpdateTransferTypeDescriptionDefaults()
        {
            Criterias.IsEditingSimultaneousDownload = false;

            switch (TransferType)
            {
                case TransferGroupType.ArchiverTrickling:
                    TransferTypeDescription = TLanguage.GetString(268435653);
                    SimultaneousDownload = DefaultMaxSimultaneousArchiverTrickling;
                    break;

                case TransferGroupType.ArchiverBackup:
                    TransferTypeDescription = TLanguage.GetString(268435651);
                    SimultaneousDownload = DefaultMaxSimultaneousBackups;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the handler added in SubscribeProxy, after the base class has finished its own
        /// cleanup.
        /// </summary>
        protected override void UnsubscribeProxy()
        {
            base.UnsubscribeProxy();

            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// The base call runs first. The handler is attached only when a proxy exists, which keeps
        /// it paired with UnsubscribeProxy.
        /// </summary>
        protected override void SubscribeProxy()
        {
            base.SubscribeProxy();

            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// A backup has no recipient, so every source guid goes into both Entities and Sources. A
        /// new transfer group id is created on each call.
        /// </summary>
        private StartArchiverTransferAction BuildBackupAction(out TransferResultCode transferResult)
        {
            transferResult = TransferResultCode.Successful;

            var action = new StartArchiverTransferAction
            {
                TransferType = ArchiverTransferType.ArchiverBackup,
                TransferGroupId = Guid.NewGuid()
            };

            action.Entities.AddRange(m_sources.Select(x => x.Guid));
            action.Sources.AddRange(m_sources.Select(x => x.Guid));

            var transferGroupConfig = GetTransferGroupConfig();
            // The config is sent as its serialized form, which GetTransferGroupConfig builds from
            // the current Criterias and time range.
            action.Config = transferGroupConfig.Serialize();

            action.SourceApplication = Proxy.ApplicationGuid;
            // The name is a localized prefix followed by the local date and time, with no zero
            // padding. For example, 9:05 produces "9h5min".
            action.FriendlyName = string.Format("{0}_{1}-{2}-{3}_{4}h{5}min", TLanguage.GetString(885), DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute);
            // Backups are marked as not handled by the client. The trickling builder leaves this
            // property at its default.
            action.HandledByClient = false;

            return action;
        }

        /// <summary>
        /// Trickling sends the sources to one archiver, so Entities holds only DestinationArchiver,
        /// and Sources holds every chosen source.
        /// </summary>
        private StartArchiverTransferAction BuildTricklingAction(out TransferResultCode transferResult)
        {
            transferResult = TransferResultCode.Successful;

            var action = new StartArchiverTransferAction
            {
                TransferGroupId = Guid.NewGuid(),
                TransferType = ArchiverTransferType.ArchiverTrickling,
            };
            action.Entities.Add(DestinationArchiver);
            action.Sources.AddRange(m_sources.Select(x => x.Guid));
            // The destination is also set as the recipient. Configuration, application and name
            // are then filled in the same way as for a backup, using a different localized prefix.
            action.Recipient = DestinationArchiver;

            var transferGroupConfig = GetTransferGroupConfig();
            action.Config = transferGroupConfig.Serialize();

            action.SourceApplication = Proxy.ApplicationGuid;
            action.FriendlyName = string.Format("{0}_{1}-{2}-{3}_{4}h{5}min", TLanguage.GetString(268435643), DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute);

            return action;
        }
    }
}

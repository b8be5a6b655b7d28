/*
 * Lets the user choose what a restore-archives wizard step will restore, depending on the restore
 * type: checked cameras, checked archiver roles, or one archiver role plus one of its servers and
 * a backup folder. Dependency property callbacks and browser events all lead to Validate and then
 * RaiseStateChanged, so IsSelectionValid, which is exposed as IsStateValid, follows the current
 * choice. The constructor sets the time range to now, sets up the browsers only when a Workspace
 * exists, and keeps m_isInitialized false until setup ends so restore-type callbacks do nothing
 * during construction. IncludedEntities and ExcludedEntities read the browser that matches the
 * active type. Two nested views filter out cameras without archive transfer support and archiver
 * roles whose current server's major version is too old.
 */
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.RemoteBrowser;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WizardPageBase = Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase;

namespace Lantedor.VideoSurveillance.Module.Wizards.RestoreArchives
{
    public partial class RestoreFilterPage : Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase
    {
        /// <summary>
        /// Defaults to CameraOnly. Once the page is constructed, a change re-labels the browser,
        /// re-validates and raises a state change.
        /// </summary>
        public static readonly DependencyProperty ArchiveRestoreTypeProperty =
            DependencyProperty.Register("ArchiveRestoreType", typeof(RestoreType), typeof(RestoreFilterPage), new PropertyMetadata(RestoreType.CameraOnly, OnPropertyArchiveRestoreTypeChanged));

        /// <summary>
        /// Has no change callback. Whether the folder is usable arrives separately through
        /// IsBackupFolderValid.
        /// </summary>
        public static readonly DependencyProperty BackupFolderProperty =
            DependencyProperty.Register("BackupFolder", typeof(string), typeof(RestoreFilterPage));

        /// <summary>
        /// Set true only when the chosen custom-source role lists more than one server, so a
        /// single-server role offers no real choice.
        /// </summary>
        public static readonly DependencyProperty CanSelectCustomSourceServerProperty =
            DependencyProperty.Register("CanSelectCustomSourceServer", typeof(bool), typeof(RestoreFilterPage), new PropertyMetadata(false));

        /// <summary>
        /// Guid of the role used for a CustomSource restore. A change fills the server combo and
        /// picks a default server for it.
        /// </summary>
        public static readonly DependencyProperty CustomSourceArchiverProperty =
            DependencyProperty.Register("CustomSourceArchiver", typeof(Guid), typeof(RestoreFilterPage), new PropertyMetadata(Guid.Empty, OnPropertyCustomSourceArchiverChanged));

        /// <summary>
        /// A change reconfigures the backup folder selector for that server and looks up the role's
        /// agent running on it.
        /// </summary>
        public static readonly DependencyProperty CustomSourceServerProperty =
            DependencyProperty.Register("CustomSourceServer", typeof(Guid), typeof(RestoreFilterPage), new PropertyMetadata(Guid.Empty, OnPropertyCustomSourceServerChanged));

        /// <summary>
        /// The MaxValue default, like StartTime's MinValue, is replaced with the construction time
        /// in the constructor.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register("EndTime", typeof(DateTime), typeof(RestoreFilterPage), new PropertyMetadata(DateTime.MaxValue));

        /// <summary>
        /// Only the CustomSource case of Validate reads this, but any change still re-validates and
        /// raises a state change.
        /// </summary>
        public static readonly DependencyProperty IsBackupFolderValidProperty =
            DependencyProperty.Register("IsBackupFolderValid", typeof(bool), typeof(RestoreFilterPage), new PropertyMetadata(false, OnPropertyIsBackupFolderValidChanged));

        public static readonly DependencyProperty IsEndTimeEnabledProperty =
            DependencyProperty.Register("IsEndTimeEnabled", typeof(bool), typeof(RestoreFilterPage), new PropertyMetadata(false));

        /// <summary>
        /// Written only by Validate and returned as IsStateValid.
        /// </summary>
        public static readonly DependencyProperty IsSelectionValidProperty =
            DependencyProperty.Register("IsSelectionValid", typeof(bool), typeof(RestoreFilterPage), new PropertyMetadata(false));

        public static readonly DependencyProperty IsStartTimeEnabledProperty =
            DependencyProperty.Register("IsStartTimeEnabled", typeof(bool), typeof(RestoreFilterPage), new PropertyMetadata(false));

        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.Register("StartTime", typeof(DateTime), typeof(RestoreFilterPage), new PropertyMetadata(DateTime.MinValue));

        /// <summary>
        /// The DateTime.Now default is evaluated once, when the static field is initialised, so the
        /// constructor resets it to the current time for each page.
        /// </summary>
        private static readonly DependencyProperty MaximumEndTimeProperty =
            DependencyProperty.Register("MaximumEndTime", typeof(DateTime), typeof(RestoreFilterPage), new PropertyMetadata(DateTime.Now));

        /// <summary>
        /// Handed to the archiver browser's BeginCheckItems as its checked set. It is cleared in
        /// the constructor before that and again on dispose.
        /// </summary>
        private readonly List<Guid> m_checkedArchivers = new List<Guid>();

        private readonly List<Guid> m_checkedCameras = new List<Guid>();

        /// <summary>
        /// False while the constructor runs. OnArchiveRestoreTypeChanged checks it so setup code
        /// does not trigger re-validation.
        /// </summary>
        private bool m_isInitialized;

        public RestoreType ArchiveRestoreType
        {
            get => (RestoreType)GetValue(ArchiveRestoreTypeProperty);
            set => SetValue(ArchiveRestoreTypeProperty, value);
        }

        public string BackupFolder
        {
            get => (string)GetValue(BackupFolderProperty);
            set => SetValue(BackupFolderProperty, value);
        }

        public bool CanSelectCustomSourceServer
        {
            get => (bool)GetValue(CanSelectCustomSourceServerProperty);
            set => SetValue(CanSelectCustomSourceServerProperty, value);
        }
        public Guid CustomSourceArchiver
        {
            get => (Guid)GetValue(CustomSourceArchiverProperty);
            set => SetValue(CustomSourceArchiverProperty, value);
        }

        /// <summary>
        /// The agent of CustomSourceArchiver whose ServerId equals CustomSourceServer.
        /// OnCustomSourceServerChanged resets it to Guid.Empty when no agent matches.
        /// OnCustomSourceArchiverChanged leaves the previous value if nothing matches.
        /// </summary>
        public Guid CustomSourceArchiverAgent { get; private set; }

        public Guid CustomSourceServer
        {
            get => (Guid)GetValue(CustomSourceServerProperty);
            set => SetValue(CustomSourceServerProperty, value);
        }

        public DateTime EndTime
        {
            get => (DateTime)GetValue(EndTimeProperty);
            set => SetValue(EndTimeProperty, value);
        }

        /// <summary>
        /// Returns a new copy of the camera browser's excluded checked items for CameraOnly, and an
        /// empty list for every other type.
        /// </summary>
        public List<Guid> ExcludedEntities
        {
            get
            {
                if (ArchiveRestoreType == RestoreType.CameraOnly)
                {
                    return new List<Guid>(m_browserCameras.ExcludedCheckedItems);
                }
                return new List<Guid>();
            }
        }

        /// <summary>
        /// Builds a fresh list for each call. CustomSource always yields one element, even when
        /// CustomSourceArchiver is Guid.Empty. Any type not listed yields an empty list.
        /// </summary>
        public List<Guid> IncludedEntities
        {
            get
            {
                List<Guid> list = new List<Guid>();
                switch (ArchiveRestoreType)
                {
                    case RestoreType.CameraOnly:
                        list.AddRange(m_browserCameras.CheckedItems);
                        break;
                    case RestoreType.ExtensionStoreOnly:
                        list.AddRange(m_browserArchivers.CheckedItems);
                        break;
                    case RestoreType.CustomSource:
                        list.Add(CustomSourceArchiver);
                        break;
                }
                return list;
            }
        }

        public bool IsBackupFolderValid
        {
            get => (bool)GetValue(IsBackupFolderValidProperty);
            set => SetValue(IsBackupFolderValidProperty, value);
        }

        public bool IsEndTimeEnabled
        {
            get => (bool)GetValue(IsEndTimeEnabledProperty);
            set => SetValue(IsEndTimeEnabledProperty, value);
        }

        public bool IsSelectionValid
        {
            get => (bool)GetValue(IsSelectionValidProperty);
            set => SetValue(IsSelectionValidProperty, value);
        }

        public bool IsStartTimeEnabled
        {
            get => (bool)GetValue(IsStartTimeEnabledProperty);
            set => SetValue(IsStartTimeEnabledProperty, value);
        }

        /// <summary>
        /// The wizard's page validity is exactly the cached result of the last Validate call.
        /// </summary>
        public override bool IsStateValid => IsSelectionValid;

        public DateTime StartTime
        {
            get => (DateTime)GetValue(StartTimeProperty);
            set => SetValue(StartTimeProperty, value);
        }

        private DateTime MaximumEndTime
        {
            get => (DateTime)GetValue(MaximumEndTimeProperty);
            set => SetValue(MaximumEndTimeProperty, value);
        }

        /// <summary>
        /// Runs setup in a fixed order: controls, times, checked lists, browsers, then the label
        /// and validation. Validate reads the browsers, so it must come after InitializeBrowsers.
        /// </summary>
        public RestoreFilterPage(RestoreArchivesWizardStateMachine stateMachine, GetPageDelegate backPage, GetPageDelegate nextPage) : base(stateMachine, backPage, nextPage)
        {
            m_isInitialized = false;
            try
            {
                InitializeComponent();

                AcceptPrevious = false;

                FlowDirection = TLanguage.CultureFlowDirection;

                DateTime now = DateTime.Now;

                // Start, end and maximum all get the same instant, so the initial range starts and
                // ends on the current day.
                StartTime = now;
                EndTime = now;
                MaximumEndTime = now;

                m_checkedArchivers.Clear();
                m_checkedCameras.Clear();

                // Returns without configuring anything when Workspace is null.
                InitializeBrowsers();

                SetComponents();
                Validate();
            }
            finally
            {
                // Setting the flag in finally means it only becomes true after SetComponents and
                // Validate have already run directly.
                m_isInitialized = true;
            }
        }

        /// <summary>
        /// Each control is unsubscribed before it is disposed, then nulled, so a second call skips
        /// the controls already released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_browserCameras != null)
                {
                    m_browserCameras.CheckedItemsChanged -= OnRestoreSourcesChanged;
                    m_browserCameras.Dispose();
                    m_browserCameras = null;
                }
                if (m_browserArchivers != null)
                {
                    m_browserArchivers.CheckedItemsChanged -= OnRestoreSourcesChanged;
                    m_browserArchivers.Dispose();
                    m_browserArchivers = null;
                }
                if (m_cbBrowserArchivers != null)
                {
                    m_cbBrowserArchivers.SelectionChanged -= OnRestoreSourcesChanged;
                    m_cbBrowserArchivers.Dispose();
                    m_cbBrowserArchivers = null;
                }
                if (m_cbBrowserServers != null)
                {
                    m_cbBrowserServers.SelectionChanged -= OnRestoreSourcesChanged;
                    m_cbBrowserServers.Dispose();
                    m_cbBrowserServers = null;
                }

                m_checkedArchivers.Clear();
                m_checkedCameras.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Static dependency property callback. It forwards to the instance only when the owner is
        /// a RestoreFilterPage.
        /// </summary>
        public static void OnPropertyArchiveRestoreTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RestoreFilterPage restoreFilterPage = d as RestoreFilterPage;
            if (restoreFilterPage != null)
            {
                restoreFilterPage.OnArchiveRestoreTypeChanged();
            }
        }

        public static void OnPropertyCustomSourceArchiverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RestoreFilterPage restoreFilterPage = d as RestoreFilterPage;
            if (restoreFilterPage != null)
            {
                restoreFilterPage.OnCustomSourceArchiverChanged();
            }
        }

        private static void OnPropertyCustomSourceServerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RestoreFilterPage restoreFilterPage = d as RestoreFilterPage;
            if (restoreFilterPage != null)
            {
                restoreFilterPage.OnCustomSourceServerChanged();
            }
        }

        private static void OnPropertyIsBackupFolderValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RestoreFilterPage restoreFilterPage = d as RestoreFilterPage;
            if (restoreFilterPage != null)
            {
                restoreFilterPage.OnIsBackupFolderValidChanged();
            }
        }

        /// <summary>
        /// Ignores changes made while m_isInitialized is false, because the constructor runs
        /// SetComponents and Validate itself.
        /// </summary>
        private void OnArchiveRestoreTypeChanged()
        {
            if (m_isInitialized)
            {
                SetComponents();
                Validate();
                RaiseStateChanged();
            }
        }

        /// <summary>
        /// Loads the chosen role, fills the server combo with the role's servers and picks a
        /// default server. It then resolves the matching agent directly, or leaves that to the
        /// server change by selecting a different server.
        /// </summary>
        private void OnCustomSourceArchiverChanged()
        {
            var customSourceRoleEntity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBORole>(CustomSourceArchiver, EntityType.Role);

            if (customSourceRoleEntity != null)
            {
                // Batches every agent and every role server into one entity query before the
                // lookups below. Servers are requested with all fields.
                var query = new EntityGuidQuery();

                foreach (var agentGuid in customSourceRoleEntity.Agents)
                {
                    query.AddQuery(agentGuid, EntityType.Agent);
                }

                var supportedServerGuids = new List<Guid>(customSourceRoleEntity.RoleServers.Keys);
                foreach (Guid svrGuid in supportedServerGuids)
                {
                    query.AddQuery(svrGuid, EntityType.Server, Define.AllFields);
                }

                Proxy.EntityManager.ExecuteEntityQuery(query);

                // Initialize Server combobrowser
                m_cbBrowserServers.InsertEntities(supportedServerGuids);
                // Example: a role whose RoleServers keys are A and B makes this true, while a role
                // with only A makes it false.
                CanSelectCustomSourceServer = supportedServerGuids.Count > 1;

                // Default to the current server, or to the first supported one.
                var defaultServerGuid = customSourceRoleEntity.CurrentServer == Guid.Empty ?
                    supportedServerGuids.FirstOrDefault() : customSourceRoleEntity.CurrentServer;

                // When the default server already equals CustomSourceServer, assigning it again
                // raises no dependency property change. The agent is therefore matched here
                // instead of in OnCustomSourceServerChanged. For example, a role with an empty
                // CurrentServer and servers A and B defaults to A; if A is already selected, this
                // branch runs.
                if (defaultServerGuid == CustomSourceServer)
                {
                    // Is the new selected archiver linked to that server ?
                    foreach (var agentGuid in customSourceRoleEntity.Agents)
                    {
                        var agentEntity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAgent>(agentGuid);
                        if (agentEntity != null && agentEntity.ServerId == CustomSourceServer)
                        {
                            CustomSourceArchiverAgent = agentEntity.EntityGuid;
                            break;
                        }
                    }
                }
                else
                {
                    // When the default differs, selecting it in the combo is the only action
                    // taken. Nothing here assigns CustomSourceServer directly.
                    var serverEntity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOServer>(defaultServerGuid);
                    if (serverEntity != null)
                    {
                        m_cbBrowserServers.SelectEntity(serverEntity.EntityGuid);
                    }
                }
            }

            // Runs even when the role lookup returned null, so the wizard re-checks its state for
            // any archiver change.
            RaiseStateChanged();
        }

        /// <summary>
        /// Rebinds the backup folder selector to the new server and links the server to the role's
        /// agent on it.
        /// </summary>
        private void OnCustomSourceServerChanged()
        {
            // Disabled first, so the selector stays unusable unless the server exists and provides
            // an information service.
            m_backupFolderSelector.IsSelectionEnabled = false;

            if (CustomSourceServer != Guid.Empty)
            {
                var serverEntity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOServer>(CustomSourceServer);
                if (serverEntity != null)
                {
                    var serverInformationService = serverEntity.GetServerInformationService();
                    if (serverInformationService != null)
                    {
                        m_backupFolderSelector.Initialize(Workspace.Proxy, serverInformationService);
                        m_backupFolderSelector.ServerName = serverEntity.Name;
                        m_backupFolderSelector.IsSelectionEnabled = true;
                    }
                }

                // Link new selected server to Archiver Agent
                var customSourceRoleEntity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBORole>(CustomSourceArchiver);
                if (customSourceRoleEntity != null)
                {
                    foreach (var agentGuid in customSourceRoleEntity.Agents)
                    {
                        var agentEntity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAgent>(agentGuid);

                        if (agentEntity != null && agentEntity.ServerId == CustomSourceServer)
                        {
                            CustomSourceArchiverAgent = agentEntity.EntityGuid;
                            // Returns right away to keep the match. Every other path, including an
                            // empty server, falls through and clears the agent.
                            return;
                        }
                    }
                }
            }
            CustomSourceArchiverAgent = Guid.Empty;
        }

        private void OnIsBackupFolderValidChanged()
        {
            Validate();
            RaiseStateChanged();
        }

        /// <summary>
        /// Shared handler for checked-item changes in both browsers and selection changes in both
        /// combos.
        /// </summary>
        private void OnRestoreSourcesChanged(object sender, EventArgs eventArgs)
        {
            Validate();
            RaiseStateChanged();
        }

        /// <summary>
        /// Blocks moving on when the start date falls on a later calendar day than the end date.
        /// Only the .Date parts are compared, so a start at 23:00 and an end at 01:00 on the same
        /// day still pass. An error box is shown only when the base check succeeded.
        /// </summary>
        public override bool BeforeProceeding()
        {
            var result = base.BeforeProceeding();

            if (result)
            {
                if (StartTime.Date > EndTime.Date)
                {
                    EmoMessageBox.Show(TLanguage.GetString(4569), TLanguage.GetString(10922), TLanguage.GetString(25), EmoMessageBoxImage.Error);
                    result = false;
                }
            }

            return result;
        }

        private void InitializeArchiverBrowser()
        {
            // Lists archiver roles as checkable items. Checking a role checks its children, but
            // checking children does not check the role.
            m_browserArchivers.Initialize(Workspace);

            m_browserArchivers.ViewType = typeof(RestoreSupportedRolesView);

            m_browserArchivers.IsCheckable = true;
            m_browserArchivers.AutoCheckChildren = true;
            m_browserArchivers.AutoCheckParent = false;

            m_browserArchivers.EntityTypes.Clear();
            m_browserArchivers.EntityTypes.Add(EntityType.Role, Array.Empty<byte>());

            m_browserArchivers.SelectableEntityTypes.Clear();
            m_browserArchivers.SelectableEntityTypes.Add(EntityType.Role);
            // Refreshed before BeginCheckItems so the items to check are loaded first.
            m_browserArchivers.Refresh(true);
            m_browserArchivers.BeginCheckItems(m_checkedArchivers);
        }

        /// <summary>
        /// Same role view as the archiver browser, but with single selection. The first role is
        /// selected only when no custom archiver has been chosen yet.
        /// </summary>
        private void InitializeArchiverComboBrowser()
        {
            m_cbBrowserArchivers.Initialize(Workspace);

            m_cbBrowserArchivers.ViewType = typeof(RestoreSupportedRolesView);
            m_cbBrowserArchivers.EntityTypes.Clear();
            m_cbBrowserArchivers.EntityTypes.Add(EntityType.Role, Array.Empty<byte>());

            m_cbBrowserArchivers.SelectableEntityTypes.Clear();
            m_cbBrowserArchivers.SelectableEntityTypes.Add(EntityType.Role);

            m_cbBrowserArchivers.Refresh();
            if (CustomSourceArchiver == Guid.Empty)
            {
                m_cbBrowserArchivers.SelectFirstEntity();
            }
        }

        /// <summary>
        /// The four browsers are set up in a fixed order. With no Workspace they stay unconfigured,
        /// yet Validate still reads them afterwards.
        /// </summary>
        private void InitializeBrowsers()
        {
            if (Workspace == null)
            {
                return;
            }

            InitializeCameraBrowser();
            InitializeArchiverBrowser();
            InitializeArchiverComboBrowser();
            InitializeServerComboBrowser();
        }

        /// <summary>
        /// Cameras, virtual cameras and virtual groups are all listable and checkable.
        /// AutoCheckParent is on, and AutoCheckChildren is left at the browser's own default.
        /// </summary>
        private void InitializeCameraBrowser()
        {
            m_browserCameras.Initialize(Workspace);

            m_browserCameras.ViewType = typeof(RestoreSupportedCamerasView);

            m_browserCameras.AutoCheckParent = true;
            m_browserCameras.IsCheckable = true;

            m_browserCameras.EntityTypes.Clear();
            m_browserCameras.EntityTypes.Add(EntityType.Camera, Array.Empty<byte>());
            m_browserCameras.EntityTypes.Add(EntityType.VirtualCamera, Array.Empty<byte>());
            m_browserCameras.EntityTypes.Add(EntityType.VirtualGroup, Array.Empty<byte>());

            m_browserCameras.SelectableEntityTypes.Clear();
            m_browserCameras.SelectableEntityTypes.Add(EntityType.Camera);
            m_browserCameras.SelectableEntityTypes.Add(EntityType.VirtualCamera);
            m_browserCameras.SelectableEntityTypes.Add(EntityType.VirtualGroup);

            m_browserCameras.Refresh(true);

            m_browserCameras.BeginCheckItems(m_checkedCameras);
        }

        /// <summary>
        /// Only configured here, not refreshed. Its entries come from InsertEntities in
        /// OnCustomSourceArchiverChanged.
        /// </summary>
        private void InitializeServerComboBrowser()
        {
            m_cbBrowserServers.Initialize(Workspace);
            m_cbBrowserServers.ViewType = typeof(EntityBrowserFlatView);
            m_cbBrowserServers.EntityTypes.Clear();
            m_cbBrowserServers.EntityTypes.Add(EntityType.Server, Array.Empty<byte>());

            m_cbBrowserServers.SelectableEntityTypes.Clear();
            m_cbBrowserServers.SelectableEntityTypes.Add(EntityType.Server);
        }

        /// <summary>
        /// Sets the browser label for the two list-based types. For CustomSource the label keeps
        /// whatever content it already had.
        /// </summary>
        private void SetComponents()
        {
            switch (ArchiveRestoreType)
            {
                case RestoreType.CameraOnly:
                    m_lblBrowserEntities.Content = TLanguage.GetString(8268);
                    break;

                case RestoreType.ExtensionStoreOnly:
                    m_lblBrowserEntities.Content = TLanguage.GetString(268435472);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Each type has its own rule: at least one checked archiver, at least one checked camera,
        /// or a selected combo archiver plus a valid backup folder. An unlisted type leaves
        /// IsSelectionValid unchanged.
        /// </summary>
        private void Validate()
        {
            switch (ArchiveRestoreType)
            {
                case RestoreType.ExtensionStoreOnly:
                    IsSelectionValid = m_browserArchivers.CheckedItems.Count > 0;
                    break;

                case RestoreType.CameraOnly:
                    IsSelectionValid = m_browserCameras.CheckedItems.Count > 0;
                    break;

                case RestoreType.CustomSource:
                    // Reads the combo's SelectedEntity rather than the CustomSourceArchiver
                    // property.
                    IsSelectionValid = m_cbBrowserArchivers.SelectedEntity != Guid.Empty && IsBackupFolderValid;
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Camera tree view that hides synchronized entities and cameras without archive transfer
    /// support.
    /// </summary>
    internal sealed class RestoreSupportedCamerasView : EntityBrowserLogicalView
    {
        public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection
        {
            { EntityType.Camera, Array.Empty<byte>() },
            { EntityType.VirtualCamera, Array.Empty<byte>() },
            { EntityType.VirtualGroup, Array.Empty<byte>() }
        };

        public RestoreSupportedCamerasView()
        {
            AllowSynchronizedEntities = false;
        }

        /// <summary>
        /// Only entities that cast to IBOCamera are checked for the ArchiveTransfer feature. Other
        /// entities keep the base result.
        /// </summary>
        public override bool CanInsertEntity(IBOEntity entity)
        {
            var entityOk = base.CanInsertEntity(entity);
            if (entityOk)
            {
                var cameraEntity = entity as IBOCamera;
                if (cameraEntity != null
                    && !cameraEntity.IsFeatureSupported(CameraFeatureCapabilties.ArchiveTransfer))
                {
                    entityOk = false;
                }
            }

            return entityOk;
        }
    }

    /// <summary>
    /// Flat view limited to the archiver role type. It also hides roles whose current server is too
    /// old for archive transfer.
    /// </summary>
    internal sealed class RestoreSupportedRolesView : EntityBrowserFlatView
    {
        public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection
        {
            { EntityType.Role, Array.Empty<byte>() }
        };

        public RestoreSupportedRolesView()
        {
            RoleTypes.Clear();
            RoleTypes.Add(Define.RoleGuids.Archiver);
        }

        /// <summary>
        /// A role is rejected only when its current server is found and its MajorVersion is below
        /// FeatureVersions.ArchiveTransfer. A role whose server cannot be found keeps the base
        /// result.
        /// </summary>
        public override bool CanInsertEntity(IBOEntity entity)
        {
            var entityOk = base.CanInsertEntity(entity);

            if (entityOk && entity.Type== EntityType.Role)
            {
                var role = entity as IBORole;
                if(role!=null)
                {
                    var server = Proxy.EntityManager.GetEntity<IBOServer>(role.CurrentServer);
                    if(server != null && server.MajorVersion < FeatureVersions.ArchiveTransfer)
                    {
                        return false;
                    }
                }
            }

            return entityOk;
        }
    }
}

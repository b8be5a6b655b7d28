/*
 * Shows Archiver agents and auxiliary Archiver roles as rows of a status table, filling each row
 * from the per-agent statistics held in the owning role's XML statistics. PrefetchEntityData
 * records agent guids in m_Agents and auxiliary role guids in m_AuxArchiverRoles. Those two lists
 * drive row building, the matching of role invalidations, and the RefreshRoleStatistics actions
 * sent by RefreshData. While the provider is active, a repeating timer whose interval comes from
 * ArchiverRoleSystemStatusProviderConfiguration asks every tracked role for new statistics. Role
 * invalidation events pass the affected tracked guids to UpdateEntities.
 */
using System;
using System.Collections.Generic;
using Lantedor.Archiver.Common;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Reporting.SystemStatus.Data;
using Lantedor.Platform.Reporting.SystemStatus.Providers;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Data.Entities;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Entity;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Threading.Tasks;
using System.Collections;
using System.Data;
using System.Linq;
using System.Resources;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data;
using Lantedor.Platform.Routables;

namespace Lantedor.VideoSurveillance.Module.Pages.SystemStatus.Providers
{
    /// <summary>
    /// Archiver Role System Status Provider
    /// </summary>
    [FeatureAvailability(new string[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    [EntityTypeAvailability(EntityType.Role)]
    public sealed class ArchiverRoleSystemStatusProvider : RunningEntitySystemStatusProvider
    {
        #region Constants

        /// <summary>
        /// DataTable column name that stores the Archiver Role GUID.
        /// </summary>
        public const string ArchiverRoleGuid = "ArchiverRoleGuid";

        /// <summary>
        /// Stores the Archiver Role's Archiver LastUpdate property
        /// </summary>
        public const string ArchiverLastUpdate = "ArchiverLastUpdate";

        #endregion

        #region Data Members

        // Shared by every instance: each constructor merges the loaded resources into it again,
        // and InitializeFieldResources reads the entity-to-image converter from it.
        private static readonly ResourceDictionary s_resourceDictionary = new ResourceDictionary();

        // Agent guids seen during prefetch; entries are only ever added. Rows for Archiver roles
        // are keyed by these agent guids rather than by the role guid.
        private List<Guid> m_Agents;
        // Auxiliary Archiver role guids seen during prefetch; these roles are keyed by their own
        // guid, and entries are only ever added.
        private List<Guid> m_AuxArchiverRoles;
        // Created in the constructor, so it is non-null from then until disposal;
        // OnIsActiveChanged starts it and stops it.
        private Timer m_FastQueryTimer = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ArchiverRoleSystemStatusProvider()
        {
            m_Agents = new List<Guid>();
            m_AuxArchiverRoles = new List<Guid>();

            // The interval is in milliseconds, so the configured default of 00:30:00 gives
            // 1,800,000 ms between ticks. The timer does not run until OnIsActiveChanged starts
            // it.
            m_FastQueryTimer = new Timer(ArchiverRoleSystemStatusProviderConfiguration.Default.RefreshDelay.TotalMilliseconds);
            m_FastQueryTimer.Elapsed += OnFastQueryTimerElapsed;
            m_FastQueryTimer.AutoReset = true;

            try
            {
                // A relative pack URI into this module's assembly; if the loaded object is not a
                // ResourceDictionary, nothing is merged and no error is raised.
                ResourceDictionary res = Application.LoadComponent(new Uri("/Lantedor.VideoSurveillance.Module;Component/Pages/SystemStatus/SystemStatusResources.xaml", UriKind.Relative)) as ResourceDictionary;
                if (res != null)
                {
                    s_resourceDictionary.MergedDictionaries.Add(res);
                }
            }
            catch
            {
                // Any load failure is replaced by this generic exception, so construction fails
                // and the inner cause is not attached.
                throw new Exception("Failed to load System Status resource dictionary");
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the image of the provider
        /// </summary>
        public override ImageSource Image
        {
            get
            {
                return Sentinel.Resources.ImageProvider.GetImageSource(Images.SmallImage.SmallImage459);
            }
        }

        /// <summary>
        /// Gets the display name of the provider
        /// </summary>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(268435472);
            }
        }

        /// <summary>
        /// Gets the flags on the entity that will trigger an update of the row.
        /// </summary>
        /// <remarks>
        /// This will automatically subscribe the data provider to events in
        /// the <see cref="Datastore"/> that will call <see cref="DataRow.BeginEdit"/> and <see cref="DataRow.EndEdit"/> on all active rows
        /// </remarks>
        protected override ValidFlags MonitoredValidFlags
        {
            get
            {
                // Beyond the base flags, runtime, command, property and alarm-disable changes on a
                // monitored entity mark its row for update.
                return base.MonitoredValidFlags | ValidFlags.Runtime | ValidFlags.Commands | ValidFlags.Properties | ValidFlags.AlarmsDisable;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Releases all unmanaged and managed resources used by the <see cref="ArchiverRoleSystemStatusProvider"/>.
        /// </summary>
        public override void Dispose()
        {
            // Base disposal runs first; the handler is then detached so a tick already queued by
            // the timer cannot reach a disposed provider through this subscription.
            base.Dispose();

            if (m_FastQueryTimer != null)
            {
                m_FastQueryTimer.Stop();
                m_FastQueryTimer.Elapsed -= OnFastQueryTimerElapsed;
                m_FastQueryTimer.Dispose();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Handles the IsActive property's ValueChanged event
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // Activation triggers an immediate quick refresh. Stop followed by Start restarts the
            // countdown, so the next timed refresh comes one full RefreshDelay later.
            if (IsActive)
            {
                RefreshData(true);
                m_FastQueryTimer.Stop();
                m_FastQueryTimer.Start();
            }
            else
            {
                // Refreshes already queued on the dispatcher still run, but they check IsActive
                // again and do nothing.
                m_FastQueryTimer.Stop();
            }
        }

        /// <summary>
        /// Handles event of Entity being invalidated
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">event args</param>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            base.OnProxyEntityInvalidated(sender, e);

            // Collects the tracked guids whose rows need rebuilding because of this batch of
            // updates.
            List<Guid> tmp = new List<Guid>();

            foreach (EventUpdateData updateData in e.Updates)
            {
                // Only role updates carrying a command, alarm-disable, status or privilege change
                // are examined; all other updates are left to the base handler.
                if (updateData.EntityType == EntityType.Role)
                {
                    if (updateData.ValidFlag.HasFlag(ValidFlags.Commands) ||
                        updateData.ValidFlag.HasFlag(ValidFlags.AlarmsDisable) ||
                        updateData.ValidFlag.HasFlag(ValidFlags.Status) ||
                        updateData.ValidFlag.HasFlag(ValidFlags.EntityPrivileges)) //Role maintenance mode was started/exited or its command queue state changed
                    {
                        IBORole role = Proxy.GetSecureEntity<IBORole>(updateData.EntityGuid, UserToImpersonate);
                        // A role that is not accessible is skipped; the remaining updates are
                        // still handled.
                        if (role == null)
                            continue;

                        // For an Archiver role, each of its agents that this provider already
                        // tracks is queued, because those agents are the row keys.
                        if (role.RoleType == RoleGuids.Archiver)
                        {
                            foreach (Guid agent in role.Agents)
                            {
                                if (m_Agents.Contains(agent))
                                {
                                    tmp.Add(agent);
                                }
                            }
                        }
                        else if (role.RoleType == RoleGuids.AuxiliaryArchiver && m_AuxArchiverRoles.Contains(role.EntityGuid))
                        {
                            // Auxiliary roles are queued by their own guid, and only if prefetch
                            // already tracks them.
                            tmp.Add(role.EntityGuid);
                        }
                    }
                }
            }

            // Not awaited, and it runs even when the list is empty.
            TaskEx.FireAndForget(UpdateEntities(tmp));
        }

        #endregion

        #region Private Methods

        // Elapsed is raised off the UI thread, so the refresh is queued onto the provider's
        // Dispatcher at Background priority instead of running here.
        void OnFastQueryTimerElapsed(object sender, ElapsedEventArgs e)
        {
            m_FastQueryTimer.Stop();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
            {
                // Checked when the queued work runs, because the provider may have been
                // deactivated between the tick and the dispatch.
                if (IsActive)
                {
                    RefreshData(true);
                }
            }));
            // Restarting after queueing resets the interval, so each tick schedules exactly one
            // refresh.
            m_FastQueryTimer.Start();
        }

        /// <summary>
        /// Builds the specified data row for the given entity.
        /// </summary>
        /// <param name="entity">The entity guid.</param>
        /// <returns>The new data row or null</returns>
        protected override DataRow BuildRow(Guid entity)
        {
            // The guid is either an Archiver agent or an auxiliary Archiver role; both are
            // resolved to a role id, a server id and a role.
            DataRow item = null;
            Guid archiverRoleId = Guid.Empty;
            Guid serverId = Guid.Empty;
            IBORole role = null;

            IBOAgent agent = Proxy.GetSecureEntity<IBOAgent>(entity, UserToImpersonate);
            if (agent != null)
            {
                // For an agent, the role and server come from the agent itself.
                archiverRoleId = agent.RoleId;
                serverId = agent.ServerId;
                role = Proxy.GetSecureEntity<IBORole>(agent.RoleId, UserToImpersonate);
            }
            else
            {
                role = Proxy.GetSecureEntity<IBORole>(entity, UserToImpersonate);
                // Any other role type is ignored here, so a plain role guid yields no row.
                if (role != null && role.RoleType == RoleGuids.AuxiliaryArchiver)
                {
                    archiverRoleId = entity;
                    serverId = role.CurrentServer;
                }
            }

            // A row is built only when all three values resolve; for example, an auxiliary role
            // whose CurrentServer is Guid.Empty returns null.
            if (role != null && archiverRoleId != Guid.Empty && serverId != Guid.Empty)
            {
                item = Data.NewRow();
                item[ArchiverRoleGuid] = archiverRoleId;
                item["SourceEntityGuid"] = entity;
                item["SourceEntityName"] = role.Name;

                IBOEntity server = Proxy.GetSecureEntity<IBOEntity>(serverId, UserToImpersonate);
                if (server != null)
                {
                    item["RoleServers"] = server.Name;
                }

                // The role's running state is shown only while its server runs; if the server is
                // unreadable or not running, the row shows NotRunning.
                if (server != null && server.RunningState == RunningState.Running)
                {
                    item["RunningState"] = role.RunningState;
                }
                else
                {
                    item["RunningState"] = RunningState.NotRunning;
                }

                if (role.XmlStatistics != String.Empty)
                {
                    // Statistics are keyed by the row guid. For agent rows this is the agent id;
                    // for auxiliary role rows it is the role guid itself.
                    Guid archiverAgentId = entity;
                    XmlArchiverRoleStatistics archiverRoleStats = XmlArchiverRoleStatistics.Deserialize(role.XmlStatistics);

                    if (archiverRoleStats != null && archiverRoleStats.ArchiverStatistics.ContainsKey(archiverAgentId))
                    {
                        XmlArchiverStats archiverStats = archiverRoleStats.ArchiverStatistics[archiverAgentId];
                        if (archiverStats != null)
                        {
                            double totalLoad = 0;
                            double totalUsedSpace = 0;
                            // Load percentages are summed across disk groups, not averaged: two
                            // groups at 40.0 and 25.5 give "65.5%".
                            foreach (var diskGroup in archiverStats.DiskGroupStats)
                            {
                                totalLoad += diskGroup.GetTotalLoadPercent();
                                totalUsedSpace += diskGroup.GetTotalUsedSpace();
                            }

                            item["DiskUsage"] = totalLoad.ToString("0.0") + "%";
                            item["ArchiverRoleUsedSpace"] = TLanguage.FormatFileSize(totalUsedSpace);
                            item["ActiveCameras"] = archiverStats.ActiveCameras;
                            item["ArchivingCameras"] = archiverStats.ArchivingCameras;
                            item["ArchiverReceivingRate"] = TLanguage.FormatBitRate(archiverStats.TotalRecvBitrate);
                            item["ArchiverWritingRate"] = TLanguage.FormatBitRate(archiverStats.TotalWriteBitrate);

                            var timeZoneService = Workspace.Services.Get<ITimeZoneService>();
                            if (timeZoneService != null)
                            {
                                // The capture time is made UTC first and then converted to the
                                // time zone service's zone; without the service, the raw capture
                                // time is stored.
                                item[ArchiverLastUpdate] = timeZoneService.ConvertTimeToLocal(archiverStats.CaptureTime.ToUniversalTime(), timeZoneService.TimeZone);
                            }
                            else
                            {
                                item[ArchiverLastUpdate] = archiverStats.CaptureTime;
                            }
                        }
                    }
                }

                // Maintenance values are looked up by role id, so every agent row of one Archiver
                // role shows the same maintenance end time and reason.
                item["MaintenanceEndTime"] = EntityHelper.GetEntityMaintenanceEndTime(Workspace, archiverRoleId);
                item["MaintenanceReason"] = EntityHelper.GetEntityMaintenanceReason(Workspace, archiverRoleId);
            }

            return item;
        }

        /// <summary>
        /// Initializes the DisplayableFields
        /// </summary>
        protected override void InitializeValues()
        {
            base.InitializeValues();

            // Both plain roles and auxiliary Archiver roles are requested; BuildRow and prefetch
            // narrow these to agents and auxiliary Archiver roles.
            EntityTypes.Add(EntityType.Role);
            EntityTypes.Add(EntityType.AuxiliaryArchiverRole);

            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("RoleServers");
            DisplayableFields.Add("ActiveCameras");
            DisplayableFields.Add("ArchivingCameras");
            DisplayableFields.Add("ArchiverRoleUsedSpace");
            DisplayableFields.Add("DiskUsage");
            DisplayableFields.Add("ArchiverReceivingRate");
            DisplayableFields.Add("ArchiverWritingRate");
            DisplayableFields.Add("MaintenanceEndTime");
            DisplayableFields.Add(ArchiverLastUpdate);

            // VisibleFields starts as a copy of DisplayableFields; ArchiverRoleGuid is then added
            // only to the copy, so it is visible without being offered as a displayable field.
            VisibleFields = new List<string>(DisplayableFields);
            VisibleFields.Add(ArchiverRoleGuid);

            // Most of these columns are strings because BuildRow stores formatted text; only the
            // role guid and the last-update time are typed.
            Data.Columns.Add(ArchiverRoleGuid, typeof(Guid));
            Data.Columns.Add("RoleCurrentServer", typeof(String));
            Data.Columns.Add("RoleServers", typeof(String));
            Data.Columns.Add("RoleState", typeof(bool));
            Data.Columns.Add("ActiveCameras", typeof(String));
            Data.Columns.Add("ArchivingCameras", typeof(String));
            Data.Columns.Add("ArchiverRoleUsedSpace", typeof(String));
            Data.Columns.Add("DiskUsage", typeof(String));
            Data.Columns.Add("ArchiverReceivingRate", typeof(String));
            Data.Columns.Add("ArchiverWritingRate", typeof(String));
            Data.Columns.Add("MaintenanceEndTime", typeof(String));
            Data.Columns.Add("MaintenanceReason", typeof(String));
            Data.Columns.Add(ArchiverLastUpdate, typeof(DateTime));

            RunningStates.Add(StatusFilter.Stopped);
            RunningStates.Add(StatusFilter.InUse);
            Filter.FilterEntity = Guid.Empty;
            Filter.IsHierarchicalFilteringSupported = false;
            Filter.IncludeHierarchicalChildrenRecursive = false;
            Filter.RunningStates = StatusFilter.InUse;

            // Must follow the column setup, since it registers a field for the ArchiverLastUpdate
            // column added above.
            InitializeFieldResources();
        }

        /// <summary>
        /// Method called when prefetching the data of a batch of entities.
        /// </summary>
        /// <param name="entities">The entities being prefetched.</param>
        protected override IList<Guid> PrefetchEntityData(IList<Guid> entities)
        {
            // Tracking is updated only when the base reports unknown entities, but the whole batch
            // is then scanned, not just the unknown guids.
            IList<Guid> unknownEntities = base.PrefetchEntityData(entities);
            if (unknownEntities.Count > 0)
            {
                bool refreshData = false;
                HashSet<Guid> roles = new HashSet<Guid>();
                foreach (Guid guid in entities)
                {
                    var entity = Proxy.GetSecureEntity<IBOAgent>(guid, UserToImpersonate);
                    // An agent that is already tracked falls through to the role lookup below
                    // instead of being skipped.
                    if (entity != null && !m_Agents.Contains(guid))
                    {
                        roles.Add(entity.RoleId);
                        m_Agents.Add(guid);
                        refreshData = true;
                    }
                    else
                    {
                        IBORole role = Proxy.GetSecureEntity<IBORole>(guid, UserToImpersonate);
                        if (role != null)
                        {
                            // Check if it's an auxiliary role
                            if (role.RoleType == RoleGuids.AuxiliaryArchiver && !m_AuxArchiverRoles.Contains(guid))
                            {
                                m_AuxArchiverRoles.Add(guid);
                                roles.Add(guid);
                                refreshData = true;
                            }
                        }
                    }
                }

                // Every tracked agent is prefetched on each call, while only the roles of newly
                // tracked entries are prefetched.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, m_Agents, ValidFlags.Roles | ValidFlags.Properties);
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, roles, ValidFlags.Agents | ValidFlags.Properties | ValidFlags.HardwareIdOverride);

                // Servers of every tracked agent and auxiliary role are prefetched for status and
                // name, which BuildRow reads to fill RoleServers and the running state.
                HashSet<Guid> servers = new HashSet<Guid>();
                foreach (Guid agent in m_Agents)
                {
                    IBOAgent e = Proxy.GetSecureEntity<IBOAgent>(agent, UserToImpersonate);
                    if (e != null)
                    {
                        servers.Add(e.ServerId);
                    }
                }
                foreach (Guid role in m_AuxArchiverRoles)
                {
                    IBORole e = Proxy.GetSecureEntity<IBORole>(role, UserToImpersonate);
                    if (e != null)
                    {
                        servers.Add(e.CurrentServer);
                    }
                }
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, servers, ValidFlags.Status | ValidFlags.Name);

                if (refreshData)
                {
                    // The flag is inverted: with the default AlwaysFastRefresh of true, this calls
                    // RefreshData(false), so new entries get a full, non-quick refresh.
                    RefreshData(!ArchiverRoleSystemStatusProviderConfiguration.Default.AlwaysFastRefresh);
                }
            }
            return unknownEntities;
        }

        /// <summary>
        /// Updates the specified row from the specified new row.
        /// </summary>
        /// <param name="row">The row to update.</param>
        /// <param name="newRow">The new row.</param>
        protected override void UpdateRow(DataRow row, DataRow newRow)
        {
            base.UpdateRow(row, newRow);

            // The column is cleared before the new value is set, and ArchiverLastUpdate gets the
            // same treatment, so each is assigned twice even when the value has not changed.
            row[ArchiverRoleGuid] = Guid.Empty;
            row[ArchiverRoleGuid] = newRow[ArchiverRoleGuid];
            row["RoleState"] = newRow["RoleState"];
            row["RoleCurrentServer"] = newRow["RoleCurrentServer"];
            row["RoleServers"] = newRow["RoleServers"];
            row["DiskUsage"] = newRow["DiskUsage"];
            row["ActiveCameras"] = newRow["ActiveCameras"];
            row["ArchivingCameras"] = newRow["ArchivingCameras"];
            row["ArchiverRoleUsedSpace"] = newRow["ArchiverRoleUsedSpace"];
            row["ArchiverReceivingRate"] = newRow["ArchiverReceivingRate"];
            row["ArchiverWritingRate"] = newRow["ArchiverWritingRate"];
            row["MaintenanceEndTime"] = newRow["MaintenanceEndTime"];
            row["MaintenanceReason"] = newRow["MaintenanceReason"];
            row[ArchiverLastUpdate] = DateTime.MinValue;
            row[ArchiverLastUpdate] = newRow[ArchiverLastUpdate];
        }

        /// <summary>
        /// Initializes field resources.
        /// </summary>
        private void InitializeFieldResources()
        {
            // If the shared dictionary holds no such converter, workspace initialization is
            // skipped without error.
            var converter = s_resourceDictionary["EntityToImageConverter"] as WorkspaceConverter;
            if (converter != null)
            {
                converter.Initialize(Workspace);
            }

            SystemStatusFieldStore.AddField(new Field(ArchiverLastUpdate, typeof(DateTime), true, 1666));
        }

        /// <summary>
        /// Refreshes data of all archiver roles
        /// </summary>
        /// <param name="fastRefresh">Fast refresh</param>
        private void RefreshData(bool fastRefresh)
        {
            // Each agent gets its own action, sent to its parent role and naming the agent through
            // ArchiverAgentId. Entities come from the entity manager rather than a secured lookup.
            foreach (Guid guid in m_Agents)
            {
                var agent = Proxy.EntityManager.GetEntity<IBOAgent>(guid);
                var action = ActionBuilder.Build(ActionType.RefreshRoleStatistics) as RefreshRoleStatisticsAction;
                if (action != null && agent != null)
                {
                    var role = Proxy.EntityManager.GetEntity<IBORole>(agent.RoleId);
                    if (role != null)
                    {
                        action.QuickRefresh = fastRefresh;
                        action.Recipient = agent.RoleId;
                        action.ArchiverAgentId = guid;
                        role.SendAction(action);
                    }
                }
            }
            // Auxiliary roles receive the action addressed to themselves, with no agent id set.
            foreach (Guid guid in m_AuxArchiverRoles)
            {
                var role = Proxy.EntityManager.GetEntity<IBORole>(guid);
                var action = ActionBuilder.Build(ActionType.RefreshRoleStatistics) as RefreshRoleStatisticsAction;
                if (action != null && role != null)
                {
                    action.QuickRefresh = fastRefresh;
                    action.Recipient = guid;
                    role.SendAction(action);
                }
            }
        }

        #endregion
    }
}

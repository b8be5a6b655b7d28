using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Media;
using Lantedor.Epsilon.SecurityDesk;
using Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data;
using Lantedor.Platform.Reporting.SystemStatus.Data;
using Lantedor.Platform.Reporting.SystemStatus.Providers;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.Reports;
using Lantedor.Synergis.Tiles.Contents;
using ApplicationType = Lantedor.Synergis.Common.Enumerations.ApplicationType;


namespace Lantedor.AccessControl.Module.Pages.SystemStatus.Providers
{
    /// <summary>
    /// System status page that monitors the unit state.
    /// </summary>
    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public sealed class AccessControlUnitSystemStatusProvider : RunningEntitySystemStatusProvider
    {
        #region Protected properties

        /// <summary>
        /// Gets the image icon for the current tab.
        /// </summary>
        /// <value>The image icon for the current tab.</value>
        public override ImageSource Image
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.AccessControlUnit);
            }
        }

        /// <summary>
        /// Gets the name of the current tab.
        /// </summary>
        /// <value>The name of the current tab.</value>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(148);
            }
        }


        /// <summary>
        /// Gets the events ids monitored by the current system status tab.
        /// </summary>
        /// <value>The events ids monitored by the current tab.</value>
        protected override Lantedor.Synergis.Common.Enumerations.ValidFlags MonitoredValidFlags
        {
            get
            {
                return base.MonitoredValidFlags | ValidFlags.AccessControlUnitIsNoLongerInTroubleFlag | ValidFlags.AccessControlUnitIsInTroubleFlag | ValidFlags.AccessControlHardwareTamperEvent;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Shows report specifying the unit report to generate.
        /// </summary>
        /// <returns></returns>
        public override bool CreateAndShowStatusHistoryReport(Guid reportGuid)
        {
            return base.CreateAndShowStatusHistoryReport(ReportsProvider.GetReportGuid(typeof(HealthReport)));
        }

        #endregion

        #region Protected methods


        /// <summary>
        /// Builds the data row related to the specified entity.
        /// </summary>
        /// <param name="entity">The guid of the unit.</param>
        /// <returns>The built row.</returns>
        protected override DataRow BuildRow(Guid entity)
        {
            // Rows are built only while the filter names an entity the user can see; with no
            // filter entity set, every unit is skipped and null is returned.
            if (!CanShowEntity(entity))
            {
                return null;
            }

            DataRow newRow = null;
            // Null when the entity is not a unit or the impersonated user cannot see it, in which
            // case null is returned and no row is added.
            IBOAccessControlUnit accessControlUnit = Proxy.GetSecureEntity<IBOAccessControlUnit>(entity, UserToImpersonate);
            if (accessControlUnit != null)
            {
                // Always filter units not created from the plugin
                if (accessControlUnit.IsFederated && !IsUnitFromPlugin(accessControlUnit))
                {
                    return null;
                }

                // The new row takes this provider's schema, so every column written below must
                // have been added in InitializeValues.
                newRow = Data.NewRow();

                newRow["SourceEntityGuid"] = entity;
                newRow["SourceEntityName"] = accessControlUnit.Name;
                newRow["RunningState"] = accessControlUnit.RunningState;
                newRow["UnitIpAddress"] = accessControlUnit.IPAddress;
                // Empty text means the unit looks in sync; see GetSyncText for the two non-empty
                // cases.
                newRow["UnitSynchronized"] = GetSyncText(accessControlUnit);
                newRow["UnitAcFail"] = SystemStatusHelper.IsInTrouble(accessControlUnit.AcFail);
                newRow["UnitBatteryFail"] = SystemStatusHelper.IsInTrouble(accessControlUnit.BatteryFail);
                newRow["UnitFirmwareVersion"] = GetFirmwareText(accessControlUnit);
                newRow["HardwareTamper"] = SystemStatusHelper.IsInTrouble(accessControlUnit.HardwareTamper);
                newRow["MaintenanceEndTime"] = EntityHelper.GetEntityMaintenanceEndTime(Workspace, entity);
                newRow["MaintenanceReason"] = EntityHelper.GetEntityMaintenanceReason(Workspace, entity);
            }

            return newRow;
        }

        /// <summary>
        /// Initializes the column values.
        /// </summary>
        protected override void InitializeValues()
        {
            base.InitializeValues();

            SystemStatusSelectorViews.Add(SystemStatusSelectorView.Hardware);
            EntityTypes.Add(EntityType.AccessControlUnit);

            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("RunningState");
            DisplayableFields.Add("UnitIpAddress");
            DisplayableFields.Add("UnitSynchronized");
            DisplayableFields.Add("UnitAcFail");
            DisplayableFields.Add("UnitBatteryFail");
            DisplayableFields.Add("UnitFirmwareVersion");
            DisplayableFields.Add("HardwareTamper");
            DisplayableFields.Add("MaintenanceEndTime");

            // VisibleFields is a separate copy, so later changes to it do not alter
            // DisplayableFields. MaintenanceReason is filled and kept up to date but is not listed
            // as displayable.
            VisibleFields = new System.Collections.Generic.List<string>(DisplayableFields);

            RunningStates.Add(StatusFilter.ShowUpEntities);
            RunningStates.Add(StatusFilter.ShowDownEntities);

            // These columns must exist before any BuildRow call, or writing to the matching row
            // cells throws.
            Data.Columns.Add("UnitIpAddress", typeof(string));
            Data.Columns.Add("UnitSynchronized", typeof(string));
            Data.Columns.Add("UnitAcFail", typeof(bool));
            Data.Columns.Add("UnitBatteryFail", typeof(bool));
            Data.Columns.Add("UnitFirmwareVersion", typeof(string));
            Data.Columns.Add("HardwareTamper", typeof(bool));
            Data.Columns.Add("MaintenanceEndTime", typeof(string));
            Data.Columns.Add("MaintenanceReason", typeof(string));

            // With an empty filter entity LaunchQuery sends no query and BuildRow returns null, so
            // the page starts empty until an entity is chosen.
            Filter.FilterEntity = Guid.Empty;
            Filter.IncludeHierarchicalChildrenRecursive = false;
            Filter.IsHierarchicalFilteringSupported = true;
            // The page opens showing only units that are down.
            Filter.RunningStates = StatusFilter.ShowDownEntities;

            Lantedor.Synergis.Common.Config.EntityTypeCollection selectorViewEntityTypes = new Lantedor.Synergis.Common.Config.EntityTypeCollection();
            selectorViewEntityTypes.Add(EntityType.Area, Array.Empty<byte>());
            selectorViewEntityTypes.Add(EntityType.AccessControlUnit, Array.Empty<byte>());
            selectorViewEntityTypes.Add(EntityType.Role, Array.Empty<byte>());
            Filter.SelectorViewEntityTypes.Add(SystemStatusSelectorView.Hardware, selectorViewEntityTypes);
            Filter.SystemStatusSelectorView = SystemStatusSelectorView.Hardware;

            // Add types that can be updated.
            foreach (EntityType type in EntityTypes)
            {
                var filter = new AppFilter();
                filter.InternalEntityTypeFilter.Add(type, ValidFlags.Ok);
                AppFilters.Add(filter);
            }
        }


        /// <summary>
        /// Updates the specified row content. The content of the row is returned by
        /// the BuildRow method which is used to initialize system status from
        /// security desk model. This method is used when the user clicks the refresh
        /// button on the system status page in Security Desk. In this case, we query
        /// the content again from the security desk model and produce a new row. This
        /// new row is passed to the UpdateRow method which will then update the content
        /// of the current system status with the content of the new row. It's important to
        /// make sure that all columns from the current row are updated. Call the base implementation
        /// first, for properties that are updated on the SSF automatically and, then update the custom 
        /// defined fields if there are any.
        /// </summary>
        /// <param name="row">The row to update.</param>
        /// <param name="newRow">The new row content.</param>
        protected override void UpdateRow(DataRow row, DataRow newRow)
        {
            // Every custom column is copied here; a new column added to BuildRow must also be
            // copied, or a refresh leaves its old value.
            base.UpdateRow(row, newRow);
            row["UnitIpAddress"] = newRow["UnitIpAddress"];
            row["UnitSynchronized"] = newRow["UnitSynchronized"];
            row["UnitAcFail"] = newRow["UnitAcFail"];
            row["UnitBatteryFail"] = newRow["UnitBatteryFail"];
            row["UnitFirmwareVersion"] = newRow["UnitFirmwareVersion"];
            row["HardwareTamper"] = newRow["HardwareTamper"];
            row["MaintenanceEndTime"] = newRow["MaintenanceEndTime"];
            row["MaintenanceReason"] = newRow["MaintenanceReason"];
        }

        /// <summary>
        /// Queries for the synchronisation status of all accesss control units.
        /// </summary>
        public override void LaunchQuery()
        {
            IsWaitingResult = true;

            var canQuery = true;
            var query = new EntityRunningStateQuery();

            // Include only access control units by default
            query.ApplicationTypesFilter = new System.Collections.ObjectModel.Collection<ApplicationType>() {
                ApplicationType.AccessControlUnit,
                ApplicationType.OmnicastExtensionHID,
                ApplicationType.HID_ASURE_ID,
                ApplicationType.RemoteArea,
                ApplicationType.PlanManager,
                ApplicationType.AccessControlManager,
                ApplicationType.AlarmManager};

            // With no filter entity the query is still prepared but not sent; the table is still
            // cleared below.
            if (Filter.FilterEntity == Guid.Empty)
            {
                canQuery = false;
            }

            // The list always holds Guid.Empty unless the filter entity is a role, in which case
            // it is empty.
            query.IncludedEntities = GetUnitsToQuery();
            query.EntityTypes = new System.Collections.ObjectModel.Collection<EntityType>(EntityTypes);
            query.MaxResultsCount = MaximumResultCount;

            if (EntityTypes == null || EntityTypes.Count == 0)
            {
                canQuery = false;
            }

            // A null result leaves the query's running-state filter at its default.
            var list = RunningStateHelper.GetAssociatedRunningStates(Filter.RunningStates);
            if (list != null)
            {
                query.RunningStates = list;
            }

            if (canQuery)
            {
                // The id is kept so that results can be matched to this query.
                m_queryId = Proxy.EntityManager.BeginEntityQuery(query);
            }
            else
            {
                // Nothing was sent, so the page must stop waiting here or it would show as busy.
                IsWaitingResult = false;
            }

            // Old rows are cleared on every launch, even when no query is sent.
            IsMaxResultReached = false;
            Data.Clear();
            RowCount = 0;
        }

        /// <summary>
        /// Determines if the unit comes from plugin federation.
        /// </summary>
        /// <param name="boEntity">The Access control unit</param>
        /// <returns>True if the unit comes from a plugin federation</returns> 
        private static bool IsUnitFromPlugin(IBOEntity boEntity)
        {
            // Throws for a null entity instead of returning false.
            Lantedor.Guard.NotNull(boEntity, "boEntity");

            // Here we assume that all federated units will have the same master role type but extrem care must be
            // applied to this assertion.
            return boEntity.Synchronised && boEntity.Owners.MasterRoleType == ExternalSystemType.HIDVertX;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Determines if the event's entity guid passes the filter.
        /// </summary>
        /// <param name="entity">The entity guid.</param>
        /// <returns>True if the event passes the filter, false otherwise.</returns>
        private bool CanShowEntity(Guid entity)
        {
            // With no filter or filter entity, nothing is shown.
            if (Filter == null || Filter.FilterEntity == Guid.Empty)
            {
                return false;
            }

            IBOEntity filterEntity = Proxy.GetSecureEntity<IBOEntity>(Filter.FilterEntity, UserToImpersonate);

            if (filterEntity == null)
            {
                return false;
            }

            switch (filterEntity.Type)
            {
                case EntityType.AccessControlUnit:
                    {
                        return (entity == filterEntity.EntityGuid);
                    }
                case EntityType.Area:
                    {
                        // The filter entity's type is Area, yet it is cast to IBORole; if the cast
                        // fails, break is reached and false is returned.
                        IBORole accessControlRole = filterEntity as IBORole;
                        if (accessControlRole != null)
                        {
                            return accessControlRole.NetworkChildren.Contains(entity);
                        }
                        break;
                    }
                case EntityType.Role:
                    // With a role as filter, every unit passes, which matches GetUnitsToQuery
                    // clearing its list.
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the unis that need to be queried for sync.
        /// </summary>
        /// <returns>The units to query.</returns>
        private System.Collections.ObjectModel.Collection<Guid> GetUnitsToQuery()
        {
            // Starts with Guid.Empty, so every non-role result holds it as the first item; for
            // example, an area with two units gives three items.
            Collection<Guid> collection = new Collection<Guid> { Guid.Empty };

            if (Filter == null || Filter.FilterEntity == Guid.Empty)
            {
                return collection;
            }

            IBOEntity filterEntity = Proxy.GetSecureEntity<IBOEntity>(Filter.FilterEntity, UserToImpersonate);

            if (filterEntity == null)
            {
                return collection;
            }

            switch (filterEntity.Type)
            {
                case EntityType.AccessControlUnit:
                    {
                        collection.Add(filterEntity.EntityGuid);
                        break;
                    }
                case EntityType.Area:
                    {
                        IBORole accessControlRole = filterEntity as IBORole;
                        if (accessControlRole != null)
                        {
                            foreach (Guid entity in accessControlRole.NetworkChildren)
                            {
                                // Only children that resolve as access control units are added;
                                // doors and other children are skipped.
                                if (Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(entity) != null)
                                {
                                    collection.Add(entity);
                                }
                            }
                        }
                        break;
                    }
                case EntityType.Role:
                    // Role filter: the list is emptied, leaving the included entities
                    // unrestricted.
                    collection.Clear();
                    break;
            }
            return collection;
        }

        private static string GetFirmwareText(IBOAccessControlUnit unit)
        {
            if (unit.IsFirmwareUpgradeInProgress)
            {
                // The format string gets the upgrade percentage as its only argument, such as 40.
                return String.Format(TLanguage.GetString(313), unit.FirmwareUpgradeProgressPercent);
            }
            return unit.FirmwareVersion;
        }

        private static string GetSyncText(IBOAccessControlUnit unit)
        {
            var syncText = string.Empty;
            // Offline sync errors take priority, and the timestamp comparison is skipped.
            if (unit.OfflineSyncErrors.Count > 0)
            {
                syncText = TLanguage.GetString(490);
            }
            else
            {
                // A missing statistic counts as DateTime.MinValue. If only the config timestamp
                // exists, the event time is older and the unit reads as out of sync; with both
                // missing, the text stays empty.
                var configTime = DateTime.MinValue;
                var statistic = unit.GetStats(0);
                if (statistic != null)
                {
                    configTime = statistic.Timestamp;
                }

                var eventTime = DateTime.MinValue;
                statistic = unit.GetStats(1);
                if (statistic != null)
                {
                    eventTime = statistic.Timestamp;
                }

                // Text is set only when the last event timestamp is strictly older than the config
                // timestamp; equal times give empty text.
                if (eventTime < configTime)
                {
                    syncText = TLanguage.GetString(1749);
                }
            }
            return syncText;
        }
        #endregion
    }
}

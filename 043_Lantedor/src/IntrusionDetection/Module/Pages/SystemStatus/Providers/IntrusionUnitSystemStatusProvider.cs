/*
 * Supplies the system status page with one row per intrusion unit, showing its running state, AC
 * and battery failure, tamper and maintenance details. InitializeValues registers the columns and
 * fields, sets the default filter and subscribes each entity type on Name. BuildRow fills a row
 * from the secured unit and from maintenance lookups through the workspace, and UpdateRow copies
 * those values into an existing row. Unit invalidations are left to the base provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Media;
using Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data;
using AppFilter = Lantedor.Sentinel.Common.Config.AppFilter;
using Lantedor.IntrusionDetection.Module.Options;
using Lantedor.Platform.Reporting.SystemStatus.Providers;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.ResourceProvider;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Windows.Data.Entity;

namespace Lantedor.IntrusionDetection.Module.Pages.SystemStatus.Providers
{
    /// <summary>
    /// MonitoredValidFlags adds Members, FlagsOverride and CurrentMaintenance. The AppFilter built
    /// in InitializeValues, however, subscribes only on Name.
    /// </summary>
    [EntityTypeAvailability(EntityType.IntrusionUnit)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    public sealed class IntrusionUnitSystemStatusProvider : RunningEntitySystemStatusProvider
    {
        #region Properties

        /// <summary>
        /// Gets the image source of the provider.
        /// </summary>
        public override ImageSource Image => ImageProvider.GetImageSource(Images.SmallImage.IntrusionUnit);

        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        public override string Name => TLanguage.GetString(5227);

        /// <summary>
        /// Gets the entity's MonitoredValidFlags.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags => base.MonitoredValidFlags | ValidFlags.Members | ValidFlags.FlagsOverride | ValidFlags.CurrentMaintenance;

        #endregion

        #region Methods

        /// <summary>
        /// Returns a data row built from an entity for this provider.
        /// </summary>
        /// <param name="entity">The entity GUID.</param>
        /// <returns>The DataRow built.</returns>
        protected override DataRow BuildRow(Guid entity)
        {
            DataRow row = null;
            var boEntity = Proxy.GetSecureEntity<IBOIntrusionUnit>(entity, UserToImpersonate);
            if (boEntity != null)
            {
                row = Data.NewRow();
                row["SourceEntityGuid"] = entity;
                row["SourceEntityName"] = boEntity.Name;
                row["RunningState"] = boEntity.RunningState;

                // Rows in the NotApplicable state skip the hardware and maintenance columns, which
                // stay DBNull.
                if (boEntity.RunningState == RunningState.NotApplicable)
                {
                    return row;
                }

                row["UnitAcFail"] = boEntity.ACFailure;
                row["UnitBatteryFail"] = boEntity.BatteryFailure;
                row["HardwareTamper"] = boEntity.Tamper;
                // The maintenance values are looked up through EntityHelper by entity id, not read
                // from the unit entity.
                row["MaintenanceEndTime"] = EntityHelper.GetEntityMaintenanceEndTime(Workspace, entity);
                row["MaintenanceReason"] = EntityHelper.GetEntityMaintenanceReason(Workspace, entity);
            }
            return row;
        }

        /// <summary>
        /// Initializes the values of the provider.
        /// </summary>
        protected override void InitializeValues()
        {
            // The base call supplies SourceEntityGuid, SourceEntityName and RunningState, which
            // BuildRow writes but this method never adds.
            base.InitializeValues();
            EntityTypes.Add(EntityType.IntrusionUnit);

            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("RunningState");
            DisplayableFields.Add("UnitAcFail");
            DisplayableFields.Add("UnitBatteryFail");
            DisplayableFields.Add("HardwareTamper");
            DisplayableFields.Add("MaintenanceEndTime");
            // MaintenanceReason has a column and is copied by UpdateRow, but it is not in
            // DisplayableFields.
            VisibleFields = new List<string>(DisplayableFields);

            RunningStates.Add(StatusFilter.Stopped);
            RunningStates.Add(StatusFilter.Running);

            Data.Columns.Add("UnitAcFail", typeof(bool));
            Data.Columns.Add("UnitBatteryFail", typeof(bool));
            Data.Columns.Add("HardwareTamper", typeof(bool));
            // The maintenance end time is stored as a string, in whatever form EntityHelper
            // returns it.
            Data.Columns.Add("MaintenanceEndTime", typeof(string));
            Data.Columns.Add("MaintenanceReason", typeof(string));

            Filter.FilterEntity = Guid.Empty;
            // By default only running units are shown. Hierarchical filtering support is not set
            // here, unlike the area provider.
            Filter.IncludeHierarchicalChildrenRecursive = false;
            Filter.RunningStates = StatusFilter.Running;

            foreach (var et in EntityTypes)
            {
                var af = new AppFilter();
                // Each entity type in EntityTypes gets its own filter on ValidFlags.Name.
                af.InternalEntityTypeFilter.Add(et, ValidFlags.Name);
                AppFilters.Add(af);
            }
        }

        /// <summary>
        /// Updates an entity row.
        /// </summary>
        /// <param name="row">Row to update.</param>
        /// <param name="newRow">New row data.</param>
        protected override void UpdateRow(DataRow row, DataRow newRow)
        {
            // The columns copied here mirror BuildRow, so a new column must be added in
            // InitializeValues, BuildRow and here.
            base.UpdateRow(row, newRow);

            row["UnitAcFail"] = newRow["UnitAcFail"];
            row["UnitBatteryFail"] = newRow["UnitBatteryFail"];
            row["HardwareTamper"] = newRow["HardwareTamper"];
            row["MaintenanceEndTime"] = newRow["MaintenanceEndTime"];
            row["MaintenanceReason"] = newRow["MaintenanceReason"];
        }

        #endregion
    }
}

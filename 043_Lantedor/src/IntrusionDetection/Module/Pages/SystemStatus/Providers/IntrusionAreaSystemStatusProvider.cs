/*
 * Supplies the system status page with one row per intrusion area, showing its running, alarm,
 * arming, bypass and trouble state. InitializeValues sets up the table columns, the displayable
 * fields, the default filter and one subscription filter per entity type. BuildRow reads the
 * secured area into a new row, and UpdateRow copies the area-specific columns into an existing
 * row. OnProxyEntityInvalidated turns area and input invalidations into a list of area ids to
 * refresh. It also prefetches the inputs of any area whose membership changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Media;
using Lantedor.Directory.Proxy.BO;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data;
using AppFilter = Lantedor.Sentinel.Common.Config.AppFilter;
using Lantedor.IntrusionDetection.Module.Options;
using Lantedor.Platform.Reporting.SystemStatus.Providers;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Entity;
using Lantedor.Threading.Tasks;

namespace Lantedor.IntrusionDetection.Module.Pages.SystemStatus.Providers
{
    [EntityTypeAvailability(EntityType.IntrusionUnit)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    public sealed class IntrusionAreaSystemStatusProvider : AreaRunningEntitySystemStatusProvider
    {
        #region Properties

        /// <summary>
        /// Gets the image source of the provider.
        /// </summary>
        public override ImageSource Image => ImageProvider.GetImageSource(Images.SmallImage.IntrusionArea);

        /// <summary>
        /// Gets the entity's InputMonitoredValidFlags: Name | LogicalId | FlagsOverride.
        /// </summary>
        public ValidFlags InputMonitoredValidFlags => ValidFlags.Name |
                                                      ValidFlags.LogicalId |
                                                      ValidFlags.FlagsOverride;

        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        public override string Name => TLanguage.GetString(5314);

        /// <summary>
        /// Gets the entity's MonitoredValidFlags.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags => base.MonitoredValidFlags | ValidFlags.Name | ValidFlags.FlagsOverride | ValidFlags.Members;

        #endregion

        #region Methods

        /// <summary>
        /// Invoked when any of the EntityTypes of interest is invalidated by an event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="T:Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs" /> that contains the event data.</param>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // ids collects the areas whose rows must be rebuilt, and inputIds collects the areas
            // whose inputs must be prefetched. Neither list removes duplicates, so several changed
            // inputs of one area add that area several times.
            IList<Guid> ids = new List<Guid>();
            IList<Guid> inputIds = new List<Guid>();
            foreach (EventUpdateData updateData in e.Updates)
            {
                // An area update that carries Members lands in both lists, because IntrusionArea
                // is also in EntityTypes. For example, one update for area A with Members set
                // gives inputIds = [A] and ids = [A].
                if (updateData.EntityType == EntityType.IntrusionArea && updateData.IsFlagSet(ValidFlags.Members))
                {
                    inputIds.Add(updateData.EntityGuid);
                }
                if (EntityTypes.Contains(updateData.EntityType))
                {
                    // Directly interested (intrusion area monitored entity type)
                    ids.Add(updateData.EntityGuid);
                }
                else if (updateData.EntityType == EntityType.IntrusionUnitInput)
                {
                    // Inputs of intrusion area are directly impacted by intrusion areas.
                    Guid intrusionAreaId = GetInputParentIntrusionArea(updateData.EntityGuid);
                    // Guid.Empty means the input could not be tied to an area, and the update is
                    // then dropped.
                    if (intrusionAreaId != Guid.Empty)
                    {
                        ids.Add(intrusionAreaId);
                    }
                }
            }

            // The prefetch is called before the update task is started.
            if (inputIds.Count > 0)
            {
                PrefetchIntrusionAreaInputs(inputIds);
            }
            if (ids.Count > 0)
            {
                // UpdateEntities is not awaited, so the handler returns at once.
                TaskEx.FireAndForget(UpdateEntities(ids));
            }
        }

        /// <summary>
        /// Returns a data row built from an entity for this provider.
        /// </summary>
        /// <param name="entity">The entity GUID.</param>
        /// <returns>The DataRow built.</returns>
        protected override DataRow BuildRow(Guid entity)
        {
            DataRow row = null;
            // If no entity comes back, row stays null and null is returned.
            var boEntity = Proxy.GetSecureEntity<IBOIntrusionArea>(entity, UserToImpersonate);
            if (boEntity != null)
            {
                row = Data.NewRow();
                row["SourceEntityGuid"] = entity;
                row["SourceEntityName"] = boEntity.Name;
                row["LogicalPath"] = ExtractFullPath(entity);
                row["RunningState"] = boEntity.RunningState;

                // Rows in the NotApplicable state carry only the identity, path and running state.
                // The four state columns keep the DataTable default of DBNull.
                if (boEntity.RunningState == RunningState.NotApplicable)
                {
                    return row;
                }

                row["IntrusionAreaAlarmState"] = boEntity.AlarmState;
                row["IntrusionAreaArmingState"] = boEntity.ArmingState;
                row["IntrusionAreaBypass"] = boEntity.IsBypassed;
                row["IntrusionAreaTrouble"] = boEntity.InputTrouble;
            }
            return row;
        }

        /// <summary>
        /// Initializes the values of the provider.
        /// </summary>
        protected override void InitializeValues()
        {
            // The base call comes first because it supplies the SourceEntityGuid, SourceEntityName
            // and RunningState columns, which BuildRow writes but this method never adds.
            base.InitializeValues();

            EntityTypes.Add(EntityType.IntrusionArea);

            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("LogicalPath");
            DisplayableFields.Add("RunningState");
            DisplayableFields.Add("IntrusionAreaAlarmState");
            DisplayableFields.Add("IntrusionAreaArmingState");
            DisplayableFields.Add("IntrusionAreaBypass");
            DisplayableFields.Add("IntrusionAreaTrouble");
            // VisibleFields gets its own copy, so later edits to it leave DisplayableFields
            // unchanged.
            VisibleFields = new List<string>(DisplayableFields);

            RunningStates.Add(StatusFilter.Stopped);
            RunningStates.Add(StatusFilter.Running);

            // These names must match the keys used in BuildRow and UpdateRow exactly. Otherwise
            // the row indexer throws.
            Data.Columns.Add("LogicalPath", typeof(string));
            Data.Columns.Add("IntrusionAreaAlarmState", typeof(IntrusionAlarmState));
            Data.Columns.Add("IntrusionAreaArmingState", typeof(ArmingState));
            Data.Columns.Add("IntrusionAreaBypass", typeof(bool));
            Data.Columns.Add("IntrusionAreaTrouble", typeof(bool));

            Filter.FilterEntity = Guid.Empty;
            Filter.IsHierarchicalFilteringSupported = true;
            Filter.IncludeHierarchicalChildrenRecursive = false;
            // By default only running areas are shown. Hierarchical filtering is supported, but
            // only one level deep.
            Filter.RunningStates = StatusFilter.Running;

            foreach (var et in EntityTypes)
            {
                var af = new AppFilter();
                // Areas are subscribed on State changes and their monitored flags. Their inputs reach
                // OnProxyEntityInvalidated through the IntrusionUnitInput branch instead.
                af.InternalEntityTypeFilter.Add(et, ValidFlags.State | MonitoredValidFlags);
                // EntityTypes holds one AppFilter per entry: IntrusionArea plus any types the base
                // added.
                AppFilters.Add(af);
            }
        }

        /// <summary>
        /// PrefetchEntityData event for this entity type.
        /// </summary>
        /// <param name="entities">Entities to prefetch.</param>
        protected override IList<Guid> PrefetchEntityData(IList<Guid> entities)
        {
            // The inputs are prefetched for every requested id, not only the ids the base
            // returned, but only when the base prefetched at least one.
            var prefetchedEntities = base.PrefetchEntityData(entities);
            // Additionally prefetch input units of the intrusion areas.
            if (prefetchedEntities.Count > 0)
            {
                PrefetchIntrusionAreaInputs(entities);
            }
            return prefetchedEntities;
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

            row["LogicalPath"] = newRow["LogicalPath"];
            row["IntrusionAreaAlarmState"] = newRow["IntrusionAreaAlarmState"];
            row["IntrusionAreaArmingState"] = newRow["IntrusionAreaArmingState"];
            row["IntrusionAreaBypass"] = newRow["IntrusionAreaBypass"];
            row["IntrusionAreaTrouble"] = newRow["IntrusionAreaTrouble"];
        }

        private Guid GetInputParentIntrusionArea(Guid inputGuid)
        {
            if (Workspace != null && Proxy != null && Proxy.IsLoggedOn)
            {
                //Get the entity
                var input = Proxy.EntityManager.GetEntity<TBOIntrusionUnitInput>(inputGuid);
                if (input == null)
                {
                    return Guid.Empty;
                }

                // Get the entity
                var unit = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(input.PhysicalParent);
                if (unit == null)
                {
                    return Guid.Empty;
                }

                foreach (var intrusionAreaGuid in unit.IntrusionAreas)
                {
                    // Get the entity
                    var area = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaGuid);
                    // When several areas list the same input, only the first in
                    // unit.IntrusionAreas is returned.
                    if (area != null && area.Inputs.Contains(inputGuid))
                    {
                        return area.EntityGuid;
                    }
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Gathers the inputs of every area that resolves and has a non-null Inputs list. Areas
        /// that do not resolve are skipped.
        /// </summary>
        private void PrefetchIntrusionAreaInputs(IEnumerable<Guid> intrusionAreaIds)
        {
            List<Guid> inputIds = new List<Guid>();
            foreach (var intrusionAreaId in intrusionAreaIds)
            {
                var intrusionArea = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaId);
                if (intrusionArea != null && intrusionArea.Inputs != null)
                {
                    inputIds.AddRange(intrusionArea.Inputs);
                }
            }
            // The prefetch runs even when inputIds is empty, and it requests only the
            // InputMonitoredValidFlags set.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, inputIds, InputMonitoredValidFlags);
        }
        #endregion
    }
}

using Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data;
using Lantedor.Platform.Reporting.SystemStatus.Providers;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Pages.SystemStatus.Providers
{
    /// <summary>
    /// Data provider for analog monitors.
    /// </summary>
    [FeatureAvailability(new string[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    [EntityTypeAvailability(EntityType.AnalogMonitor)]
    public sealed class AnalogMonitorSystemStatusProvider : AreaRunningEntitySystemStatusProvider
    {
        /// <summary>
        /// Gets the image of the provider
        /// </summary>
        public override ImageSource Image
        {
            get
            {
                return Sentinel.Resources.ImageProvider.GetImageSource(Images.SmallImage.SmallImage17);
            }
        }

        /// <summary>
        /// Gets the display name of the provider
        /// </summary>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(8633);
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
                // Runtime and Properties changes rebuild the row, covering running state and what
                // the monitor shows.
                return base.MonitoredValidFlags | ValidFlags.Runtime | ValidFlags.Properties;
            }
        }

        /// <summary>
        /// Builds the specified data row for the given entity.
        /// </summary>
        /// <param name="entity">The entity guid.</param>
        /// <returns>The new data row or null</returns>
        protected override DataRow BuildRow(Guid entity)
        {
            DataRow item = null;

            IBOAnalogMonitor analogMonitor = Proxy.GetSecureEntity<IBOAnalogMonitor>(entity, UserToImpersonate);
            if (analogMonitor != null)
            {
                item = Data.NewRow();
                item["SourceEntityGuid"] = entity;
                item["SourceEntityName"] = analogMonitor.Name;
                item["LogicalPath"] = ExtractFullPath(entity);
                item["RunningState"] = analogMonitor.RunningState;

                // A monitor that is not running keeps ConnectedEntity empty, so no stale
                // connection is shown.
                if (analogMonitor.RunningState == RunningState.NotRunning)
                {
                    return item;
                }

                // A connected alarm takes priority over the connected entity in the same column.
                item["ConnectedEntity"] = (analogMonitor.ConnectedAlarmId != Guid.Empty) ? analogMonitor.ConnectedAlarmId : analogMonitor.ConnectedEntity;
            }

            return item;
        }

        /// <summary>
        /// Initializes the DisplayableFields
        /// </summary>
        protected override void InitializeValues()
        {
            base.InitializeValues();

            EntityTypes.Add(EntityType.AnalogMonitor);

            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("LogicalPath");
            DisplayableFields.Add("RunningState");
            DisplayableFields.Add("ConnectedEntity");

            // Every displayable field starts out visible.
            VisibleFields = new List<string>(DisplayableFields);

            RunningStates.Add(StatusFilter.Stopped);
            RunningStates.Add(StatusFilter.InUse);

            // The base provider defines the common columns; only the extra columns written by
            // BuildRow are added here.
            Data.Columns.Add("LogicalPath", typeof(System.String));
            Data.Columns.Add("ConnectedEntity", typeof(Guid));

            Filter.FilterEntity = Guid.Empty;
            Filter.IncludeHierarchicalChildrenRecursive = false;
            Filter.RunningStates = StatusFilter.InUse;
            Filter.IsSupportCamerasEnabled = false;

            // add filter for each of the entity types
            foreach (var type in EntityTypes)
            {
                AppFilter filter = new AppFilter();
                filter.InternalEntityTypeFilter.Add(type, ValidFlags.Runtime);
                AppFilters.Add(filter);
            }
        }

        /// <summary>
        /// Updates the specified row from the specified new row.
        /// </summary>
        /// <param name="row">The row to update.</param>
        /// <param name="newRow">The new row.</param>
        protected override void UpdateRow(DataRow row, DataRow newRow)
        {
            base.UpdateRow(row, newRow);
            // Only the extra columns are copied here; the base copies the common ones.
            row["LogicalPath"] = newRow["LogicalPath"];
            row["ConnectedEntity"] = newRow["ConnectedEntity"];
        }
    }
}

using Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Platform.Reporting.SystemStatus.Providers;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Media;
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Providers
{
    /// <summary>
    /// Provider that handles elevators.
    /// </summary>
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    public sealed class ElevatorSystemStatusProvider : AreaRunningEntitySystemStatusProvider
    {
        /// <summary>
        /// Gets the image associated with this provider, used to draw the image in tile mode or in
        /// entitry listing mode
        /// </summary>
        public override ImageSource Image
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.Elevator);
            }
        }

        /// <summary>
        /// Gets the name of the System Status provider
        /// </summary>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(144);
            }
        }

        /// <summary>
        /// Adds elevator and signaler flags to the base flags so changes to those entities are also
        /// monitored.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            get
            {
                return (base.MonitoredValidFlags | ValidFlags.Elevator | ValidFlags.Signaler);
            }
        }

        /// <summary>
        /// Create a new row from an entity ID that can be added to a data table
        /// </summary>
        /// <param name="entity">the entity id to create the row from</param>
        /// <returns>a DataRow containing the information extracted from the entity id</returns>
        protected override DataRow BuildRow(Guid entity)
        {
            DataRow data = null;

            // The elevator is read as the impersonated user; if it is not returned, no row is
            // built.
            var elevator = Proxy.GetSecureEntity<IBOElevator>(entity, UserToImpersonate);

            if (elevator != null)
            {
                data = Data.NewRow();
                data["SourceEntityGuid"] = entity;
                data["SourceEntityName"] = elevator.Name;
                // The full path is stored so it can be shown and filtered like the other columns.
                data["LogicalPath"] = ExtractFullPath(entity);
                data["RunningState"] = elevator.RunningState;

                return data;
            }

            // Null tells the caller the entity produced no row.
            return data;
        }

        protected override void InitializeValues()
        {
            // The base sets up shared collections and columns first; the additions below rely on
            // them.
            base.InitializeValues();

            EntityTypes.Add(EntityType.Elevator);

            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("LogicalPath");
            DisplayableFields.Add("RunningState");

            // All displayable fields start visible; the list is a copy, so later edits to one list
            // do not change the other.
            VisibleFields = new List<string>(DisplayableFields);

            RunningStates.Add(StatusFilter.Running);
            RunningStates.Add(StatusFilter.Stopped);

            // These columns are added here because BuildRow and UpdateRow write LogicalPath.
            Data.Columns.Add("LogicalPath", typeof(String));
            Data.Columns.Add("SecurityClearance", typeof(int));

            // An empty filter entity and no recursion, with the default running state filter set
            // to Stopped.
            Filter.FilterEntity = Guid.Empty;
            Filter.IncludeHierarchicalChildrenRecursive = false;
            Filter.RunningStates = StatusFilter.Stopped;

            // One app filter per entity type, each restricted to the elevator flag.
            foreach (var entityType in EntityTypes)
            {
                var appFilter = new AppFilter();
                appFilter.InternalEntityTypeFilter.Add(entityType, ValidFlags.Elevator);
                AppFilters.Add(appFilter);
            }
        }

        /// <summary>
        /// Update the row with new values from the newly updated row
        /// </summary>
        /// <param name="row">the row to update</param>
        /// <param name="newRow">the row to update with</param>
        protected override void UpdateRow(DataRow row, DataRow newRow)
        {
            // The base copies the shared fields; LogicalPath is copied here because this provider
            // added that column.
            base.UpdateRow(row, newRow);
            row["LogicalPath"] = newRow["LogicalPath"];
        }
    }
}

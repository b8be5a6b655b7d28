using System;
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Query;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using Lantedor.VideoSurveillance.Common.Interfaces.Entities;
using Lantedor.Workspace.Extensions;

using static Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Epsilon.ModuleVideo.DrillsDown {
    /// <summary>
    /// Manages a drill down for analog monitors.
    /// </summary>
    [EntityDrillDown(new[] { EntityType.AnalogMonitor })]
    public sealed class DrillDownAnalogMonitor : DrillDownBase {

		#region Methods

        /// <summary>
        /// Retrieves all partitions that the currently logged on operator is allowed to view
        /// </summary>
        /// <returns>a list of partition guids that the logged on operator can view</returns>
        protected override IList<Guid> RetrieveAllowedPartitions() {
            // Without a workspace, an empty list of partitions is returned.
            IList<Guid> allowedPartitions = new List<Guid>();
            if (Workspace != null) {
                // Stays Guid.Empty if the entity type declares no View access attribute. The first
                // View attribute found decides the privilege.
                Guid viewPrivilege = Guid.Empty;
                foreach (EntityTypeAccessAttribute entityTypeAccessAtt in CurrentEntity.Type.GetFieldAttributes<EntityTypeAccessAttribute>()) {
                    if (entityTypeAccessAtt.AccessLevel == EntityAccessLevel.View) {
                        viewPrivilege = entityTypeAccessAtt.RequiredPrivilege;
                        break;
                    }
                }
                allowedPartitions = GetAllowedPartitions(viewPrivilege);
            }
            return allowedPartitions;
        }
	
		/// <summary>
		/// Registers the custom category nodes.
		/// </summary>
		protected override void RegisterCustomCategoryNodes() {

            // Group related.
            RegisterCategory(TLanguage.GetString(Lantedor.Sentinel.Resources.StringId.DrillDownGroups), SmallImage.GenericElement, PopulateParents);

            // Video unit related.
            RegisterCategory(TLanguage.GetString(Lantedor.Sentinel.Resources.StringId.DrillDownRelatedVideoUnits), EntityType.VideoUnit, PopulateVideoUnit);
        }

        #endregion

        #region Auxiliary methods

        /// <summary>
        /// Populates the tree
        /// </summary>
        /// <param name="o">arbitrary argument</param>
        private void PopulateParents(object o) {
            IList<Guid> parents = CurrentEntity.HierarchicalParents;
            // The argument is cast to Guid, so the registered callback must receive one.
            InsertInTree(parents, (Guid)o);
        }

        /// <summary>
        /// Populates the tree
        /// </summary>
        /// <param name="o">arbitrary argument</param>
        private void PopulateVideoUnit(object o) {
			// For an entity that is not an analog monitor, the list stays empty but InsertInTree
			// is still called.
			IList<Guid> parent = new List<Guid>();
            //Retrieve Entity 
			if (CurrentEntity is IBOAnalogMonitor) {
                IBOAnalogMonitor bo = (IBOAnalogMonitor)CurrentEntity;
                // The analog monitor's unit is its only related video unit.
                parent.Add(bo.Unit);
            }
            InsertInTree(parent, (Guid)o);
        }
        #endregion
    }
}

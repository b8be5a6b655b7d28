using System;
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Query;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using Lantedor.VideoSurveillance.Common.Interfaces.Entities;
using Lantedor.Workspace.Extensions;

using static Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Epsilon.ModuleVideo.DrillsDown {
    /// <summary>
    /// To manage cameras drill down in a tree.
    /// </summary>
    [EntityDrillDown(new[] { EntityType.Camera })]
    public sealed class DrillDownCamera : DrillDownBase {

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
        /// Builds the entity tree node.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="entityGuid">The entity GUID.</param>
        /// <param name="proxy">The proxy.</param>
        /// <returns>An entity drill down node</returns>
        protected override EntityDrillDownTreeNode BuidEntityTreeNode(Guid category, string entityName, EntityType entityType, Guid entityGuid, IDatastoreProxy proxy) {
            // A camera owner node is built only under the role category, only when the camera has
            // more than one owning role, and only for one of those roles. A camera with a single
            // role gets the base node.
            if (category.Equals(m_guidRoleCategory) && CurrentEntity.Owners.Roles.Count > 1 && CurrentEntity.Owners.Roles.Contains(entityGuid)) {
                // Only the master role gets the extra node text.
                bool isMaster = CurrentEntity.Owners.MasterRole.Equals(entityGuid);
                if (isMaster) {
                    m_nodesAditionnalText.Add(entityGuid, string.Format(TLanguage.GetString(StringId.DrillDownMaster), TLanguage.GetString(StringId.OwnerRole)));
                }
                return new CameraOwnerDrillDownTreeNode(entityName, entityType, entityGuid, proxy, isMaster);
            }
            return base.BuidEntityTreeNode(category, entityName, entityType, entityGuid, proxy);
        }

        /// <summary>
        /// Populates the External Systems
        /// </summary>
        /// <param name="o">The arguments</param>
        protected override void PopulateExternalSystem(object o) {
            List<Guid> systems = new List<Guid>();
            
            // For cameras, the external systems shown are the camera's owning roles.
            systems.AddRange(CurrentEntity.Owners.Roles);

            InsertInTree(systems, (Guid)o);
        } // PopulateExternalSystem


        /// <summary>
        /// Registers the custom category nodes.
        /// </summary>
        protected override void RegisterCustomCategoryNodes() {
            // Group related.
            RegisterCategory(TLanguage.GetString(StringId.DrillDownGroups), SmallImage.GenericElement, PopulateParents);

            // Video unit related.
            RegisterCategory(TLanguage.GetString(StringId.DrillDownRelatedVideoUnits), EntityType.VideoUnit, PopulateVideoUnit);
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
            // For an entity that is not a camera, the list stays empty but InsertInTree is still
            // called.
            IList<Guid> parent = new List<Guid>();
            //Retrieve Entity 
            if (CurrentEntity is IBOCamera) {
                IBOCamera bo = (IBOCamera)CurrentEntity;
                // The camera's unit is its only related video unit.
                parent.Add(bo.Unit);
            }
            InsertInTree(parent, (Guid)o);
        }
        #endregion
    }
}

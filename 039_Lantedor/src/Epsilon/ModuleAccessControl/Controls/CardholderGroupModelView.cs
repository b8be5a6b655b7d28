/*
 * Selector view models limit the base selector to cardholder groups and decide whether the current
 * selection may be removed. The visitor variant reuses that removal rule and narrows each
 * cardholder group page query to visitor groups.
 */
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    public class CardholderGroupModelView : EntitiesSelectorViewModelBase
    {
        /// <summary>
        /// The entity type collection holds only the cardholder group type, so the selector works
        /// on that type alone.
        /// </summary>
        public CardholderGroupModelView(IWorkspace workspace, IList<Guid> excludedEntities) : base(workspace, excludedEntities) => EntityTypes = new EntityTypeCollection { {EntityType.CardholderGroup, new byte[0]} };
        protected override bool CanRemoveSelectedEntities()
        {
            bool allEntitiesRemovable = true;
            // A null or empty selection is not removable.
            if (SelectedEntities == null || SelectedEntities.Count <= 0)
            {
                allEntitiesRemovable = false;
            }
            else
            {
                foreach (Guid entityGuid in SelectedEntities)
                {
                    IBOCardholderGroup entity = Workspace.Proxy.EntityManager.GetEntity<IBOCardholderGroup>(entityGuid);
                    // && binds before ||, so a group that cannot be loaded, or an unshared
                    // externally imported one, blocks removal and ends the scan.
                    if (entity == null || entity.IsImportedFromExternalSystem && !entity.Shared)
                    {
                        allEntitiesRemovable = false;
                        break;
                    }
                }
            }
            return allEntitiesRemovable;
        }
    }
    
    public class VisitorGroupModelView : CardholderGroupModelView
    {
        public VisitorGroupModelView(IWorkspace workspace, IList<Guid> excludedEntities) : base(workspace, excludedEntities)
        {
        }

        protected override void OnBeforeQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            base.OnBeforeQueryLaunched(sender, e);
            // Base handling runs first; other query types pass through unchanged.
            if (e.Query is CardholderGroupPageQuery groupQuery)
            {
                groupQuery.VisitorGroupsOnly = true;
            }
        }
    }
}

// Written from its callers in 049 (ConfigurationPage's navigation items).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Flat list of roles and of the entities the browsed types hold under each role.
    /// </summary>
    public class EntityBrowserRoleView : EntityBrowserFlatView
    {
        /// <summary>
        /// A role shows its children; other entities have none in this view.
        /// </summary>
        public override IEnumerable<Guid> GetChildren(IBOEntity entity)
        {
            if (entity != null && entity.Type == EntityType.Role)
            {
                return new List<Guid>(entity.Children);
            }

            return new Guid[0];
        }

        /// <summary>
        /// The roots are the roles.
        /// </summary>
        protected override List<BrowserItem> CreateRootItems()
        {
            var items = new List<BrowserItem>();
            foreach (Guid roleId in Proxy.EntityManager.GetEntityList(EntityType.Role))
            {
                IBOEntity role = Proxy.EntityManager.GetEntity<IBOEntity>(roleId);
                if (role != null && IsAllowedRole(role) && (SpecificRoles.Count == 0 || SpecificRoles.Contains(roleId)))
                {
                    BrowserItem item = CreateBrowserItem(role);
                    if (item != null)
                    {
                        items.Add(item);
                    }
                }
            }

            return items;
        }

        /// <summary>The roles listed (054's device pickers list one archiver's devices); every allowed role when empty.</summary>
        public List<Guid> SpecificRoles { get; } = new List<Guid>();

        /// <inheritdoc />
        public override bool CanInsertEntity(IBOEntity entity)
        {
            return entity != null && (entity.Type == EntityType.Role || EntityTypes.Contains(entity.Type)) && IsAllowedRole(entity) && (Filter == null || Filter.Matches(entity));
        }
    }
}

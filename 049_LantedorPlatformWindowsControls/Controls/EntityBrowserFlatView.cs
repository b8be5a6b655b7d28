// Written from its callers in 049 (AccessRightBrowserItem compares the presenter's view type with it).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Flat list of every entity of the browsed types, without parents.
    /// </summary>
    public class EntityBrowserFlatView : EntityBrowserView
    {
        /// <summary>
        /// Items of a flat list have no children.
        /// </summary>
        public override IEnumerable<Guid> GetChildren(IBOEntity entity)
        {
            return new Guid[0];
        }

        /// <inheritdoc />
        protected override List<BrowserItem> CreateRootItems()
        {
            var items = new List<BrowserItem>();
            foreach (EntityType type in EntityTypes.ToList())
            {
                foreach (Guid entityId in Proxy.EntityManager.GetEntityList(type))
                {
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
                    if (entity != null && CanInsertEntity(entity))
                    {
                        BrowserItem item = CreateBrowserItem(entity);
                        if (item != null)
                        {
                            items.Add(item);
                        }
                    }
                }
            }

            return items.OrderBy(item => item.Text, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        /// <inheritdoc />
        public override bool CanInsertEntity(IBOEntity entity)
        {
            return entity != null && EntityTypes.Contains(entity.Type) && IsAllowedRole(entity) && (Filter == null || Filter.Matches(entity))
                && (AllowSynchronizedEntities || !entity.Synchronised);
        }
    }
}

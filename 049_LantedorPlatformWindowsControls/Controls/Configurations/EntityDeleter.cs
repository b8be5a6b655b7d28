// Written from its callers in 049 (ConfigurationPage deletes the entities selected in its browser through it).
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Entities;
using Lantedor.Synergis.Windows.Data.Pages;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Checks and performs the deletion of entities from the Directory. The platform's own entities (the
    /// system configuration, the root and system partitions) are never deleted, and the logged-on user must
    /// hold the Delete access level on each entity. Partitions are deleted only from the partition view.
    /// </summary>
    public sealed class EntityDeleter : IDisposable
    {
        private IWorkspace m_workspace;

        /// <summary>Raised after a deletion with the entities that were deleted.</summary>
        public event EventHandler<DeleteCompletedEventArgs> DeleteCompleted;

        /// <summary>Raised when the Directory did not remove one of the entities.</summary>
        public event EventHandler ProxyEntityUpdateFailed;

        private IDatastoreProxy Proxy
        {
            get { return m_workspace == null ? null : m_workspace.Proxy; }
        }

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>Indicates whether every item can be deleted; false for an empty list or when logged off.</summary>
        public bool CanDeleteEntities(List<EntityItem> items, bool isShowPartitionsEnabled)
        {
            if (items == null || items.Count == 0 || Proxy == null || !Proxy.IsLoggedOn)
            {
                return false;
            }
            foreach (EntityItem item in items)
            {
                if (!CanDeleteEntity(item, isShowPartitionsEnabled))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes the items' entities when all of them can be deleted. DeleteCompleted is raised with those that
        /// were deleted, after ProxyEntityUpdateFailed when the Directory kept one; true when every one was deleted.
        /// </summary>
        public bool DeleteEntities(List<EntityItem> items, bool isShowPartitionsEnabled)
        {
            if (!CanDeleteEntities(items, isShowPartitionsEnabled))
            {
                return false;
            }
            var deleted = new List<Guid>();
            bool failed = false;
            IEntityManager entityManager = Proxy.EntityManager;
            entityManager.QueueAndWaitUpdateWorkItem(delegate
            {
                foreach (EntityItem item in items)
                {
                    if (deleted.Contains(item.Guid))
                    {
                        continue;
                    }
                    if (entityManager.RemoveEntity(item.Guid))
                    {
                        deleted.Add(item.Guid);
                    }
                    else
                    {
                        failed = true;
                    }
                }
            });
            if (failed && ProxyEntityUpdateFailed != null)
            {
                ProxyEntityUpdateFailed(this, EventArgs.Empty);
            }
            if (DeleteCompleted != null)
            {
                DeleteCompleted(this, new DeleteCompletedEventArgs(deleted));
            }
            return !failed;
        }

        public void Dispose()
        {
            DeleteCompleted = null;
            ProxyEntityUpdateFailed = null;
            m_workspace = null;
        }

        private bool CanDeleteEntity(EntityItem item, bool isShowPartitionsEnabled)
        {
            if (item == null)
            {
                return false;
            }
            Guid guid = item.Guid;
            if (guid == Guid.Empty || guid == Guids.SystemConfiguration || guid == Guids.RootPartition || guid == Guids.SystemPartition || guid.IsDefaultSystemGuid())
            {
                return false;
            }
            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
            if (entity == null || entity.Deleted)
            {
                return false;
            }
            if (entity.Type == EntityType.Partition && !isShowPartitionsEnabled)
            {
                return false;
            }
            return Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Delete, guid);
        }

        /// <summary>Deletes the entities, as DeleteEntities does their items, with the partitions hidden (054's simple cameras page).</summary>
        public bool DeleteEntities(List<Guid> entities)
        {
            return DeleteEntities(entities.ConvertAll(guid => new EntityItem(Proxy, guid)), false);
        }
    }
}

// Written from its callers (043's, 039's and 054's [EntityDrillDown] classes): the drill-down of one entity, its
// categories (parents, units, cameras, ...) each filled by its own method when opened, and the entities the user
// drops into a category or removes from it. Here, in 049, beside the tree nodes it builds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Platform.Windows.Controls.DrillDown;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Windows.Data.DrillsDown
{
    public class DrillDownBase
    {
        /// <summary>The categories under the entity, as registered.</summary>
        public ObservableCollection<CategoryDrillDownTreeNode> Categories { get; } = new ObservableCollection<CategoryDrillDownTreeNode>();

        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>The workspace the drill-down is shown in; null until Initialize(workspace).</summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>Takes the workspace the drill-down is shown in.</summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>The entity drilled into.</summary>
        public IBOEntity CurrentEntity { get; private set; }

        /// <summary>Drills into the entity: its categories are registered anew, and entity changes are followed.</summary>
        public virtual void Initialize(IDatastoreProxy proxy, IBOEntity entity)
        {
            if (Proxy != null)
                Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
            Proxy = proxy;
            CurrentEntity = entity;
            Categories.Clear();
            RegisterCustomCategoryNodes();
            Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
        }

        protected virtual void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
        }

        /// <summary>True when the node may be dropped here; none may unless a drill-down says so.</summary>
        public virtual bool CanInsert(IDrillDownTreeNode node)
        {
            return false;
        }

        public virtual bool CanRemove(IDrillDownTreeNode node)
        {
            return false;
        }

        /// <summary>Adds the entities to the category when it may take them; true when the entity changed.</summary>
        public bool Insert(CategoryDrillDownTreeNode category, List<Guid> entities)
        {
            if (!CanInsert(category) || !InsertSpecific(category, entities))
                return false;
            InsertInTree(entities, category.Category);
            return true;
        }

        /// <summary>Takes the entity's node out of its category when it may be; true when the entity changed.</summary>
        public bool Remove(EntityDrillDownTreeNode node)
        {
            if (!CanRemove(node) || !RemoveSpecific(node))
                return false;
            var category = node.Parent as CategoryDrillDownTreeNode;
            if (category != null)
                category.Items.Remove(node);
            return true;
        }

        protected virtual bool InsertSpecific(CategoryDrillDownTreeNode category, List<Guid> entities)
        {
            return false;
        }

        protected virtual bool RemoveSpecific(EntityDrillDownTreeNode node)
        {
            return false;
        }

        /// <summary>Registers the drill-down's categories (RegisterCategory).</summary>
        protected virtual void RegisterCustomCategoryNodes()
        {
        }

        /// <summary>A category shown with an image; its populate method gets the category's id.</summary>
        protected Guid RegisterCategory(string text, Lantedor.Sentinel.Common.Enumerations.Images.SmallImage image, System.Threading.WaitCallback populate)
        {
            return Register(new CategoryDrillDownTreeNode(text, image, false), populate);
        }

        /// <summary>A category of entities of a type, which takes the entities of the filter's types.</summary>
        protected Guid RegisterCategory(string text, EntityType type, System.Threading.WaitCallback populate, params EntityType[] entityTypeFilter)
        {
            var category = new CategoryDrillDownTreeNode(text, type, true);
            foreach (var filter in entityTypeFilter)
                category.EntityTypeFilter.Add(filter);
            return Register(category, populate);
        }

        private Guid Register(CategoryDrillDownTreeNode category, System.Threading.WaitCallback populate)
        {
            category.ThreadProc = populate;
            Categories.Add(category);
            return category.Category;
        }

        /// <summary>Adds a node for each entity the Directory knows (and not listed yet) to the category.</summary>
        protected void InsertInTree(IEnumerable<Guid> entities, Guid category)
        {
            var node = Categories.FirstOrDefault(c => c.Category == category);
            if (node == null || entities == null)
                return;
            foreach (var entityGuid in entities)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                if (entity == null || node.Items.OfType<EntityDrillDownTreeNode>().Any(n => n.EntityGuid == entityGuid))
                    continue;
                node.Items.Add(BuidEntityTreeNode(category, entity.Name, entity.Type, entityGuid, Proxy));
            }
        }

        /// <summary>The entities listed under the category.</summary>
        protected virtual List<Guid> GetInsertedEntities(CategoryDrillDownTreeNode oCatNode)
        {
            return oCatNode.Items.OfType<EntityDrillDownTreeNode>().Select(n => n.EntityGuid).ToList();
        }

        /// <summary>Adds what the search for entities to insert into the category must not offer (those listed there).</summary>
        public virtual void AddExcludedItem(CategoryDrillDownTreeNode oCatNode, List<Guid> excludedItems)
        {
            foreach (Guid guid in GetInsertedEntities(oCatNode))
            {
                if (!excludedItems.Contains(guid))
                    excludedItems.Add(guid);
            }
        }

        /// <summary>Adds the entities of the nodes given to the exclusion list.</summary>
        public virtual void ExcludePresentItems(System.Windows.Controls.ItemCollection nodes, List<Guid> excludedGuids)
        {
            foreach (var node in nodes.OfType<EntityDrillDownTreeNode>())
            {
                if (!excludedGuids.Contains(node.EntityGuid))
                    excludedGuids.Add(node.EntityGuid);
            }
        }

        /// <summary>Lets the drill-down constrain the search that picks entities to insert into the category.</summary>
        protected virtual void BeforeInsertQueryLaunched(Lantedor.Sentinel.Common.Interfaces.ReportQuery.IEntityQuery query, CategoryDrillDownTreeNode oCatNode)
        {
        }

        public virtual bool CanNavigateTo(IDrillDownTreeNode node)
        {
            return node is EntityDrillDownTreeNode;
        }

        public virtual bool CanModifyEntity(IBOEntity entity, IDrillDownTreeNode node)
        {
            return entity != null;
        }

        /// <summary>The partitions the logged-on user can view; none by default.</summary>
        protected virtual IList<Guid> RetrieveAllowedPartitions() => new List<Guid>();

        /// <summary>Adds the external systems of the entity given.</summary>
        protected virtual void PopulateExternalSystem(object o)
        {
        }

        /// <summary>The node of an entity under the category (054's camera drill-down shows its owners its own way).</summary>
        protected virtual EntityDrillDownTreeNode BuidEntityTreeNode(Guid category, string entityName, EntityType entityType, Guid entityGuid, IDatastoreProxy proxy)
        {
            return new EntityDrillDownTreeNode(entityGuid, entityType, entityName);
        }

        /// <summary>The category of the roles that own the entity (054's camera drill-down builds its owner nodes there); empty while none is registered.</summary>
        protected Guid m_guidRoleCategory;

        /// <summary>Text shown beside an entity's node, by entity (054's camera drill-down marks the master owner role).</summary>
        protected Dictionary<Guid, string> m_nodesAditionnalText = new Dictionary<Guid, string>();

        /// <summary>The partitions in which the logged-on user holds the privilege; none without a workspace.</summary>
        protected IList<Guid> GetAllowedPartitions(Guid privilege)
        {
            ICollection<Guid> partitions = null;
            if (Workspace != null)
                Workspace.Privileges.GetPartitionsWithPrivilege(privilege, out partitions);
            return partitions == null ? new List<Guid>() : new List<Guid>(partitions);
        }

        /// <summary>The category of the entity's actions (039's unit drill-down takes actions there); empty while none is registered.</summary>
        protected Guid m_guidActionsCategory;

        /// <summary>The category of the partitions the entity is in (039's unit drill-down); empty while none is registered.</summary>
        protected Guid m_guidPartitionCategory;

        /// <summary>The entity types the search for entities to insert into the category offers: those the category takes.</summary>
        protected IEnumerable<EntityType> GetSelectedEntityTypeFilter(CategoryDrillDownTreeNode category)
        {
            return category.EntityTypeFilter;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Windows.Data.DrillsDown;

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// The base of an entity drill-down panel (the modules' [EntityDrillDown] classes for doors, cardholders, units,
    /// cameras, intrusion areas, ...): the entity drilled into, the categories the panel registers (parents, members,
    /// rules), each filled on a worker thread, the entities inserted under each, and the rules deciding what may be
    /// inserted, removed, navigated to or modified. Here, in 049, beside the category node its overrides take (050
    /// cannot name it); the steps 054's drill-downs override are among these.
    /// </summary>
    public class DrillDownBase
    {
        private readonly Dictionary<Guid, CategoryDrillDownTreeNode> m_categories = new Dictionary<Guid, CategoryDrillDownTreeNode>();
        private readonly Dictionary<Guid, List<Guid>> m_inserted = new Dictionary<Guid, List<Guid>>();

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy => Workspace?.Proxy;

        /// <summary>The entity the panel drills into.</summary>
        public IBOEntity CurrentEntity { get; private set; }

        /// <summary>The categories registered, by id.</summary>
        public IEnumerable<CategoryDrillDownTreeNode> Categories => m_categories.Values;

        /// <summary>Sets the panel on the entity and registers its categories.</summary>
        public virtual void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IBOEntity entity)
        {
            Workspace = workspace;
            CurrentEntity = entity;
            m_categories.Clear();
            m_inserted.Clear();
            RegisterCustomCategoryNodes();
        }

        /// <summary>Registers the panel's own categories (<see cref="RegisterCategory(string, EntityType, WaitCallback)"/>).</summary>
        protected virtual void RegisterCustomCategoryNodes()
        {
        }

        /// <summary>Registers a category of entities of the type; the callback fills it with the category's id.</summary>
        protected Guid RegisterCategory(string text, EntityType type, WaitCallback populate)
        {
            return AddCategory(new CategoryDrillDownTreeNode(text, type, true), populate);
        }

        /// <summary>Registers a category shown with the image; the callback fills it with the category's id.</summary>
        protected Guid RegisterCategory(string text, Images.SmallImage image, WaitCallback populate)
        {
            return AddCategory(new CategoryDrillDownTreeNode(text, image, true), populate);
        }

        /// <summary>Adds the entities under the category (called from a category's populate callback).</summary>
        protected void InsertInTree(IEnumerable<Guid> entities, Guid category)
        {
            if (entities == null)
                return;
            lock (m_inserted)
            {
                if (!m_inserted.TryGetValue(category, out List<Guid> list))
                    m_inserted[category] = list = new List<Guid>();
                foreach (Guid entity in entities)
                {
                    if (!list.Contains(entity))
                        list.Add(entity);
                }
            }
        }

        /// <summary>Adds one entity under the category.</summary>
        protected void InsertInTree(Guid entity, Guid category)
        {
            InsertInTree(new[] { entity }, category);
        }

        /// <summary>The entities shown under the category.</summary>
        protected virtual List<Guid> GetInsertedEntities(CategoryDrillDownTreeNode oCatNode)
        {
            lock (m_inserted)
            {
                return m_inserted.TryGetValue(oCatNode.Category, out List<Guid> list) ? new List<Guid>(list) : new List<Guid>();
            }
        }

        /// <summary>Adds what the search for entities to insert into the category must not offer (those already there).</summary>
        public virtual void AddExcludedItem(CategoryDrillDownTreeNode oCatNode, List<Guid> excludedItems)
        {
            foreach (Guid guid in GetInsertedEntities(oCatNode))
            {
                if (!excludedItems.Contains(guid))
                    excludedItems.Add(guid);
            }
        }

        /// <summary>Lets the panel add the entities of the nodes shown to the exclusion list.</summary>
        public virtual void ExcludePresentItems(ItemCollection nodes, List<Guid> excludedGuids)
        {
        }

        /// <summary>Lets the panel constrain the search that picks entities to insert into the category.</summary>
        protected virtual void BeforeInsertQueryLaunched(IEntityQuery query, CategoryDrillDownTreeNode oCatNode)
        {
        }

        /// <summary>Inserts the selected entities into the category; true when the entity was changed.</summary>
        protected virtual bool InsertSpecific(CategoryDrillDownTreeNode oCatNode, List<Guid> lstSelectedValues)
        {
            return false;
        }

        /// <summary>Removes the entity of the node from the drilled entity; true when the entity was changed.</summary>
        protected virtual bool RemoveSpecific(EntityDrillDownTreeNode oNode)
        {
            return false;
        }

        /// <summary>True when entities may be inserted into the node (a category that takes children).</summary>
        public virtual bool CanInsert(IDrillDownTreeNode drillDownTreeNode)
        {
            return drillDownTreeNode is CategoryDrillDownTreeNode category && category.CanInsertChildren;
        }

        /// <summary>True when the node's entity may be removed from the drilled entity.</summary>
        public virtual bool CanRemove(IDrillDownTreeNode drillDownTreeNode)
        {
            return drillDownTreeNode != null && !(drillDownTreeNode is CategoryDrillDownTreeNode);
        }

        public virtual bool CanNavigateTo(IDrillDownTreeNode drillDownTreeNode)
        {
            return drillDownTreeNode is DrillDownTreeNode node && node.CanNavigateTo;
        }

        public virtual bool CanModifyEntity(IBOEntity entity, IDrillDownTreeNode drillDownTreeNode)
        {
            return entity != null;
        }

        /// <summary>Called when a directory entity changed; the panel refreshes what shows it.</summary>
        protected virtual void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
        }

        /// <summary>The partitions the logged-on user can view; none by default.</summary>
        protected virtual IList<Guid> RetrieveAllowedPartitions() => new List<Guid>();

        /// <summary>The node of an entity under a category.</summary>
        protected virtual EntityDrillDownTreeNode BuidEntityTreeNode(Guid category, string entityName, EntityType entityType, Guid entityGuid, IDatastoreProxy proxy)
            => new EntityDrillDownTreeNode();

        /// <summary>Adds the external systems of the entity given.</summary>
        protected virtual void PopulateExternalSystem(object o)
        {
        }

        private Guid AddCategory(CategoryDrillDownTreeNode node, WaitCallback populate)
        {
            node.ThreadProc = populate;
            m_categories[node.Category] = node;
            return node.Category;
        }
    }
}

// Written from its callers in 049 (ConfigurationPage builds its navigation bar and entity support from it).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tasks;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    /// <summary>
    /// Describes a configuration page: the entity types and role types it configures, which make the items of its
    /// navigation bar. A page class carries one such attribute (a subclass fills the lists in its constructor).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ConfigurationPageAttribute : Attribute
    {
        private readonly EntityTypeCollection m_supportedEntityTypes = new EntityTypeCollection();

        private readonly List<ExternalSystemType> m_supportedRoleTypes = new List<ExternalSystemType>();

        public ConfigurationPageAttribute()
        {
        }

        /// <summary>A page of the given sub-tasks: it configures the entity types (and role types) each one lists.</summary>
        public ConfigurationPageAttribute(params SubTask[] subTasks)
        {
            foreach (SubTask subTask in subTasks ?? new SubTask[0])
            {
                foreach (SubTaskEntitiesAttribute entities in subTask.GetFieldAttributes<SubTaskEntitiesAttribute>())
                {
                    foreach (EntityType entityType in entities.EntityTypes)
                        if (!m_supportedEntityTypes.Contains(entityType))
                            m_supportedEntityTypes.Add(entityType);
                    var roles = entities as SubTaskRoleAttribute;
                    if (roles != null)
                        m_supportedRoleTypes.AddRange(roles.RoleTypes);
                }
            }
        }

        /// <summary>A page of the given sub-tasks and entity types (039's access-control task names both).</summary>
        public ConfigurationPageAttribute(params object[] subTasksAndEntityTypes)
            : this((subTasksAndEntityTypes ?? new object[0]).OfType<SubTask>().ToArray())
        {
            foreach (EntityType entityType in (subTasksAndEntityTypes ?? new object[0]).OfType<EntityType>())
                if (!m_supportedEntityTypes.Contains(entityType))
                    m_supportedEntityTypes.Add(entityType);
        }

        /// <summary>Gets the entity types the page configures.</summary>
        public EntityTypeCollection SupportedEntityTypes
        {
            get { return m_supportedEntityTypes; }
        }

        /// <summary>Gets the external system types whose roles the page configures.</summary>
        public IList<ExternalSystemType> SupportedRoleTypes
        {
            get { return m_supportedRoleTypes; }
        }

        /// <summary>
        /// The items of the page's navigation bar: one EntityType per supported entity type, with EntityType.Role
        /// added when the page configures roles.
        /// </summary>
        public IList<object> GetAvailableSubTasks()
        {
            var items = new List<object>();
            foreach (EntityType entityType in m_supportedEntityTypes)
            {
                if (!items.Contains(entityType))
                {
                    items.Add(entityType);
                }
            }
            if (m_supportedRoleTypes.Count > 0 && !items.Contains(EntityType.Role))
            {
                items.Add(EntityType.Role);
            }
            return items;
        }

        /// <summary>Indicates whether the page configures the entity: its type is one of the supported entity types.</summary>
        public virtual bool Supports(IBOEntity entity)
        {
            return entity != null && m_supportedEntityTypes.Contains(entity.Type);
        }

        /// <summary>Indicates whether the page configures the entity; an explicit support asks for the page itself.</summary>
        public virtual bool Supports(IBOEntity entity, bool isExplicitSupport)
        {
            return Supports(entity);
        }

        /// <summary>The sub-tasks (views of the entity's pages) the page is shown in, as the page's attribute adds them.</summary>
        public IList<SubTask> SubTasks { get; } = new List<SubTask>();
    }
}

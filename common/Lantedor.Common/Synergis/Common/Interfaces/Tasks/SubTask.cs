// The sub-tasks of configuration tasks and the attributes on their fields, written from their callers in 049.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Pages;

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    /// <summary>
    /// A sub-task of a configuration task (one item of its navigation bar). The attributes on a
    /// value's field say what the sub-task shows: <see cref="SubTaskEntitiesAttribute"/>,
    /// <see cref="SubTaskRoleAttribute"/> or <see cref="SubTaskCustomItemAttribute"/>.
    /// </summary>
    public enum SubTask
    {
        /// <summary>The intrusion detection view of the configuration task: intrusion units and areas.</summary>
        [SubTaskEntities(EntityType.IntrusionUnit, EntityType.IntrusionArea)]
        Intrusions = 1,
        /// <summary>The access-control task's general settings (039).</summary>
        Enablers,
        /// <summary>The access-control task's badge designs (039).</summary>
        [SubTaskEntities(EntityType.Badge)]
        Badging,
    }

    /// <summary>The entity types a sub-task lists in its entity browser.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class SubTaskEntitiesAttribute : Attribute
    {
        public SubTaskEntitiesAttribute(params EntityType[] entityTypes)
        {
            EntityTypes = new List<EntityType>(entityTypes ?? new EntityType[0]);
        }

        /// <summary>Gets the entity types of the sub-task.</summary>
        public IList<EntityType> EntityTypes { get; private set; }
    }

    /// <summary>A sub-task that lists roles: the roles of the given external system types.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class SubTaskRoleAttribute : SubTaskEntitiesAttribute
    {
        public SubTaskRoleAttribute(params ExternalSystemType[] roleTypes)
            : base(EntityType.Role)
        {
            RoleTypes = new List<ExternalSystemType>(roleTypes ?? new ExternalSystemType[0]);
        }

        /// <summary>Gets the external system types whose roles the sub-task lists.</summary>
        public IList<ExternalSystemType> RoleTypes { get; private set; }
    }

    /// <summary>The custom items (pages that are not entity lists) a sub-task shows, in order.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class SubTaskCustomItemAttribute : Attribute
    {
        public SubTaskCustomItemAttribute(params TaskCustomItem[] customItems)
        {
            CustomItems = new List<TaskCustomItem>(customItems ?? new TaskCustomItem[0]);
        }

        /// <summary>Gets the custom items of the sub-task.</summary>
        public IList<TaskCustomItem> CustomItems { get; private set; }
    }
}

namespace Lantedor.Synergis.Common.Enumerations
{
    using System.Linq;

    public static class EnumFieldAttributeExtensions
    {
        /// <summary>The attributes of type T on the enum value's field; empty when it has none or the value is not a named field.</summary>
        public static T[] GetFieldAttributes<T>(this Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return new T[0];
            }
            return field.GetCustomAttributes(typeof(T), false).Cast<T>().ToArray();
        }
    }
}

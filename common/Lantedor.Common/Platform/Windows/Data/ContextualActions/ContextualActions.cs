// The contextual action ids and attributes, written from their callers in 049 (ContextualActions/*).
using System;

namespace Lantedor.Platform.Windows.Data.ContextualActions
{
    /// <summary>The ids of the contextual action contexts; an action lists those it supports.</summary>
    public static class ContextualActionContextGuids
    {
        /// <summary>A map (047).</summary>
        public static readonly Guid Map = new Guid("25e9162a-298b-4fe8-bfa7-0afe5829908d");
        /// <summary>The add entity page.</summary>
        public static readonly Guid AddEntity = new Guid("4248a8d9-462e-40e4-acc7-7d7731ba3ed8");
        /// <summary>A configuration page (the configuration task).</summary>
        public static readonly Guid Configuration = new Guid("c7383566-a9f0-413f-ab62-d37f7161b683");
        /// <summary>An entity browser.</summary>
        public static readonly Guid EntityBrowser = new Guid("7dfac37d-0a9d-48e5-a2f4-d39af11cc082");
        /// <summary>A tile of a monitoring page.</summary>
        public static readonly Guid Tile = new Guid("0b6f3a52-8d41-4e7a-b1c9-5f2e8d7a6c30");
        /// <summary>The system status page.</summary>
        public static readonly Guid SystemStatus = new Guid("fad80323-5381-444b-a341-8479d18349ed");
    }

    /// <summary>Gives a contextual action its priority (menu order, lowest first) and the group it belongs to.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ContextualActionAttribute : Attribute
    {
        /// <summary>An action of the group whose id is given (a Guid string), or outside any group when null or empty.</summary>
        public ContextualActionAttribute(int priority, string group)
        {
            Priority = priority;
            Group = string.IsNullOrEmpty(group) ? Guid.Empty : new Guid(group);
        }

        /// <summary>An action outside any group.</summary>
        public ContextualActionAttribute(int priority) : this(priority, null)
        {
        }

        /// <summary>Gets the priority of the action.</summary>
        public int Priority { get; private set; }

        /// <summary>Gets the id of the group of the action, or Guid.Empty.</summary>
        public Guid Group { get; private set; }
    }

    /// <summary>Gives a contextual action group its priority (menu order, lowest first).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ContextualActionGroupAttribute : Attribute
    {
        public ContextualActionGroupAttribute(int priority)
        {
            Priority = priority;
        }

        /// <summary>Gets the priority of the group.</summary>
        public int Priority { get; private set; }
    }
}

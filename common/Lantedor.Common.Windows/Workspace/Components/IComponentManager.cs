// The client module framework: the workspace's components, by category.
using System;
using System.Collections.ObjectModel;

namespace Lantedor.Workspace.Components
{
    /// <summary>The components the workspace's modules registered, listed by category.</summary>
    public interface IComponentManager
    {
        /// <summary>Gets the components of the category, in the order they were registered; empty when there are none.</summary>
        ReadOnlyCollection<IComponent> this[Guid type] { get; }

        /// <summary>Adds a component under its category; a component whose UniqueId is already registered is not added again.</summary>
        void Register(IComponent component);
    }
}

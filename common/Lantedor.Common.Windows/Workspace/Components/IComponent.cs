// The client module framework: a component that a module's assembly holds and the workspace lists by category.
using System;

namespace Lantedor.Workspace.Components
{
    /// <summary>A component of the workspace (a tile viewer, a badge printer, a map layer builder, ...), listed under its category.</summary>
    public interface IComponent
    {
        /// <summary>Gets the name of the component.</summary>
        string Name { get; }

        /// <summary>Gets the category of the component (one of the Components ids).</summary>
        Guid Type { get; }

        /// <summary>Gets the id of this component.</summary>
        Guid UniqueId { get; }

        /// <summary>Gives the component the workspace it works in; called once, when the component is registered.</summary>
        void Initialize(IWorkspace workspace);
    }
}

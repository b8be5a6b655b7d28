// Written from its callers (047's map host and bubbles): the components of a category that are of a
// kind.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Workspace.Components;

namespace Lantedor.Workspace
{
    public static class ComponentManagerExtensions
    {
        public static IEnumerable<T> Get<T>(this IComponentManager components, Guid type)
        {
            return components[type].OfType<T>();
        }
    }
}

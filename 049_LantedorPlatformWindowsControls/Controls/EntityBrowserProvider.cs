// Written from its callers in 039 and 054 (their pages narrow an entity browser's view to roles of some types under
// this name; the view the browser hands them is an EntityBrowserView, which derives from it).
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Controls
{
    public abstract class EntityBrowserProvider : DispatcherObject
    {
        /// <summary>The role types the view itself walks (054's views set them when created); the browser's when empty.</summary>
        public List<Guid> RoleTypes { get; } = new List<Guid>();
    }
}

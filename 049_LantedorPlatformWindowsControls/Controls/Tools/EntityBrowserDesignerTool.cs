// Written from its callers in 054 (the tailing page's designer): the designer tool that places entities picked in
// an entity browser.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Tools
{
    public class EntityBrowserDesignerTool : DesignerTool, IDisposable
    {
        /// <summary>The types of entity the browser offers.</summary>
        public IList<EntityType> EntityTypes { get; private set; } = new List<EntityType>();

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IList<EntityType> entityTypes)
        {
            Workspace = workspace;
            EntityTypes = entityTypes;
        }

        public void Dispose()
        {
            Workspace = null;
        }
    }
}

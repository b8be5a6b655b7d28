using System;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser
{
    /// <summary>
    /// The editor the access-control page's browser opens under an expanded item: the entity it edits. In its
    /// plainest form it shows the entity's name.
    /// </summary>
    public class EntityConfigControl : UserControl, IDisposable
    {
        public IWorkspace Workspace { get; private set; }

        public EntityType EntityType { get; private set; }

        public Guid Entity { get; private set; }

        public void Initialize(IWorkspace workspace, EntityType entityType, IBOEntity entity)
        {
            Workspace = workspace;
            EntityType = entityType;
            Entity = entity != null ? entity.EntityGuid : Guid.Empty;
            Content = entity?.Name;
        }

        public void Dispose()
        {
            Workspace = null;
            Content = null;
        }
    }
}

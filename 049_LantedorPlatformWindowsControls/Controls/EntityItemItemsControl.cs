using System;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>A list of entity items (a cardholder's access rules) shown with their names.</summary>
    public class EntityItemItemsControl : ItemsControl, IDisposable
    {
        public EntityItemItemsControl()
        {
            DisplayMemberPath = nameof(EntityItem.Name);
        }

        public IWorkspace Workspace { get; private set; }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public void Dispose()
        {
            Workspace = null;
        }
    }
}

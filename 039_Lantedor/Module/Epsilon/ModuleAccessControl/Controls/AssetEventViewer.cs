// Written from its caller in 039 (AssetEventViewerBuilder.CreateView): the view of an asset event in a tile's event viewer.
// Its plainest form: the name the content gives, read from the content the tile gives it as its data context.
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.Components;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    public class AssetEventViewer : UserControl, IEventViewerView
    {
        public AssetEventViewer()
        {
            var name = new TextBlock();
            name.SetBinding(TextBlock.TextProperty, new Binding("EntityName"));
            Content = name;
        }

        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }
    }
}

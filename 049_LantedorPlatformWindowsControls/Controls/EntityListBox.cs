// Written from its user in 043 (the inputs of an intrusion area: a list of entity items handed the workspace).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>A list of entity items, each shown by the name the Directory gives its entity.</summary>
    public class EntityListBox : ListBox
    {
        public void Initialize(IWorkspace workspace)
        {
            var converter = new EntityToNameConverter();
            converter.Initialize(workspace);
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Guid") { Converter = converter });
            ItemTemplate = new DataTemplate { VisualTree = text };
        }
    }
}

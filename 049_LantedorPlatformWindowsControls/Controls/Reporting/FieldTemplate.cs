// Written from its callers (040's time and attendance report shows its computed columns with a converter).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>A cell showing the bound row as the converter turns it into text.</summary>
    public class FieldTemplate : DataTemplate
    {
        public FieldTemplate(IValueConverter converter)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding { Converter = converter });
            VisualTree = text;
        }
    }
}

using System.Windows;

namespace Lantedor.Platform.Maps.Designer.ToolbarItems
{
    /// <summary>
    /// Separator. Handy to separate your element with another element by a line.
    /// </summary>
    public class SeparatorToolbarItem : MapToolbarItem
    {
        static SeparatorToolbarItem()
        {
            // Uses its own default style, kept apart from the MapToolbarItem template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SeparatorToolbarItem), new FrameworkPropertyMetadata(typeof(SeparatorToolbarItem)));
        }

        public SeparatorToolbarItem()
        {            
        }
    }
}

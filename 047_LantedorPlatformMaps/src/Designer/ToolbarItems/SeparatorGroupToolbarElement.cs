/*
 * A toolbar group element with no title, shortcut or icon. Its look comes only from its own
 * default style, and it keeps the base class's empty click and key hooks.
 */
using System.Windows;

namespace Lantedor.Platform.Maps.Designer.ToolbarItems
{
    /// <summary>
    /// A separator group containing 1 separator.
    /// </summary>
    public class SeparatorGroupToolbarElement : ButtonGroupToolbarElement
    {
        static SeparatorGroupToolbarElement()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SeparatorGroupToolbarElement), new FrameworkPropertyMetadata(typeof(SeparatorGroupToolbarElement)));
        }

        public SeparatorGroupToolbarElement() : base(string.Empty, null, null)
        {            
        }
    }
}

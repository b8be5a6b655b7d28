using System.Windows;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls.Tools
{
    /// <summary>
    /// A designer tool shown as a push button. Its template's PART_Button invokes <see cref="ClickCommand"/>.
    /// </summary>
    public class ButtonTool : DesignerTool
    {
        /// <summary>
        /// The command the tool's button invokes when clicked.
        /// </summary>
        public static readonly RoutedCommand ClickCommand = new RoutedCommand("Click", typeof(ButtonTool));

        /// <summary>
        /// Makes the theme style keyed to this type apply instead of the DesignerTool style.
        /// </summary>
        static ButtonTool()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonTool), new FrameworkPropertyMetadata(typeof(ButtonTool)));
        }
    }
}

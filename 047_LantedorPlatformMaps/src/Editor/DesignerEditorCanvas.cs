/*
 * Defines a content control for the map editor that draws its appearance from a style keyed to its
 * own type.
 */
namespace Lantedor.Platform.Maps.Editor
{
    public class DesignerEditorCanvas : System.Windows.Controls.ContentControl
    {
        static DesignerEditorCanvas()
        {
            // Without this override, WPF would apply ContentControl's default style; the theme
            // style must use this type as its key.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerEditorCanvas),
                new System.Windows.FrameworkPropertyMetadata(typeof(DesignerEditorCanvas)));
        }

        public DesignerEditorCanvas()
        {
        }
    }
}

// Written from its users in 054's XAML (the PTZ and digital zoom widgets: a click runs the action, the arrow opens its menu).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Lantedor.Windows.Controls
{
    /// <summary>A button with a menu: a click runs its action; a right click opens its context menu below it.</summary>
    public class SplitButton : Button
    {
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (ContextMenu != null)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.Bottom;
                ContextMenu.IsOpen = true;
                e.Handled = true;
            }
        }
    }
}

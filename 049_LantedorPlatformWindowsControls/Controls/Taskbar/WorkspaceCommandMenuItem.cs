namespace Lantedor.Platform.Windows.Controls.Taskbar
{
    /// <summary>The workspace command menu item under the name the task bar's XAML (PageListItemContextMenu) uses.</summary>
    public class WorkspaceCommandMenuItem : Lantedor.Platform.Windows.Controls.WorkspaceCommandMenuItem
    {
    }
}

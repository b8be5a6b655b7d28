// Written from its callers in 049 (EntityBrowserDragDropManager, EntityBrowserPopup).
namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Called before a drag starts from the entity browser with the dragged item (a BrowserItem
    /// or a List of BrowserItem); returns the data to drag and whether the drag is cancelled.
    /// </summary>
    public delegate object BeforeDragEventHandler(object source, out bool cancel);
}

// Written from its callers in 049 (EntityBrowserDragDropManager, EntityBrowserPopup).
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Items dropped on the entity browser.
    /// </summary>
    public class EntityDroppedEventArgs : EntityDragDropEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDroppedEventArgs"/> class.
        /// </summary>
        public EntityDroppedEventArgs(List<BrowserItem> sourceItems, BrowserItem destination, DragEventArgs dragEventArgs)
            : base(sourceItems, destination, dragEventArgs)
        {
        }
    }
}

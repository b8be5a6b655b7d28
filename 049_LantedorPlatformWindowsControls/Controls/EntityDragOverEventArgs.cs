// Written from its callers in 049 (EntityBrowserDragDropManager, EntityBrowserPopup).
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A drag moving over the entity browser.
    /// </summary>
    public class EntityDragOverEventArgs : EntityDragDropEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDragOverEventArgs"/> class.
        /// </summary>
        public EntityDragOverEventArgs(List<BrowserItem> sourceItems, BrowserItem destination, DragEventArgs dragEventArgs)
            : base(sourceItems, destination, dragEventArgs)
        {
        }
    }
}

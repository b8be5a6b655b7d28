// Written from its callers in 049 (EntityBrowserDragDropManager, EntityBrowserPopup).
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A drag entering the entity browser.
    /// </summary>
    public class EntityDragEnterEventArgs : EntityDragDropEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDragEnterEventArgs"/> class.
        /// </summary>
        public EntityDragEnterEventArgs(List<BrowserItem> sourceItems, BrowserItem destination, DragEventArgs dragEventArgs)
            : base(sourceItems, destination, dragEventArgs)
        {
        }
    }
}

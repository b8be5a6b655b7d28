// Written from its callers in 049 (EntityBrowserDragDropManager, EntityBrowserPopup).
using System;
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A drag over the entity browser: the dragged items, the item under the pointer, and the
    /// effects the handlers allow.
    /// </summary>
    public abstract class EntityDragDropEventArgs : EventArgs
    {
        private readonly DragEventArgs m_dragEventArgs;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDragDropEventArgs"/> class.
        /// </summary>
        /// <param name="sourceItems">The dragged items.</param>
        /// <param name="destination">The item under the pointer, or null.</param>
        /// <param name="dragEventArgs">The WPF drag event.</param>
        protected EntityDragDropEventArgs(List<BrowserItem> sourceItems, BrowserItem destination, DragEventArgs dragEventArgs)
        {
            SourceItems = sourceItems ?? new List<BrowserItem>();
            Destination = destination;
            m_dragEventArgs = dragEventArgs;
            Effects = dragEventArgs?.Effects ?? DragDropEffects.None;
        }

        /// <summary>
        /// Gets the dragged items.
        /// </summary>
        public List<BrowserItem> SourceItems { get; }

        /// <summary>
        /// Gets the item under the pointer, or null.
        /// </summary>
        public BrowserItem Destination { get; }

        /// <summary>
        /// Gets the state of the modifier keys and mouse buttons.
        /// </summary>
        public DragDropKeyStates KeyStates => m_dragEventArgs?.KeyStates ?? DragDropKeyStates.None;

        /// <summary>
        /// Gets or sets the effects allowed on the destination.
        /// </summary>
        public DragDropEffects Effects { get; set; }

        /// <summary>
        /// Gives the pointer's position relative to an element.
        /// </summary>
        public Point GetPosition(IInputElement relativeTo)
        {
            return m_dragEventArgs?.GetPosition(relativeTo) ?? new Point();
        }
    }
}

using System;
using System.Windows;

namespace Lantedor.Windows.Controls.SurfaceEditor.Tools.Interfaces
{
    /// <summary>
    /// A tool of the surface editor. While it is the editor's active tool and an element type is to be created,
    /// it gets the mouse input on the surface (in surface coordinates) and creates the elements there.
    /// The editor finds a tool by the GUID of its type.
    /// </summary>
    public interface ISurfaceEditorTool
    {
        /// <summary>
        /// Gets the type of element the tool creates.
        /// </summary>
        Type ToolItemType { get; }

        /// <summary>
        /// The left mouse button went down on the surface.
        /// </summary>
        void OnMouseDown(Point position);

        /// <summary>
        /// The mouse moved while the button is held.
        /// </summary>
        void OnMouseMove(Point position);

        /// <summary>
        /// The left mouse button went up, or the surface lost the mouse.
        /// </summary>
        void OnMouseUp(Point position);
    }
}

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Lantedor.Windows.Controls.SurfaceEditor.Tools.Interfaces;

namespace Lantedor.Windows.Controls.SurfaceEditor.Tools
{
    /// <summary>
    /// Base of the tools that create elements on a surface editor.
    /// </summary>
    public abstract class SurfaceEditorTool : ISurfaceEditorTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SurfaceEditorTool"/> class.
        /// </summary>
        /// <param name="owner">The surface editor the tool works on.</param>
        protected SurfaceEditorTool(SurfaceEditor owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            Owner = owner;
        }

        /// <summary>
        /// Gets the surface editor the tool works on.
        /// </summary>
        public SurfaceEditor Owner { get; private set; }

        /// <inheritdoc />
        public abstract Type ToolItemType { get; }

        /// <inheritdoc />
        public virtual void OnMouseDown(Point position)
        {
        }

        /// <inheritdoc />
        public virtual void OnMouseMove(Point position)
        {
        }

        /// <inheritdoc />
        public virtual void OnMouseUp(Point position)
        {
        }

        /// <summary>
        /// Creates the element to draw: the editor's CreateElementType, else the tool's own type. A shape gets a
        /// visible outline and a transparent fill, so it can be seen and picked on the surface.
        /// </summary>
        protected virtual FrameworkElement CreateElement()
        {
            var element = (FrameworkElement)Activator.CreateInstance(Owner.CreateElementType ?? ToolItemType);
            var shape = element as Shape;
            if (shape != null)
            {
                if (shape.Stroke == null)
                    shape.Stroke = Brushes.Black;
                shape.StrokeThickness = 2;
                if (shape.Fill == null && !(shape is Line))
                    shape.Fill = Brushes.Transparent;
            }
            return element;
        }
    }
}

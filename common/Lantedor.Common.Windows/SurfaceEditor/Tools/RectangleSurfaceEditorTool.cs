using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Lantedor.Windows.Controls.SurfaceEditor.Tools
{
    /// <summary>
    /// Creates a rectangle (or, in subclasses, another element laid out by its bounds) by dragging from one corner
    /// to the opposite one. The created element is selected.
    /// </summary>
    [Guid("7A0C2D55-3B1E-4F0A-9C61-2E7D4B8A1F03")]
    public class RectangleSurfaceEditorTool : SurfaceEditorTool
    {
        /// <summary>
        /// Below this width and height a drag is taken for a click and creates nothing.
        /// </summary>
        private const double MinimumSize = 3;

        private FrameworkElement m_element;
        private Point m_start;

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleSurfaceEditorTool"/> class.
        /// </summary>
        /// <param name="owner">The surface editor the tool works on.</param>
        public RectangleSurfaceEditorTool(SurfaceEditor owner)
            : base(owner)
        {
        }

        /// <inheritdoc />
        public override Type ToolItemType
        {
            get { return typeof(Rectangle); }
        }

        /// <inheritdoc />
        public override void OnMouseDown(Point position)
        {
            m_start = position;
            m_element = CreateElement();
            m_element.Width = 0;
            m_element.Height = 0;
            Canvas.SetLeft(m_element, position.X);
            Canvas.SetTop(m_element, position.Y);
            Owner.Children.Add(m_element);
        }

        /// <inheritdoc />
        public override void OnMouseMove(Point position)
        {
            if (m_element == null)
                return;

            Canvas.SetLeft(m_element, Math.Min(m_start.X, position.X));
            Canvas.SetTop(m_element, Math.Min(m_start.Y, position.Y));
            m_element.Width = Math.Abs(position.X - m_start.X);
            m_element.Height = Math.Abs(position.Y - m_start.Y);
        }

        /// <inheritdoc />
        public override void OnMouseUp(Point position)
        {
            if (m_element == null)
                return;

            OnMouseMove(position);
            var element = m_element;
            m_element = null;

            if (element.Width < MinimumSize && element.Height < MinimumSize)
            {
                Owner.Children.Remove(element);
                return;
            }

            Owner.ClearSelections();
            Owner.SelectItem(element);
        }
    }
}

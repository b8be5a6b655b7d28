using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Shapes;

namespace Lantedor.Windows.Controls.SurfaceEditor.Tools
{
    /// <summary>
    /// Creates a line by dragging from its start point to its end point. The created line is selected.
    /// </summary>
    [Guid("C3F1A6E2-5D84-4B7C-A09E-6B2F8D31E547")]
    public class LineSurfaceEditorTool : SurfaceEditorTool
    {
        /// <summary>
        /// A line shorter than this is taken for a click and is not kept.
        /// </summary>
        private const double MinimumLength = 3;

        private Line m_line;

        /// <summary>
        /// Initializes a new instance of the <see cref="LineSurfaceEditorTool"/> class.
        /// </summary>
        /// <param name="owner">The surface editor the tool works on.</param>
        public LineSurfaceEditorTool(SurfaceEditor owner)
            : base(owner)
        {
        }

        /// <inheritdoc />
        public override Type ToolItemType
        {
            get { return typeof(Line); }
        }

        /// <inheritdoc />
        public override void OnMouseDown(Point position)
        {
            // The end points are in surface coordinates; the line itself stays at the canvas origin.
            m_line = CreateElement() as Line;
            if (m_line == null)
                return;

            m_line.X1 = m_line.X2 = position.X;
            m_line.Y1 = m_line.Y2 = position.Y;
            Owner.Children.Add(m_line);
        }

        /// <inheritdoc />
        public override void OnMouseMove(Point position)
        {
            if (m_line == null)
                return;

            m_line.X2 = position.X;
            m_line.Y2 = position.Y;
        }

        /// <inheritdoc />
        public override void OnMouseUp(Point position)
        {
            if (m_line == null)
                return;

            OnMouseMove(position);
            var line = m_line;
            m_line = null;

            double dx = line.X2 - line.X1;
            double dy = line.Y2 - line.Y1;
            if (Math.Sqrt(dx * dx + dy * dy) < MinimumLength)
            {
                Owner.Children.Remove(line);
                return;
            }

            Owner.ClearSelections();
            Owner.SelectItem(line);
        }
    }
}

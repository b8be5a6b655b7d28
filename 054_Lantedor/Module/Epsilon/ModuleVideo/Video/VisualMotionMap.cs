// Written from its callers in 054 (the motion view, whose XAML holds it: the motion blocks drawn over the video).
// A grid of columns x rows blocks over the control's surface: the mask's blocks are drawn lightly, blocks with
// motion in the mask more strongly, and blocks with motion that turned a zone on most strongly.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public partial class VisualMotionMap : System.Windows.Controls.Control, IDisposable
    {
        private static readonly Brush MaskBrush = Freeze(new SolidColorBrush(Color.FromArgb(0x40, 0x00, 0x80, 0xFF)));
        private static readonly Brush MotionBrush = Freeze(new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xC0, 0x00)));
        private static readonly Brush MotionOnBrush = Freeze(new SolidColorBrush(Color.FromArgb(0xA0, 0xFF, 0x00, 0x00)));

        private int m_columns;
        private int m_rows;
        private BitArray m_blocks;
        private BitArray m_motionBlocks;
        private BitArray m_motionOnBlocks;

        /// <summary>Sets the grid's size in blocks.</summary>
        public void Initialize(int columns, int rows)
        {
            m_columns = columns;
            m_rows = rows;
            m_blocks = m_motionBlocks = m_motionOnBlocks = null;
            InvalidateVisual();
        }

        /// <summary>Draws the mask's blocks.</summary>
        public void DrawMotion(BitArray blocks)
        {
            DrawMotion(blocks, null, null);
        }

        /// <summary>Draws the mask's blocks, the blocks with motion and those with motion that turned a zone on.</summary>
        public void DrawMotion(BitArray blocks, BitArray motionBlocks, BitArray motionOnBlocks)
        {
            m_blocks = blocks;
            m_motionBlocks = motionBlocks;
            m_motionOnBlocks = motionOnBlocks;
            InvalidateVisual();
        }

        /// <summary>The index (row by row) of the block under the mouse, or -1 outside the grid.</summary>
        public int GetIndex(MouseEventArgs e)
        {
            if (m_columns <= 0 || m_rows <= 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return -1;
            Point position = e.GetPosition(this);
            int column = (int)(position.X * m_columns / ActualWidth);
            int row = (int)(position.Y * m_rows / ActualHeight);
            if (column < 0 || column >= m_columns || row < 0 || row >= m_rows)
                return -1;
            return row * m_columns + column;
        }

        public void Dispose()
        {
            m_blocks = m_motionBlocks = m_motionOnBlocks = null;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (m_columns <= 0 || m_rows <= 0)
                return;
            double width = ActualWidth / m_columns, height = ActualHeight / m_rows;
            for (int i = 0; i < m_columns * m_rows; i++)
            {
                Brush brush = IsOn(m_motionOnBlocks, i) ? MotionOnBrush : IsOn(m_motionBlocks, i) ? MotionBrush : IsOn(m_blocks, i) ? MaskBrush : null;
                if (brush != null)
                    drawingContext.DrawRectangle(brush, null, new Rect(i % m_columns * width, i / m_columns * height, width, height));
            }
        }

        private static bool IsOn(BitArray blocks, int index)
        {
            return blocks != null && index < blocks.Length && blocks.Get(index);
        }

        private static Brush Freeze(Brush brush)
        {
            brush.Freeze();
            return brush;
        }
    }
}

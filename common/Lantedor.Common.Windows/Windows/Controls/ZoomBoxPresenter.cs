// Written from its callers in 054 (the PTZ video control): what the zoom box works on, the size of the picture it is
// drawn over and the box last drawn, in the picture's pixels.
using System;
using System.Windows;

namespace Lantedor.Windows.Controls
{
    public class ZoomBoxPresenter
    {
        /// <summary>The box last drawn, in the picture's pixels; empty when none.</summary>
        public Rect ViewBox { get; set; } = Rect.Empty;

        /// <summary>The size of the picture the box is drawn over; empty until the video's size is known.</summary>
        public Size RenderingDimension { get; set; } = Size.Empty;

        /// <summary>How long the box takes to move to a new place; zero: at once.</summary>
        public TimeSpan ZoomAnimationDuration { get; set; }
    }
}

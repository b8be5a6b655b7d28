// Written from its callers in 054 (the PTZ video control): the box drawn over the video to zoom in on.
using System;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public class ZoomBox : Control
    {
        /// <summary>Raised when the drawn box changed.</summary>
        public event EventHandler ViewBoxChanged;

        protected virtual void OnViewBoxChanged() => ViewBoxChanged?.Invoke(this, EventArgs.Empty);
    }
}

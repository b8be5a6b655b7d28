// Written from its caller in 054 (the video viewer reads its native window's client size): the Win32 rectangle.
using System.Runtime.InteropServices;

namespace Lantedor.VideoSurveillance.Common
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        /// <summary>The rectangle in WPF's form (empty when it has no area).</summary>
        public System.Windows.Rect Rect
        {
            get { return Right > Left && Bottom > Top ? new System.Windows.Rect(Left, Top, Right - Left, Bottom - Top) : System.Windows.Rect.Empty; }
        }
    }
}

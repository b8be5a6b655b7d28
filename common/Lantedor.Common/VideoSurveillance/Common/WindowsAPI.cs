// Written from its callers in 054 (the video content's hidden command reads the Caps Lock and Num Lock states): the
// Win32 calls the video module makes, through user32 (Windows only).
using System.Runtime.InteropServices;

namespace Lantedor.VideoSurveillance.Common
{
    public static class WindowsAPI
    {
        /// <summary>The state of a virtual key: the low bit is its toggle state, the high bit whether it is down.</summary>
        [DllImport("user32.dll")]
        public static extern short GetKeyState(int virtualKey);

        /// <summary>The client area of a window, in its device pixels.</summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetClientRect(System.IntPtr hwnd, ref RECT rect);
    }
}

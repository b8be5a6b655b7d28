// Written from its callers in 054 (the CCTV keyboard bridge): the same dispatcher extensions under the namespace
// that caller imports; they run through Lantedor.Windows.Controls.DispatcherExtensions.
using System;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Internal.Extension
{
    public static class DispatcherExtensions
    {
        public static void SafeInvoke(this Dispatcher dispatcher, Action action)
        {
            Lantedor.Windows.Controls.DispatcherExtensions.SafeInvoke(dispatcher, action);
        }

        public static void SafeBeginInvoke(this Dispatcher dispatcher, Action action)
        {
            Lantedor.Windows.Controls.DispatcherExtensions.SafeBeginInvoke(dispatcher, action);
        }
    }
}

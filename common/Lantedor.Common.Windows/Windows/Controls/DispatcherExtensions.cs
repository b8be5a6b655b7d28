// Written from its callers in 054 (the vault and the CCTV keyboard service): runs an action on a dispatcher's
// thread unless that dispatcher is shutting down, when the action is dropped.
using System;
using System.Windows.Threading;

namespace Lantedor.Windows.Controls
{
    public static class DispatcherExtensions
    {
        /// <summary>Runs the action on the dispatcher's thread and waits for it (at once when already on it).</summary>
        public static void SafeInvoke(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.HasShutdownStarted)
                return;
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(DispatcherPriority.Send, action);
        }

        /// <summary>Queues the action on the dispatcher's thread and returns.</summary>
        public static void SafeBeginInvoke(this Dispatcher dispatcher, Action action)
        {
            if (!dispatcher.HasShutdownStarted)
                dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }
}

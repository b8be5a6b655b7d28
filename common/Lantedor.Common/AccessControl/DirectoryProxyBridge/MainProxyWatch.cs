/*
 * Registers one named watch with the responsiveness watcher when constructed, with the given
 * timeout; after that, each KeepAlive call signals that same watch by its fixed name.
 */
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.ServiceModel;

namespace Lantedor.AccessControl.DirectoryProxyBridge
{
    /// <summary>The main Directory connection's watch, one named watch of a responsiveness watcher.</summary>
    public class MainProxyWatch : IMainProxyWatch
    {
        public const string WatchName = "MainProxy";
        private readonly IResponsivenessWatcher m_watcher;

        public MainProxyWatch(IResponsivenessWatcher watcher, int timeoutMs)
        {
            m_watcher = watcher;
            m_watcher.AddWatch(WatchName, timeoutMs);
        }

        public void KeepAlive()
        {
            m_watcher.KeepAlive(WatchName);
        }
    }
}

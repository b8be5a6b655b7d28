// Written from its callers in 054 (the lens calibration dialog, whose XAML roots at it): a workspace dialog
// working on a unit that is online.
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls
{
    public class OnlineWindow : WorkspaceWindow
    {
        private IDatastoreProxy m_proxy;

        /// <summary>The Directory connection the window works through: the one it was given, else the workspace's.</summary>
        protected new IDatastoreProxy Proxy
        {
            get { return m_proxy ?? base.Proxy; }
        }

        /// <summary>Gives the window the Directory connection alone (054's camera hardware page).</summary>
        public void Initialize(IDatastoreProxy proxy)
        {
            Guard.ArgumentNotNull(proxy, "proxy");
            m_proxy = proxy;
        }
    }
}

// Written from its callers in 054 (the camera streams page shows one stream's settings in the selected tab; it has
// no XAML in the checkout: its plainest form holds the stream shown and edits nothing, so what it shows stays valid
// and it never raises Modified).
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public partial class StreamPage : System.Windows.Controls.UserControl, IDisposable
    {
        public event EventHandler Modified;

        /// <summary>The stream shown.</summary>
        public IBOVideoStream Stream { get; set; }

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>True unless the user typed a multicast address or port that cannot be used.</summary>
        public bool IsMulticastAdressValid => true;
        public bool IsMulticastPortValid => true;

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public void Dispose()
        {
            Stream = null;
            Workspace = null;
        }
    }
}

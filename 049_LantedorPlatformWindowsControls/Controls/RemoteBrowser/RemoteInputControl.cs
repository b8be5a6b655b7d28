// Written from its callers in 054 (the restore wizard's backup folder): a path on a server, typed or browsed.
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    public class RemoteInputControl : Control
    {
        /// <summary>False while no server's folders can be browsed.</summary>
        public bool IsSelectionEnabled
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        /// <summary>The name of the server browsed.</summary>
        public string ServerName { get; set; }

        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>The service the server's folders are browsed through.</summary>
        public IServerInformationService InformationService { get; private set; }

        public void Initialize(IDatastoreProxy proxy, IServerInformationService informationService)
        {
            Proxy = proxy;
            InformationService = informationService;
        }
    }
}

using System.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Server
{
    /// <summary>
    /// The choice of a role's database on one of its servers (037's creation page names it). It
    /// keeps the server and the kind of database the page asks for; the list of the server's
    /// databases is the Config Tool's, which is not in the checkout.
    /// </summary>
    public class DatabaseSelectionCtl : UserControl
    {
        public IBOServer Server { get; private set; }
        public DatabaseTypes DatabaseType { get; private set; }

        public void Initialize(IBOServer server, DatabaseTypes databaseType)
        {
            Server = server;
            DatabaseType = databaseType;
        }
    }
}

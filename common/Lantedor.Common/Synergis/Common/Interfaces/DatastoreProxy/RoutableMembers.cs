// Written from its callers in 039, 043 and 054 (the unit enrollers and the credential readers listen to the actions
// and events the Directory passes on).
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        /// <summary>An action or event another connection (or the Directory) sent to this one.</summary>
        event EventHandler<RoutableReceivedEventArgs> RoutableReceived;
    }
}

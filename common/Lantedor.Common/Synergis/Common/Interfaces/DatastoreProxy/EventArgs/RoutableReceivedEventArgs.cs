using System;
using Lantedor.Synergis.Routables;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>An action or event the Directory passed to this connection.</summary>
    public class RoutableReceivedEventArgs : System.EventArgs
    {
        public RoutableReceivedEventArgs(Routable routable)
        {
            Routable = routable;
        }

        public Routable Routable { get; private set; }
    }
}

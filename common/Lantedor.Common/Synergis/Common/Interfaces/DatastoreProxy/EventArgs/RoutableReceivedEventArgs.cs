using Lantedor.Synergis.Routables;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>A routable (event, action, notification) the proxy received from the Directory.</summary>
    public class RoutableReceivedEventArgs : System.EventArgs
    {
        public RoutableReceivedEventArgs(Routable routable)
        {
            Routable = routable;
        }

        public Routable Routable { get; private set; }
    }
}

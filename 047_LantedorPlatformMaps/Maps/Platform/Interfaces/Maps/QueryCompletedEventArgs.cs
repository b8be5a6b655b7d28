// Written from its raiser (MapObjectProviderBase): the map objects a provider's query found.

namespace Lantedor.Platform.Interfaces.Maps
{
    public class QueryCompletedEventArgs : System.EventArgs
    {
    }
}

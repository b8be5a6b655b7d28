// Written from its callers (MapHost, the map items): what a monitoring map shows of the events.

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapMonitoring
    {
    }
}

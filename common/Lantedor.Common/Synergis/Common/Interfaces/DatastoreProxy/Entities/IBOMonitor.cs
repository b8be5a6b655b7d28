// Written from its callers in 054 (the CCTV keyboard's monitor selection): a monitor of a client application, known by
// its logical id; its owners name the application that shows it.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOMonitor : IBOEntity
    {
    }
}

// Written from its callers in 054 (the incidents whose tile recordings the video module plays back and exports).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        Lantedor.Synergis.Common.Interfaces.Incident.IIncidentManager IncidentManager { get; }
    }
}

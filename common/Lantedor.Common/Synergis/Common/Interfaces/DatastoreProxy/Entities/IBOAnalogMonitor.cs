// Written from its callers in 054 (the analog monitor content, controller and pages).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An analog monitor, an entity of the Directory.</summary>
    public partial interface IBOAnalogMonitor : IBOEntity
    {
    }
}

// Written from its callers in 054 (the analog monitor controller shows an alarm's contents).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An alarm, an entity of the Directory.</summary>
    public interface IBOAlarm : IBOEntity
    {
    }
}

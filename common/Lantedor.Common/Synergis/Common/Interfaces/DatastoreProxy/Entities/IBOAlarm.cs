// Written from its callers (047's shapes, alarm helper and map host; 054's analog monitor controller): an alarm entity.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An alarm, an entity of the Directory.</summary>
    public interface IBOAlarm : IBOEntity
    {
    }
}

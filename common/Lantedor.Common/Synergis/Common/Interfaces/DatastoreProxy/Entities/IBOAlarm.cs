// Written from its callers (047's shapes, alarm helper and map host): an alarm entity.


namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOAlarm : IBOEntity
    {
    }
}

// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOVideoUnitOutputDevice
    {
    }
}

// Written from its callers in 054 (which name it in full in this namespace, with the other entities).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOTransferGroup
    {
    }
}

// Written from its caller in 039 (the area's member list accepts synchronized cash registers): the entity kind, with
// no member of its own that a caller reads.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A point-of-sale cash register entity.</summary>
    public interface IBOCashRegister : IBOEntity
    {
    }
}

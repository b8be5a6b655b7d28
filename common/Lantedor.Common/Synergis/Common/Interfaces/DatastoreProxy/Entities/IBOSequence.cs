// Written from its callers in 054 (sequence contents, drill-downs and the sequence wizard).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A camera sequence, an entity of the Directory.</summary>
    public interface IBOSequence : IBOEntity
    {
    }
}

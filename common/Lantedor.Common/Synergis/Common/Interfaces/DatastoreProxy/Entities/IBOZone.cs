using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A zone entity: whether its unit runs it itself.</summary>
    public interface IBOZone : IBOEntity
    {
        ZoneWorkingBehavior WorkingBehavior { get; }
    }
}

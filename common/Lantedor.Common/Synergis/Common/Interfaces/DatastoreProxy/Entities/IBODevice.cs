using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A device entity of the directory (a unit's input, output or reader; an LPR unit's camera).</summary>
    public interface IBODevice : IBOEntity
    {
        // Read by 040's IO configuration report.
        string PhysicalName { get; }
        Guid InterfaceModule { get; }
    }
}

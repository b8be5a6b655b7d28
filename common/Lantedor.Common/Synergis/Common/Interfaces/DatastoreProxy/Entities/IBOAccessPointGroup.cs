namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A group of access points (a door, an elevator, a turnstile).</summary>
    public interface IBOAccessPointGroup : IBOEntity
    {
        // Read and written by 039's drill-downs, door wizard and asset event content.
        /// <summary>The unit that controls the group; empty for none.</summary>
        System.Guid MainUnit { get; set; }
        /// <summary>The interface module of the unit the group's devices are on; empty for none.</summary>
        System.Guid InterfaceModule { get; set; }
        /// <summary>The cameras attached to the group.</summary>
        System.Collections.Generic.List<System.Guid> Cameras { get; }
        /// <summary>Grants the cardholder (or group) access through the group's default rule; false when it already had it.</summary>
        bool AddCardholder(System.Guid cardholder);
        /// <summary>Removes the cardholder from the group's default rule; false when it was not there.</summary>
        bool RemoveCardholder(System.Guid cardholder);
    }
}

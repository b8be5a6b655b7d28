namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A group of access points (a door, an elevator, a turnstile).</summary>
    public interface IBOAccessPointGroup : IBOEntity, IBOSupportCameras
    {
        // Read and written by 039's door and elevator tabs, drill-downs, door wizard and asset event content.
        /// <summary>The access-control unit that controls the group; empty for none.</summary>
        System.Guid MainUnit { get; set; }
        /// <summary>The interface module of the unit the group's devices are preferably taken from; empty for none.</summary>
        System.Guid InterfaceModule { get; set; }
        /// <summary>The units the group's access points are wired to.</summary>
        System.Collections.Generic.List<System.Guid> Units { get; }
        /// <summary>Adds the group's children (its access points) to the list; false when they could not be listed.</summary>
        bool GetChildren(System.Collections.Generic.List<System.Guid> children);
        /// <summary>Grants the cardholder (or group) access through the group's default rule; false when it already had it.</summary>
        bool AddCardholder(System.Guid cardholder);
        /// <summary>Removes the cardholder from the group's default rule; false when it was not there.</summary>
        bool RemoveCardholder(System.Guid cardholder);
    }
}

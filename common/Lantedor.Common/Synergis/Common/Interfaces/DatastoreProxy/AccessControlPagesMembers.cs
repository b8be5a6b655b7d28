// Members of the Directory's entities that the access-control client module's (039) management pages,
// drill-downs, tile contents and wizards call: whether an entity came from another system and may be deleted.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOEntity
    {
        /// <summary>True when an external system (a federated or synchronized directory) owns the entity.</summary>
        bool IsImportedFromExternalSystem { get; }

        /// <summary>True when the user may delete the entity (one another system owns is not).</summary>
        bool IsDeletable { get; }
    }

    public partial interface IBOEntity
    {
        /// <summary>The partitions the entity is in; with <paramref name="recursive"/>, those of the partitions above them too.</summary>
        IEnumerable<Guid> GetPartitions(bool recursive);

        /// <summary>Adds an event-to-action to the entity: the action run when the entity raises the event (039's unit swap
        /// moves the old unit's onto the new one).</summary>
        void InsertEvent2Action(Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action);
    }

    public partial interface IBOAccessPoint
    {
        /// <summary>Shunts (disables) the access point's device, or ends the shunt (039's door and elevator contents).</summary>
        void SetDeviceState(bool disabled);
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IEntityManager
    {
        /// <summary>Writes the proxy's changes; false, with the Directory's error, when they were refused (039's credential creator).</summary>
        bool SafeUpdateDS(out SystemError error);
    }
}

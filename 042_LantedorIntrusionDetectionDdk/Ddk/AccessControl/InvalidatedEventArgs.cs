/*
 * Adds nothing to EntitiesEventArgs and passes the entity list and the local and rollback flags to
 * it unchanged. Only the type marks the entities as invalidated.
 */
using System.Collections.Generic;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>Access-control entities were invalidated in the directory.</summary>
    public class InvalidatedEventArgs : EntitiesEventArgs
    {
        public InvalidatedEventArgs(IList<EntityEventData> entities, bool isLocalUpdate, bool isRollbackUpdate)
            : base(entities, isLocalUpdate, isRollbackUpdate)
        {
        }
    }
}

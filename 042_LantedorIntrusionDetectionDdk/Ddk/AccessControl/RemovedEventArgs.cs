/*
 * Adds nothing to EntitiesEventArgs; only the type tells handlers the listed entities were
 * removed, and both flags pass through unchanged.
 */
using System.Collections.Generic;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>Access-control entities were removed in the directory.</summary>
    public class RemovedEventArgs : EntitiesEventArgs
    {
        public RemovedEventArgs(IList<EntityEventData> entities, bool isLocalUpdate, bool isRollbackUpdate)
            : base(entities, isLocalUpdate, isRollbackUpdate)
        {
        }
    }
}

/*
 * Marks entity additions by its type alone: all three arguments pass unchanged to
 * EntitiesEventArgs, and nothing is added.
 */
using System.Collections.Generic;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>Access-control entities were added in the directory.</summary>
    public class AddedEventArgs : EntitiesEventArgs
    {
        public AddedEventArgs(IList<EntityEventData> entities, bool isLocalUpdate, bool isRollbackUpdate)
            : base(entities, isLocalUpdate, isRollbackUpdate)
        {
        }
    }
}

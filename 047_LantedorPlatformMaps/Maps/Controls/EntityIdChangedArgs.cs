// Written from its handler (MapFieldOfViewsMonitoring) and the adorner's EntityIdChanged event: the
// entity a field of view is drawn for changed.
using System;

namespace Lantedor.Platform.Maps.Controls
{
    public class EntityIdChangedArgs : EventArgs
    {
        public EntityIdChangedArgs(Guid oldEntityId, Guid newEntityId)
        {
            OldEntityId = oldEntityId;
            NewEntityId = newEntityId;
        }

        public Guid OldEntityId { get; private set; }

        public Guid NewEntityId { get; private set; }
    }
}

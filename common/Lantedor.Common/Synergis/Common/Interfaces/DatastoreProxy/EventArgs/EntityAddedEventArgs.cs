// Written from its callers in 045 (entities added to the Directory).
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class EntityAddedEventArgs : UpdateEventArgs
    {
        public EntityAddedEventArgs(IEnumerable<EventInsertData> updates)
        {
            Updates = new List<EventInsertData>(updates);
        }

        public new IList<EventInsertData> Updates { get; private set; }

        protected override IEnumerable<EntityUpdate> GetUpdates() => Updates;
    }
}

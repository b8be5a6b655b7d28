// Written from its callers in 054 (the background process notifications that were added or removed).
using System;
using System.Collections.Generic;

namespace Lantedor.Workspace.Interfaces
{
    public class CollectionChangedEventArgs : System.EventArgs
    {
        public CollectionChangedEventArgs(IList<Guid> addedItems, IList<Guid> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList<Guid> AddedItems { get; }
        public IList<Guid> RemovedItems { get; }
    }
}

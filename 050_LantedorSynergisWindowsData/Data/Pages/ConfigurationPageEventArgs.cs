// The events of the configuration pages, written from their callers in 049 (ConfigurationPage, EntityDeleter).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Windows.Data.Pages
{
    /// <summary>The tab page a configuration page shows changed.</summary>
    public class CurrentTabPageChangedEventArgs : EventArgs
    {
        public CurrentTabPageChangedEventArgs(object oldPage, object newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }

        public object OldPage { get; private set; }

        public object NewPage { get; private set; }
    }

    /// <summary>A deletion of entities ended.</summary>
    public class DeleteCompletedEventArgs : EventArgs
    {
        public DeleteCompletedEventArgs(IEnumerable<Guid> deletedEntities)
        {
            DeletedEntities = new List<Guid>(deletedEntities ?? new Guid[0]);
        }

        /// <summary>Gets the entities that were deleted.</summary>
        public IList<Guid> DeletedEntities { get; private set; }
    }

    /// <summary>The configuration of an entity must be loaded (again) into the page.</summary>
    public class LoadConfigurationEventArgs : EventArgs
    {
        public LoadConfigurationEventArgs(Guid entity)
        {
            Entity = entity;
        }

        public Guid Entity { get; private set; }
    }

    /// <summary>The page's entity browser must be refreshed.</summary>
    public class RefreshRequiredEventArgs : EventArgs
    {
        public RefreshRequiredEventArgs(bool async, bool clearSelection, bool clearFilter)
        {
            Async = async;
            ClearSelection = clearSelection;
            ClearFilter = clearFilter;
        }

        /// <summary>Gets whether the browser refreshes in the background.</summary>
        public bool Async { get; private set; }

        /// <summary>Gets whether the browser's selection is cleared.</summary>
        public bool ClearSelection { get; private set; }

        /// <summary>Gets whether the browser's filter is cleared.</summary>
        public bool ClearFilter { get; private set; }
    }
}

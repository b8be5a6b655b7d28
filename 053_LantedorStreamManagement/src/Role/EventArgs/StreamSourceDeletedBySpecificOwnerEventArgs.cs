using Lantedor.StreamManagement.Role.DataLayer;
using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Role.EventArgs
{
    /// <summary>Event arguments used when streaming sources from a specific owner are deleted.</summary>
    public class StreamSourceDeletedBySpecificOwnerEventArgs : System.EventArgs
    {
        /// <summary>Gets the source deleted.</summary>
        public List<StreamSource> SourcesDeleted { get; private set; }

        /// <summary>Gets the owner id.</summary>
        public Guid Owner { get; private set; }

        /// <summary>Initializes a new instance of the StreamSourceDeletedBySpecificOwnerEventArgs class.</summary>
        /// <param name="owner">The owner.</param>
        /// <param name="sources">The sources to be deleted.</param>
        public StreamSourceDeletedBySpecificOwnerEventArgs(Guid owner, List<StreamSource> sources)
        {
            // The owner id identifies whose sources were removed.
            Owner = owner;
            // The list is stored as given, so changes made by the caller afterwards show through
            // this property.
            SourcesDeleted = sources;
        }
    }
}

using Lantedor.Archiver.Database.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    ///     Event raised when new unique sources have been imported.
    /// </summary>
    /// <completionlist cref="UniqueSourcesImportedEventArgs" />
    public class UniqueSourcesImportedEventArgs : EventArgs
    {
        /// <summary>
        ///     The new unique sources imported object.
        /// </summary>
        /// <value>The new unique sources imported.</value>
        public ReadOnlyCollection<UniqueSource> UniqueSources { get; private set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="UniqueSourcesImportedEventArgs" /> class.
        /// </summary>
        /// <param name="sources">The sources.</param>
        public UniqueSourcesImportedEventArgs(IEnumerable<UniqueSource> sources)
        {
            // Reuses the list when the input already is one, so the collection is a read-only view
            // over the caller's list and shows later changes to it. A null input throws.
            UniqueSources = new ReadOnlyCollection<UniqueSource>(sources as IList<UniqueSource> ?? sources.ToList());
        }
    }
}

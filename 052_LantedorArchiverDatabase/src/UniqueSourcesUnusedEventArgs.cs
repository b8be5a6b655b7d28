namespace Lantedor.Archiver.Database
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Lantedor.Archiver.Database.Data;

    /// <summary>
    /// Event arguments for the <see cref="IUniqueSourcesReport.UniqueSourcesUnused" /> event.
    /// </summary>
    public class UniqueSourcesUnusedEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Gets a list of unused collection ids.
        /// </summary>
        public ReadOnlyCollection<Guid> CompletelyUnusedCollections { get; private set; }

        /// <summary>
        /// Gets a list of encoder information.
        /// Each <see cref="DbEncoderInfo"/> item in this list
        /// represent the encoders that are completely unused.
        /// </summary>
        public ReadOnlyCollection<DbEncoderInfo> CompletelyUnusedEncoders { get; private set; }

        /// <summary>
        /// Gets the list of unused sources.
        /// </summary>
        public ReadOnlyCollection<UniqueSource> UnusedSources { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UniqueSourcesUnusedEventArgs" /> class.
        /// </summary>
        /// <param name="unusedSources">The list of unused sources.</param>
        /// <param name="completelyUnusedEncoders">
        /// The list of encoders that have no used sources in the system.
        /// </param>
        /// <param name="completelyUnusedCollections">
        /// The list of collection that have no used sources in the system.
        /// </param>
        public UniqueSourcesUnusedEventArgs(
            IList<UniqueSource> unusedSources,
            IList<DbEncoderInfo> completelyUnusedEncoders,
            IList<Guid> completelyUnusedCollections)
        {
            // ReadOnlyCollection wraps each list without copying it, so later changes the caller
            // makes to these lists show through the properties. A null list throws
            // ArgumentNullException here.
            this.UnusedSources = new ReadOnlyCollection<UniqueSource>(unusedSources);
            this.CompletelyUnusedEncoders = new ReadOnlyCollection<DbEncoderInfo>(completelyUnusedEncoders);
            this.CompletelyUnusedCollections = new ReadOnlyCollection<Guid>(completelyUnusedCollections);
        }
        #endregion
    }
}

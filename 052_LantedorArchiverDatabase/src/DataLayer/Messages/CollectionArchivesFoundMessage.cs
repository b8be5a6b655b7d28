using System;
using System.Collections.Generic;
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Messages
{
    /// <summary>
    /// Reports the archives found for a collection so its archiving can be updated.
    /// </summary>
    public sealed class CollectionArchivesFoundMessage : SqlManagerMessage
    {
        /// <summary>
        /// Collection guid whose archiving is to be updated.
        /// </summary>
        public Guid Collection { get; private set; }
        /// <summary>
        /// Sample ArchivedVideoFile's along UniqueSourceId's for the above collection.
        /// ArchivedVideoFile's are stored in database.
        /// </summary>
        public Dictionary<UniqueSource, ICollection<VideoFile>> SampleArchives { get; private set; }

        /// <summary>
        /// Neither argument is checked, so a null dictionary reaches the handler as is.
        /// </summary>
        public CollectionArchivesFoundMessage(Guid collection, Dictionary<UniqueSource, ICollection<VideoFile>> sampleArchives)
        {
            Collection = collection;
            SampleArchives = sampleArchives;
        }
    }
}

/*
 * Binds the indexer base to ArchiveVideoFile without overriding anything, so every hook keeps the
 * base behaviour and the default GetSource.
 */
using System;
using Lantedor.StreamManagement.Provider.Data;

namespace Lantedor.Archiver.ArchiveGeneration
{
    internal class VideoFileArchiveIndexer : ArchiveIndexerBase<ArchiveVideoFile>
    {
        public VideoFileArchiveIndexer(ArchiverPersistence database, Guid videoEncoderId, Guid originId, DateTime protectionEndDate, bool fInfProtec, int nProtectStatus)
            : base(database, videoEncoderId, originId, protectionEndDate, fInfProtec, nProtectStatus)
        {

        }
    }
}

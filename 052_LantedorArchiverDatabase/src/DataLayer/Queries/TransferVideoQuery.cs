/*
 * Moves video from one collection to another, identified by two Guids, each checked through
 * Guard.NotEmptyGuid. Source is not set and stays null.
 */
using System;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Transfers the video of a collection to another collection
    /// </summary>
    public class TransferVideoQuery : SqlQuery
    {
        public TransferVideoQuery(Guid guidSrcColl, Guid guidDstColl)
        {
            Guard.NotEmptyGuid(guidSrcColl, "guidSrcColl");
            Guard.NotEmptyGuid(guidDstColl, "guidDstColl");
            SourceCollection = guidSrcColl;
            DestCollection = guidDstColl;
            QueryType = SqlQueryType.TransferVideo;
        }

        public Guid SourceCollection { get; private set; }

        public Guid DestCollection { get; private set; }
    }
}

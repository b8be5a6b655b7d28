// The answers of the thumbnail and backup queries (missing from the first commit; written from
// ArchiverSqlManager, which raises them, and the agent's debug command, which reads them).
using System;
using Lantedor.Archiver.Entities;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.VideoSurveillance.DataModel.DataSet;

namespace Lantedor.Archiver
{
    /// <summary>
    /// The base gets the query type GetThumbnails, and the failed flag becomes
    /// ArchiverQueryError.Failed or None.
    /// </summary>
    public class ThumbnailQueryCompletedEventArgs : ArchiverQueryCompletedEventArgs
    {
        public ThumbnailQueryCompletedEventArgs(Guid sourceApplication, uint queryContext, ThumbnailDataSet results, bool queryCompleted, bool failed = false)
            : base(ArchiverQueryType.GetThumbnails, sourceApplication, queryContext, queryCompleted, failed ? ArchiverQueryError.Failed : ArchiverQueryError.None)
        {
            Results = results;
        }

        public ThumbnailDataSet Results { get; private set; }

        public override System.Data.DataSet ResultSet
        {
            get { return Results; }
            // The cast throws InvalidCastException for any other DataSet type; null passes
            // through.
            set { Results = (ThumbnailDataSet)value; }
        }
    }

    /// <summary>
    /// Same shape as the thumbnail answer, with the query type GetBackups and a VideoBackupDataSet
    /// as the results.
    /// </summary>
    public class BackupQueryCompletedEventArgs : ArchiverQueryCompletedEventArgs
    {
        /// <summary>
        /// failed defaults to false, so a caller that omits it reports ArchiverQueryError.None
        /// whatever queryCompleted says.
        /// </summary>
        public BackupQueryCompletedEventArgs(Guid sourceApplication, uint queryContext, VideoBackupDataSet results, bool queryCompleted, bool failed = false)
            : base(ArchiverQueryType.GetBackups, sourceApplication, queryContext, queryCompleted, failed ? ArchiverQueryError.Failed : ArchiverQueryError.None)
        {
            Results = results;
        }

        public VideoBackupDataSet Results { get; private set; }

        public override System.Data.DataSet ResultSet
        {
            get { return Results; }
            // As for thumbnails, a data set of the wrong type throws InvalidCastException here.
            set { Results = (VideoBackupDataSet)value; }
        }
    }
}

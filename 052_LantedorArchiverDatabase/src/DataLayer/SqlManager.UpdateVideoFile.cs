using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using Lantedor.Concurrency;

using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Queries;

namespace Lantedor.Archiver.Database.DataLayer
{
    /// <summary>
    /// Database class : SQL Server
    /// </summary>
    public partial class SqlManager : SessionActivity, ISqlManager, IArchiverDatabaseContainer
    {
        #region Methods

        /// <summary>
        /// Updates a video file in the database, batching it with the pending updates
        /// </summary>
        /// <param name="query">Query contains the video file to update</param>
        /// <returns>Iteration result</returns>
        public IEnumerator<ITask> BeginUpdateVideoFile(UpdateVideoFileQuery query)
        {
            // A null or invalid file is dropped silently, so the caller gets no result for it.
            if (query.File == null || !query.File.IsValid())
            {
                yield break;
            }

            // Only one batched update runs at a time; this flag stays set until the callback of
            // the running batch is handled.
            if (m_waitingSqlCallback)
            {
                // A previous update is still running, replace the pending end time update of this source
                m_pendingQueries.Pop(x => x.QueryType == SqlQueryType.UpdateVideoFile
                                          && x.Source.Equals(query.Source)
                                          && query.FieldToUpdate == UpdateType.EndDateTimeAndSize
                                          && ((UpdateVideoFileQuery)x).FieldToUpdate == UpdateType.EndDateTimeAndSize);
                // Popping the older end time update first keeps at most one such update per source
                // in the queue, so the newest end time and size win.
                m_pendingQueries.Add(query);
                yield break;
            }

            // The stopwatch times the database call that follows.
            m_stopWatch.Start();

            // Send this update with the pending ones
            var queries = new List<SqlQuery> { query };
            // At most 150 pending video file updates ride along with this one; other pending query
            // types stay queued.
            queries.AddRange(m_pendingQueries.Pop(x => x.QueryType == SqlQueryType.UpdateVideoFile, 150));

            var waitForDbUpdate = new Port<IAsyncResult>();
            IAsyncResult asyncResult = null;
            // The whole query list goes as the async state, so the callback can reach every query
            // of the batch.
            m_archiverDatabase.BeginUpdateData(queries.OfType<UpdateVideoFileQuery>().Select(x => x.File).ToList(), waitForDbUpdate.Post, queries);
            // Set only after the call is issued, so updates arriving from here on are queued
            // instead of sent.
            m_waitingSqlCallback = true;

            // Wait to receive
            yield return waitForDbUpdate.Receive(ar => asyncResult = ar);

            // The callback runs as a separate task once the async result has been received.
            yield return new SafeIterativeTask(() => OnSqlCallback(asyncResult));
        }

        #endregion
    }
}

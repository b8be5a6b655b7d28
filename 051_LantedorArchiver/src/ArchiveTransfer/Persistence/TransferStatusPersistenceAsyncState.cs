/*
 * Bundles what one asynchronous transfer-status database call carries between its start and its
 * completion: the AsyncResult to complete, the SqlCommand in flight, the event search criteria, a
 * flag marking the last query and the unit source.
 */
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;
using Lantedor.Concurrency;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.VideoSurveillance.Database;
using Lantedor.VideoSurveillance.UnitControl.AgentToHostInterface;
using System.Data.SqlClient;

namespace Lantedor.Archiver.ArchiveTransfer.Persistence
{
    internal sealed class TransferStatusPersistenceAsyncState
    {
        public TransferStatusPersistenceAsyncState(AsyncResult asyncResult, UniqueSource source)
        {
            AsyncResult = asyncResult;
            Source = source;
        }

        /// <summary>
        /// Fixed at construction. The other properties have public setters, so the caller can fill
        /// them in or replace them after the state object exists.
        /// </summary>
        public AsyncResult AsyncResult
        {
            get;
            private set;
        }

        public SqlCommand Command
        {
            get;
            set;
        }

        public EventSearchCriteria SearchCriteria
        {
            get;
            set;
        }

        public bool LastQuery
        {
            get;
            set;
        }

        public UniqueSource Source
        {
            get;
            set;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;

namespace Lantedor.Archiver.Database.Helpers
{
    /// <summary>
    /// This class represents the state of an asynchronous SQL call
    /// </summary>
    internal class ArchiverDBAsyncState
    {
        /// <summary>
        /// Shared by all instances; Interlocked makes each Id unique across threads.
        /// </summary>
        static int s_counter = 0;

        /// <summary>
        /// The state station that represents this operation.
        /// </summary>
        public AsyncResult AsyncResult { get; private set; }

        /// <summary>
        /// The command that will be executed in an asynchronous handler
        /// </summary>
        public SqlCommand Command { get; private set; }

        /// <summary>
        /// The search criteria used for the query.
        /// </summary>
        public QueryCriteria Criteria { get; private set; }

        /// <summary>
        /// The data to be inserted
        /// </summary>
        public IList<IWritableArchiverData> DataInserted { get; private set; }

        /// <summary>
        /// A unique identifier for this state
        /// </summary>
        public int Id { get; private set; }
        
        /// <summary>
        /// Actions that should be performed on the same thread as the IOCompletionPort
        /// </summary>
        public IEnumerable<Action<SqlConnection>> PostQueryActions { get; set; }

        /// <summary>
        /// The creation time
        /// </summary>
        public DateTime CreationTime { get; }

        /// <summary>
        /// If true, the connection will be released to the pool once the results have been read
        /// </summary>
        public bool ReleaseConnection { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ArchiverDBAsyncState(AsyncResult asyncResult, SqlCommand command, QueryCriteria searchCriteria,
                                    IList<IWritableArchiverData> listData, bool releaseConnection = true)
        {
            // Ids start at 1 and rise by one for each new state.
            Id = Interlocked.Increment(ref s_counter);
            AsyncResult = asyncResult;
            Command = command;
            Criteria = searchCriteria;
            // A null list becomes an empty list, so DataInserted is never null.
            DataInserted = listData ?? new List<IWritableArchiverData>();
            // Starts empty so callers can enumerate it without a null check.
            PostQueryActions = Enumerable.Empty<Action<SqlConnection>>();
            // UTC keeps the creation time unaffected by local clock changes.
            CreationTime = DateTime.UtcNow;
            ReleaseConnection = releaseConnection;
        }

        /// <summary>
        /// Constructor for read only state
        /// </summary>
        public ArchiverDBAsyncState(AsyncResult asyncResult, SqlCommand command, QueryCriteria searchCriteria,
                                    bool releaseConnection = true)
            : this(asyncResult, command, searchCriteria, null, releaseConnection)
        {
        }
    }
}

using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Base class of the queries sent to the database layer
    /// </summary>
    public abstract class SqlQuery
    {
        #region Properties
        /// <summary>
        /// Set by each derived constructor; it tells the data layer which operation to run.
        /// </summary>
        public SqlQueryType QueryType { get; protected set; }

        public Port<SqlQueryResult> ResultPort { get; set; }

        /// <summary>
        /// Ports taken over from older queries merged into this one; each of them should get the
        /// result of this query too.
        /// </summary>
        public List<Port<SqlQueryResult>> ExtraResultPorts { get; private set; }

        /// <summary>
        /// Stays null for queries that do not target a single source.
        /// </summary>
        public UniqueSource Source { get; protected set; }

        public object UserData { get; set; }

        public bool CheckDatabaseIntegrity { get; set; }

        /// <summary>
        /// Stamped in UTC when the query is built, not when it runs.
        /// </summary>
        public DateTime QueryTime { get; set; }
        #endregion

        protected SqlQuery()
        {
            ExtraResultPorts = new List<Port<SqlQueryResult>>();
            QueryTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Gets the result to return when the database is disconnected
        /// </summary>
        internal virtual SqlQueryResult GetResultIfDisconnected()
        {
            // Null means the caller gets no result while the database is disconnected; derived
            // queries override this to give a fallback.
            return null;
        }

        /// <summary>
        /// Merges this query into a newer one of the same kind
        /// </summary>
        /// <returns>True if the query was merged</returns>
        internal virtual bool MergeWithNewerQuery(SqlQuery query)
        {
            // The default is no merge, so each query runs on its own.
            return false;
        }

        /// <summary>
        /// Takes over the result ports of an older query
        /// </summary>
        protected void InheritResultPorts(SqlQuery oldQuery)
        {
            // A query with no result port adds nothing, but the ports it inherited are still
            // carried over below.
            if (oldQuery.ResultPort != null)
            {
                ExtraResultPorts.Add(oldQuery.ResultPort);
            }
            // Carrying over the inherited ports too means a chain of merges keeps every waiting
            // port.
            ExtraResultPorts.AddRange(oldQuery.ExtraResultPorts);
        }
    }

    /// <summary>
    /// Query holding archiver data
    /// </summary>
    public abstract class SqlQuery<T> : SqlQuery where T : ArchiverData, new()
    {
        public T ArchiverData { get; protected set; }

        protected SqlQuery()
        {
        }
    }

    /// <summary>
    /// Base class of the results returned by the database layer
    /// </summary>
    public abstract class SqlQueryResult
    {
        public SqlQueryType QueryType { get; set; }

        public UniqueSource Source { get; set; }

        public object UserData { get; set; }

        /// <summary>
        /// Copies the type, source and user data so a receiver can match the result to its query.
        /// </summary>
        protected SqlQueryResult(SqlQuery query)
        {
            QueryType = query.QueryType;
            Source = query.Source;
            UserData = query.UserData;
        }
    }
}

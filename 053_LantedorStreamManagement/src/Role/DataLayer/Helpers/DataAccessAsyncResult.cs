using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Data.SqlClient;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// DataAccessAsyncResult is returned when a query is executed with an asynchronous callback, it exposes the SQLCommand used when callback fires
    /// </summary>
    internal class DataAccessAsyncResult<T> : AsyncResult
    {
        /// <summary>
        /// The SqlCommand that was executed
        /// </summary>
        public SqlCommand Command { get; private set; }

        /// <summary>
        /// The result of a query execution
        /// </summary>
        public T Result { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="command">The SqlCommand executed</param>
        /// <param name="callback">The AsyncCallback associated with this execution</param>
        /// <param name="asyncState">The AsyncState associated with this execution</param>
        public DataAccessAsyncResult(SqlCommand command, AsyncCallback callback, Object asyncState) : base(callback, asyncState)
        {
            // The command is kept so the completion callback can finish the query on the same
            // SqlCommand that started it.
            Command = command;
        }

    }
}

using System;
using System.Data.SqlClient;
using System.Threading;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// Wrap all retryable sql command issued from LS embed db
    /// </summary>
    internal static class SqlCommandSafeCaller
    {
        #region Constants

        /// <summary>
        /// LocalDb give us such output statement -> this connection has been closed due to idle timeout
        /// </summary>
        private const int LocalDbConnectionClosedDueToIdleTimeout = 233;

        /// <summary>
        /// The transaction was deadlocked on lock resources with another process and has been chosen as the deadlock victim.
        /// Rerun your transaction
        /// </summary>
        private const int SqlServerGeneratedDeadlock = 1205;

        /// <summary>
        /// Wait just a little after a retryable error has been thrown
        /// Safe and found no evidence of it messing the perf on the LS startup
        /// </summary>
        private const int RetryBackOff = 50;

        /// <summary>
        /// Although the server tells us we should retry it appear that a second try will work if all goes well
        /// This has been found by pure testing that is that only 2 connection process can access the database when
        /// they might be in deadlock.  In theory is when you have performance issue that a retry will occurs.
        /// This means that all query should complete under 2 trial...that is 1 retry max
        /// </summary>
        private const int MaxRetry = 1;

        #endregion Constants

        #region Static Fields

        private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(SqlCommandSafeCaller));

        #endregion Static Fields

        #region methods

        // return is a dummy -> we will return the content of the T getter!!
        public static T ExecuteSafe<T>(Func<T> del)
        {
            // With MaxRetry at 1 the callback runs at most twice: one attempt, then one retry
            // after a 50 ms pause. A retry repeats the callback in full, so the callback must
            // tolerate running again.
            for (int i = 0; i <= MaxRetry; i++)
            {
                T result;
                try
                {
                    // Execute callback which wil query the local db
                    result = del();
                }
                catch (SqlException e)
                {
                    bool hasOperationBeenAlreadyTried = i >= MaxRetry;
                    // Only an idle-timeout closure (233) or a deadlock victim (1205) is retried.
                    // Any other SqlException, or either of these on the last pass, is logged and
                    // rethrown with its stack intact. Exceptions other than SqlException pass
                    // through without logging.
                    if ((e.Number != LocalDbConnectionClosedDueToIdleTimeout && e.Number != SqlServerGeneratedDeadlock) || hasOperationBeenAlreadyTried)
                    {
                        s_logger.TraceError(e, "Error while executing Sql command");
                        throw;
                    }

                    Thread.Sleep(RetryBackOff);
                    continue;
                }

                return result;
            }

            // Reached only to satisfy the compiler, because the last pass always returns or
            // throws.
            return default(T);
        }

        public static void ExecuteSafe(Action del)
        {
            // Same retry rules as the generic overload.
            for (int i = 0; i <= MaxRetry; i++)
            {
                try
                {
                    // Execute callback which wil query the local db
                    del();
                }
                catch (SqlException e)
                {
                    bool hasOperationBeenAlreadyTried = i >= MaxRetry;
                    if ((e.Number != LocalDbConnectionClosedDueToIdleTimeout && e.Number != SqlServerGeneratedDeadlock) || hasOperationBeenAlreadyTried)
                    {
                        s_logger.TraceError(e, "Error while executing Sql command");
                        throw;
                    }

                    Thread.Sleep(RetryBackOff);
                    continue;
                }

                break;
            }
        }

        #endregion methods
    }
}

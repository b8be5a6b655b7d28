using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace Lantedor.Data
{
    /// <summary>
    /// Opening and executing with a few retries on the SQL errors that pass (a deadlock victim, a
    /// timeout, a server that is starting): three tries, half a second apart.
    /// </summary>
    public static class SqlExtensions
    {
        private const int Tries = 3;

        private static T Retry<T>(Func<T> action)
        {
            for (int i = 1; ; i++)
            {
                try
                {
                    return action();
                }
                catch (SqlException e) when (i < Tries && IsTransient(e))
                {
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>Deadlock victim, timeout, and the server not (yet) reachable.</summary>
        public static bool IsTransient(SqlException e)
        {
            return e.Number == 1205 || e.Number == -2 || e.Number == 233 || e.Number == 10053 || e.Number == 10054 || e.Number == 40613;
        }

        public static void OpenWithRetry(this SqlConnection connection)
        {
            Retry(() => { connection.Open(); return 0; });
        }

        public static SqlDataReader ExecuteReaderWithRetry(this SqlCommand command)
        {
            return Retry(() => command.ExecuteReader());
        }

        public static SqlDataReader ExecuteReaderWithRetry(this SqlCommand command, CommandBehavior behavior)
        {
            return Retry(() => command.ExecuteReader(behavior));
        }

        public static int ExecuteNonQueryWithRetry(this SqlCommand command)
        {
            return Retry(() => command.ExecuteNonQuery());
        }

        public static object ExecuteScalarWithRetry(this SqlCommand command)
        {
            return Retry(() => command.ExecuteScalar());
        }
    }
}

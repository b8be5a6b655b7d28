using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace Lantedor.Data
{
    /// <summary>
    /// SQL calls retried on the transient failures of a server (a deadlock victim, a timeout, a
    /// connection broken mid-call): three tries, half a second apart. Other failures are thrown at
    /// once; the last failure of a call that never succeeds is wrapped in <see cref="SqlCommandException"/>.
    /// </summary>
    public static class SqlRetryExtensions
    {
        private const int Tries = 3;
        private static readonly TimeSpan s_delay = TimeSpan.FromMilliseconds(500);

        public static void OpenWithRetry(this SqlConnection connection)
        {
            Retry(() => { connection.Open(); return 0; }, null);
        }

        public static int ExecuteNonQueryWithRetry(this SqlCommand command)
        {
            return Retry(command.ExecuteNonQuery, command);
        }

        public static SqlDataReader ExecuteReaderWithRetry(this SqlCommand command, CommandBehavior behavior = CommandBehavior.Default)
        {
            return Retry(() => command.ExecuteReader(behavior), command);
        }

        public static object ExecuteScalarWithRetry(this SqlCommand command)
        {
            return Retry(command.ExecuteScalar, command);
        }

        private static T Retry<T>(Func<T> call, SqlCommand command)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return call();
                }
                catch (SqlException ex) when (IsTransient(ex))
                {
                    if (attempt >= Tries)
                        throw new SqlCommandException(command?.CommandText, ex);
                    Thread.Sleep(s_delay);
                }
            }
        }

        private static bool IsTransient(SqlException ex)
        {
            // 1205 deadlock victim, -2 timeout, 233/10053/10054/64 connection broken.
            switch (ex.Number)
            {
                case 1205:
                case -2:
                case 233:
                case 64:
                case 10053:
                case 10054:
                    return true;
                default:
                    return false;
            }
        }
    }
}

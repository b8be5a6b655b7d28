// Stand-in for the Enterprise Library transient-fault handling block, written from 046's callers
// (not from the library's code): an incremental retry strategy and a policy that retries an
// action while the detection strategy calls its failure transient.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling
{
    public interface ITransientErrorDetectionStrategy
    {
        bool IsTransient(Exception ex);
    }

    /// <summary>SQL Server errors that pass by themselves: timeouts, deadlocks, a database being busy or moved.</summary>
    public sealed class SqlDatabaseTransientErrorDetectionStrategy : ITransientErrorDetectionStrategy
    {
        private static readonly int[] TransientNumbers = { -2, 20, 64, 233, 1205, 4060, 4221, 10053, 10054, 10060, 10928, 10929, 40143, 40197, 40501, 40540, 40613, 49918, 49919, 49920 };

        public bool IsTransient(Exception ex)
        {
            if (ex is TimeoutException)
                return true;
            return ex is SqlException sql && sql.Errors.Cast<SqlError>().Any(e => TransientNumbers.Contains(e.Number));
        }
    }

    /// <summary>When to retry: for each attempt that failed, whether to try again and after which delay.</summary>
    public abstract class RetryStrategy
    {
        protected RetryStrategy(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>False when no attempt is left after <paramref name="retryCount"/> retries.</summary>
        public abstract bool ShouldRetry(int retryCount, Exception lastException, out TimeSpan delay);
    }

    /// <summary>Up to retryCount retries, the n-th after initialInterval + n * increment.</summary>
    public class Incremental : RetryStrategy
    {
        private readonly int m_retryCount;
        private readonly TimeSpan m_initialInterval;
        private readonly TimeSpan m_increment;

        public Incremental(string name, int retryCount, TimeSpan initialInterval, TimeSpan increment) : base(name)
        {
            m_retryCount = retryCount;
            m_initialInterval = initialInterval;
            m_increment = increment;
        }

        public override bool ShouldRetry(int retryCount, Exception lastException, out TimeSpan delay)
        {
            delay = TimeSpan.FromTicks(m_initialInterval.Ticks + m_increment.Ticks * retryCount);
            return retryCount < m_retryCount;
        }
    }

    public class RetryPolicy<T> where T : ITransientErrorDetectionStrategy, new()
    {
        public RetryPolicy(RetryStrategy retryStrategy)
        {
            RetryStrategy = retryStrategy;
            ErrorDetectionStrategy = new T();
        }

        public RetryStrategy RetryStrategy { get; private set; }
        public ITransientErrorDetectionStrategy ErrorDetectionStrategy { get; private set; }

        public void ExecuteAction(Action action)
        {
            for (int retryCount = 0; ; retryCount++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception ex) when (ErrorDetectionStrategy.IsTransient(ex) && RetryStrategy.ShouldRetry(retryCount, ex, out var delay))
                {
                    Thread.Sleep(delay);
                }
            }
        }

        public async Task ExecuteAsync(Func<Task> action)
        {
            for (int retryCount = 0; ; retryCount++)
            {
                TimeSpan delay;
                try
                {
                    await action();
                    return;
                }
                catch (Exception ex) when (ErrorDetectionStrategy.IsTransient(ex) && RetryStrategy.ShouldRetry(retryCount, ex, out delay))
                {
                }
                await Task.Delay(delay);
            }
        }
    }

    /// <summary>The named retry strategies, with one default.</summary>
    public class RetryManager
    {
        public RetryManager(IEnumerable<RetryStrategy> retryStrategies)
        {
            RetryStrategies = retryStrategies.ToDictionary(s => s.Name);
        }

        public IDictionary<string, RetryStrategy> RetryStrategies { get; private set; }
        public string DefaultRetryStrategyName { get; set; }
    }

    /// <summary>The process-wide retry manager.</summary>
    public static class RetryPolicyFactory
    {
        public static RetryManager RetryManager { get; private set; }

        public static void SetRetryManager(RetryManager retryManager, bool throwIfSet)
        {
            if (throwIfSet && RetryManager != null)
                throw new InvalidOperationException("The retry manager is already set.");
            RetryManager = retryManager;
        }
    }
}

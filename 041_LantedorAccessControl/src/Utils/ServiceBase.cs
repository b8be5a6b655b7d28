/*
 * Provides a logging service base and interchangeable work-item pools for the actor services.
 * ServiceBase holds an instance logger, a command logger and a per-instance unique name. Each pool
 * runs delegates on some thread source and reports exceptions that escape a work item through its
 * UnhandledException event. The bounded pool routes async continuations back onto its own threads
 * through SynchronizationFromEnqueuer. The parallelism limiter wraps any other pool, gates each
 * item with a semaphore and forwards event subscriptions to the pool it wraps.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;
using Lantedor.Threading;

namespace Lantedor.AccessControl.Utils
{
    /// <summary>
    /// A fresh instance of this empty type becomes the owner object of the command logger when the
    /// caller gives no tag.
    /// </summary>
    public class ServiceBaseCommandLoggerTag { }

    public class ServiceBase
    {
        protected readonly Lantedor.Diagnostics.Logging.ILogger Logger;
        protected readonly Lantedor.Diagnostics.Logging.ILogger CommandLogger;

        private readonly string Name;
        private readonly Guid m_uniqueIdentifier = Guid.NewGuid();

        /// <summary>
        /// The GUID suffix keeps names distinct across instances that share one logger name: a
        /// logger name X gives X followed by a colon and a new GUID per instance.
        /// </summary>
        protected string ServiceUniqueName => this.Name + ":" + this.m_uniqueIdentifier.ToString();

        /// <summary>
        /// The given logger becomes CommandLogger, while Logger is always a new instance logger
        /// owned by this object under the same name; both arguments are checked before any field is
        /// set.
        /// </summary>
        public ServiceBase(Lantedor.Diagnostics.Logging.ILogger commandLogger, string loggerName)
        {
            Guard.ArgumentNotNullOrEmptyString(loggerName, "loggerName");
            Guard.ArgumentNotNull(commandLogger, "commandLogger");

            this.Name = loggerName;
            this.Logger = GlobalLogManager.CreateInstanceLogger(this, loggerName);
            this.CommandLogger = commandLogger;
        }

        /// <summary>
        /// Creates the command logger from loggerTag under loggerName, using a new
        /// ServiceBaseCommandLoggerTag when the tag is null, then chains to the other constructor.
        /// </summary>
        public ServiceBase(object loggerTag, string loggerName)
            : this(GlobalLogManager.CreateInstanceLogger(loggerTag ?? new ServiceBaseCommandLoggerTag(), loggerName), loggerName)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Both loggers are cast to IDisposable, so any logger given here must implement it or the
        /// cast throws InvalidCastException; the batched service below calls this before disposing
        /// its actor.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            ((IDisposable)this.Logger).Dispose();
            ((IDisposable)this.CommandLogger).Dispose();
        }

        [UserCommand("AccessManager commands")]
        [DebugMethodAttribute(DisplayName = "Services stats")]
        public virtual void ShowRunningStatistics()
        {
        }
    }

    public class SynchronizationFromEnqueuer : SynchronizationContext
    {
        /// <summary>
        /// Receives each callback already bound to its state and decides where and when it runs.
        /// </summary>
        private readonly Action<Action> _doit;

        public SynchronizationFromEnqueuer(Action<Action> doit)
        {
            this._doit = doit;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _doit(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            // Send is routed the same way as Post, so it waits only as long as the delegate does;
            // with the bounded pool's enqueuer it returns once the callback is queued, not after
            // it has run.
            _doit(() => d(state));
        }
    }

    public class LantedorBoundedThreadPool : IThreadPool, IThreadPoolWrappingOtherResource, IDisposable
    {
        private readonly TLantedorThreadPool m_wrappedThreadPool;

        public LantedorBoundedThreadPool(int size, string name)
        {
            m_wrappedThreadPool = new TLantedorThreadPool(name, size, ThreadPriority.Normal, true);
            // A no-op subscriber keeps the event non-null, so the handlers below can invoke it
            // without a null check.
            UnhandledException += (d) => { };
        }

        /// <summary>
        /// Two wrappers over the same TLantedorThreadPool report the same identity, because the
        /// wrapped pool itself is returned.
        /// </summary>
        public object UnderlyingResourceIdentity => m_wrappedThreadPool;

        public override string ToString()
        {
            return m_wrappedThreadPool.ToString();
        }

        /// <summary>
        /// Builds the scheduler over a context that posts to the wrapped pool, so every continuation
        /// of tasks started from this factory is posted back to the wrapped pool.
        /// </summary>
        private TaskFactory TaskFactory()
        {
            // The scheduler captures whatever context is current, so the custom context is set
            // only while the scheduler is created and the caller's context is restored in the
            // finally block, even if creation throws.
            var previousContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationFromEnqueuer(
                (f) =>
                {
                    m_wrappedThreadPool.QueueDelegate(() =>
                    {
                        try
                        {
                            f();
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from a queued callback are reported and then rethrown
                            // into the wrapped pool.
                            this.UnhandledException(ex);
                            throw;
                        }
                    });
                }));

            try
            {
                return new TaskFactory(TaskScheduler.FromCurrentSynchronizationContext());
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        public void QueueWorkItem(Func<Task> work)
        {
            // A new context and factory are built on every call. Exceptions from the awaited work,
            // including ones raised after its first await, are caught inside the lambda and only
            // reported, not rethrown.
            this.TaskFactory().StartNew(async () =>
            {
                try
                {
                    await work();
                }
                catch (Exception ex)
                {
                    this.UnhandledException(ex);
                }
            });
        }

        public void QueueWorkItem(Action work)
        {
            m_wrappedThreadPool.QueueDelegate(() =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    // Unlike the async overload, the exception is rethrown after being reported.
                    UnhandledException(ex);
                    throw;
                }
            });
        }

        public void Dispose()
        {
            this.m_wrappedThreadPool.Dispose();
        }

        public event Action<Exception> UnhandledException;
    }

    public class NetDelegatedThreadPool : IThreadPool, IThreadPoolWrappingOtherResource
    {
        /// <summary>
        /// Static, so every instance reports this one identity, matching their common use of the
        /// process-wide .NET pool.
        /// </summary>
        static readonly object s_threadPoolTagObject = new object();

        public NetDelegatedThreadPool(string identifier)
        {
            this.Identifier = identifier;

            UnhandledException += (d) => { };
        }

        public object UnderlyingResourceIdentity => s_threadPoolTagObject;

        public string Identifier
        {
            get;
        }

        public override string ToString()
        {
            return ".NET thread pool wrapper";
        }

        public void QueueWorkItem(Func<Task> task)
        {
            // The async lambda runs as an async void callback; its try spans the whole awaited
            // task so failures reach UnhandledException instead of escaping the callback.
            System.Threading.ThreadPool.QueueUserWorkItem(async (s) =>
            {
                try
                {
                    await task();
                }
                catch (Exception ex)
                {
                    UnhandledException(ex);
                }
            });
        }

        public void QueueWorkItem(Action work)
        {
            System.Threading.ThreadPool.QueueUserWorkItem((s) =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    // Exceptions are reported and swallowed here, not rethrown.
                    UnhandledException(ex);
                }
            });
        }

        public event Action<Exception> UnhandledException;
    }

    public class ThreadPoolWithMaxParallelism : IThreadPool, IThreadPoolWrappingOtherResource
    {
        private readonly IThreadPool m_baseThreadPool;
        private readonly SemaphoreSlim m_semaphoreSlim;
        private readonly string m_identifier;

        public ThreadPoolWithMaxParallelism(IThreadPool baseThreadPool, int max)
        {
            m_baseThreadPool = baseThreadPool;
            // The semaphore starts with max free slots; max 3 lets three items run at once while
            // later ones wait for a Release. A negative max makes SemaphoreSlim throw
            // ArgumentOutOfRangeException.
            m_semaphoreSlim = new SemaphoreSlim(max);
            // Appended to the base pool's text, so over the .NET wrapper with max 3 ToString gives
            // ".NET thread pool wrapper(limited to 3 parallel)".
            m_identifier = $"(limited to {max} parallel)";
        }

        /// <summary>
        /// Returns the wrapped pool object itself.
        /// </summary>
        public object UnderlyingResourceIdentity => m_baseThreadPool;

        /// <summary>The work items run on the base pool, which sees what escapes them.</summary>
        public event Action<Exception> UnhandledException
        {
            add { m_baseThreadPool.UnhandledException += value; }
            remove { m_baseThreadPool.UnhandledException -= value; }
        }

        public override string ToString()
        {
            return m_baseThreadPool.ToString() + m_identifier;
        }

        public void QueueWorkItem(Func<Task> task)
        {
            m_baseThreadPool.QueueWorkItem(async () =>
            {
                // Waits asynchronously, so an item holds no base-pool thread while it waits for a
                // slot; Release runs in finally whether the task completes or throws.
                await m_semaphoreSlim.WaitAsync();
                try
                {
                    await task();
                }
                finally
                {
                    m_semaphoreSlim.Release();
                }
            });
        }

        public void QueueWorkItem(Action work)
        {
            this.m_baseThreadPool.QueueWorkItem(() =>
            {
                // The synchronous overload blocks its base-pool thread in Wait until a slot frees.
                this.m_semaphoreSlim.Wait();
                try
                {
                    work();
                }
                finally
                {
                    this.m_semaphoreSlim.Release();
                }
            });
        }
    }

    public static class ThreadPoolExtensionMethods
    {
        public static IThreadPool WithMaxParallelism(this IThreadPool threadPool, int level)
        {
            return new ThreadPoolWithMaxParallelism(threadPool, level);
        }
    }
}

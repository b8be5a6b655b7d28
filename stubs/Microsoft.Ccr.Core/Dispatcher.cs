// Stand-in for Microsoft's Concurrency and Coordination Runtime (CCR), written from what this
// project's callers use (not from Microsoft's code): causalities, worker threads and queues.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Microsoft.Ccr.Core.Scheduling;

namespace Microsoft.Ccr.Core
{
    /// <summary>A named exception port: exceptions of the tasks running under it are posted there.</summary>
    public class Causality
    {
        public Causality(string name, Port<Exception> exceptionPort)
        {
            Name = name;
            ExceptionPort = exceptionPort;
        }

        internal string Name { get; }
        internal Port<Exception> ExceptionPort { get; }
    }

    /// <summary>
    /// Worker threads that run the work of the <see cref="DispatcherQueue"/>s bound to them, and
    /// the per-thread causality context (a task captures it when activated and runs under it).
    /// </summary>
    public class Dispatcher : IDisposable
    {
        /// <summary>
        /// Per-thread causality entries keyed by managed thread id. Private and named as it is
        /// because UnitDriverBase's CcrHelpers.FixCausalityTableBug reads it by reflection.
        /// </summary>
        private static readonly IDictionary _causalityTable = Hashtable.Synchronized(new Hashtable());

        /// <summary>Set once a causality has been added; also written by FixCausalityTableBug.</summary>
        private static bool _causalitiesActive;

        [ThreadStatic] private static ThreadCausalities t_current;

        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        /// <param name="threadCount">0 or less: one per processor, at least 2.</param>
        public Dispatcher(int threadCount, ThreadPriority priority, bool useBackgroundThreads, string threadPoolName)
        {
            if (threadCount <= 0) threadCount = Math.Max(2, Environment.ProcessorCount);
            for (int i = 0; i < threadCount; i++)
            {
                new Thread(Work)
                {
                    Name = threadPoolName + " " + i,
                    Priority = priority,
                    IsBackground = useBackgroundThreads,
                }.Start();
            }
        }

        /// <summary>Stops the worker threads; work still waiting is dropped.</summary>
        public void Dispose()
        {
            if (_stop.IsCancellationRequested) return;
            _stop.Cancel();
            _work.CompleteAdding();
        }

        internal void Push(Action work)
        {
            try
            {
                _work.Add(work);
            }
            catch (InvalidOperationException)
            {
                Trace.TraceWarning("CCR: work dropped, the dispatcher is disposed.");
            }
        }

        private void Work()
        {
            try
            {
                foreach (var work in _work.GetConsumingEnumerable(_stop.Token)) WorkItems.Guard(work);
            }
            catch (OperationCanceledException)
            {
            }
        }

        #region Causalities

        /// <summary>Adds a causality on top of the current thread's context.</summary>
        public static void AddCausality(Causality causality)
        {
            if (causality == null) throw new ArgumentNullException(nameof(causality));
            _causalitiesActive = true;
            var current = CurrentContext;
            var next = new Causality[current.Length + 1];
            current.CopyTo(next, 0);
            next[current.Length] = causality;
            CurrentContext = next;
        }

        /// <summary>Removes the most recently added causality of that name from the current context.</summary>
        public static bool RemoveCausality(string name)
        {
            var current = CurrentContext;
            for (int i = current.Length - 1; i >= 0; i--)
            {
                if (current[i].Name != name) continue;
                var next = new Causality[current.Length - 1];
                Array.Copy(current, 0, next, 0, i);
                Array.Copy(current, i + 1, next, i, current.Length - i - 1);
                CurrentContext = next;
                return true;
            }
            return false;
        }

        /// <summary>True when the current thread runs under at least one causality.</summary>
        public static bool HasActiveCausalities => CurrentContext.Length > 0;

        /// <summary>The current thread's causalities, innermost last (never null).</summary>
        internal static Causality[] CurrentContext
        {
            get => t_current?.Stacks ?? Array.Empty<Causality>();
            set
            {
                if (value != null && value.Length == 0) value = null;
                if (t_current == null)
                {
                    if (value == null) return;
                    t_current = new ThreadCausalities();
                    _causalityTable[Thread.CurrentThread.ManagedThreadId] = t_current;
                }
                t_current.Stacks = value;
            }
        }

        /// <summary>Runs an action under a causality context; returns what it threw.</summary>
        internal static Exception Run(Causality[] context, Action action)
        {
            return RunKeepingContext(ref context, action);
        }

        /// <summary>As <see cref="Run"/>, and hands back the context as the action left it.</summary>
        internal static Exception RunKeepingContext(ref Causality[] context, Action action)
        {
            var saved = CurrentContext;
            CurrentContext = context;
            try
            {
                action();
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
            finally
            {
                context = CurrentContext;
                CurrentContext = saved;
            }
        }

        /// <summary>Posts to the innermost causality's port; with none, writes a trace.</summary>
        internal static void Report(Causality[] context, Exception exception)
        {
            var port = context != null && context.Length > 0 ? context[context.Length - 1].ExceptionPort : null;
            if (port != null)
            {
                try
                {
                    port.Post(exception);
                    return;
                }
                catch (Exception e)
                {
                    Trace.TraceError("CCR: posting to the causality failed: " + e);
                }
            }
            Trace.TraceError("CCR: unhandled exception in a task: " + exception);
        }

        /// <summary>A thread's entry in <see cref="_causalityTable"/>; field names are read by reflection.</summary>
        private sealed class ThreadCausalities
        {
            internal Causality[] Stacks;
            internal object CausalityTable;
        }

        #endregion
    }

    /// <summary>
    /// Where tasks run: on the threads of its <see cref="Dispatcher"/>, or on the CLR thread pool
    /// when it has none.
    /// </summary>
    public class DispatcherQueue : IDisposable
    {
        private readonly Dispatcher _dispatcher;
        private volatile bool _disposed;

        /// <summary>A queue whose tasks run on the CLR thread pool.</summary>
        public DispatcherQueue(string name) : this(name, null)
        {
        }

        public DispatcherQueue(string name, Dispatcher dispatcher)
        {
            Name = name;
            _dispatcher = dispatcher;
        }

        internal string Name { get; }

        /// <summary>Activates the task on this queue (a handler or iterator is queued and run).</summary>
        public bool Enqueue(ITask task)
        {
            if (_disposed) return false;
            TaskRunner.Start(task, this, Dispatcher.CurrentContext, null);
            return true;
        }

        /// <summary>Posts <see cref="DateTime.Now"/> to the port once the time has passed.</summary>
        public void EnqueueTimer(TimeSpan timeSpan, Port<DateTime> timerPort)
        {
            WorkItems.After(timeSpan, () =>
            {
                if (!_disposed) timerPort.Post(DateTime.Now);
            });
        }

        /// <summary>The queue takes no more work; work already queued is dropped.</summary>
        public void Dispose()
        {
            _disposed = true;
        }

        internal void Schedule(Action work)
        {
            if (_disposed)
            {
                Trace.TraceWarning("CCR: work dropped, queue '" + Name + "' is disposed.");
                return;
            }
            Action guarded = () =>
            {
                if (!_disposed) work();
            };
            if (_dispatcher != null) _dispatcher.Push(guarded);
            else ThreadPool.QueueUserWorkItem(_ => WorkItems.Guard(guarded));
        }
    }
}

// Stand-in for Microsoft's Concurrency and Coordination Runtime (CCR), written from what this
// project's callers use (not from Microsoft's code): the task contract, iterators and small types.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Ccr.Core
{
    /// <summary>Something the CCR runs: a handler, an iterator, a receiver, a choice.</summary>
    public interface ITask
    {
    }

    /// <summary>
    /// How every task of this library is started. <paramref name="context"/> is adopted when the
    /// task has none yet. <paramref name="done"/> is called once when the task has completed:
    /// with null, or with an exception that nobody has reported yet. When done is null the task
    /// reports its own exceptions to its causality.
    /// </summary>
    internal interface ITaskStart
    {
        void Start(DispatcherQueue queue, Causality[] context, Action<Exception> done);
    }

    public delegate void Handler<T>(T parameter);

    public delegate IEnumerator<ITask> IteratorHandler<T0, T1>(T0 parameter0, T1 parameter1);

    /// <summary>The message of ports that only signal.</summary>
    public sealed class EmptyValue
    {
        public static readonly EmptyValue SharedInstance = new EmptyValue();

        /// <summary>End "method" for one-way Begin calls: the completion itself is the answer.</summary>
        public static EmptyValue FromIAsyncResult(IAsyncResult asyncResult) => SharedInstance;
    }

    /// <summary>The success message of operations that return nothing.</summary>
    public sealed class SuccessResult
    {
    }

    /// <summary>Static helpers the callers use with handlers and service replies.</summary>
    public static class CcrServiceBase
    {
        public enum ResponseType
        {
            Response,
            FaultException,
            Exception,
        }

        /// <summary>A handler that ignores its message.</summary>
        public static void EmptyHandler<T>(T message)
        {
        }
    }

    internal static class TaskRunner
    {
        internal static void Start(ITask task, DispatcherQueue queue, Causality[] context, Action<Exception> done)
        {
            if (queue == null) throw new ArgumentNullException(nameof(queue));
            if (!(task is ITaskStart start))
                throw new ArgumentException("Not a task of this CCR: " + (task?.GetType().FullName ?? "null"), nameof(task));
            start.Start(queue, context, done);
        }

        /// <summary>Hands a task's outcome to its waiter, or reports it when nobody waits.</summary>
        internal static void Complete(Action<Exception> done, Causality[] context, Exception error)
        {
            if (done != null) done(error);
            else if (error != null) Dispatcher.Report(context, error);
        }
    }

    /// <summary>
    /// Completes when <see cref="SetCompleted"/> has been called (at once if it already was);
    /// what <see cref="Arbiter.ExecuteToCompletion(DispatcherQueue, ITask)"/> returns.
    /// </summary>
    internal sealed class CompletionTask : ITask, ITaskStart
    {
        private readonly object _sync = new object();
        private bool _completed;
        private List<Action<Exception>> _waiters = new List<Action<Exception>>();

        internal static CompletionTask Completed()
        {
            var task = new CompletionTask();
            task.SetCompleted();
            return task;
        }

        internal void SetCompleted()
        {
            List<Action<Exception>> waiters;
            lock (_sync)
            {
                if (_completed) return;
                _completed = true;
                waiters = _waiters;
                _waiters = null;
            }
            foreach (var waiter in waiters) waiter(null);
        }

        public void Start(DispatcherQueue queue, Causality[] context, Action<Exception> done)
        {
            if (done == null) return;
            lock (_sync)
            {
                if (!_completed)
                {
                    _waiters.Add(done);
                    return;
                }
            }
            done(null);
        }
    }

    /// <summary>
    /// Runs an iterator of tasks: each yielded task is activated on the same queue and the
    /// iterator resumes once that task has completed. Causalities added or removed by the
    /// iterator stay with it from one step to the next.
    /// </summary>
    public class IterativeTask : ITask, ITaskStart
    {
        private readonly Func<IEnumerator<ITask>> _handler;
        private IEnumerator<ITask> _iterator;
        private DispatcherQueue _queue;
        private Causality[] _context;
        private Action<Exception> _done;
        private int _started;

        public IterativeTask(Func<IEnumerator<ITask>> handler)
        {
            _handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        /// <summary>Called when the iterator (or a handler it waits on) throws: the default posts the exception to the innermost causality and returns false, so the task never completes and its waiter stays suspended; return true to complete the task.</summary>
        protected virtual bool OnIteratorException(Exception exception)
        {
            Dispatcher.Report(_context, exception);
            return false;
        }

        void ITaskStart.Start(DispatcherQueue queue, Causality[] context, Action<Exception> done)
        {
            if (Interlocked.Exchange(ref _started, 1) != 0)
                throw new InvalidOperationException("An IterativeTask runs only once.");
            _queue = queue;
            _context = _context ?? context;
            _done = done;
            queue.Schedule(Step);
        }

        private void Step()
        {
            ITask next = null;
            bool more = false;
            var error = Dispatcher.RunKeepingContext(ref _context, () =>
            {
                if (_iterator == null) _iterator = _handler();
                more = _iterator != null && _iterator.MoveNext();
                if (more) next = _iterator.Current;
            });
            if (error != null)
            {
                Fail(error);
            }
            else if (!more)
            {
                DisposeIterator();
                TaskRunner.Complete(_done, _context, null);
            }
            else if (next == null)
            {
                _queue.Schedule(Step);
            }
            else
            {
                try
                {
                    TaskRunner.Start(next, _queue, _context, e =>
                    {
                        if (e != null) Fail(e);
                        else _queue.Schedule(Step);
                    });
                }
                catch (Exception e)
                {
                    Fail(e);
                }
            }
        }

        private void Fail(Exception exception)
        {
            bool complete = false;
            var error = Dispatcher.Run(_context, () => complete = OnIteratorException(exception));
            if (error != null) Dispatcher.Report(_context, error);
            DisposeIterator();
            if (complete) TaskRunner.Complete(_done, _context, null);
        }

        private void DisposeIterator()
        {
            var error = Dispatcher.Run(_context, () => _iterator?.Dispose());
            if (error != null) Dispatcher.Report(_context, error);
        }
    }

    /// <summary>An <see cref="IterativeTask"/> over an iterator that was already created.</summary>
    public class ArbiterTask : IterativeTask
    {
        public ArbiterTask(IEnumerator<ITask> iterator) : base(() => iterator)
        {
        }
    }

    /// <summary>
    /// The iterator a receiver starts for one message. There is no parent to keep waiting, so a
    /// failure is reported and the run still ends (an interleave must not stay locked).
    /// </summary>
    internal sealed class ReceiverIterativeTask : IterativeTask
    {
        internal ReceiverIterativeTask(Func<IEnumerator<ITask>> handler) : base(handler)
        {
        }

        protected override bool OnIteratorException(Exception exception)
        {
            base.OnIteratorException(exception);
            return true;
        }
    }
}

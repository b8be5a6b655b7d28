using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using Lantedor.Threading;

// The platform's callflows: an iterator (IEnumerator<IContinuation>) runs step by step; each yielded
// continuation says when and on which thread the next step runs, and a yielded CallFlowReturn ends
// the flow with its result. An exception thrown by a step ends the flow; EndExecute/EndContinuation
// throws it again to whoever waits for the flow.
namespace Lantedor.Concurrency
{
    /// <summary>What a callflow waits on: calls resume once, on the thread the flow is to go on running on.</summary>
    public interface IContinuation
    {
        void Schedule(Action resume);
    }

    /// <summary>A running callflow.</summary>
    public interface ICallFlowAsyncResult : IAsyncResult
    {
        /// <summary>Waits for the flow to end; returns its result or throws the exception that ended it.</summary>
        object EndExecute();
    }

    /// <summary>Yielded by a callflow to end it, with an optional result.</summary>
    public sealed class CallFlowReturn : IContinuation
    {
        public CallFlowReturn()
        {
        }

        public CallFlowReturn(object result)
        {
            Result = result;
        }

        public object Result { get; private set; }

        void IContinuation.Schedule(Action resume)
        {
            throw new InvalidOperationException("CallFlowReturn ends the callflow that yields it.");
        }
    }

    /// <summary>Starts callflows.</summary>
    public static class Callflow
    {
        /// <summary>Starts the flow on the thread pool.</summary>
        public static ICallFlowAsyncResult BeginExecute(IEnumerator<IContinuation> flow, Action<ICallFlowAsyncResult> callback = null)
        {
            var run = new CallflowRun(flow, callback);
            ThreadPool.QueueUserWorkItem(_ => run.Run());
            return run;
        }

        /// <summary>Runs the flow on the calling thread up to its first continuation.</summary>
        public static ICallFlowAsyncResult BeginExecuteNow(IEnumerator<IContinuation> flow, Action<ICallFlowAsyncResult> callback = null)
        {
            var run = new CallflowRun(flow, callback);
            run.Run();
            return run;
        }

        /// <summary>
        /// Starts a child flow (now: on the calling thread, else on the thread pool); a parent flow that
        /// yields it goes on once the child has ended, on the thread the child ended on.
        /// </summary>
        /// <summary>A task a flow waits on: the flow goes on once the task has ended.</summary>
        public static TaskContinuation CreateContinuation(System.Threading.Tasks.Task task)
        {
            return new TaskContinuation(task);
        }

        /// <summary>Runs the flow to its end on this thread's behalf; returns its result or throws what ended it.</summary>
        public static object Execute(IEnumerator<IContinuation> flow)
        {
            var run = new CallflowRun(flow, null);
            run.Run();
            return run.EndExecute();
        }

        /// <summary>A pause in a flow: it goes on once the time has passed.</summary>
        public static SleepContinuation Sleep(TimeSpan duration)
        {
            return new SleepContinuation(duration);
        }

        public static SleepContinuation Sleep(int milliseconds)
        {
            return new SleepContinuation(TimeSpan.FromMilliseconds(milliseconds));
        }

        public static CallFlowContinuation CreateContinuation(IEnumerator<IContinuation> flow, bool now = false)
        {
            var run = new CallflowRun(flow, null);
            var continuation = new CallFlowContinuation(run);
            if (now)
                run.Run();
            else
                ThreadPool.QueueUserWorkItem(_ => run.Run());
            return continuation;
        }
    }

    /// <summary>A child callflow that a parent flow waits on.</summary>
    public sealed class CallFlowContinuation : IContinuation
    {
        private readonly CallflowRun m_run;

        internal CallFlowContinuation(CallflowRun run)
        {
            m_run = run;
        }

        /// <summary>The child's result (its CallFlowReturn value) once it has ended.</summary>
        public object Result { get { return m_run.Result; } }

        /// <summary>The exception that ended the child (null when it ended normally), without throwing it.</summary>
        public Exception CallbackException { get { return m_run.Exception; } }

        /// <summary>Throws the exception that ended the child, if one did.</summary>
        public void EndContinuation()
        {
            m_run.EndExecute();
        }

        /// <summary>The ended child, its exception thrown if one ended it (read its Result).</summary>
        public CallFlowContinuation GetCallflowResult()
        {
            EndContinuation();
            return this;
        }

        void IContinuation.Schedule(Action resume)
        {
            m_run.WhenCompleted(resume);
        }
    }

    /// <summary>Waits for an asynchronous Begin/End call: pass Callback to Begin..., read CallbackValue for End....</summary>
    public sealed class AsyncContinuation : IContinuation
    {
        private readonly object m_lock = new object();
        private Action m_resume;
        private bool m_called;

        public AsyncContinuation()
        {
            Callback = OnCallback;
        }

        public AsyncCallback Callback { get; private set; }

        /// <summary>The IAsyncResult the asynchronous call completed with.</summary>
        public IAsyncResult CallbackValue { get; private set; }

        /// <summary>Ends the wait, so that the continuation can wait for another call (CallbackValue stays).</summary>
        public void EndContinuation()
        {
            lock (m_lock)
            {
                m_called = false;
            }
        }

        private void OnCallback(IAsyncResult asyncResult)
        {
            Action resume;
            lock (m_lock)
            {
                CallbackValue = asyncResult;
                m_called = true;
                resume = m_resume;
                m_resume = null;
            }
            if (resume != null)
                resume();
        }

        void IContinuation.Schedule(Action resume)
        {
            lock (m_lock)
            {
                if (!m_called)
                {
                    m_resume = resume;
                    return;
                }
            }
            resume();
        }
    }

    /// <summary>Goes on on a thread-pool thread.</summary>
    public sealed class ThreadPoolContinuation : IContinuation
    {
        public static ThreadPoolContinuation Switch()
        {
            return new ThreadPoolContinuation();
        }

        void IContinuation.Schedule(Action resume)
        {
            ThreadPool.QueueUserWorkItem(_ => resume());
        }
    }

    /// <summary>Goes on on the given worker thread.</summary>
    public sealed class WorkerThreadContinuation : IContinuation
    {
        private readonly WorkerThread m_thread;

        private WorkerThreadContinuation(WorkerThread thread)
        {
            m_thread = thread;
        }

        public static WorkerThreadContinuation Switch(WorkerThread thread)
        {
            return new WorkerThreadContinuation(thread);
        }

        void IContinuation.Schedule(Action resume)
        {
            m_thread.Push(resume);
        }
    }

    /// <summary>
    /// Runs callflows with at most maxConcurrency of them at once; the others wait in order. A flow
    /// that has waited more than timeout milliseconds ends with a TimeoutException without running.
    /// </summary>
    public sealed class CallflowExecutor
    {
        private readonly object m_lock = new object();
        private readonly Queue<KeyValuePair<CallflowRun, DateTime>> m_queue = new Queue<KeyValuePair<CallflowRun, DateTime>>();
        private readonly int m_maxConcurrency;
        private readonly int m_timeout;
        private int m_running;

        /// <summary>The flows waiting for their turn to run.</summary>
        public int QueuedRequestCount
        {
            get { lock (m_lock) return m_queue.Count; }
        }

        public CallflowExecutor(int maxConcurrency, int timeout)
        {
            m_maxConcurrency = maxConcurrency;
            m_timeout = timeout;
        }

        public ICallFlowAsyncResult BeginExecute(IEnumerator<IContinuation> flow)
        {
            return BeginExecute(flow, null, null);
        }

        /// <summary>Queues the flow; the callback is called once it has ended.</summary>
        public ICallFlowAsyncResult BeginExecute(IEnumerator<IContinuation> flow, AsyncCallback callback, object state)
        {
            var run = new CallflowRun(flow, callback == null ? (Action<ICallFlowAsyncResult>)null : result => callback(result));
            lock (m_lock)
                m_queue.Enqueue(new KeyValuePair<CallflowRun, DateTime>(run, DateTime.UtcNow));
            StartNext();
            return run;
        }

        /// <summary>Waits for a flow queued here to end; returns its result or throws the exception that ended it.</summary>
        public object EndExecute(IAsyncResult asyncResult)
        {
            var run = asyncResult as ICallFlowAsyncResult;
            if (run == null)
                throw new ArgumentException("The result was not returned by BeginExecute.", "asyncResult");
            return run.EndExecute();
        }

        private void StartNext()
        {
            while (true)
            {
                CallflowRun run;
                DateTime queuedAt;
                lock (m_lock)
                {
                    if (m_running >= m_maxConcurrency || m_queue.Count == 0)
                        return;
                    var next = m_queue.Dequeue();
                    run = next.Key;
                    queuedAt = next.Value;
                    m_running++;
                }
                if ((DateTime.UtcNow - queuedAt).TotalMilliseconds > m_timeout)
                {
                    lock (m_lock)
                        m_running--;
                    run.Fail(new TimeoutException("The callflow waited too long to run."));
                    continue;
                }
                run.WhenCompleted(() =>
                {
                    lock (m_lock)
                        m_running--;
                    StartNext();
                });
                ThreadPool.QueueUserWorkItem(_ => run.Run());
            }
        }
    }

    /// <summary>A running callflow, as its end callback sees it.</summary>
    public abstract class CallFlowAsyncResult : ICallFlowAsyncResult
    {
        public abstract object AsyncState { get; }
        public abstract WaitHandle AsyncWaitHandle { get; }
        public abstract bool CompletedSynchronously { get; }
        public abstract bool IsCompleted { get; }
        public abstract object EndExecute();

        /// <summary>The exception that ended the flow, or null.</summary>
        public abstract Exception Exception { get; }

        /// <summary>Waits for the flow to end without throwing; its exception is in <see cref="Exception"/>.</summary>
        public void EndInvokeSilent()
        {
            AsyncWaitHandle.WaitOne();
        }
    }

    /// <summary>Runs actions somewhere else than on the caller's thread.</summary>
    public sealed class ActionInvoker
    {
        public static readonly ActionInvoker ThreadPool = new ActionInvoker();

        public void Invoke(Action action)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ => action());
        }
    }

    /// <summary>One callflow being run: steps its iterator each time a continuation resumes it.</summary>
    internal sealed class CallflowRun : CallFlowAsyncResult
    {
        private readonly object m_lock = new object();
        private readonly IEnumerator<IContinuation> m_flow;
        private readonly Action<ICallFlowAsyncResult> m_callback;
        private readonly ManualResetEvent m_completedEvent = new ManualResetEvent(false);
        private readonly List<Action> m_whenCompleted = new List<Action>();
        private Exception m_exception;
        private bool m_scheduling;
        private int m_schedulingThread;
        private bool m_resumedInline;
        private int m_step;

        public CallflowRun(IEnumerator<IContinuation> flow, Action<ICallFlowAsyncResult> callback)
        {
            m_flow = flow;
            m_callback = callback;
        }

        public object Result { get; private set; }
        private bool m_isCompleted;
        public override bool IsCompleted { get { return m_isCompleted; } }
        public override object AsyncState { get { return null; } }
        public override WaitHandle AsyncWaitHandle { get { return m_completedEvent; } }
        public override bool CompletedSynchronously { get { return false; } }
        public override Exception Exception { get { return m_exception; } }

        /// <summary>Runs steps until the flow waits on a continuation that has not resumed it yet, or ends.</summary>
        public void Run()
        {
            while (true)
            {
                IContinuation continuation;
                try
                {
                    if (!m_flow.MoveNext())
                    {
                        Complete(null, null);
                        return;
                    }
                    continuation = m_flow.Current;
                }
                catch (Exception e)
                {
                    Complete(null, e);
                    return;
                }
                var flowReturn = continuation as CallFlowReturn;
                if (flowReturn != null)
                {
                    m_flow.Dispose();
                    Complete(flowReturn.Result, null);
                    return;
                }
                if (continuation == null)
                    continue;

                // A continuation that resumes on this thread while it is being scheduled (an
                // already-completed call) goes on in this loop instead of a deeper call.
                int step;
                lock (m_lock)
                {
                    step = ++m_step;
                    m_scheduling = true;
                    m_schedulingThread = Thread.CurrentThread.ManagedThreadId;
                    m_resumedInline = false;
                }
                continuation.Schedule(() => Resume(step));
                lock (m_lock)
                {
                    if (m_step != step || !m_resumedInline)
                    {
                        if (m_step == step)
                            m_scheduling = false;
                        return;
                    }
                    m_scheduling = false;
                }
            }
        }

        private void Resume(int step)
        {
            lock (m_lock)
            {
                if (m_step == step && m_scheduling && m_schedulingThread == Thread.CurrentThread.ManagedThreadId)
                {
                    m_resumedInline = true;
                    return;
                }
            }
            Run();
        }

        /// <summary>Calls the action once the flow has ended (at once if it has).</summary>
        public void WhenCompleted(Action action)
        {
            lock (m_lock)
            {
                if (!IsCompleted)
                {
                    m_whenCompleted.Add(action);
                    return;
                }
            }
            action();
        }

        /// <summary>Ends a flow that never ran.</summary>
        public void Fail(Exception exception)
        {
            Complete(null, exception);
        }

        private void Complete(object result, Exception exception)
        {
            Action[] whenCompleted;
            lock (m_lock)
            {
                Result = result;
                m_exception = exception;
                m_isCompleted = true;
                whenCompleted = m_whenCompleted.ToArray();
                m_whenCompleted.Clear();
            }
            m_completedEvent.Set();
            foreach (var action in whenCompleted)
                action();
            if (m_callback != null)
                m_callback(this);
        }

        public override object EndExecute()
        {
            m_completedEvent.WaitOne();
            if (m_exception != null)
                ExceptionDispatchInfo.Capture(m_exception).Throw();
            return Result;
        }
    }
}

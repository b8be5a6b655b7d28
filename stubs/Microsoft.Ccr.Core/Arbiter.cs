// Stand-in for Microsoft's Concurrency and Coordination Runtime (CCR), written from what this
// project's callers use (not from Microsoft's code): activation, receivers and coordination.
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core.Arbiters;

namespace Microsoft.Ccr.Core
{
    public static partial class Arbiter
    {
        /// <summary>
        /// Receivers, choices and interleaves attach to their ports; handlers and iterators are
        /// queued and run. Each task runs under the calling thread's causalities.
        /// </summary>
        public static void Activate(DispatcherQueue dispatcherQueue, params ITask[] tasks)
        {
            var context = Dispatcher.CurrentContext;
            foreach (var task in tasks) TaskRunner.Start(task, dispatcherQueue, context, null);
        }

        public static ReceiverTask Receive<T>(bool persist, Port<T> port, Handler<T> handler)
        {
            return new ActionReceiver<T>(persist, port, handler);
        }

        /// <summary>A receiver whose handler is an iterator; each message's iterator runs to its end.</summary>
        public static ReceiverTask ReceiveWithIterator<T>(bool persist, Port<T> port, Func<T, IEnumerator<ITask>> handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            return new ActionReceiver<T>(persist, port, handler);
        }

        /// <summary>Receives one message from either port and runs the handler of its type.</summary>
        public static Choice Choice<T0, T1>(PortSet<T0, T1> resultPort, Handler<T0> handler0, Handler<T1> handler1)
        {
            return new Choice(new ActionReceiver<T0>(false, resultPort.P0, handler0), new ActionReceiver<T1>(false, resultPort.P1, handler1));
        }

        /// <summary>The result-or-exception form of <see cref="Choice{T0,T1}"/>.</summary>
        public static Choice Choice<T>(PortSet<T, Exception> resultPort, Handler<T> handler, Handler<Exception> exceptionHandler)
        {
            return Choice<T, Exception>(resultPort, handler, exceptionHandler);
        }

        /// <summary>
        /// The result-or-exception form for a port of untyped outcomes: the next message runs
        /// <paramref name="exceptionHandler"/> when it is an exception, else <paramref name="handler"/>.
        /// </summary>
        public static Choice Choice<T>(Port<object> outcome, Handler<T> handler, Handler<Exception> exceptionHandler)
        {
            return new Choice(new ActionReceiver<object>(false, outcome, message =>
            {
                if (message is Exception exception) exceptionHandler(exception);
                else handler((T)message);
            }));
        }

        /// <summary>Only the first receiver to get a message runs; the others are removed.</summary>
        public static Choice Choice(params ReceiverTask[] receivers)
        {
            return new Choice(receivers);
        }

        public static Interleave Interleave(TeardownReceiverGroup teardown, ExclusiveReceiverGroup exclusive, ConcurrentReceiverGroup concurrent)
        {
            return new Interleave(teardown, exclusive, concurrent);
        }

        public static ITask FromIteratorHandler(Func<IEnumerator<ITask>> handler)
        {
            return new IterativeTask(handler);
        }

        /// <summary>
        /// Starts the task now, under the calling thread's causalities, and returns a task that
        /// completes once it has completed (at once if it already has). An exception the task
        /// leaves unreported is posted to the causality.
        /// </summary>
        public static ITask ExecuteToCompletion(DispatcherQueue dispatcherQueue, ITask task)
        {
            return ExecuteToCompletion(dispatcherQueue, task, null);
        }

        /// <summary>As above, and posts <see cref="EmptyValue.SharedInstance"/> to the port on completion.</summary>
        public static ITask ExecuteToCompletion(DispatcherQueue dispatcherQueue, ITask task, Port<EmptyValue> donePort)
        {
            var context = Dispatcher.CurrentContext;
            var completion = new CompletionTask();
            TaskRunner.Start(task, dispatcherQueue, context, error =>
            {
                if (error != null) Dispatcher.Report(context, error);
                donePort?.Post(EmptyValue.SharedInstance);
                completion.SetCompleted();
            });
            return completion;
        }

        /// <summary>Starts the task now, under the calling thread's causalities.</summary>
        public static void ExecuteNow(DispatcherQueue dispatcherQueue, ITask task)
        {
            TaskRunner.Start(task, dispatcherQueue, Dispatcher.CurrentContext, null);
        }
    }
}

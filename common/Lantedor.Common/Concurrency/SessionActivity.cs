/*
 * Starting activates one CCR interleave on the dispatcher queue. It combines the subclass's
 * concurrent receivers, its exclusive receivers plus a persistent control-message receiver, and a
 * one-shot teardown receiver; OnActivityStarting is called after that. Stopping calls
 * OnActivityStopping and then posts to the teardown port, which ends the interleave. Start and
 * stop complete synchronously and are guarded by a started flag, so repeated calls do nothing.
 * Iterator work is run through a wrapper that logs an exception from the iterator and ends that
 * iterator.
 */
using System;
using System.Collections.Generic;
using Lantedor.Concurrency.Messages;
using Lantedor.Diagnostics.Logging;
using Microsoft.Ccr.Core;
using Microsoft.Ccr.Core.Arbiters;

namespace Lantedor.Concurrency
{
    /// <summary>
    /// A long-lived worker on a CCR dispatcher queue. Starting it activates, in one interleave, the
    /// receivers a subclass lists (concurrent and exclusive) and its control-message receiver
    /// (exclusive), then calls <see cref="OnActivityStarting"/>; stopping tears the interleave down.
    /// </summary>
    public abstract class SessionActivity : IDisposable
    {
        /// <summary>
        /// Control messages are queued here and handled exclusively, never while another exclusive
        /// or a concurrent handler runs.
        /// </summary>
        private readonly Port<IControlMessage> m_controlPort = new Port<IControlMessage>();
        /// <summary>
        /// Posting to this port fires the interleave's teardown receiver, which ends all receivers
        /// of the interleave.
        /// </summary>
        private readonly Port<EmptyValue> m_teardownPort = new Port<EmptyValue>();
        private readonly IInstanceLogger m_logger;
        /// <summary>
        /// Guards against activating a second interleave or posting teardown twice; it is not
        /// synchronized, so start and stop are expected from one caller at a time.
        /// </summary>
        private bool m_started;

        protected SessionActivity(string name, string loggerName, DispatcherQueue queue)
        {
            Name = name;
            Queue = queue;
            m_logger = GlobalLogManager.CreateInstanceLogger(this, loggerName);
        }

        public string Name { get; private set; }

        protected DispatcherQueue Queue { get; private set; }

        protected ILogger Logger
        {
            get { return m_logger; }
        }

        /// <summary>
        /// Completes the result synchronously; an exception while activating is passed to the
        /// result instead of thrown, and EndStart ends it through EndInvoke.
        /// </summary>
        public IAsyncResult BeginStart(AsyncCallback callback, object state)
        {
            var result = new AsyncResult<bool>(callback, state);
            try
            {
                if (!m_started)
                {
                    m_started = true;
                    // The control receiver is persistent (true) and appended after the subclass's
                    // exclusive receivers, so it shares their exclusivity.
                    var exclusive = new List<ReceiverTask>(CreateExclusiveReceiversList())
                    {
                        Arbiter.Receive(true, m_controlPort, OnControlMessage)
                    };
                    // The teardown receiver is one-shot (false): a single post ends the
                    // interleave.
                    Arbiter.Activate(Queue, Arbiter.Interleave(
                        new TeardownReceiverGroup(Arbiter.Receive(false, m_teardownPort, value => { })),
                        new ExclusiveReceiverGroup(exclusive.ToArray()),
                        new ConcurrentReceiverGroup(CreateConcurrentReceiversList())));
                    // Called after activation, so messages posted from here are already received.
                    OnActivityStarting();
                }

                result.Complete(true, true);
            }
            catch (Exception e)
            {
                result.Complete(e, true);
            }

            return result;
        }

        public void EndStart(IAsyncResult asyncResult)
        {
            ((AsyncResult<bool>)asyncResult).EndInvoke();
        }

        public IAsyncResult BeginStop(AsyncCallback callback, object state)
        {
            var result = new AsyncResult<bool>(callback, state);
            if (m_started)
            {
                m_started = false;
                // Called before the teardown post, while the receivers are still active.
                OnActivityStopping();
                m_teardownPort.Post(EmptyValue.SharedInstance);
            }

            result.Complete(true, true);
            return result;
        }

        public void EndStop(IAsyncResult asyncResult)
        {
            ((AsyncResult<bool>)asyncResult).EndInvoke();
        }

        /// <summary>Queues a control message; it is handled exclusively on the activity's queue.</summary>
        public void ReceiveControlMessage(IControlMessage message)
        {
            m_controlPort.Post(message);
        }

        /// <summary>
        /// No concurrent receivers by default; a subclass overrides this to add them before start.
        /// </summary>
        protected virtual ReceiverTask[] CreateConcurrentReceiversList()
        {
            return new ReceiverTask[0];
        }

        protected virtual ReceiverTask[] CreateExclusiveReceiversList()
        {
            return new ReceiverTask[0];
        }

        protected virtual void OnActivityStarting()
        {
        }

        protected virtual void OnActivityStopping()
        {
        }

        /// <summary>Handles a control message; by default passes it on.</summary>
        protected virtual void ProcessControlMessage(IControlMessage message, out bool transmitToTheNextActivity)
        {
            transmitToTheNextActivity = true;
        }

        /// <summary>Runs an iterator on the activity's queue; a failure is logged with the given name.</summary>
        protected void TaskEnumerator(IEnumerator<ITask> iterator, string name)
        {
            // The iterator is wrapped so an exception from it is logged under the given name
            // instead of reaching the dispatcher.
            Arbiter.Activate(Queue, new SafeIterativeTask(() => Logged(iterator, name)));
        }

        /// <summary>The iterator of a method for one message, whose failure is logged and ends only that message's work.</summary>
        protected IEnumerator<ITask> SafeIterativeMethod<T>(T argument, Func<T, IEnumerator<ITask>> method)
        {
            // Calls the method at once and logs failures under the activity name and message type,
            // such as the name followed by the message type's name.
            return Logged(method(argument), Name + " " + typeof(T).Name);
        }

        protected void LogError(string format, params object[] args)
        {
            Logger.TraceError(format, args);
        }

        /// <summary>
        /// C# forbids yield return inside a try with a catch clause, so only MoveNext and Current
        /// are guarded, and the yield stays outside. On an exception the failure is logged and the
        /// iteration ends; the rest of the iterator never runs.
        /// </summary>
        private IEnumerator<ITask> Logged(IEnumerator<ITask> iterator, string name)
        {
            while (true)
            {
                ITask current;
                try
                {
                    if (!iterator.MoveNext())
                        yield break;
                    current = iterator.Current;
                }
                catch (Exception e)
                {
                    Logger.TraceError(e, "{0} failed", name);
                    yield break;
                }

                yield return current;
            }
        }

        private void OnControlMessage(IControlMessage message)
        {
            bool transmit;
            ProcessControlMessage(message, out transmit);
        }

        /// <summary>
        /// Only the logger is released, and only on an explicit Dispose.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
                m_logger.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

/*
 * Static helpers that connect CCR ports and dispatcher queues to other asynchronous styles.
 * Begin/End calls and plain actions run on .NET thread-pool tasks and report back by posting
 * either a value or an Exception on a PortSet, which callers consume with Choice. CcrSyncTask goes
 * the other way: it blocks a thread until a CCR task posts its completion to a DonePort that sets
 * a ManualResetEvent. Iterator helpers retry a request once after a TimeoutException and wrap a
 * single start into a receiver. Causality helpers register exception ports on the current thread's
 * dispatcher context so failures inside CCR tasks are traced, and reflection-based helpers close
 * or abort WCF channels without throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Ccr.Core;
using Microsoft.Ccr.Core.Arbiters;

namespace UnitDriverBase
{
    public class CcrHelpers
    {
        /// <summary>
        /// It's necessary to wrap the Ccr calls into iterators otherwise they won't work.
        /// </summary>
        public delegate IEnumerator<ITask> CcrInternalRequestDelegate<TRequestType, TResponseType>(
            TRequestType request, PortSet<TResponseType, Exception> resultPort);


        /// <summary>
        /// Acts as the completion port for Arbiter.ExecuteToCompletion. Post is overridden so
        /// nothing is queued and the item is dropped; each post only sets the wrapped event, which
        /// the CcrSyncTask overloads wait on.
        /// </summary>
        private class DonePort : Port<EmptyValue>
        {
            private readonly ManualResetEvent m_manualResetEvent;

            public DonePort(ManualResetEvent manualResetEvent)
            {
                m_manualResetEvent = manualResetEvent;
            }

            public override void Post(EmptyValue item)
            {
                // Setting an event that is already set has no further effect, so repeated
                // completion posts change nothing.
                m_manualResetEvent.Set();
            }
        }

        #region Causality Helpers
        //Any code that invokes methods on CCR dispatcher queue can cause undiagnosable deadlocks, if there's
        //no causality for this action.
        //We provide an extra causality argument that indicates potential deadlocks to the system administrator.
        public static void AddRootCausality(string contextDescription, DispatcherQueue queue)
        {
            // Each call makes a fresh port, so each root causality has its own handler and context
            // text.
            var exceptionPort = new Port<Exception>();

            // The receiver is persistent (true), so every exception routed to this causality is
            // logged, not just the first; the handler runs as a task on the given queue.
            Arbiter.Activate(queue, Arbiter.Receive(true, exceptionPort,
                delegate(Exception ex)
                {
                    var trace = new StackTrace(ex, true);
                    // The message is the context text, a blank line, the exception message, and a
                    // stack trace built from the exception with file and line info where symbols
                    // allow.
                    var message = contextDescription + "\n\n" +
                                  " Root Exception: \n" + ex.Message + "\n\n" +
                                  " StackTrace: \n" + trace;
                    Trace.TraceError(message);
                }));

            // AddCausality attaches to the current thread's causality context, so tasks posted
            // afterwards from this thread carry it. Pair it with RemoveCausality using the same
            // context text.
            Dispatcher.AddCausality(new Causality(contextDescription, exceptionPort));
        }

        /// <summary>
        /// Unlike AddRootCausality, no receiver is attached. The caller gets the port and must
        /// listen on it, otherwise exceptions sent there just queue up.
        /// </summary>
        public static void AddInnerCausality(string contextDescription, out Port<Exception> exceptionPort)
        {
            exceptionPort = new Port<Exception>();
            Dispatcher.AddCausality(new Causality(contextDescription, exceptionPort));
        }

        public static void RemoveCausality(string contextDescription)
        {
            // Causalities are removed by name, so the string must match the one given when adding.
            Dispatcher.RemoveCausality(contextDescription);
        }

        /// <summary>
        /// Sometimes in Ccr 2.2 when the application is started for the first time, there's a null reference exception when trying to remove a causality. 
        /// This callack is called only once and it's a good place to do an unsafe re-setting of causalities for the dispatcher queue.
        /// 
        /// There's a bug in Ccr where for causalities registered using another thread, we get a null reference exception during causality removal,
        /// while for causalities registered with the same CcrWinform thread, we don't
        /// </summary>
        public static void FixCausalityTableBug()
        {
            var t = typeof (Dispatcher);
            // Reads Dispatcher's private static _causalityTable as an IDictionary and takes the
            // entry keyed by the current managed thread id. Field names are matched as strings, so
            // this depends on the internals of the loaded CCR assembly.
            object result = (t.GetField("_causalityTable", System.Reflection.BindingFlags.NonPublic |
                                                            System.Reflection.BindingFlags.Static).GetValue(null) as IDictionary)[
                                                                Thread.CurrentThread.ManagedThreadId];
            // No entry for this thread means there is nothing to reset.
            if (result == null)
                return;

            object entry = result;
            // When the entry's private Stacks field is null, its CausalityTable field is cleared
            // too, so both end up null together.
            if (entry.GetType().GetField("Stacks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(entry) ==
                null)
            {
                entry.GetType().GetField("CausalityTable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).
                    SetValue(entry, null);
            }
            // With no active causalities left, the private static _causalitiesActive flag is
            // forced to false to match.
            if (!Dispatcher.HasActiveCausalities)
            {
                typeof (Dispatcher).GetField("_causalitiesActive", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).
                    SetValue(null, false);
            }
        }

        #endregion

        #region Convenient Macro
        /// <summary>
        /// Returns a receiver that completes when the queue's timer posts to the port after timeout
        /// milliseconds. Yielding it from an iterator pauses that iterator without holding a
        /// thread; for example, yield return CcrWait(500, queue) resumes about 500 ms later.
        /// </summary>
        public static ITask CcrWait(int timeout, DispatcherQueue dispatcherQueue)
        {
            var port = new Port<DateTime>();
            // EnqueueTimer posts the current time to port once the span elapses; the received
            // value is ignored.
            dispatcherQueue.EnqueueTimer(TimeSpan.FromMilliseconds(timeout), port);
            return Arbiter.Receive(false, port, delegate
                                                    {
                                                        //Do Nothing
                                                    });
        }

        #endregion

        /// <summary>
        /// Uses an .net Task object to handle a synchronous call. There's a limit of 512 tasks per process.
        /// WARNING : The Task will be run on the thread-pool. DO NOT CALL ARBITER.ACTIVATE OR ARBITER EXECUTETOFINALIZE! This will be very bad.
        /// Arbiter.ExecuteToFinalize is called when it completes! That's why the return type is a PortSet and not a Task
        /// 
        /// DO NOT USE InvokeOnDispatcherQueue
        /// </summary>
        public static PortSet<EmptyValue, Exception> DoAsyncOperation(Action<AsyncCallback> beginAction,
                                                                      Action<IAsyncResult> endAction)
        {
            // Adapts the void End call to the generic overload by returning
            // EmptyValue.SharedInstance. Success then posts EmptyValue, and failures still post
            // the Exception.
            return DoAsyncOperation(beginAction, result =>
                                                {
                                                    endAction(result);
                                                    return EmptyValue.SharedInstance;
                                                });
        }

        /// <summary>
        /// Uses an .net Task object to handle a synchronous call. There's a limit of 512 tasks per process.
        /// WARNING : The Task will be run on the thread-pool. DO NOT CALL ARBITER.ACTIVATE OR ARBITER EXECUTETOFINALIZE! This will be very bad.
        /// Arbiter.ExecuteToFinalize is called when it completes! That's why the return type is a PortSet and not a Task
        /// 
        /// DO NOT USE InvokeOnDispatcherQueue
        /// </summary>
        public static PortSet<T, Exception> DoAsyncOperation<T>(Action<AsyncCallback> beginAction, Func<IAsyncResult, T> endAction)
        {
            // The port is returned before Begin runs, so the caller can attach a Choice right
            // away; a result posted earlier simply waits in the port.
            var resultPort = new PortSet<T, Exception>();
            // Begin is started from a thread-pool task, so a Begin that blocks or throws does not
            // hold the caller's thread.
            Task.Factory.StartNew(() => DoBeginOperation(beginAction, endAction, resultPort));
            return resultPort;
        }

        private static void DoBeginOperation<T>(Action<AsyncCallback> beginAction, Func<IAsyncResult, T> endAction,
                                                PortSet<T, Exception> resultPort)
        {
            try
            {                
                // The callback given to Begin runs End once the operation completes, on whatever
                // thread the Begin/End implementation uses.
                beginAction(result =>
                {
                    try
                    {                        
                        var operationResult = endAction(result);
                        // A successful End posts only the value; the Exception side stays empty
                        // for that call.
                        resultPort.Post(operationResult);
                    }
                    catch (Exception e)
                    {
                        resultPort.Post(e);
                    }
                });
            }
            catch (Exception e)
            {
                // This catches exceptions thrown synchronously by Begin itself; failures in End
                // are caught inside the callback instead.
                resultPort.Post(e);
            }            
        }

        /// <summary>
        /// This function is used to create a cancellable sync call. You can't cancel an Arbiter.Execute call with the dispatcher queue if you queued the
        /// call with Arbiter.Activate and pass a cancellationtoken (They don't really work together EnqueueTask(ITask task, CancellationToken token) ). 
        /// We also use Thread.Abort() to cancel the call, so the caller should wait for the results to let the ports do their job in the iterator.
        /// </summary>
        public static PortSet<EmptyValue, Exception> DoCancellableAsyncOperation(Action action, CancellationToken cancellationToken)
        {
            var resultPort = new PortSet<EmptyValue, Exception>();
            // Passing the token to StartNew means a token cancelled before the task starts skips
            // the action entirely.
            var task = Task.Factory.StartNew(() => DoBeginCancellableOperation(action, resultPort, cancellationToken), cancellationToken,
                                             TaskCreationOptions.None, TaskScheduler.Default);
            // The OnlyOnCanceled continuation runs only in that pre-start case. It posts an
            // OperationCanceledException so the port still receives one outcome.
            task.ContinueWith(t => resultPort.Post(new OperationCanceledException(cancellationToken)),
                              TaskContinuationOptions.OnlyOnCanceled);
            return resultPort;
        }

        private static void DoBeginCancellableOperation(Action action, PortSet<EmptyValue, Exception> resultPort,
                                                        CancellationToken cancellationToken)
        {
            // While the action runs, cancelling the token aborts the current pool thread, and the
            // abort is caught below as an exception and posted. Disposing the registration at the
            // end of the block stops a later cancellation from aborting the thread after it has
            // moved on.
            using (cancellationToken.Register(Thread.CurrentThread.Abort))
            {
                try
                {
                    action();
                    // Success is posted as EmptyValue, since the action returns nothing.
                    resultPort.Post(EmptyValue.SharedInstance);
                }
                catch (Exception e)
                {
                    resultPort.Post(e);
                }    
            }
        }

        /// <summary>
        /// Iterator that runs ccrInternalRequest as a separate task on the queue and relays its
        /// outcome to resultPort, trying a second time only after a TimeoutException. It must
        /// itself run as an iterative task, since it yields on the inner port.
        /// </summary>
        public static IEnumerator<ITask> InvokeWithRetry<TRequestType, TResponseType>(
            TRequestType request, PortSet<TResponseType, Exception> resultPort, CcrInternalRequestDelegate<TRequestType, TResponseType> ccrInternalRequest,
            DispatcherQueue dispatcherQueue)
        {
            var needRetry = false;

            do
            {
                // A new inner port per attempt keeps each attempt's outcome on its own port.
                var internalResultPort = new PortSet<TResponseType, Exception>();

                //Attach an iterative task to do the camera request. It receives a CCR port with
                //what we want plus an exception port, then frees the Arbiter.Choice to do something else. 
                Arbiter.Activate(dispatcherQueue, new SafeIterativeTask(() => ccrInternalRequest(request, internalResultPort)));

                // The iterator suspends here until the inner request posts a response or an
                // exception.
                yield return internalResultPort.Choice(
                    response =>
                    {
                        needRetry = false;
                        resultPort.Post(response);
                    },
                    exception =>
                    {
                        // needRetry toggles, which allows at most two attempts. On the first
                        // timeout it goes from false to true and nothing is posted; on a second
                        // timeout it goes from true to false and the timeout is posted. Any other
                        // exception ends the loop at once and is posted.
                        needRetry = (exception is TimeoutException && !needRetry);

                        //Send the exception object in the port so that the caller can process it and 
                        //send an appropriate error to the wrapper
                        if (!needRetry)
                            resultPort.Post(exception);
                    });
            } while (needRetry);
        }

        /// <summary>
        /// A receiver (for an interleave's exclusive group) that starts <paramref name="func"/> with
        /// <paramref name="request"/> once and forwards the outcome of the port it returns to
        /// <paramref name="resultPort"/>.
        /// </summary>
        public static ReceiverTask CreateFuncTask<TRequest, TResponse>(Func<TRequest, PortSet<TResponse, Exception>> func,
            TRequest request, PortSet<TResponse, Exception> resultPort)
        {
            // The port is pre-loaded with one item, so the non-persistent receiver fires exactly
            // once as soon as it is activated.
            var start = new Port<EmptyValue>();
            start.Post(EmptyValue.SharedInstance);
            // func is called only when the receiver fires, not when the task is created.
            return Arbiter.ReceiveWithIterator(false, start, _ => Forward(func(request), resultPort));
        }

        /// <summary>
        /// As the other overload, for an iterator that posts its own outcome on the port it is given.
        /// </summary>
        public static ReceiverTask CreateFuncTask<TRequest, TResponse>(Func<TRequest, PortSet<TResponse, Exception>, IEnumerator<ITask>> iterator,
            TRequest request, PortSet<TResponse, Exception> resultPort)
        {
            var start = new Port<EmptyValue>();
            start.Post(EmptyValue.SharedInstance);
            // Here the iterator receives resultPort directly and must post to it itself; nothing
            // is forwarded.
            return Arbiter.ReceiveWithIterator(false, start, _ => iterator(request, resultPort));
        }

        private static IEnumerator<ITask> Forward<T>(PortSet<T, Exception> from, PortSet<T, Exception> to)
        {
            // Waits for one outcome on from and posts it unchanged to to; later posts on from are
            // not relayed.
            yield return from.Choice(response => to.Post(response), exception => to.Post(exception));
        }

        /// <summary>
        /// A receiver that sees a response arrive on <paramref name="resultPort"/> and puts it back,
        /// so the port's own reader still gets it.
        /// </summary>
        public static ReceiverTask GetPortSetReceiver<T>(PortSet<T, Exception> resultPort)
        {
            // The PortSet converts implicitly to its Port<T> member, so only responses are
            // received here, never exceptions.
            Port<T> responses = resultPort;
            // The receiver is non-persistent: it takes one response and reposts it on the same
            // port, so the port's other reader still finds it.
            return Arbiter.Receive(false, responses, response => resultPort.Post(response));
        }

        /// <summary>
        /// Closes a WCF channel (any System.ServiceModel.ICommunicationObject; this assembly does
        /// not reference WCF, so it is reached by reflection) after a call; aborts it when it
        /// faulted or closing fails. Anything else is disposed. Never throws.
        /// </summary>
        public static void SafeClose(object channel)
        {
            // A null channel is ignored.
            if (channel == null)
                return;
            // The interface is looked up by its full name through reflection; objects that lack it
            // take the dispose path.
            var communication = channel.GetType().GetInterface("System.ServiceModel.ICommunicationObject");
            if (communication == null)
            {
                // Disposes the object if it is IDisposable; exceptions from Dispose are swallowed.
                try { (channel as IDisposable)?.Dispose(); } catch (Exception) { }
                return;
            }
            try
            {
                // State is compared by its enum name. A Faulted channel is aborted, and any other
                // state gets the parameterless Close.
                if (communication.GetProperty("State").GetValue(channel, null).ToString() == "Faulted")
                    communication.GetMethod("Abort").Invoke(channel, null);
                else
                    communication.GetMethod("Close", Type.EmptyTypes).Invoke(channel, null);
            }
            catch (Exception)
            {
                // If reading State, Close or Abort throws, Abort is tried once more and its own
                // failure is swallowed, so the method does not throw.
                try { communication.GetMethod("Abort").Invoke(channel, null); } catch (Exception) { }
            }
        }

        /// <summary>Ends a call's channel: aborted after a failure, else closed as by <see cref="SafeClose"/>.</summary>
        public static void CloseChannel(object channel, bool failed)
        {
            // A call that did not fail closes gracefully through SafeClose.
            if (!failed)
            {
                SafeClose(channel);
                return;
            }
            // On failure, only ICommunicationObject instances are aborted; other objects,
            // including null, pass through untouched.
            var communication = channel?.GetType().GetInterface("System.ServiceModel.ICommunicationObject");
            try { communication?.GetMethod("Abort").Invoke(channel, null); } catch (Exception) { }
        }

        /// <summary>Closes a call's channel (as <see cref="SafeClose"/>) on the dispatcher queue, after the call's own work.</summary>
        public static void CloseChannel(object channel, DispatcherQueue dispatcherQueue)
        {
            // SafeClose is queued as a task on the dispatcher queue rather than run on the
            // caller's thread.
            Arbiter.Activate(dispatcherQueue, Arbiter.FromHandler(() => SafeClose(channel)));
        }

        /// <summary>A client that can bring the credentials of its connection to a service address up to date.</summary>
        public interface ICredentialsUpdate
        {
            void UpdateCredentials(string serviceUri);
        }

        /// <summary>Before a call: lets <paramref name="client"/> renew its credentials for the address when they changed.</summary>
        public static void UpdateCredentialsToUriIfRequired(string serviceUri, object client)
        {
            (client as ICredentialsUpdate)?.UpdateCredentials(serviceUri);
        }

        /// <summary>
        /// The port a call's outcome is read from before it is handed on: the result port itself,
        /// so an outcome posted by a callback that runs before the reader is attached is kept.
        /// </summary>
        public static PortSet<T, Exception> CreateOperationResultProxy<T>(PortSet<T, Exception> resultPort)
        {
            // Returns the same instance; no separate proxy port is created.
            return resultPort;
        }

        /// <summary>
        /// Posts a reply that carries nothing (null) as an exception and says so; any other reply
        /// is left for the caller to post.
        /// </summary>
        public static bool HandleOperationResultMessage<T>(PortSet<T, Exception> resultPort, T response)
        {
            // A non-null reply returns false and is not posted here. For a value-type T this is
            // always the case.
            if (response != null)
                return false;
            // The message names the reply type via typeof(T).Name, and true tells the caller the
            // port already has its outcome.
            resultPort.Post(new InvalidOperationException("The reply of " + typeof(T).Name + " carried nothing."));
            return true;
        }

        /// <summary>Closes a WCF channel after a call, as <see cref="SafeClose"/>.</summary>
        public static void SafeCloseChannel(object channel)
        {
            SafeClose(channel);
        }

        /// <summary>Ends a call's channel by its outcome, as <see cref="CloseChannel"/>.</summary>
        public static void HandleCommunicationState(object channel, bool failed)
        {
            CloseChannel(channel, failed);
        }

        /// <summary>
        /// A task that runs a Begin/End call and completes once its outcome has been handled: the
        /// response goes to <paramref name="success"/>, a failure (at Begin or End) to <paramref name="failure"/>.
        /// </summary>
        public static ITask InvokeAsync<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end, Handler<T> success, Handler<Exception> failure)
        {
            // The Choice completes on whichever side DoAsyncOperation posts, running success or
            // failure once.
            return Arbiter.Choice(DoAsyncOperation(begin, end), success, failure);
        }

        /// <summary>
        /// As <see cref="InvokeAsync{T}"/>, the response being posted to <paramref name="resultPort"/>.
        /// </summary>
        public static ITask SafeBeginEndTask<T, TChannel>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end, PortSet<T, Exception> resultPort, Handler<Exception> failure)
        {
            // Only the response is put on resultPort; failures go to failure and are not posted
            // there.
            return InvokeAsync(begin, end, response => resultPort.Post(response), failure);
        }

        /// <summary>
        /// Run the given task on the queue and wait until it finishes or the cancellation token is signaled
        /// </summary>
        public static bool CcrSyncTask(DispatcherQueue queue, ITask task, CancellationToken cancellationToken, int timeOut = -1)
        {
            // A fresh event per call; DonePort sets it when ExecuteToCompletion reports that the
            // task finished.
            var donePort = new ManualResetEvent(false);

            Arbiter.ExecuteToCompletion(queue, task, new DonePort(donePort));

            // WaitAny returns 0 if the task finished, 1 if the token was cancelled first, or
            // WaitHandle.WaitTimeout after timeOut milliseconds; -1 waits indefinitely.
            var res = WaitHandle.WaitAny(new WaitHandle[] { donePort, cancellationToken.WaitHandle }, timeOut);

            // True means completion. Cancellation and timeout both give false, and nothing here
            // stops the task on the queue.
            return res == 0;
        }

        /// <summary>
        /// Run the given task on the queue and wait until it finishes
        /// </summary>
        public static bool CcrSyncTask(DispatcherQueue queue, ITask task, int timeOut = -1)
        {
            var donePort = new ManualResetEvent(false);

            Arbiter.ExecuteToCompletion(queue, task, new DonePort(donePort));

            // WaitOne gives true on completion and false after timeOut milliseconds; -1 waits
            // indefinitely.
            return donePort.WaitOne(timeOut);
        }
    }
}

namespace UnitDriverBase
{
    /// <summary>
    /// A driver-side failure that is not the device's own fault message (an unexpected reply type,
    /// a broken invariant), posted on a result port's Exception side.
    /// </summary>
    [Serializable]
    public class UnitDriverException : Exception
    {
        public UnitDriverException(string message) : base(message) { }
        public UnitDriverException(string message, Exception innerException) : base(message, innerException) { }
    }
}

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Microsoft.Ccr.Core;
using Microsoft.Ccr.Core.Arbiters;

namespace ONVIFCommunicationLayer
{
    /// <summary>The Begin/End adapters and channel endings the service clients share.</summary>
    public static class CcrServiceHelpers
    {
        /// <summary>The outcome of a Begin/End pair on a port: End's result or the exception.</summary>
        public static PortSet<T, Exception> InvokeAsync<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end)
        {
            return Arbiter.FromIAsyncResult(begin, end);
        }

        /// <summary>Closes a call's channel (aborts it when it faulted or will not close).</summary>
        public static void CloseServiceChannel(object serviceChannel)
        {
            var channel = serviceChannel as ICommunicationObject;
            if (channel == null)
                return;
            try
            {
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
            catch (Exception)
            {
                channel.Abort();
            }
        }

        /// <summary>Ends a call's channel of a <typeparamref name="TClient"/>: aborted after a failure, closed after success.</summary>
        public static void ProcessCommunicationResult<TClient>(object serviceChannel, bool failed)
        {
            if (failed)
            {
                (serviceChannel as ICommunicationObject)?.Abort();
                Log.WriteErrorLine(typeof(TClient).Name + ": call failed, channel aborted.");
            }
            else
            {
                CloseServiceChannel(serviceChannel);
            }
        }
    }

    /// <summary>Begin/End pairs as CCR tasks, by the request they carry.</summary>
    public static class InvokeAsync
    {
        /// <summary>The two receivers of a call's outcome (End found beside Begin), for Arbiter.Choice.</summary>
        public static ReceiverTask[] Create<TRequest, TResponse>(TRequest request, Action<AsyncCallback> begin, Handler<TResponse> handler,
            Handler<Exception> failure)
        {
            return Arbiter.FromBeginEndAsyncOperation(begin, handler, failure);
        }
    }

    /// <summary>Begin/End pairs as CCR tasks, called on the channel itself.</summary>
    public static class ChannelInvokeExtensions
    {
        /// <summary>The call on <paramref name="channel"/> (its End found beside Begin), its outcome to one of the handlers.</summary>
        public static ITask CcrInvoke<TRequest, TResponse, TContract>(this TContract channel, Action<AsyncCallback> begin,
            Handler<TResponse> handler, Handler<Exception> failure)
        {
            return Arbiter.FromAsyncCallback(begin, handler, failure);
        }

        /// <summary>The two receivers of the call's outcome, for Arbiter.Choice.</summary>
        public static ReceiverTask[] InvokeAsync<TChannel>(this TChannel channel, Action<AsyncCallback> begin, Handler<EmptyValue> handler,
            Handler<Exception> failure)
        {
            return Arbiter.FromBeginEndAsyncOperation(begin, handler, failure);
        }
    }

    /// <summary>Calls that give up after the ONVIF send timeout.</summary>
    public static class CcrTaskHelpers
    {
        /// <summary>
        /// Runs the call; its result or failure goes to the handlers and then SuccessResult to the
        /// port returned. When no answer came within the send timeout, a TimeoutException goes to
        /// the port instead (and neither handler runs).
        /// </summary>
        public static PortSet<SuccessResult, Exception> IterativeTaskWithTimeout<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end,
            Handler<T> handler, Handler<Exception> failure, DispatcherQueue dispatcherQueue)
        {
            var done = new PortSet<SuccessResult, Exception>();
            int settled = 0;
            var outcome = Arbiter.FromIAsyncResult(begin, end);
            var timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref settled, 1) == 0)
                    done.Post(new TimeoutException("No answer within " + ServiceWrappers.ClientBuilder.OnvifWCFSendTimeout + "."));
            }, null, ServiceWrappers.ClientBuilder.OnvifWCFSendTimeout, TimeSpan.FromMilliseconds(-1));
            Arbiter.Activate(dispatcherQueue, Arbiter.Choice(outcome,
                result =>
                {
                    timer.Dispose();
                    if (Interlocked.Exchange(ref settled, 1) != 0)
                        return;
                    handler(result);
                    done.Post(new SuccessResult());
                },
                exception =>
                {
                    timer.Dispose();
                    if (Interlocked.Exchange(ref settled, 1) != 0)
                        return;
                    failure(exception);
                    done.Post(new SuccessResult());
                }));
            return done;
        }
    }

    /// <summary>
    /// One Begin/End call as a task: completes once the result went to <c>onResult</c> or the
    /// failure to <c>onFailure</c>.
    /// </summary>
    public class TransactionCcr<TResponse, TException, TState> : IterativeTask where TException : Exception
    {
        public TransactionCcr(Handler<TResponse> onResult, Handler<TException> onFailure, Action<AsyncCallback> begin,
            Func<IAsyncResult, TResponse> end, string name, TState state)
            : base(() => Steps(onResult, onFailure, begin, end, name))
        {
            State = state;
        }

        public TState State { get; private set; }

        private static IEnumerator<ITask> Steps(Handler<TResponse> onResult, Handler<TException> onFailure, Action<AsyncCallback> begin,
            Func<IAsyncResult, TResponse> end, string name)
        {
            yield return Arbiter.Choice(Arbiter.FromIAsyncResult(begin, end), response => onResult(response), exception =>
            {
                var typed = exception as TException;
                if (typed == null)
                {
                    Log.WriteErrorLine(name + ": " + exception.Message);
                    throw exception;
                }
                onFailure(typed);
            });
        }
    }
}

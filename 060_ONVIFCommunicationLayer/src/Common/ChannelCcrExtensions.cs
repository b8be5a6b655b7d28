using System;
using System.Linq;
using System.Reflection;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer
{
    /// <summary>Calls on a channel as ports (the Ver11 event and media clients).</summary>
    public static class ChannelCcrExtensions
    {
        /// <summary>
        /// Starts the call; the End of the channel's contract that returns <typeparamref name="TResponse"/>
        /// gives the port its result (or its exception). When Begin throws, <paramref name="failure"/>
        /// gets the exception at once and the port gets nothing.
        /// </summary>
        public static PortSet<TResponse, Exception> PopulateCcrTask<TAsyncResult, TResponse>(this object channel,
            Func<AsyncCallback, TAsyncResult> begin, Handler<Exception> failure) where TAsyncResult : IAsyncResult
        {
            var outcome = new PortSet<TResponse, Exception>();
            var end = new[] { channel.GetType() }.Concat(channel.GetType().GetInterfaces()).SelectMany(i => i.GetMethods()).First(m => m.Name.StartsWith("End", StringComparison.Ordinal) &&
                m.ReturnType == typeof(TResponse) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(IAsyncResult));
            try
            {
                begin(asyncResult =>
                {
                    try
                    {
                        outcome.Post((TResponse)end.Invoke(channel, new object[] { asyncResult }));
                    }
                    catch (TargetInvocationException e)
                    {
                        outcome.Post(e.InnerException);
                    }
                });
            }
            catch (Exception e)
            {
                failure(e);
            }
            return outcome;
        }
    }

    /// <summary>Deadlines of the calls that wait for the device (Ver11 PausableSubscriptionManagerClientCcr).</summary>
    public static class ConnectInitializer
    {
        /// <summary>A port that gets a TimeoutException with <paramref name="message"/> once <paramref name="timeout"/> has passed.</summary>
        public static Port<Exception> TimeOutPort(DispatcherQueue dispatcherQueue, TimeSpan timeout, string message)
        {
            var port = new Port<Exception>();
            var timerPort = new Port<DateTime>();
            dispatcherQueue.EnqueueTimer(timeout, timerPort);
            Arbiter.Activate(dispatcherQueue, Arbiter.Receive(false, timerPort, _ => port.Post(new TimeoutException(message))));
            return port;
        }
    }
}

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer
{
    /// <summary>Begin/End pairs as .NET tasks, and tasks as CCR ports (RecordingPortClientCcr).</summary>
    public static class TaskAdapters
    {
        /// <summary>The call of <paramref name="begin"/>/<paramref name="end"/> as a task.</summary>
        public static Task<T> FromAsync<T>(this TaskFactory factory, Func<AsyncCallback, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            return factory.FromAsync((callback, state) => begin(callback), end, null);
        }

        /// <summary>The task's outcome on a port: its result or its exception (unwrapped from the AggregateException).</summary>
        public static PortSet<T, Exception> ToIterator<T>(this Task<T> task, IAsyncResult asyncResult)
        {
            var port = new PortSet<T, Exception>();
            task.ContinueWith(done =>
            {
                if (done.IsFaulted)
                    port.Post(done.Exception.InnerExceptions.Count == 1 ? done.Exception.InnerException : done.Exception);
                else if (done.IsCanceled)
                    port.Post(new OperationCanceledException());
                else
                    port.Post(done.Result);
            }, TaskContinuationOptions.ExecuteSynchronously);
            return port;
        }
    }

    /// <summary>A handler of one value that may report a failure of type <typeparamref name="TFault"/> (SearchPortClientCcr).</summary>
    public delegate void Handle<in T, TFault>(T value) where TFault : Exception;

    /// <summary>One call on a channel of its own, made from a factory (SearchPortClientCcr).</summary>
    public static class ServiceClientHelper<TChannel> where TChannel : class
    {
        /// <summary>
        /// Creates the call's channel (handed back through <paramref name="serviceChannel"/>, which
        /// <paramref name="begin"/> uses), starts the call and gives its End (<paramref name="end"/>)
        /// to <paramref name="onResult"/>, or the failure to <paramref name="onFailure"/>; the channel
        /// is closed after success and aborted after a failure.
        /// </summary>
        public static ITask OperationIterator<TResponse>(Func<TChannel, IAsyncResult, TResponse> end, Handle<TResponse, Exception> onResult,
            Handle<Exception, Exception> onFailure, out TChannel serviceChannel, ChannelFactory<TChannel> factory, OnvifConnectParams connectParams,
            Action<AsyncCallback> begin, bool failed)
        {
            var channel = factory.CreateChannel();
            serviceChannel = channel;
            return Arbiter.FromIteratorHandler(() => Steps(channel, end, onResult, onFailure, connectParams, begin));
        }

        private static IEnumerator<ITask> Steps<TResponse>(TChannel channel, Func<TChannel, IAsyncResult, TResponse> end, Handle<TResponse, Exception> onResult,
            Handle<Exception, Exception> onFailure, OnvifConnectParams connectParams, Action<AsyncCallback> begin)
        {
            bool failed = false;
            yield return Arbiter.Choice(Arbiter.FromIAsyncResult(begin, ar => end(channel, ar)),
                response => onResult(response),
                exception => { failed = true; onFailure(exception); });
            if (failed)
                ((IChannel)channel).Abort();
            else
            {
                if (connectParams != null)
                    connectParams.BeforeServiceCallClose(channel);
                else
                    CcrServiceHelpers.CloseServiceChannel(channel);
            }
        }
    }
}

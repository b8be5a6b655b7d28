using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using OnvifServicesLatest.Device;

namespace ONVIFCommunicationLayer.Device
{
    /// <summary>
    /// What the DeviceClientCcr.SecurityCalls and .RelayAndDot1XInternals operations call: one channel kept for the client (made again
    /// when it faulted) and the CCR form of a Begin/End pair. Disposing the client closes the
    /// factory, which ends a call still out (its End throws, and that is posted).
    /// </summary>
    public partial class DeviceClientCcr
    {
        private DeviceClient m_innerChannel;
        private readonly object m_innerChannelLock = new object();

        /// <summary>The client's own proxy (the generated DeviceClient, with its unwrapped
        /// operations), made again after it faulted or closed.</summary>
        private DeviceClient _innerClient
        {
            get
            {
                lock (m_innerChannelLock)
                {
                    if (m_innerChannel == null || m_innerChannel.State == CommunicationState.Faulted ||
                        m_innerChannel.State == CommunicationState.Closed || m_innerChannel.State == CommunicationState.Closing)
                    {
                        if (m_innerChannel != null)
                            m_innerChannel.Abort();
                        m_innerChannel = new DeviceClient(DeviceChannelFactory.Endpoint.Binding, DeviceChannelFactory.Endpoint.Address);
                        ServiceWrappers.ClientBuilder.ApplyCredentials(m_innerChannel.ChannelFactory, ConnectParams, null);
                    }
                    return m_innerChannel;
                }
            }
        }

        /// <summary>A new channel for one call (RelayAndDot1XInternals): each attempt has its own.</summary>
        private DeviceChannel CreateChannel()
        {
            return DeviceChannelFactory.CreateChannel();
        }

        /// <summary>The outcome of a Begin/End pair on a port: End's result or the exception (RelayAndDot1XInternals).</summary>
        private static PortSet<T, Exception> FromAsync<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end)
        {
            return Arbiter.FromIAsyncResult(begin, end);
        }

        /// <summary>
        /// Starts the call, waits for it without holding a thread, and posts its End (or the
        /// exception) on the port.
        /// </summary>
        private IEnumerator<ITask> CreateCancellableTaskFromApm<TResponse>(Func<AsyncCallback, object, IAsyncResult> begin,
            Func<IAsyncResult, TResponse> end, PortSet<TResponse, Exception> resultPort)
        {
            var completed = new Port<IAsyncResult>();
            bool started = false;
            try
            {
                begin(ar => completed.Post(ar), null);
                started = true;
            }
            catch (Exception e)
            {
                resultPort.Post(e);
            }
            if (!started)
                yield break;

            IAsyncResult asyncResult = null;
            yield return Arbiter.Receive(false, completed, ar => asyncResult = ar);
            try
            {
                resultPort.Post(end(asyncResult));
            }
            catch (Exception e)
            {
                resultPort.Post(e);
            }
        }
    
        /// <summary>The APM form the DeviceClientCcr.FirmwareAndStorageCalls operations build (WrapApm, then Iterator.Wrap).</summary>
        private static class Wrapper
        {
            /// <summary>
            /// The steps of one Begin/End call: <paramref name="begin"/>, then End (found on the
            /// object Begin was called on) handed to <paramref name="end"/>, or the exception to
            /// <paramref name="fail"/>.
            /// </summary>
            public static Func<IEnumerator<ITask>> WrapApm<T>(Action<T> end, Func<AsyncCallback, IAsyncResult> begin, Action<Exception> fail)
            {
                return () => Steps(end, begin, fail);
            }

            private static IEnumerator<ITask> Steps<T>(Action<T> end, Func<AsyncCallback, IAsyncResult> begin, Action<Exception> fail)
            {
                PortSet<T, Exception> outcome;
                try
                {
                    outcome = Arbiter.FromAsyncEnd<T>(begin);
                }
                catch (Exception e)
                {
                    fail(e);
                    yield break;
                }
                yield return Arbiter.Choice(outcome, response => end(response), exception => fail(exception));
            }
        }

        /// <summary>The task of one request's steps (DeviceClientCcr.FirmwareAndStorageCalls).</summary>
        private static class Iterator<TRequest>
        {
            public static ITask Wrap(TRequest request, Func<IEnumerator<ITask>> steps)
            {
                if (request == null)
                    throw new ArgumentNullException(nameof(request));
                return Arbiter.FromIteratorHandler(steps);
            }
        }
}
}

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.Ccr.Core;
using Microsoft.Ccr.Core.Arbiters;
using OnvifServicesLatest.Media;

namespace ONVIFCommunicationLayer.Media
{
    /// <summary>
    /// The channel and CCR helpers the MediaClientCcr pieces call, each piece in its own words:
    /// a channel per call (OSDCalls, StreamingAndOSDIterators), a pool (AddRemoveConfigurationIterators),
    /// the client's shared channel (ConfigurationQueryIterators, CompatibleAndSetIterators,
    /// SetConfigurationAndOptionsIterators), the
    /// Begin/End adapters, and the client's own Activate/Choice/Interleave.
    /// </summary>
    public partial class MediaClientCcr
    {
        private ServiceChannelPool m_serviceChannelPool;
        private SharedChannel m_sharedChannel;

        /// <summary>Channels kept for reuse between calls (AddRemoveConfigurationIterators).</summary>
        private ServiceChannelPool serviceChannelPool
        {
            get { return m_serviceChannelPool ?? (m_serviceChannelPool = new ServiceChannelPool(MediaChannelFactory)); }
        }

        /// <summary>The client's shared channel, made again when it faulted (SetConfigurationAndOptionsIterators).</summary>
        private SharedChannel _currentChannel
        {
            get { return m_sharedChannel ?? (m_sharedChannel = new SharedChannel(MediaChannelFactory)); }
        }

        /// <summary>The shared channel itself (CompatibleAndSetIterators).</summary>
        private MediaChannel ServiceChannel { get { return _currentChannel.Channel; } }

        /// <summary>The shared channel and the address it talks to (ConfigurationQueryIterators).</summary>
        private Tuple<MediaChannel, EndpointAddress> channelAndEndpoint
        {
            get { return Tuple.Create(_currentChannel.Channel, MediaChannelFactory.Endpoint.Address); }
        }

        /// <summary>A channel of its own for one call (OSDCalls).</summary>
        private MediaChannel CreateChannel() { return MediaChannelFactory.CreateChannel(); }

        /// <summary>A channel of its own for one call (StreamingAndOSDIterators).</summary>
        private MediaChannel GetMediaChannel() { return MediaChannelFactory.CreateChannel(); }

        /// <summary>
        /// Ends a call's channel after a failure: closed, as after a success (under Mono, aborting a
        /// channel that has not faulted aborts the factory's shared transport too).
        /// </summary>
        private static void AbortChannel(IChannel channel)
        {
            CleanUpChannel(channel);
        }

        /// <summary>Closes a call's channel after success (aborts it when it faulted or closing fails).</summary>
        private static void CleanUpChannel(IChannel channel)
        {
            CcrServiceHelpers.CloseServiceChannel(channel);
        }

        /// <summary>A call that timed out leaves the shared channel in doubt: it is made again.</summary>
        private void HandleOperationTimeout(TimeoutException timeout)
        {
            Log.WriteErrorLine("MediaClientCcr: call to " + ServiceAddress + " timed out: " + timeout.Message);
            if (m_sharedChannel != null)
                m_sharedChannel.Reset();
        }

        /// <summary>The outcome of a Begin/End pair: End's result or the exception.</summary>
        private static PortSet<T, Exception> InvokeAsync<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end)
        {
            return Arbiter.FromIAsyncResult(begin, end);
        }

        /// <summary>A Begin/End pair whose outcome goes to one of the two handlers.</summary>
        private static ITask InvokeAsync<T>(Action<AsyncCallback> begin, Func<IAsyncResult, T> end, Handler<T> handler, Handler<Exception> failure)
        {
            return Arbiter.Choice(InvokeAsync(begin, end), handler, failure);
        }

        private Choice Choice<T>(PortSet<T, Exception> port, Handler<T> handler, Handler<Exception> failure)
        {
            return Arbiter.Choice(port, handler, failure);
        }

        private void Activate(ITask task)
        {
            Arbiter.Activate(DispatcherQueue, task);
        }

        private Interleave Interleave(TeardownReceiverGroup teardown, ExclusiveReceiverGroup exclusive, ConcurrentReceiverGroup concurrent)
        {
            return Arbiter.Interleave(teardown, exclusive, concurrent);
        }

        /// <summary>Channels from one factory: a channel given back after success is reused, a failed one is aborted.</summary>
        private sealed class ServiceChannelPool
        {
            private readonly ChannelFactory<MediaChannel> m_factory;
            private readonly Stack<MediaChannel> m_idle = new Stack<MediaChannel>();

            public ServiceChannelPool(ChannelFactory<MediaChannel> factory) { m_factory = factory; }

            public MediaChannel AcquireServiceChannel()
            {
                lock (m_idle)
                {
                    while (m_idle.Count > 0)
                    {
                        var channel = m_idle.Pop();
                        if (channel.State == CommunicationState.Opened || channel.State == CommunicationState.Created)
                            return channel;
                        channel.Abort();
                    }
                }
                return m_factory.CreateChannel();
            }

            public void RelinquishServiceChannel(MediaChannel channel)
            {
                if (channel.State != CommunicationState.Opened && channel.State != CommunicationState.Created)
                {
                    channel.Abort();
                    return;
                }
                lock (m_idle)
                    m_idle.Push(channel);
            }

            public void RelinquishFailedServiceChannel(MediaChannel channel) { CleanUpChannel(channel); }
        }

        /// <summary>One channel shared by the calls of a client, made again once it faulted or closed.</summary>
        private sealed class SharedChannel
        {
            private readonly ChannelFactory<MediaChannel> m_factory;
            private MediaChannel m_channel;

            public SharedChannel(ChannelFactory<MediaChannel> factory) { m_factory = factory; }

            public MediaChannel Channel
            {
                get
                {
                    lock (this)
                    {
                        if (m_channel == null || m_channel.State == CommunicationState.Faulted ||
                            m_channel.State == CommunicationState.Closed || m_channel.State == CommunicationState.Closing)
                        {
                            if (m_channel != null)
                                m_channel.Abort();
                            m_channel = m_factory.CreateChannel();
                        }
                        return m_channel;
                    }
                }
            }

            public void Reset()
            {
                lock (this)
                {
                    if (m_channel != null)
                        m_channel.Abort();
                    m_channel = null;
                }
            }
        }
    }
}

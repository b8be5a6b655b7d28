using System;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Source.Writers;

namespace Lantedor.Media.Gateway.Controllers
{
    /// <summary>
    /// The output of a web stream: events go to the client's event sink and media to its channel,
    /// both over its SignalR connection. Nothing is written before the controller has bound the
    /// session to the connection (<see cref="SetReady"/>); writers wait for that.
    /// </summary>
    internal class WebOutputStream : IOutputStream
    {
        private readonly TaskCompletionSource<bool> m_ready = new TaskCompletionSource<bool>();
        private IEventSink m_eventSink;
        private ClientChannel m_channel;

        public void SetReady(IEventSink eventSink, ClientChannel channel)
        {
            Guard.ArgumentNotNull(eventSink, nameof(eventSink));
            m_eventSink = eventSink;
            m_channel = channel;
            m_ready.TrySetResult(true);
        }

        /// <summary>True once bound; false when disposed first.</summary>
        public Task<bool> IsReady() => m_ready.Task;

        public Task WriteAsync(StreamableContent content)
        {
            if (!m_ready.Task.IsCompleted || !m_ready.Task.Result)
                return Task.FromResult(false);
            if (content.Channel == StreamChannel.Event)
                return m_eventSink.SendAsync(content);
            return m_channel != null ? m_channel.WriteAsync(content) : Task.FromResult(false);
        }

        public string GetStatus(int tabCount)
        {
            if (!m_ready.Task.IsCompleted)
                return $"{new string('\t', tabCount)}Not bound to a client yet\r\n";
            return m_eventSink?.GetStatus(tabCount) + (m_channel?.GetStatus(tabCount) ?? string.Empty);
        }

        public void Dispose()
        {
            m_ready.TrySetResult(false);
            m_eventSink?.Dispose();
        }
    }
}

/*
 * An event sink that discards everything: sending completes at once, disposing does nothing, and
 * status is one fixed line indented by tabCount tabs.
 */
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Threading.Tasks;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Agent
{
    internal class NoEventSink : IEventSink
    {
        public void Dispose()
        {
        }

        public Task SendAsync(StreamableContent streamableContent)
        {
            return TaskEx.CompletedTask;
        }

        public string GetStatus(int tabCount)
        {
            return $"{new string('\t', tabCount)}No event sink\r\n";
        }
    }
}

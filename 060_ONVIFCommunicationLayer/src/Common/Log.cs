using System.Diagnostics;

// Namespaces the clients import for the helpers they share (see each type).
namespace ONVIFCommunicationLayer.Common { }
namespace ONVIFCommunicationLayer.Exceptions { }
namespace ONVIFCommunicationLayer.Events { }
namespace ONVIFCommunicationLayer.OnvifData { }
namespace ONVIFCommunicationLayer.OnvifDiscovery { }
namespace ONVIFCommunicationLayer.Settings { }

namespace ONVIFCommunicationLayer
{
    /// <summary>The layer's error log: trace output, which the driver host's listener collects.</summary>
    public static class Log
    {
        public static void WriteErrorLine(string message)
        {
            Trace.WriteLine("[ONVIFCommunicationLayer] " + message);
        }
    }
}

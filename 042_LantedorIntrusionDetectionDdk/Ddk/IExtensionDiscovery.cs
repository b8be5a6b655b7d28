using System;
using System.Net;
using System.Xml.Linq;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>Finds the panels of one plug-in on the network.</summary>
    public interface IExtensionDiscovery : IDisposable
    {
        event EventHandler<AlarmPanelDiscoveredEventArgs> AlarmPanelDiscovered;
        void BroadcastDiscovery();
        void SetExtensionXml(XElement configuration, IPAddress boundIPAddress);
    }
}

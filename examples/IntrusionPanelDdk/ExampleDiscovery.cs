using System;
using System.Net;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Ddk;

namespace IntrusionPanelDdk
{
    /// <summary>
    /// Discovery of the example panels: the configuration lists the panels the plug-in answers for (it has no
    /// network protocol of its own); each one is reported with its settings.
    /// </summary>
    public class ExampleDiscovery : ExtensionDiscovery
    {
        private XElement m_configuration = new XElement("Discovery");

        public override void SetExtensionXml(XElement configuration, IPAddress boundIPAddress)
        {
            m_configuration = configuration;
        }

        public override void BroadcastDiscovery()
        {
            foreach (var panel in m_configuration.Elements("ExamplePanel"))
                OnAlarmPanelDiscovered(new AlarmPanelDiscoveredEventArgs(new XElement(panel), new Guid(ExamplePanel.ExtensionId)));
        }
    }
}

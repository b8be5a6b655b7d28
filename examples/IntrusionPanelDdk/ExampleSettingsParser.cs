/*
 * Parses the settings XML and builds an IP connection from its Host and Port attribute strings,
 * passing null for an absent attribute.
 */
using System.Xml.Linq;
using Lantedor.IntrusionDetection;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Ddk.Interfaces;

namespace IntrusionPanelDdk
{
    /// <summary>Reads the panel's address from its settings (&lt;ExamplePanel Host=".." Port=".."/&gt;).</summary>
    public class ExampleSettingsParser : ISettingsParser
    {
        public IIntrusionPanelConnection GetConnection(string settings)
        {
            // XElement.Parse throws on malformed settings text.
            var element = XElement.Parse(settings);
            return new IntrusionPanelIPConnection((string)element.Attribute("Host"), (string)element.Attribute("Port"));
        }
    }
}

/*
 * Defines the XML shape of the applications and their events, which the proxy serializes into the
 * text it hands to COM clients.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorneRa.CameraApplicationPlatform
{
    [XmlRoot("AxisApplicationEvents")]
    public class AxisApplicationEventsXml
    {
        /// <summary>
        /// The list starts empty, so a document with no Applications elements deserializes to an
        /// empty list, not null.
        /// </summary>
        public AxisApplicationEventsXml()
        {
            Applications = new List<Application>();
        }

        /// <summary>
        /// XmlElement on a list writes each Application as a repeated Applications element directly
        /// under the root, with no wrapping element.
        /// </summary>
        [XmlElement("Applications")]
        public List<Application> Applications { get; set; }
    }

    [XmlRoot("Application")]
    public class Application
    {
        public Application()
        {
            Events = new List<Event>();
            // A document that omits IsVisible deserializes as visible, while a missing IsEnabled
            // stays false.
            IsVisible = true;
        }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("NiceName")]
        public string NiceName { get; set; }

        [XmlAttribute("Namespace")]
        public string Namespace { get; set; }

        [XmlAttribute("IsEnabled")]
        public bool IsEnabled { get; set; }

        [XmlAttribute("IsVisible")]
        public bool IsVisible { get; set; }

        [XmlAttribute("UrlConfigure")]
        public string UrlConfigure { get; set; }

        [XmlElement("Events")]
        public List<Event> Events { get; set; }
    }
}

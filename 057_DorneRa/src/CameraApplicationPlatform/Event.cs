using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorneRa.CameraApplicationPlatform
{
    /// <summary>
    /// One event topic of an application (AsyncGetSupportedEvents builds the tree); serialized
    /// into the supported-events XML beside <see cref="Application"/>.
    /// </summary>
    [XmlRoot("Event")]
    public class Event
    {
        public Event()
        {
            DataInstances = new List<DataInstance>();
            Events = new List<Event>();
        }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("NiceName")]
        public string NiceName { get; set; }

        [XmlAttribute("Namespace")]
        public string Namespace { get; set; }

        [XmlAttribute("IsEnabled")]
        public bool IsEnabled { get; set; }

        [XmlAttribute("IsStateful")]
        public bool IsStateful { get; set; }

        [XmlAttribute("StateName")]
        public string StateName { get; set; }

        [XmlElement("DataInstances")]
        public List<DataInstance> DataInstances { get; set; }

        [XmlElement("Events")]
        public List<Event> Events { get; set; }
    }

    /// <summary>A data field an event carries: its name and its xsd type without the "xsd:" prefix.</summary>
    [XmlRoot("DataInstance")]
    public class DataInstance
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Type")]
        public string Type { get; set; }
    }
}

/*
 * Holds one output behavior, an id and a name, stored as an XML element inside a device's
 * OutputBehaviors list.
 */
using System;
using System.Xml.Serialization;

namespace Lantedor.Platform.Maps.MapObjects
{
    [XmlRoot("OutputBehaviorItem")]
    public sealed class OutputBehaviorItem
    {
        [XmlElement("OutputBehaviorId")]
        public Guid OutputBehaviorId { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        public OutputBehaviorItem(Guid id, string name)
        {
            OutputBehaviorId = id;
            Name = name;
        }

        /// <summary>
        /// XmlSerializer requires this parameterless form, which starts with an empty Guid and an
        /// empty name rather than null.
        /// </summary>
        public OutputBehaviorItem()
            : this(Guid.Empty, string.Empty)
        {
        }
    }
}

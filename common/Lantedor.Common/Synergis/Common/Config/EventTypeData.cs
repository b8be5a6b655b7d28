using System;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Config
{
    /// <summary>
    /// An event type with its sub type. Type is the raw value: a negative one is a custom event of the
    /// system configuration. Two instances are equal when type and sub type match.
    /// </summary>
    [Serializable]
    public class EventTypeData : IEquatable<EventTypeData>
    {
        public EventTypeData()
        {
        }

        public EventTypeData(EventType eventType) : this(eventType, 0)
        {
        }

        /// <summary>The event type of that number and sub type, as an entity's event-to-actions keep them (039's unit swap).</summary>
        public EventTypeData(int eventType, int subType) : this((EventType)eventType, subType)
        {
        }

        public EventTypeData(EventType eventType, int subType)
        {
            Type = (int)eventType;
            SubType = subType;
        }

        [XmlAttribute]
        public int Type { get; set; }

        [XmlAttribute]
        public int SubType { get; set; }

        [XmlIgnore]
        public EventType EventType
        {
            get { return (EventType)Type; }
            set { Type = (int)value; }
        }

        public bool Equals(EventTypeData other)
        {
            return !ReferenceEquals(other, null) && Type == other.Type && SubType == other.SubType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EventTypeData);
        }

        public override int GetHashCode()
        {
            return (Type * 397) ^ SubType;
        }

        public override string ToString()
        {
            return SubType == 0 ? EventType.ToString() : string.Format("{0} ({1})", EventType, SubType);
        }
    }
}

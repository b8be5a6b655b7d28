using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Lantedor.Utils;
using Lantedor.Video.IO;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Represents an event in an archive file, ie: motion detection
    /// </summary>
    [XmlRoot("Event2")]
    [DataContract]
    public class Event : ArchiverPersistenceData<Event>, IG64Event, IComparable
    {
        /// <summary>
        /// Gets or sets the note that is attached to this event.
        /// </summary>
        /// <value>The note.</value>
        [DataMember]
        public string Note { get; set; }

        /// <summary>
        /// Gets or sets the time at which this event occurred.
        /// </summary>
        /// <value>The time.</value>
        [DataMember]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the type of event that was archived.
        /// </summary>
        /// <value>The type.</value>
        [XmlIgnore]
        public ArchiverEventType Type { get; set; }

        /// <summary>
        /// Method used by WCF to serialize
        /// </summary>
        [DataMember]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int TypeInt
        {
            // WCF carries the event type as a plain int; the cast back to ArchiverEventType is not
            // range-checked, so an unknown number arrives as an undefined enum value instead of
            // failing.
            get { return (int)Type; }
            set { Type = (ArchiverEventType)value; }
        }

        /// <summary>
        /// Gets or sets the custom event value which is to be specified when a custom event occurs
        /// </summary>
        /// <value>The value.</value>
        [DataMember]
        public int Value { get; set; }

        /// <summary>
        /// Gets or sets the custom xml data for each event type.
        /// </summary>
        [DataMember]
        public string XmlData { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Event"/> class.
        /// </summary>
        public Event()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Event"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="timestamp">The time.</param>
        /// <param name="value">The value.</param>
        /// <param name="note">The note.</param>
        /// <param name="xmlData">Custom Xml data that pertains to an event. May be null.</param>
        public Event(ArchiverEventType type, DateTime timestamp, int value, string note, string xmlData)
        {
            Type = type;
            Timestamp = timestamp;
            Value = value;
            Note = note;
            XmlData = xmlData;
        }

        #region IComparable Members

        /// <summary>
        /// Mimics <see cref="IComparable.CompareTo"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Events are ordered by timestamp; ties and non-event objects are ordered by hash code.
            if (obj == null) return 1;
            Event other = obj as Event;
            int result = other == null ? 0 : Timestamp.CompareTo(other.Timestamp);
            return result != 0 ? result : GetHashCode().CompareTo(obj.GetHashCode());
        }

        #endregion

        #region Equals
        /// <summary>
        /// Overridden. Indicates whether the current object is equal to another object of the same type
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="obj"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="obj">An object to compare with this object.</param>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime types must match, so a subclass instance is never equal to a base
            // Event with the same fields.
            return obj.GetType() == GetType() && Equals((Event)obj);
        }

        protected bool Equals(Event other)
        {
            // Equality uses the same five fields that GetHashCode mixes; add or remove a field in
            // both places together to keep equal events hashing alike.
            return string.Equals(Note, other.Note) && Timestamp.Equals(other.Timestamp) && Type == other.Type && Value == other.Value && string.Equals(XmlData, other.XmlData);
        }
        #endregion

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // A null Note or XmlData adds 0 instead of throwing.
                int hashCode = Note != null ? Note.GetHashCode() : 0;
                // 397 is an odd multiplier; under unchecked arithmetic the overflow wraps instead
                // of throwing.
                hashCode = (hashCode * 397) ^ Timestamp.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)Type;
                hashCode = (hashCode * 397) ^ Value;
                hashCode = (hashCode * 397) ^ (XmlData != null ? XmlData.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Remark: do not call Timestamp.ToLocalString since we are possibly in the context of
            // archive where the LogTimeKind is forced to be UTC or reset in a specific timezone
            return Timestamp.ToLogTime() + "-> " + Type + " (Val=" + Value + " Note=" + Note + ")";
        }
    }
}

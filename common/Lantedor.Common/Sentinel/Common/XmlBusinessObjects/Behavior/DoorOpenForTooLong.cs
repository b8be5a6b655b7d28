// Written from its callers in 039 (the door property tab): the XML a door's door-held behavior keeps, the time the
// door may stay open before it is held open too long.
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Behavior
{
    /// <summary>The door-held settings of a door, kept as the XML of its door-held behavior.</summary>
    public class DoorOpenForTooLong
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(DoorOpenForTooLong));

        /// <summary>The seconds the door may stay open.</summary>
        public uint DoorOpenedForTooLongDelay { get; set; }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>Reads the XML that Serialize writes; a behavior with no XML yet gives the settings with no delay.</summary>
        public static DoorOpenForTooLong Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return new DoorOpenForTooLong();
            using (var reader = new StringReader(xml))
                return (DoorOpenForTooLong)Serializer.Deserialize(reader);
        }
    }
}

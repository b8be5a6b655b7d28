using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Lantedor.StreamManagement.Playback.Data.Compatibility_5_2_0_0;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    ///     Generic Serializable object.  The derived class needs to have a XmlSerializable Attribute.
    /// </summary>
    [DataContract]
    public abstract class ArchiverPersistenceData
    {
        /// <summary>
        ///     The Id of the Archiver this object is associated with.  It is not saved in XML, but other parts of code
        ///     use it.
        /// </summary>
        [XmlIgnore]
        public Guid ArchiverGuid { get; set; }

        /// <summary>
        /// Kept in the serialized data; the search results in the sequence fill logic copy it
        /// along.
        /// </summary>
        [DataMember]
        public int DatabaseId { get; set; }

        [DataMember]
        public Guid SourceGuid { get; set; }

        /// <summary>
        /// Event data older than this version uses the Event5_2 element layout.
        /// </summary>
        internal static readonly Version VersionEventSerializationChanged = new Version(5, 3);
        internal static readonly Version SCVersionBeforeNStream = new Version(5, 2);
    }

    [XmlInclude(typeof(Sequence))]
    [XmlInclude(typeof(Event))]
    [XmlInclude(typeof(Event5_2))]
    [XmlInclude(typeof(VideoFile))]
    [XmlInclude(typeof(Source))]
    public abstract class ArchiverPersistenceData<T> : ArchiverPersistenceData where T : ArchiverPersistenceData
    {
        /// <summary>
        /// Serializer for a list of the current type
        /// </summary>
        private static readonly XmlSerializer m_serializer;

        /// <summary>
        /// Serializer for the event type in 5.2 and before.
        /// </summary>
        private static readonly XmlSerializer m_serializerEvent5_2;

        /// <summary>
        /// One serializer is built per closed generic type, and its root name is set to the array
        /// name that matches the stored data.
        /// </summary>
        static ArchiverPersistenceData()
        {
            //Create list serializer
            Type type = typeof(List<T>);
            string arrayName = GetXmlArrayName();
            var overrides = new XmlAttributeOverrides();
            overrides.Add(type, new XmlAttributes { XmlRoot = new XmlRootAttribute(arrayName), XmlType = new XmlTypeAttribute(arrayName) });
            m_serializer = new XmlSerializer(type, overrides);

            // Only Event needs a second serializer, so that it can read and write the older
            // Event5_2 layout.
            if (typeof(T) == typeof(Event))
            {
                //Create list serializer compatible with 5.2 event
                Type type5_2 = typeof(List<Event5_2>);
                // Older data uses this root name, and GetXmlArrayName returns it for Event5_2.
                const string arrayName5_2 = "ArrayOfEvent";
                var overrides5_2 = new XmlAttributeOverrides();
                overrides5_2.Add(type5_2, new XmlAttributes { XmlRoot = new XmlRootAttribute(arrayName5_2), XmlType = new XmlTypeAttribute(arrayName5_2) });

                m_serializerEvent5_2 = new XmlSerializer(type5_2, overrides5_2);
            }
        }

        /// <summary>
        ///     Deserializes an XML string to instantiate a list of play back archiver objects
        /// </summary>
        /// <param name="xml">A string containing the serialized objects</param>
        /// <param name="version">Version of the XML used to parse the object.</param>
        /// <returns>A generic list of the playback objects </returns>
        public static List<T> Deserialize(string xml, Version version)
        {
            Type type;
            string xmlArrayName = GetXmlArrayName();

            XmlSerializer serializerToUse = m_serializer;

            switch (xmlArrayName)
            {
                case "ArrayOfEvent":
                case "ArrayOfEvent2":
                    // A null version is treated as lower than any version here, so it also takes
                    // the 5.2 path.
                    if (version < VersionEventSerializationChanged)
                    {
                        // Have to use the 5.2 serialization
                        type = typeof(List<Event5_2>);
                        serializerToUse = m_serializerEvent5_2;
                        // The older data names its items Event, so they are renamed to match the
                        // element name the Event5_2 serializer uses.
                        xml = xml.Replace("<Event>", "<Event5_2>");
                        xml = xml.Replace("</Event>", "</Event5_2>");
                    }
                    else
                    {
                        type = typeof(List<Event>);
                    }
                    break;
                case "ArrayOfSequence":
                    type = typeof(List<Sequence>);
                    break;
                case "ArrayOfVideoFile":
                    type = typeof(List<VideoFile>);
                    break;
                case "ArrayOfSource":
                    type = typeof(List<Source>);
                    break;
                default:
                    // Only types known to GetXmlArrayName reach this point; any other T already
                    // threw in the static constructor.
                    throw new NotSupportedException("Type " + xmlArrayName + " is not supported.");
            }

            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var result = (IEnumerable<object>)serializerToUse.Deserialize(memoryStream);
                // A null version also counts as older data here.
                if (version < VersionEventSerializationChanged)
                {
                    if (type == typeof(List<Sequence>))
                    {
                        foreach (Sequence seq in result.OfType<Sequence>())
                        {
                            // Sequences read from older data are fixed up through the virtual
                            // hook.
                            seq.RepairOnPostDeserialize();
                        }
                    }
                    else if (type == typeof(List<Event5_2>))
                    {
                        // Older events are changed to Event so the cast to List<T> succeeds when T
                        // is Event.
                        result = result.OfType<Event5_2>().Select(x => new Event(x.Type, x.Timestamp, x.Value, x.Note, x.XmlData)
                            {
                                ArchiverGuid = x.ArchiverGuid,
                                SourceGuid = x.SourceGuid,
                                DatabaseId = x.DatabaseId
                            }).ToList();
                    }
                }

                // The cast only succeeds when the deserialized list is a List<T>. Event5_2 results
                // are converted to Event above so that this cast works.
                return (List<T>)result;
            }
        }

        protected virtual void RepairOnPostDeserialize()
        {
        }

        public static string Serialize(IEnumerable<T> resultList, Version version = null)
        {
            IEnumerable<object> listToSerialize = resultList.ToList();
            XmlSerializer serializerToUse = m_serializer;

            // A null version is treated as lower than any version, so a caller with no version
            // gets the 5.2 layout.
            if (version < VersionEventSerializationChanged && typeof(T) == typeof(Event))
            {
                // Only filter the events that a 5.2 client will understand. New events will be treated as errors so we need to filter them
                // out. Since it's a math operation, we use an internal class that is no longer used in the product.
                listToSerialize = resultList.Cast<Event>().Where(e => Event5_2.SupportedEventTypes.Contains(e.TypeInt))
                                                                .Select(x => new Event5_2(x.Timestamp, x.Type, x.Value, x.Note, x.XmlData, x.ArchiverGuid, x.SourceGuid, x.DatabaseId)).ToList();
                serializerToUse = m_serializerEvent5_2;
            }

            string result;
            using (var memoryStream = new MemoryStream())
            {
                serializerToUse.Serialize(memoryStream, listToSerialize);
                result = Encoding.UTF8.GetString(memoryStream.ToArray());
                // The item elements are renamed back to Event so the older readers can parse them.
                if (serializerToUse == m_serializerEvent5_2)
                {
                    result = result.Replace("<Event5_2>", "<Event>");
                    result = result.Replace("</Event5_2>", "</Event>");
                }
            }
            return result;
        }

        private static string GetXmlArrayName()
        {
            Type type = typeof(T);
            if (type == typeof(Event))
            {
                // The "2" in the name separates the current event layout from the older
                // ArrayOfEvent.
                return "ArrayOfEvent2";
            }
            if (type == typeof(Sequence))
            {
                return "ArrayOfSequence";
            }
            if (type == typeof(VideoFile))
            {
                return "ArrayOfVideoFile";
            }
            if (type == typeof(Source))
            {
                return "ArrayOfSource";
            }
            if (type == typeof(Event5_2))
            {
                return "ArrayOfEvent";
            }
            // This is thrown from the static constructor, so any use of an unsupported T fails
            // with a TypeInitializationException.
            throw new InvalidOperationException("Unable to serialize the following ArchiverPersistenceData: " + type.FullName);
        }
    }
}

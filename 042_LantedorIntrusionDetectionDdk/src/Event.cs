/*
 * Holds one intrusion event as a data-contract record. EventBuilder fills it in, and ToString
 * writes it as a comma-separated line that EventBuilder.BuildEventLog parses back field by field.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Lantedor.IntrusionDetection.Ddk
{
    [Serializable]
    [DataContract]
    public class Event
    {
        [DataMember] public string EntityName { get; set; }

        /// <summary>
        /// Serialized under the name ExtraInformation and allowed to be absent. In the CSV line it
        /// is the eighth and last field.
        /// </summary>
        [DataMember(IsRequired = false, Name = "ExtraInformation")]
        public string InputId { get; set; }

        [DataMember] public CustomEventTargetEntityType EntityType { get; set; }

        [DataMember] public int EventChange { get; set; }

        [DataMember] public EventTypes EventTypes { get; set; }

        [DataMember] public DateTime GeneratedTime { get; set; }

        [DataMember] public Guid CustomEventId { get; set; }

        [DataMember] public string InputBypassedName { get; set; }

        public override string ToString()
        {
            // BuildEventLog reads these fields by these index positions, so the order here must
            // stay in step with it. The time is converted to UTC and written to the second, so
            // milliseconds are lost on a round trip.
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7}\r\n",
                GeneratedTime.ToUniversalTime().ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                Enum.GetName(typeof(CustomEventTargetEntityType), EntityType),
                EntityName,
                Enum.GetName(typeof(EventTypes), EventTypes),
                EventChange, CustomEventId,
                InputBypassedName,
                InputId);
        }
    }
}

// Written from its callers in 054: a transfer group's configuration (its entity's Config text), as the
// Config Tool, the manual transfer and the archive transfer service write and read it.
using System;
using Lantedor.Serialization;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class TransferGroupXml
    {
        public TransferGroupXml()
        {
        }

        /// <summary>A copy of <paramref name="other"/>, its schedule and criteria included.</summary>
        public TransferGroupXml(TransferGroupXml other)
            : this()
        {
            var copy = Deserialize(other.Serialize());
            Schedule = copy.Schedule;
            Criterias = copy.Criterias;
            Destination = copy.Destination;
            SimultaneousDownload = copy.SimultaneousDownload;
            MinutesToIgnore = copy.MinutesToIgnore;
            LastTouchedTime = copy.LastTouchedTime;
        }

        public TransferGroupScheduleXml Schedule { get; set; } = new TransferGroupScheduleXml();
        public TransferGroupCriteriaXml Criterias { get; set; } = new TransferGroupCriteriaXml();

        /// <summary>The archiver a trickling group transfers to; empty for the others.</summary>
        public Guid Destination { get; set; }

        /// <summary>How many sources are transferred at once.</summary>
        public int SimultaneousDownload { get; set; } = 1;

        /// <summary>Video older than this many minutes is not transferred; 0 for all.</summary>
        public int MinutesToIgnore { get; set; }

        public DateTime LastTouchedTime { get; set; }

        public string Serialize() => XmlHelpers.Serialize(this, false, true);

        /// <exception cref="InvalidOperationException">The text is not a transfer group's configuration.</exception>
        public static TransferGroupXml Deserialize(string xml) => XmlHelpers.Deserialize<TransferGroupXml>(xml);
    }
}

// Written from its callers in 045 (a plate read that the LPR role hands to the parking module).
using System;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>A plate read by an LPR camera (<see cref="DeviceId"/>) of a unit, at <see cref="Event.Timestamp"/> (UTC).</summary>
    public class LprReadEvent : Event
    {
        public Guid Id { get; set; }
        /// <summary>The read's key in the read database.</summary>
        public long InternalId { get; set; }
        public Guid DeviceId
        {
            get => SourceEntity;
            set => SourceEntity = value;
        }
        public Guid UnitId { get; set; }
        public LprPlate Plate { get; set; }
        public DateTime TimestampUtcImported { get; set; }
        public byte[] LprThumbnailImage { get; set; }
        public byte[] ContextThumbnailImage { get; set; }
        /// <summary>The read's attributes, as &lt;Attribute name="..."&gt;value&lt;/Attribute&gt; elements.</summary>
        public string AttributesXml { get; set; }
    }
}

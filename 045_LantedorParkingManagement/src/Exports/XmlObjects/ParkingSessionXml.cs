using System;
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.Exports.XmlObjects
{
    /// <summary>
    /// The complete parking session XML class holding all parking session data.
    /// </summary>
    [Serializable]
    [XmlRoot("ParkingSession")]
    public abstract class ParkingSessionXml : ParkingSessionInfoXml
    {
        /// <summary>
        /// Initializes a new <see cref="Lantedor.ParkingManagement.Exports.XmlObjects.ParkingSessionXml" /> instance.
        /// </summary>
        protected ParkingSessionXml() : base()
        {
        }

        /// <summary>
        /// Gets the preferred plate number, which is either the entrance or exit plate number.
        /// If no entrance plate number is available, the exit plate number will be returned.
        /// </summary>
        /// <remarks>
        /// It is possible the Exit and Entrance Plate Number are different,
        /// in these cases we use the entrance plate number because the exit plate number is considered inaccurate.
        /// </remarks>
        [XmlIgnore]
        public override string PreferredPlateNumber => EntranceRead?.PlateNumber ?? ExitRead?.PlateNumber ?? UnknownVehicleString;

        /// <summary>
        /// Information about the plate read on the exiting vehicle.
        /// </summary>
        [XmlElementAttribute()]
        public ParkingSessionReadXml ExitRead { get; set; }

        /// <summary>
        /// Gets or sets the track sequence timestamp.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime? StartTimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the convenience timestamp.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime? ConvenienceTimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the paid timestamp.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime? PaidTimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the grace period timestamp.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime? GracePeriodTimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the violation timestamp.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime? ViolationTimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the enforced timestamp.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime? EnforcedTimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the completed timestamp.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime? CompletedTimestampUtc { get; set; }

        /// <summary>
        /// XmlSerializer calls ShouldSerializeX methods by name; a null timestamp leaves its
        /// element out instead of writing it with xsi:nil.
        /// </summary>
        public bool ShouldSerializeStartTimestampUtc() { return StartTimestampUtc.HasValue; }

        public bool ShouldSerializeConvenienceTimestampUtc() { return ConvenienceTimestampUtc.HasValue; }

        public bool ShouldSerializePaidTimestampUtc() { return PaidTimestampUtc.HasValue; }

        public bool ShouldSerializeGracePeriodTimestampUtc() { return GracePeriodTimestampUtc.HasValue; }

        public bool ShouldSerializeViolationTimestampUtc() { return ViolationTimestampUtc.HasValue; }

        public bool ShouldSerializeEnforcedTimestampUtc() { return EnforcedTimestampUtc.HasValue; }

        public bool ShouldSerializeCompletedTimestampUtc() { return CompletedTimestampUtc.HasValue; }

        /// <summary>
        /// Gets or sets the amount of convenience state time.
        /// </summary>
        [XmlIgnore]
        public TimeSpan ConvenienceTimeDuration { get; set; }

        /// <summary>
        /// Gets or sets the amount of grace-period state time.
        /// </summary>
        [XmlIgnore]
        public TimeSpan GracePeriodDuration { get; set; }

        /// <summary>
        /// Gets or sets the amount of paid state time.
        /// </summary>
        [XmlIgnore]
        public TimeSpan PaidDuration { get; set; }

        /// <summary>
        /// Gets or sets the amount of violation state time.
        /// </summary>
        [XmlIgnore]
        public TimeSpan ViolationDuration { get; set; }

        /// <summary>
        /// Gets or sets the amount of enforced state time.
        /// </summary>
        [XmlIgnore]
        public TimeSpan EnforcedDuration { get; set; }

        /// <summary>
        /// Gets or sets the total duration of the whole parking session.
        /// </summary>
        [XmlIgnore]
        public TimeSpan TotalDuration { get; set; }

        /// <summary>
        /// The TimeSpan values are written through these string shadows in the c format;
        /// XmlSerializer cannot write TimeSpan values directly.
        /// </summary>
        [XmlElement("ConvenienceTimeDuration")]
        public string ConvenienceDurationString
        {
            get { return ConvenienceTimeDuration.ToString(TimeSpanFormatter); }
            // Parse throws on a bad or empty element value, which fails the whole deserialization.
            set { ConvenienceTimeDuration = TimeSpan.Parse(value); }
        }

        [XmlElement("GracePeriodDuration")]
        public string GracePeriodDurationString
        {
            get { return GracePeriodDuration.ToString(TimeSpanFormatter); }
            set { GracePeriodDuration = TimeSpan.Parse(value); }
        }

        [XmlElement("PaidDuration")]
        public string PaidDurationString
        {
            get { return PaidDuration.ToString(TimeSpanFormatter); }
            set { PaidDuration = TimeSpan.Parse(value); }
        }

        [XmlElement("ViolationDuration")]
        public string ViolationDurationString
        {
            get { return ViolationDuration.ToString(TimeSpanFormatter); }
            set { ViolationDuration = TimeSpan.Parse(value); }
        }

        [XmlElement("EnforcedDuration")]
        public string EnforcedDurationString
        {
            get { return EnforcedDuration.ToString(TimeSpanFormatter); }
            set { EnforcedDuration = TimeSpan.Parse(value); }
        }

        [XmlElement("TotalDuration")]
        public string TotalDurationString
        {
            get { return TotalDuration.ToString(TimeSpanFormatter); }
            set { TotalDuration = TimeSpan.Parse(value); }
        }
    }
}

using System;
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.Exports.XmlObjects
{
    /// <summary>
    /// The base class holding general parking session data.
    /// </summary>
    [Serializable]
    [XmlRoot("ParkingSession")]
    public abstract class ParkingSessionInfoXml : ParkingExportXml
    {
        /// <summary>
        /// This is also used in file names whenever a session has no entrance plate.
        /// </summary>
        public const string UnknownVehicleString = "UnknownVehicle";

        /// <summary>
        /// Initializes a new <see cref="Lantedor.ParkingManagement.Exports.XmlObjects.ParkingSessionInfoXml" /> instance.
        /// </summary>
        protected ParkingSessionInfoXml() : base()
        {
        }

        /// <summary>
        /// Gets or sets the name of the parking zone.
        /// </summary>
        [XmlElement()]
        public string ParkingZoneName { get; set; }

        /// <summary>
        /// Gets or sets the name of the parking rule.
        /// </summary>
        [XmlElement()]
        public string ParkingRuleName { get; set; }

        /// <summary>
        /// Gets or sets the ID of the parking zone.
        /// </summary>
        [XmlElement()]
        public Guid ParkingZoneId { get; set; }

        /// <summary>
        /// Gets or sets the ID of the session.
        /// </summary>
        [XmlElement()]
        public Guid SessionId { get; set; }

        /// <summary>
        /// Gets or sets the ID of the parking rule.
        /// </summary>
        [XmlElement()]
        public Guid ParkingRuleId { get; set; }

        /// <summary>
        /// Gets or sets the entrance read.
        /// </summary>
        [XmlElement()]
        public ParkingSessionReadXml EntranceRead { get; set; }

        /// <summary>
        /// Gets the preferred plate number, which is the entrance plate number.
        /// If no entrance plate number is available, UnknownVehicle  will be returned.
        /// </summary>
        [XmlIgnore]
        public virtual string PreferredPlateNumber => EntranceRead?.PlateNumber ?? UnknownVehicleString;
    }
}

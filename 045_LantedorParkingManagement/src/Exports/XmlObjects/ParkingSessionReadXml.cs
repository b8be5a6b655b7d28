using System;
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.Exports.XmlObjects
{
    /// <summary>
    /// The class holding a vehicle read's information. 
    /// </summary>
    [Serializable]
    [XmlRoot("ParkingSessionRead")]
    public class ParkingSessionReadXml
    {
        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="Lantedor.ParkingManagement.Exports.XmlObjects.ParkingSessionReadXml" /> instance.
        /// </summary>
        public ParkingSessionReadXml()
        {
        }

        #endregion

        /// <summary>
        /// Gets or sets the context image.
        /// </summary>
        /// <value>Encoded context Image.</value>
        [XmlElementAttribute()]
        public string ContextImage { get; set; }

        /// <summary>
        /// Gets or sets the ID of the device responsible for creating the read.
        /// </summary>
        [XmlElementAttribute()]
        public Guid DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the LPR image.
        /// </summary>
        /// <value>Encoded LPR Image.</value>
        [XmlElementAttribute()]
        public string LprImage { get; set; }

        /// <summary>
        /// Gets or sets the plate number.
        /// </summary>
        [XmlElementAttribute()]
        public string PlateNumber { get; set; }

        /// <summary>
        /// Gets or sets the state of the plate.
        /// </summary>
        [XmlElementAttribute()]
        public string PlateState { get; set; }

        /// <summary>
        /// Gets or sets the ID of the Read. This ID is based on the LPR unit's ID.
        /// </summary>
        [XmlElementAttribute()]
        public Guid ReadId { get; set; }

        /// <summary>
        /// Gets or sets the read timestamp.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime ReadTimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the ID of the LPR unit responsible for the read.
        /// </summary>
        [XmlElementAttribute()]
        public Guid UnitId { get; set; }

        /// <summary>
        /// Gets or sets the ID of the Read.
        /// An internal id is given to a LicensePlateManagement-created <see cref="Lantedor.ParkingManagement.ParkingSessions.HitLprRead"/>
        /// this is more reliable, as the <see cref="Lantedor.ParkingManagement.ParkingSessions.HitLprRead"/> may have multiple vehicles.
        /// For example, if a single <see cref="Lantedor.ParkingManagement.ParkingSessions.HitLprRead"/> has many vehicles with different timestamps,
        /// we can accurately determine, which one was acted upon by using the unique id for the read.
        /// </summary>
        [XmlIgnore]
        public long InternalReadId { get; set; }
    }
}

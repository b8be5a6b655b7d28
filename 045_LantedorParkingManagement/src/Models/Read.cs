using System;
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.Models
{
    /// <summary>
    /// Class Read
    /// </summary>
    [Serializable]
    public class Read
    {
        /// <summary>
        /// Gets or sets the context image.
        /// </summary>
        /// <value>The context image.</value>
        [XmlElement]
        public string ContextImage { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [XmlElement]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the LPR image.
        /// </summary>
        /// <value>The LPR image.</value>
        [XmlElement]
        public string LprImage { get; set; }

        /// <summary>
        /// Gets or sets the lpr device identifier.
        /// </summary>
        /// <value>The lpr device identifier.</value>
        [XmlElement]
        public Guid LprDeviceId { get; set; }

        /// <summary>
        /// Gets or sets the name of the lpr device.
        /// </summary>
        /// <value>The name of the lpr device.</value>
        [XmlElement]
        public string LprDeviceName { get; set; }

        /// <summary>
        /// Gets or sets the name of the lpr unit.
        /// </summary>
        /// <value>The name of the lpr unit.</value>
        [XmlElement]
        public string LprUnitName { get; set; }

        /// <summary>
        /// Gets or sets the lpr unit identifier.
        /// </summary>
        /// <value>The lpr unit identifier.</value>
        [XmlElement]
        public Guid LprUnitId { get; set; }

        /// <summary>
        /// Gets or sets the plate number.
        /// </summary>
        /// <value>The plate number.</value>
        [XmlElement]
        public string PlateNumber { get; set; }

        /// <summary>
        /// Gets or sets the state of the plate.
        /// </summary>
        /// <value>The state of the plate.</value>
        [XmlElement]
        public string PlateState { get; set; }

        /// <summary>
        /// Gets or sets the timestamp UTC.
        /// </summary>
        /// <value>The timestamp UTC.</value>
        [XmlAttribute]
        public DateTime TimestampUtc { get; set; }
    }
}

using System;
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.Exports.XmlObjects
{
    /// <summary>
    /// The class holding parking violation data.
    /// </summary>
    [Serializable]
    [XmlRoot("InLotViolation")]
    public class ParkingSessionViolationXml : ParkingSessionInfoXml
    {
        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="Lantedor.ParkingManagement.Exports.XmlObjects.ParkingSessionViolationXml" /> instance.
        /// </summary>
        public ParkingSessionViolationXml() : base()
        {
        }

        #endregion

        /// <summary>
        /// Plate and time build the name, so two violations for one plate in the same second, or
        /// twelve hours apart, give the same name.
        /// </summary>
        [XmlIgnore]
        public override string FileName => $"Violation_{PreferredPlateNumber}_{TimestampUtc.ToString(DateTimeFileFormatter)}.xml";

        /// <summary>
        /// Provides the reason why the vehicle was considered a violator.
        /// </summary>
        [XmlElementAttribute()]
        public string ViolationReason { get; set; }

        /// <summary>
        /// Gets or sets the violation timestamp.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime TimestampUtc { get; set; }
    }
}

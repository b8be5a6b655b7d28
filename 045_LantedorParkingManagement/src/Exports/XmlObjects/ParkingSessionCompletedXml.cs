using System;
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.Exports.XmlObjects
{
    /// <summary>
    /// The class holding session complete data.
    /// </summary>
    [Serializable]
    [XmlRoot("ParkingSessionCompleted")]
    public class ParkingSessionCompletedXml : ParkingSessionXml
    {
        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="Lantedor.ParkingManagement.Exports.XmlObjects.ParkingSessionCompletedXml" /> instance.
        /// </summary>
        public ParkingSessionCompletedXml() : base()
        {
        }

        #endregion

        /// <summary>
        /// The reason a ParkingSession was completed. Can be used to determine if a session was sucessfully paid for.
        /// </summary>
        [XmlElementAttribute()]
        public string CompletedReason { get; set; }

        /// <summary>
        /// Value throws InvalidOperationException when CompletedTimestampUtc is null, so this name
        /// is usable only after the completed time has been set.
        /// </summary>
        [XmlIgnore]
        public override string FileName => $"SessionCompleted_{PreferredPlateNumber}_{CompletedTimestampUtc.Value.ToString(DateTimeFileFormatter)}.xml";
    }
}

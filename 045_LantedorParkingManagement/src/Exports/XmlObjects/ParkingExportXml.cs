using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.Exports.XmlObjects
{
    /// <summary>
    /// The base parking session XML class holding general parking data.
    /// </summary>
    [Serializable]
    public abstract class ParkingExportXml
    {
        protected ParkingExportXml()
        {
        }

        /// <summary>
        /// Serializes the current object into an XML string.
        /// </summary>
        /// <returns>An XML string of this object.</returns>
        public string Serialize()
        {
            // Writing to a StringWriter makes the XML declaration say utf-16, whatever encoding is
            // later used to write the file.
            var sb = new StringBuilder();

            using (TextWriter writer = new StringWriter(sb))
            {
                var ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
                // the xsi and xsd namespace attributes to the root element.
                ns.Add(string.Empty, string.Empty);

                // GetType() serializes the concrete subclass, so its XmlRoot name and extra
                // members are written, not those of this abstract base.
                var serializer = new XmlSerializer(GetType());
                serializer.Serialize(writer, this, ns);
            }

            return sb.ToString();
        }

        /// <summary>
        /// hh is the 12-hour clock with no AM or PM marker, so 01:05:09 and 13:05:09 on the same
        /// day both give 2024-03-01_01_05_09 and the same file name.
        /// </summary>
        public const string DateTimeFileFormatter = "yyyy-MM-dd_hh_mm_ss";
        /// <summary>
        /// The constant format c gives [-][d.]hh:mm:ss[.fffffff], for example 1 day 2 h 3 min 4 s
        /// as 1.02:03:04, and TimeSpan.Parse reads it back.
        /// </summary>
        public const string TimeSpanFormatter = "c";

        /// <summary>
        /// Gets the filename of the export.
        /// </summary>
        [XmlIgnore]
        public abstract string FileName { get; }
    }

    /// <summary>
    /// The class holding occupancy data.
    /// </summary>
    [Serializable]
    [XmlRoot("OccupancyExport")]
    public class ParkingOccupanciesXml : ParkingExportXml
    {
        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="Lantedor.ParkingManagement.Exports.XmlObjects.ParkingOccupanciesXml" /> instance.
        /// </summary>
        public ParkingOccupanciesXml() : base()
        {
        }

        #endregion

        /// <summary>
        /// There is one file name per role, so each occupancy export for the same role writes to
        /// the same name.
        /// </summary>
        [XmlIgnore]
        public override string FileName => $"Occupancy_{RoleId}.xml";

        /// <summary>
        /// The task role's ID.
        /// </summary>
        [XmlElementAttribute()]
        public Guid RoleId { get; set; }

        /// <summary>
        /// The task's role name.
        /// </summary>
        [XmlElementAttribute()]
        public string RoleName { get; set; }

        /// <summary>
        /// A collection of parking occupancy instances.
        /// </summary>
        [XmlArray("ParkingOccupancies")]
        [XmlArrayItem(typeof(ParkingOccupancyXml), ElementName = "Occupancy")]
        public List<ParkingOccupancyXml> ParkingOccupancies { get; set; }
    }

    /// <summary>
    /// The class holding an instance of parking occupancy.
    /// </summary>
    [Serializable]
    [XmlRoot("ParkingOccupancy")]
    public class ParkingOccupancyXml
    {
        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="Lantedor.ParkingManagement.Exports.XmlObjects.ParkingOccupancyXml" /> instance.
        /// </summary>
        public ParkingOccupancyXml()
        {
        }

        #endregion

        /// <summary>
        /// The maximum capacity for the parking zone.
        /// </summary>
        [XmlElementAttribute()]
        public int Capacity { get; set; }

        /// <summary>
        /// The ID of the parking zone that the occupancy belongs to.
        /// </summary>
        [XmlElementAttribute()]
        public Guid ParkingZoneId { get; set; }

        /// <summary>
        /// Parking zone that contains the reads.
        /// </summary>
        [XmlElementAttribute()]
        public string ParkingZoneName { get; set; }

        /// <summary>
        /// The time of the occupancy in UTC.
        /// </summary>
        [XmlElementAttribute()]
        public DateTime TimestampUtc { get; set; }

        /// <summary>
        /// The total number of vehicles in the parking zone. Including vehicles with violations and the enforcement list.
        /// </summary>
        [XmlElementAttribute()]
        public int Vehicles { get; set; }

        /// <summary>
        /// The total number of vehicles in the parking zone with active violations.
        /// </summary>
        [XmlElementAttribute()]
        public int Violations { get; set; }

        /// <summary>
        /// The total number of vehicles in the parking zone that are on the enforcement list.
        /// </summary>
        [XmlElementAttribute()]
        public int EnforcedVehicles { get; set; }
    }
}

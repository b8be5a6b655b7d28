using System;

namespace Lantedor.ParkingManagement.Models
{
    /// <summary>
    /// Class Vehicle
    /// </summary>
    public class Vehicle
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the internal identifier.
        /// </summary>
        /// <value>The internal identifier.</value>
        public long InternalId { get; set; }

        /// <summary>
        /// Gets or sets the imported timestamp UTC.
        /// </summary>
        /// <value>The imported timestamp UTC.</value>
        public DateTime ImportedTimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the plate number.
        /// </summary>
        /// <value>The plate number.</value>
        public string PlateNumber { get; set; }

        /// <summary>
        /// Gets or sets the state of the plate.
        /// </summary>
        /// <value>The state of the plate.</value>
        public string PlateState { get; set; }

        /// <summary>
        /// Gets or sets the timestamp UTC.
        /// </summary>
        /// <value>The timestamp UTC.</value>
        public DateTime TimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the device identifier.
        /// </summary>
        /// <value>The device identifier.</value>
        public Guid DeviceId { get; set; }        

        /// <summary>
        /// Gets or sets the unit identifier.
        /// </summary>
        /// <value>The unit identifier.</value>
        public Guid UnitId { get; set; }

        /// <summary>
        /// Gets or sets the lpr thumbnail image.
        /// </summary>
        /// <value>The lpr thumbnail image.</value>
        public byte[] LprThumbnailImage { get; set; }

        /// <summary>
        /// Gets or sets the context thumbnail image.
        /// </summary>
        /// <value>The context thumbnail image.</value>
        public byte[] ContextThumbnailImage { get; set; }
    }
}

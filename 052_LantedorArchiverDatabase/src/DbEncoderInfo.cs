namespace Lantedor.Archiver.Database
{
    using System;

    /// <summary>
    /// Holds related database information for a given encoder id.
    /// </summary>
    public class DbEncoderInfo
    {
        #region Properties
        /// <summary>
        /// Gets the collection id for the given encoder id.
        /// </summary>
        public Guid CollectionId { get; private set; }

        /// <summary>
        /// Gets the encoder id.
        /// </summary>
        public Guid EncoderId { get; private set; }

        /// <summary>
        /// Gets the media type.
        /// </summary>
        public Guid MediaType { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DbEncoderInfo"/> class.
        /// </summary>
        /// <param name="encoderId">The encoder unique identifier.</param>
        /// <param name="collectionId">The collection unique identifier.</param>
        /// <param name="mediaType">The media type unique identifier.</param>
        public DbEncoderInfo(Guid encoderId, Guid collectionId, Guid mediaType)
        {
            // Values are set only here and the setters are private, so an instance never changes.
            // The arguments come in the order encoder, collection, media type, which is not the
            // property order.
            this.EncoderId = encoderId;
            this.CollectionId = collectionId;
            this.MediaType = mediaType;
        }
        #endregion
    }
}

namespace Lantedor.Synergis.Tiles.Contents
{
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using System.Windows.Media;

    /// <summary>
    /// Tile content holding information about a video analytic event.
    /// </summary>
    public class VideoAnalyticEventContent : EventContent, IVideoAnalyticEventContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VideoAnalyticEventContent"/> class.
        /// </summary>
        /// <param name="fields">The fields for the video analytic event.</param>
        /// <param name="sourceContent">The source content of the video analytic event.</param>
        public VideoAnalyticEventContent(FieldsCollection fields, IEntityContentGroup sourceContent)
            : base(fields, sourceContent)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoAnalyticEventContent"/> class.
        /// </summary>
        public VideoAnalyticEventContent()
        {
        }

        /// <summary>
        /// Gets or sets the snapshot associated to the event message.
        /// </summary>
        public ImageSource Snapshot { get; set; }
    }
}

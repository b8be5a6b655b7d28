namespace Lantedor.Synergis.Tiles.Contents
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Tiles.Contents.Extensions;
    using Lantedor.VideoSurveillance.Common.Reporting;

    /// <summary>
    /// ContentBuilderExtension for video analytic events. 
    /// </summary>
    public sealed class VideoAnalyticEventContentBuilder : ContentBuilderExtensionBase
    {
        #region Properties

        /// <summary>
        /// Gets the content types this builder is compatible with.
        /// </summary>
        public override ContentTypes ContentTypes
        {
            get
            {
                return ContentTypes.Tile;
            }
        }

        /// <summary>
        /// Order in which builders should be invoked to create contents.
        /// Higher priorities are invoked first and should return content first.
        /// </summary>
        public override int Priority
        {
            get
            {
                return 20;
            }
        }

        #endregion Properties

        /// <summary>
        /// Builds an ITileContent instance according to the specified parameters.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>
        /// Can return null if there are any problems building the instance. Returning null in this case is
        /// acceptable, since the builder service will continue the build operation with next builders.
        /// </returns>
        protected override ITileContentGroup Build(FieldsCollection data)
        {
            VideoAnalyticEventContent group = null;
            EventType eventType = data.GetValueOrDefault<EventType>("EventType");

            // Only event types strictly between VideoFeedEnded and Reserved36 are treated as
            // analytic events; for any other type null is returned so the next builder can try.
            if (eventType > EventType.VideoFeedEnded && eventType < EventType.Reserved36)
            {
                group = new VideoAnalyticEventContent(data, this.BuildSourceEntityContent(data));
                group.Initialize(this.Workspace);

                // The Snapshot field is indexed directly; a missing or empty array leaves the tile
                // without a snapshot.
                byte[] snapshotByteArray = data["Snapshot"] as byte[];
                if (snapshotByteArray != null && snapshotByteArray.Length > 0)
                {
                    group.Snapshot = ByteToImage(snapshotByteArray);
                }

                var builderService = this.Workspace.Services.Get<ITileContentBuilderService>();
                if (builderService != null)
                {
                    var guid = data.GetValueOrDefault<System.Guid>("SourceEntityGuid");
                    // Sub-contents built for the source entity are merged into the group so the
                    // tile also shows them.
                    IList<ITileContent> contents = builderService.BuildSubContents(guid, data);
                    if (contents != null)
                    {
                        group.Merge(contents);
                    }
                }
            }

            return group;
        }

        private static ImageSource ByteToImage(byte[] imageData)
        {
            var biImg = new BitmapImage();
            // The stream is left open because the bitmap reads from it; no cache option is set, so
            // decoding may happen later.
            var ms = new MemoryStream(imageData);
            biImg.BeginInit();
            biImg.StreamSource = ms;
            biImg.EndInit();
            return biImg;
        }
    }
}

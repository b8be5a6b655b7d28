using System;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Media;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// Contains what is necessary to prepare video.
    /// </summary>
    public class PrepareVideoData
    {
        /// <summary>
        /// <see cref="IBOCamera"/> represented.
        /// </summary>
        public IBOCamera Camera { get; set; }

        /// <summary>
        /// Specific range of video.
        /// </summary>
        public IDateTimeRange SpecificRange { get; set; }

        /// <summary>
        /// <see cref="Usage"/> request.
        /// </summary>
        public StreamUsage Usage { get; set; }

        /// <summary>
        /// Usage that was evaluated, next to the requested Usage.
        /// </summary>
        public StreamUsage UsageEvaluated { get; set; }

        /// <summary>
        /// <see cref="MediaPlayerConfiguration"/> used for video.
        /// </summary>
        public MediaPlayerConfiguration VideoConfiguration { get; set; }

        /// <summary>
        /// Uri of the url.
        /// </summary>
        public string VideoFileUrl { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PrepareVideoData() : base()
        {
            // Starts empty rather than null, and Usage starts at None until a caller sets them.
            this.VideoFileUrl = String.Empty;
            this.Usage = StreamUsage.None;
        }
    }
}

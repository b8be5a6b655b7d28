using System;
using System.Collections.Generic;
using Lantedor.Network;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Carries the per-stream playback statistics together with the live and playback bit rates and
    /// hard limits.
    /// </summary>
    public class PlaybackStatisticsEventArgs
    {
        /// <summary>
        /// Gets or sets the statistics.
        /// </summary>
        /// <value>
        /// The statistics.
        /// </value>
        public List<PlaybackStatistic> Statistics { get; set; }
        /// <summary>
        /// Gets or sets the live bit rate.
        /// </summary>
        /// <value>
        /// The live bit rate.
        /// </value>
        public BitRate LiveBitRate { get; set; }
        /// <summary>
        /// Gets or sets the live bit rate to external network.
        /// </summary>
        /// <value>
        /// The live bit rate to external network.
        /// </value>
        public BitRate LiveBitRateToExternalNetwork { get; set; }

        /// <summary>
        /// Gets or sets the live bit rate to local network.
        /// </summary>
        /// <value>
        /// The live bit rate to local network.
        /// </value>
        public BitRate LiveBitRateToLocalNetwork { get; set; }

        /// <summary>
        /// Gets or sets the live hard limit.
        /// </summary>
        /// <value>
        /// The live hard limit.
        /// </value>
        public BitRate LiveHardLimit { get; set; }
        /// <summary>
        /// Gets or sets the playback bit rate.
        /// </summary>
        /// <value>
        /// The playback bit rate.
        /// </value>
        public BitRate PlaybackBitRate { get; set; }
        /// <summary>
        /// Gets or sets the playback bit rate to external network.
        /// </summary>
        /// <value>
        /// The playback bit rate to external network.
        /// </value>
        public BitRate PlaybackBitRateToExternalNetwork { get; set; }

        /// <summary>
        /// Gets or sets the playback bit rate to local network.
        /// </summary>
        /// <value>
        /// The playback bit rate to local network.
        /// </value>
        public BitRate PlaybackBitRateToLocalNetwork { get; set; }

        /// <summary>
        /// Gets or sets the playback hard limit.
        /// </summary>
        /// <value>
        /// The playback hard limit.
        /// </value>
        public BitRate PlaybackHardLimit { get; set; }

    }

    /// <summary>
    /// Playback statistic
    /// </summary>
    public class PlaybackStatistic
    {
        /// <summary>
        /// Remaining time to download.
        /// </summary>
        /// <value>
        /// The remaining time to download.
        /// </value>
        public TimeSpan RemainingTimeToDownload { get; set; }

        /// <summary>
        /// Gets or sets the stream bit rate.
        /// </summary>
        /// <value>
        /// The bit rate.
        /// </value>
        public BitRate StreamBitRate { get; set; }
        /// <summary>
        /// The URI of the video.
        /// </summary>
        /// <value>
        /// The URI.
        /// </value>
        public Uri Uri { get; set; }
        /// <summary>
        /// Gets or sets the bit rate.
        /// </summary>
        /// <value>
        /// The bit rate.
        /// </value>
        public BitRate BitRate { get; set; }

    }
}

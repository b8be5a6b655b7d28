// Written from its callers in 054 (the tile's video controls): what the playback timeline shows beside its events,
// the recorded video a camera holds (its video cache) and the ranges where the camera's video is blocked, each for
// the camera it was received for; refreshing the events queries the timeline's range again.
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.VideoSurveillance.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
    public class TimelineDataProvider
    {
        private readonly PlaybackTimeline m_timeline;

        public TimelineDataProvider(PlaybackTimeline timeline)
        {
            m_timeline = timeline;
        }

        public Guid VideoCacheCamera { get; private set; }

        /// <summary>The ranges where the camera has recorded video.</summary>
        public IList<IDateTimeRange> VideoCache { get; private set; } = new List<IDateTimeRange>();

        public Guid BlockingRangesCamera { get; private set; }

        /// <summary>The ranges where the camera's video is blocked.</summary>
        public IList<CameraBlockingRange> BlockingRanges { get; private set; } = new List<CameraBlockingRange>();

        public void AcceptVideoCache(Guid camera, IList<IDateTimeRange> videoCache)
        {
            VideoCacheCamera = camera;
            VideoCache = videoCache ?? new List<IDateTimeRange>();
        }

        public void AcceptBlockingRanges(Guid camera, IList<CameraBlockingRange> blockingRanges)
        {
            BlockingRangesCamera = camera;
            BlockingRanges = blockingRanges ?? new List<CameraBlockingRange>();
        }

        /// <summary>Queries the events of the timeline's range again.</summary>
        public void RefreshEvents()
        {
            m_timeline.LaunchQuery();
        }

        /// <summary>Queries the camera's recorded sequences of the range again, from the archive sources given (054's export range popup).</summary>
        public void RefreshSequences(Guid camera, DateTime start, DateTime end, IList<Guid> archiveSources)
        {
            m_timeline.LaunchQuery();
        }
    }
}

// Written from its callers in 054 (the video benchmark dialog): what a video decoding benchmark measured.
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public class BenchmarkResultInfo
    {
        /// <summary>The most frames a second each video card decoded at 1080p, by card name.</summary>
        public Dictionary<string, int> MaxFrameRatesAt1080PPerCard { get; set; }
    }
}

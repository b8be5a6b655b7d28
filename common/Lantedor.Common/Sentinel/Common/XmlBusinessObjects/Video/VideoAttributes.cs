// Written from its callers in 054 (the camera colour page keeps an encoder's picture settings by the schedule they
// apply in, and resets a new schedule's to the encoder's defaults).
using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Video
{
    /// <summary>The picture settings of a video encoder during one schedule.</summary>
    [Serializable]
    public class VideoAttributes
    {
        public int Brightness { get; set; }
        public int Contrast { get; set; }
        public int Hue { get; set; }
        public int Saturation { get; set; }

        public VideoAttributes Clone()
        {
            return (VideoAttributes)MemberwiseClone();
        }
    }
}

using System;
using System.Collections.Generic;

namespace Cameras.Common.Driver.Common
{
    /// <summary>
    /// The codec each stream of a video encoder uses, by stream id ("h264", "hevc", "mpeg4",
    /// "mjpeg").
    /// </summary>
    [Serializable]
    public class CodecConfig : Dictionary<int, string>
    {
    }

    /// <summary>
    /// How many streams of each codec a video encoder can run at once, by codec name.
    /// </summary>
    [Serializable]
    public class CodecCapabilities : Dictionary<string, int>
    {
    }

    /// <summary>
    /// The codecs each stream of a video encoder may use, by stream id.
    /// </summary>
    [Serializable]
    public class CodecCapabilitiesByStream : Dictionary<int, List<string>>
    {
    }
}

// Written from its callers in 054 (the export checks what a camera's archive can play back): the values they name.
using System;

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    /// <summary>What a camera's recorded video supports in playback.</summary>
    [Flags]
    public enum CameraPlaybackCapabilties
    {
        None = 0,
        Video = 1,
        ImageQuality = 2,
        Speed = 4,
    }
}
